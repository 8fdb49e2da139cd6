// Stands in for the game's RewardedAds (the rewarded-video ad service); a shown video pays at once.
using System;
using UnityEngine.PlayerLoop;

public class RewardedAds
{
    public static RewardedAds Instance { get; private set; } = new RewardedAds();

    static RewardedAds()
    {
        Host.OnReset += () => Instance = new RewardedAds();
    }

    /// <summary>Localization key of the message shown when no video is available.</summary>
    public string msgError = "ads_error";

    /// <summary>Whether a video is available (true by default; only a test changes it).</summary>
    public bool VideoAvailable { get; set; } = true;

    public void ShowRewardedVideo(Action onOpen, Action onReward, Action onFail = null, Action onClose = null)
    {
        if (!VideoAvailable)
        {
            Host.Print("[ad] rewarded video not available");
            onFail?.Invoke();
            return;
        }
        Host.Print("[ad] rewarded video shown");
        onOpen?.Invoke();
        onReward?.Invoke();
        onClose?.Invoke();
    }
}
