// Stand-ins for the outside services the game calls: the notification plug-in EtceteraAndroid (keeps
// each pending reminder and prints it; no phone shows it), the ads service (shows nothing and reports
// each video as watched to the end) and the analytics service (prints each event).
using System;
using System.Collections.Generic;
using System.Linq;

public static class EtceteraAndroid
{
    /// <summary>Each pending reminder by its id.</summary>
    public static readonly Dictionary<int, string> pending = new Dictionary<int, string>();

    public static void cancelAllNotifications() => pending.Clear();

    public static void cancelNotification(int requestCode) => pending.Remove(requestCode);

    public static int scheduleNotification(long secondsFromNow, string title, string subtitle, string tickerText, string extraData, int requestCode)
    {
        pending[requestCode] = string.Format("in {0} s: {1} - {2}", secondsFromNow, title, subtitle);
        Console.WriteLine("reminder " + requestCode + " " + pending[requestCode]);
        return requestCode;
    }
}

public static class Flurry
{
    public static void LogEvent(string eventName, Dictionary<string, string> parameters)
    {
        Console.WriteLine("analytics: " + eventName + " " + string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value)));
    }
}

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished
    }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        public static void Show(string placementId, ShowOptions options)
        {
            Console.WriteLine("ad: " + placementId + " watched to the end");
            options.resultCallback(ShowResult.Finished);
        }
    }
}
