/*
 * Plays a rewarded video for one of three fixed placements and reports the result through
 * OnRewarded or OnNotRewarded. Both delegates are invoked without a null check, so they must be
 * assigned before any Show method is called.
 */
using Ads;
using UnityEngine;

public class AdManager : MonoBehaviour
{
    public CustomEvents.VoidDelegate OnRewarded;
    public CustomEvents.VoidDelegate OnNotRewarded;

    public void ShowRewardedVideo_DoublePoints_Challenge()
    {
        ShowRewardedVideo("doublePointsChallenge");
    }

    public void ShowRewardedVideo_DoublePoints_Tournament()
    {
        ShowRewardedVideo("doublePointsTournament");
    }

    public void ShowRewardedVideo_DoublePoints_Multiplayer()
    {
        ShowRewardedVideo("doublePointsMultiplayer");
    }

    private void ShowRewardedVideo(string placementId)
    {
        // A placement that is not ready counts as not rewarded, so the caller always hears one of
        // the two outcomes.
        if (!AdService.IsReady(placementId))
        {
            OnNotRewarded();
            return;
        }

        AdService.Show(placementId, result =>
        {
            // Only a finished view rewards; a skipped or failed video goes to OnNotRewarded.
            if (result == ShowResult.Finished)
            {
                OnRewarded();
            }
            else
            {
                OnNotRewarded();
            }
        });
    }
}
