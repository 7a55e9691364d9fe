using System.Collections.Generic;
using UnityEngine;

/// <summary>Texts by key, from the shipped Resources/strings file: one "key=text" a line.</summary>
public static class I18n {

    private static Dictionary<string, string> strings;

    public static string GetString(string key)
    {
        if (strings == null)
        {
            strings = new Dictionary<string, string>();
            foreach (var line in Resources.Load<TextAsset>("strings").text.Split('\n'))
            {
                var parts = line.Split(new[] { '=' }, 2);
                if (parts.Length == 2)
                {
                    strings[parts[0].Trim()] = parts[1].Trim();
                }
            }
        }
        string text;
        return strings.TryGetValue(key, out text) ? text : key;
    }
}
