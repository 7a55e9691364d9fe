using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the open screens as a stack. A screen opens on top and may hide the one under it while it
/// shows; hiding the top screen brings that one back.
/// </summary>
public class MainScreen : MonoBehaviour {

    #region Events
    public event Action OnHeadstartEnabled;
    public event Action OnProtectionEnabled;
    public event Func<bool> OnEscButton;
    #endregion

    public GameObject dailyRewardWindow;
    public DialogScreen dialogScreen;
    public GameObject shopPremiumTab;
    public GameObject transitionScreen;

    private static MainScreen instance;

    // Each open screen, with whether it hid the screen under it.
    private readonly List<KeyValuePair<GameObject, bool>> screens = new List<KeyValuePair<GameObject, bool>>();

    public static MainScreen Instance()
    {
        return instance;
    }

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        // The login streak is checked at each launch.
        DailyRewardScreen.ShowDailyRewardWindow(dailyRewardWindow);
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape) && OnEscButton != null) { OnEscButton(); }
    }

    public void SetActiveScreen(GameObject screen, bool hidePrevious)
    {
        if (hidePrevious && screens.Count > 0)
        {
            screens[screens.Count - 1].Key.SetActive(false);
        }
        screens.Add(new KeyValuePair<GameObject, bool>(screen, hidePrevious));
        screen.SetActive(true);
    }

    public void HideTopScreen()
    {
        if (screens.Count == 0)
        {
            return;
        }
        var top = screens[screens.Count - 1];
        screens.RemoveAt(screens.Count - 1);
        top.Key.SetActive(false);
        if (top.Value && screens.Count > 0)
        {
            screens[screens.Count - 1].Key.SetActive(true);
        }
    }

    public DialogScreen GetDialogScreen()
    {
        return dialogScreen;
    }

    public void ShowShopPremiumTab()
    {
        SetActiveScreen(shopPremiumTab, false);
    }

    public void ShowTransitionScreen()
    {
        transitionScreen.SetActive(true);
    }

    /// <summary>Spends one of the head starts that the dice pays.</summary>
    void HeadstartPressed()
    {
        if (Account.Headstarts > 0)
        {
            Account.Headstarts--;
            if (OnHeadstartEnabled != null) { OnHeadstartEnabled(); }
        }
    }

    void ProtectionPressed()
    {
        if (OnProtectionEnabled != null) { OnProtectionEnabled(); }
    }
}
