// Stand-in for the NGUI interface kit: labels, textures, scale and rotation tweens, and the
// EventDelegate that a button calls. Not NGUI: only the members that the game's scripts call.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UILabel : MonoBehaviour
{
    public string text = "";
}

public class UITexture : MonoBehaviour
{
    public float alpha = 1;
    public Texture mainTexture;
}

/// <summary>Calls a method of the target by name, as a button does.</summary>
public class EventDelegate
{
    public MonoBehaviour target;
    public string methodName;

    public EventDelegate()
    {
    }

    public EventDelegate(MonoBehaviour target, string methodName)
    {
        this.target = target;
        this.methodName = methodName;
    }

    public void Execute() => EngineHost.Send(target, methodName);
}

/// <summary>Enabled while it plays; onFinished runs each time a play ends, and is kept.</summary>
public abstract class UITweener : MonoBehaviour
{
    private float factor;
    private bool forward = true;
    public float duration = 1;
    public AnimationCurve animationCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
    public List<EventDelegate> onFinished = new List<EventDelegate>();

    public void PlayForward() => Play(true);

    public void PlayReverse() => Play(false);

    public void ResetToBeginning()
    {
        factor = forward ? 0 : 1;
        OnUpdate(animationCurve.Evaluate(factor));
    }

    private void Play(bool forward)
    {
        this.forward = forward;
        enabled = true;
    }

    private void Update()
    {
        factor = Mathf.Clamp(factor + (forward ? 1 : -1) * Time.deltaTime / duration, 0, 1);
        OnUpdate(animationCurve.Evaluate(factor));
        if (factor == (forward ? 1 : 0))
        {
            enabled = false;
            foreach (var finished in onFinished.ToList())
            {
                finished.Execute();
            }
        }
    }

    protected abstract void OnUpdate(float value);
}

public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one, to = Vector3.one;

    protected override void OnUpdate(float value) => transform.localScale = Vector3.Lerp(from, to, value);
}

public class TweenRotation : UITweener
{
    public Vector3 from, to;

    protected override void OnUpdate(float value) => transform.localRotation = Quaternion.Euler(Vector3.Lerp(from, to, value));
}
