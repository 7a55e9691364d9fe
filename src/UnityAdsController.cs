using System;
using UnityEngine;
using UnityEngine.Advertisements;

/// <summary>Shows rewarded videos. A life is earned only by a video watched to the end.</summary>
public class UnityAdsController : MonoBehaviour {

    public event Action OnAdLiveEarned;

    private static UnityAdsController instance;

    public static UnityAdsController Instance()
    {
        return instance;
    }

    void Awake()
    {
        instance = this;
    }

    public void ShowLiveRewardedVideo()
    {
        Advertisement.Show("rewardedVideo", new ShowOptions { resultCallback = OnLiveVideoShown });
    }

    private void OnLiveVideoShown(ShowResult result)
    {
        if (result == ShowResult.Finished && OnAdLiveEarned != null) { OnAdLiveEarned(); }
    }
}
