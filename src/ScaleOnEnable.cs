/*
 * Opens its window by playing a TweenScale forward, and closes it by playing the tween in reverse
 * and then deactivating the parent through the onFinished callback Close.
 */
using UnityEngine;

public class ScaleOnEnable : MonoBehaviour {

    EventDelegate onClose = new EventDelegate();

	void OnEnable ()
    {
        if (!GetComponent<TweenScale>().enabled)
        {
            // Drops the close callback left over from the last close.
            GetComponent<TweenScale>().onFinished.Remove(onClose);
        }
        GetComponent<TweenScale>().PlayForward();
    }

    void CloseWindow()
    {
        if (onClose.target == null)
        {
            onClose.target = this;
            onClose.methodName = "Close";
        }
        GetComponent<TweenScale>().PlayReverse();
        GetComponent<TweenScale>().onFinished.Add(onClose);
    }

    void Close()
    {
        transform.parent.gameObject.SetActive(false);
    }
}
