/*
 * Tracks consecutive daily logins and pays coins for the current streak. ShowDailyRewardWindow
 * reschedules the local notification and raises OnLoginNextDays on a login on a later day. It
 * extends or resets Account.LoginDaysRow and opens the reward window only when the login is
 * exactly one day after the last. Activating that window runs OnEnable, which highlights the
 * streak's tile and adds its coins.
 */
using System;
using UnityEngine;

public class DailyRewardScreen : MonoBehaviour {

    public GameObject [] highlights;

    public static event Action OnLoginNextDays;

    void OnEnable()
    {
        foreach (var image in highlights)
        {
            image.GetComponent<UITexture>().alpha = 0.5f;
        }
        // A streak of 1 or less maps to tile 0 (500 coins); a streak of 4 or more maps to tile 3
        // (5000).
        var alphaIndex = Mathf.Clamp(Account.LoginDaysRow - 1, 0, 3);
        highlights[alphaIndex].GetComponent<UITexture>().alpha = 1.0f;

        switch (alphaIndex)
        {
            case 0:
                Account.Coins += 500;
                break;
            case 1:
                Account.Coins += 750;
                break;
            case 2:
                Account.Coins += 1000;
                break;
            case 3:
                Account.Coins += 5000;
                break;
            default:
                break;
        }
    }

    public static void ShowDailyRewardWindow(GameObject rewardWindow)
    {
        Debug.Log("Last login date " + Account.LastLoginDate);
        
        int notificationId = 1488;
        EtceteraAndroid.cancelAllNotifications();
        EtceteraAndroid.cancelNotification(notificationId);
        int scheduledId = EtceteraAndroid.scheduleNotification(86100, I18n.GetString("notification.title"), I18n.GetString("notification.subtitle"), string.Empty, string.Empty, notificationId);
        Debug.Log("Set notification id= " + scheduledId);

        // A second login on the same day passes neither date check, so only LastLoginDate is
        // rewritten.
        if (DateTime.Today >= Account.LastLoginDate.AddDays(1))
        {
            if (OnLoginNextDays != null) { OnLoginNextDays(); }
        }

        if (DateTime.Today == Account.LastLoginDate.AddDays(1))
        {
            Account.LoginDaysRow++;
            MainScreen.Instance().SetActiveScreen(rewardWindow, true);
        }
        else if (DateTime.Today > Account.LastLoginDate.AddDays(1))
        {
            Account.LoginDaysRow = 0;
        }

        Debug.Log("Account.LoginDaysRow " + Account.LoginDaysRow);

        Account.LastLoginDate = DateTime.Today;
        Account.Save();                                                  
    }

    void OnClosePressed()
    {
        SoundController.Instance().ButtonClick();
        MainScreen.Instance().HideTopScreen();
    }
}
