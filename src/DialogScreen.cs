using System;
using UnityEngine;

/// <summary>
/// A message with OK and close buttons. Each showing calls only the handlers added for it, so they
/// are dropped when the dialog hides.
/// </summary>
public class DialogScreen : MonoBehaviour {

    public event Action OnOkPressed;
    public event Action OnClosePressed;

    public UILabel label;

    public void SetText(string text)
    {
        label.text = text;
    }

    void OnDisable()
    {
        OnOkPressed = null;
        OnClosePressed = null;
    }

    private void OkPressed()
    {
        if (OnOkPressed != null) { OnOkPressed(); }
    }

    private void ClosePressed()
    {
        if (OnClosePressed != null) { OnClosePressed(); }
    }
}
