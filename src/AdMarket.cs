using UnityEngine.Advertisements;

/// <summary>
/// Shows an interstitial ad every few scene transitions, unless the ad block was bought.
/// </summary>
public static class AdMarket
{
    const int transitions_per_ad = 3;
    static int transition_count = 0;

    public static void nextSceneTransition()
    {
        transition_count++;
        if (transition_count % transitions_per_ad != 0)
            return;
        if (ProfileManager.getProperty("ad_block", 0) == 1)
            return;
        if (Advertisement.IsReady())
            Advertisement.Show();
    }
}
