using System.Collections.Generic;

/// <summary>Sends the game's analytics events.</summary>
public class FlurryController {

    private static FlurryController instance;

    public static FlurryController Instance()
    {
        if (instance == null)
        {
            instance = new FlurryController();
        }
        return instance;
    }

    public void LogReviveButtonPressed(int continuesInRow)
    {
        Flurry.LogEvent("ReviveButtonPressed", new Dictionary<string, string> { { "ContinuesInRow", continuesInRow.ToString() } });
    }
}
