// Stands in for the game's AdmobController (Google AdMob banner and interstitial service); nothing is shown.
using System;
using UnityEngine.PlayerLoop;

public class AdmobController
{
    public static AdmobController Instance { get; private set; } = new AdmobController();

    static AdmobController()
    {
        Host.OnReset += () => Instance = new AdmobController();
    }

    /// <summary>Raised with the banner's height when one loads, and with 0 when ads are removed.</summary>
    public event Action<float> OnSetAdBannerHeight;

    /// <summary>No banner is loaded until a test calls SetBannerHeight.</summary>
    public float AdBannerHeight { get; private set; }

    public bool IncentivizedAvailable()
    {
        return RewardedAds.Instance.VideoAvailable;
    }

    public void Show(float delay = 0f)
    {
        Host.Print("[ad] interstitial shown");
    }

    public void RemoveAds()
    {
        SetBannerHeight(0f);
    }

    /// <summary>A test's call: a banner of that height has loaded.</summary>
    public void SetBannerHeight(float height)
    {
        AdBannerHeight = height;
        OnSetAdBannerHeight?.Invoke(height);
    }
}
