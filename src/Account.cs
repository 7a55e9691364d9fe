using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The player's saved state. Each value lives in PlayerPrefs, so it outlasts a restart once Save()
/// has written it.
/// </summary>
public static class Account {

    public static event Action<int> OnHeartsChanged;

    public static int Coins
    {
        get { return PlayerPrefs.GetInt("Coins", 0); }
        set { PlayerPrefs.SetInt("Coins", value); }
    }

    // A new player starts with 3 hearts and 1 head start.
    public static int Hearts
    {
        get { return PlayerPrefs.GetInt("Hearts", 3); }
        set
        {
            PlayerPrefs.SetInt("Hearts", value);
            if (OnHeartsChanged != null) { OnHeartsChanged(value); }
        }
    }

    public static int Headstarts
    {
        get { return PlayerPrefs.GetInt("Headstarts", 1); }
        set { PlayerPrefs.SetInt("Headstarts", value); }
    }

    public static int LoginDaysRow
    {
        get { return PlayerPrefs.GetInt("LoginDaysRow", 0); }
        set { PlayerPrefs.SetInt("LoginDaysRow", value); }
    }

    public static int PlayerIndex
    {
        get { return PlayerPrefs.GetInt("PlayerIndex", 0); }
    }

    /// <summary>The day of the last launch. A first launch reads as long ago.</summary>
    public static DateTime LastLoginDate
    {
        get { return DateTime.ParseExact(PlayerPrefs.GetString("LastLoginDate", "0001-01-01"), "yyyy-MM-dd", CultureInfo.InvariantCulture); }
        set { PlayerPrefs.SetString("LastLoginDate", value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)); }
    }

    // Seconds that each power-up lasts.
    public static float MagnetTime
    {
        get { return PlayerPrefs.GetFloat("MagnetTime", 10); }
    }

    public static float HighJumpTime
    {
        get { return PlayerPrefs.GetFloat("HighJumpTime", 10); }
    }

    public static float RocketTime
    {
        get { return PlayerPrefs.GetFloat("RocketTime", 5); }
    }

    public static void Save()
    {
        PlayerPrefs.Save();
    }
}
