using System;
using UnityEngine;

/// <summary>
/// Turns a touch that is pressed and released far enough away into a slide, in the direction of the
/// larger movement. A tap is no slide.
/// </summary>
public class SlidePanel : MonoBehaviour {

    public enum SlideDirection
    {
        Left,
        Right,
        Up,
        Down
    }

    public event Action<SlideDirection> OnSlideDone;

    // In screen pixels.
    public float minDistance = 50;

    private Vector3 pressPosition;

    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            pressPosition = Input.mousePosition;
        }
        else if (Input.GetMouseButtonUp(0))
        {
            var move = Input.mousePosition - pressPosition;
            if (move.magnitude >= minDistance && OnSlideDone != null)
            {
                if (Mathf.Abs(move.x) > Mathf.Abs(move.y))
                {
                    OnSlideDone(move.x < 0 ? SlideDirection.Left : SlideDirection.Right);
                }
                else
                {
                    OnSlideDone(move.y < 0 ? SlideDirection.Down : SlideDirection.Up);
                }
            }
        }
    }
}
