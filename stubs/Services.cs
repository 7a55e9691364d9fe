// Stand-in for the Unity engine's services: Time, Debug, Input, Screen, PlayerPrefs, Resources,
// Animator, Camera, sound and textures. Not the engine: only the members that the game's scripts
// call. Sounds print the clip's name, PlayerPrefs live in a plain text file beside the program, and
// the host sets the input for one frame.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine;

public static class Time
{
    internal static int frameCount;

    public static float deltaTime => 0.02f;
    public static float time => frameCount * deltaTime;
}

public static class Debug
{
    public static void Log(object message) => Console.WriteLine(message);
}

public enum KeyCode
{
    Escape = 27
}

public static class Input
{
    private static readonly HashSet<string> events = new HashSet<string>();

    public static Vector3 mousePosition { get; private set; }

    public static bool GetMouseButtonDown(int button) => events.Contains("down" + button);
    public static bool GetMouseButtonUp(int button) => events.Contains("up" + button);
    public static bool GetKeyDown(KeyCode key) => events.Contains(key.ToString());

    /// <summary>Stand-in only: the host presses or releases a mouse button for the next frame.</summary>
    public static void SetMouseButton(int button, bool down, Vector3 position)
    {
        mousePosition = position;
        events.Add((down ? "down" : "up") + button);
    }

    /// <summary>Stand-in only: the host presses a key for the next frame.</summary>
    public static void SetKeyDown(KeyCode key) => events.Add(key.ToString());

    internal static void EndFrame() => events.Clear();
}

public enum ScreenOrientation
{
    Unknown,
    Portrait,
    PortraitUpsideDown,
    LandscapeLeft,
    LandscapeRight
}

public static class Screen
{
    public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
}

public static class PlayerPrefs
{
    private static readonly string file = Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt");
    private static Dictionary<string, string> values;

    /// <summary>Read from the file at the first use.</summary>
    private static Dictionary<string, string> Values
    {
        get
        {
            if (values == null)
            {
                values = File.Exists(file) ? File.ReadAllLines(file).Select(l => l.Split(new[] { '=' }, 2))
                    .ToDictionary(p => p[0], p => p[1]) : new Dictionary<string, string>();
            }
            return values;
        }
    }

    public static int GetInt(string key, int defaultValue) => Values.ContainsKey(key) ? int.Parse(Values[key], CultureInfo.InvariantCulture) : defaultValue;
    public static float GetFloat(string key, float defaultValue) => Values.ContainsKey(key) ? float.Parse(Values[key], CultureInfo.InvariantCulture) : defaultValue;
    public static string GetString(string key, string defaultValue) => Values.ContainsKey(key) ? Values[key] : defaultValue;
    public static void SetInt(string key, int value) => Values[key] = value.ToString(CultureInfo.InvariantCulture);
    public static void SetString(string key, string value) => Values[key] = value;
    public static void DeleteAll() => values = new Dictionary<string, string>();
    public static void Save() => File.WriteAllLines(file, Values.Select(p => p.Key + "=" + p.Value));
}

public class TextAsset : Object
{
    public string text { get; internal set; }
}

public static class Resources
{
    /// <summary>A TextAsset from the game's shipped Resources folder.</summary>
    public static T Load<T>(string path) where T : Object
    {
        var file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".txt");
        return File.Exists(file) ? new TextAsset { name = path, text = File.ReadAllText(file) } as T : null;
    }
}

public class Texture : Object
{
}

public class AudioClip : Object
{
}

public class AudioSource : Component
{
    public float pitch = 1;

    public void PlayOneShot(AudioClip clip) => Console.WriteLine("sound: " + clip.name + (pitch == 1 ? "" : " at pitch " + pitch.ToString("F2", CultureInfo.InvariantCulture)));
}

public class Animator : Component
{
    private readonly Dictionary<int, object> parameters = new Dictionary<int, object>();
    public float speed = 1;

    public static int StringToHash(string name) => name.Aggregate(17, (hash, c) => hash * 31 + c);

    public void SetFloat(int id, float value) => parameters[id] = value;
    public void SetBool(int id, bool value) => parameters[id] = value;
    public bool GetBool(int id) => parameters.ContainsKey(id) && (bool)parameters[id];
}

public class Camera : Component
{
    public float orthographicSize = 5;

    /// <summary>The camera tagged MainCamera.</summary>
    public static Camera main => GameObject.FindWithTag("MainCamera").GetComponent<Camera>();
}
