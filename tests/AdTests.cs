/*
 * Plays one match in a given mode, takes the end popup's offer, and checks three things: which ad
 * placements were shown, how often the match points reach the coin count, and which scene loads
 * next. The ad service is set up first, so each case fixes whether a video is ready and how the
 * viewer ends it.
 */
using Ads;
using UnityEngine;
using Xunit;

public class AdTests : ModeWorld
{
    /// <summary>Takes the end popup's offer: a video watched to the end doubles the points, else nothing is added (null: no video ready).</summary>
    [Theory]
    [InlineData("bot", true, ShowResult.Finished, "startScene", "doublePointsMultiplayer")]
    [InlineData("bot", false, ShowResult.Finished, "startScene", "doublePointsMultiplayer")]
    [InlineData("bot", false, ShowResult.Skipped, "startScene", "doublePointsMultiplayer")]
    [InlineData("challenge", true, ShowResult.Finished, "challengesScene", "doublePointsChallenge")]
    [InlineData("challenge", true, ShowResult.Skipped, "challengesScene", "doublePointsChallenge")]
    [InlineData("tournament", true, ShowResult.Finished, "tournamentSceneNew", "doublePointsTournament")]
    [InlineData("tournament", true, null, "tournamentSceneNew", "doublePointsTournament")]
    public void AWatchedVideoDoublesThePoints(string mode, bool win, ShowResult? result, string next, string placement)
    {
        Mode(mode);
        // Cleared so that only the placements shown during this match are compared at the end.
        AdService.ShownPlacements.Clear();
        AdService.VideoReady = result != null;
        AdService.ViewerResult = result ?? ShowResult.Failed;
        Fight();
        int coins = Coins;
        PlayTo(win);
        int points = win ? Match.PointsForWinner : Match.PointsForLoser;
        Assert.Equal(coins + points, Coins);

        (win ? Scene.GameManager.PopupWin : Scene.GameManager.PopupLose).PositiveButtonClick();

        bool rewarded = result == ShowResult.Finished;
        Assert.Equal(result != null ? new[] { placement } : new string[0], AdService.ShownPlacements);
        // With P points, a finished video gives coins + 2P, while a skipped or missing video
        // leaves coins + P.
        Assert.Equal(coins + (rewarded ? 2 : 1) * points, Coins);
        Assert.Null(Shown(Scene.GameManager.PopupAdLoading));
        Assert.Equal(rewarded ? points.ToString() : null, Shown(Scene.GameManager.PopupExtraPoints));
        // While the extra-points popup is open no scene is pending; only its negative button leads
        // on.
        if (rewarded)
        {
            Assert.Null(Next());
            Scene.GameManager.PopupExtraPoints.NegativeButtonClick();
        }
        Assert.Equal(next, Next());
        Assert.Empty(Engine.Errors);
    }
}
