/*
 * Plays the beat-'em-all mode against three bots. It checks that the match ends only with the last
 * bot's death or the player's, which popup each end shows and what it pays, and that the popup's
 * negative button reloads beatEmAllScene.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class BeatEmAllTests : ModeWorld
{
    private BotOpponent[] StartTournament()
    {
        Mode("beatemall");
        Fight();
        Engine.Frame();
        BotOpponent[] bots = Scene.OpponentManager.CurrentBots.ToArray();
        Assert.Equal(new[] { 5f, 10f, 15f }, bots.Select(b => b.transform.position.y));
        Ready();
        return bots;
    }

    [Fact]
    public void TheFightRunsUntilTheLastBotDiesWhichWinsTheMatch()
    {
        BotOpponent[] bots = StartTournament();
        int coins = Coins;
        Transform bar = bots[0].transform.FindChild("HealthBarBase").FindChild("HealthBar");
        // This mode hides the canvas-wide opponent bar and shows a bar on each bot instead.
        Assert.False(Scene.Canvas.FindChild("ImageOpponentHealthBase").gameObject.activeSelf);
        Assert.True(bar.parent.gameObject.activeSelf);

        bots[0].AddDamage(25);
        Assert.Equal(0.5f, bar.localScale.x, 3);
        foreach (BotOpponent bot in bots.Take(2))
        {
            bot.AddDamage(1000);
            Engine.Frame();
            // One frame after the killing damage the bot compares equal to null, the engine's rule
            // for destroyed objects, yet play goes on.
            Assert.True(bot == null);
            Assert.False(Match.IsMatchOver);
            Assert.Equal(GameManager.GameStates.Playing, Scene.GameManager.GameState);
        }
        Assert.Null(Shown(Scene.Popups[7]));
        // The last kill ends the match at once, with no frame run; it pays PointsForWinner and
        // shows that number on popup 7.
        bots[2].AddDamage(1000);

        Assert.True(Match.IsMatchOver && Match.DidPlayerWin);
        Assert.Equal(coins + Match.PointsForWinner, Coins);
        Assert.Equal(Match.PointsForWinner.ToString(), Shown(Scene.Popups[7]));
        Scene.Popups[7].NegativeButtonClick();
        Assert.Equal("beatEmAllScene", Next());
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ThePlayersDeathEndsTheTournamentWithTheLosePopup()
    {
        StartTournament();
        int coins = Coins;

        Scene.GameManager.Player.AddDamage(1000);

        // Like the last bot's death, the player's ends the match with no frame run, but it pays no
        // coins.
        Assert.True(Match.IsMatchOver && Match.DidOpponentWin);
        Assert.Equal(coins, Coins);
        Assert.Equal("They beat you", Shown(Scene.Popups[8]));
        Scene.Popups[8].NegativeButtonClick();
        Assert.Equal("beatEmAllScene", Next());
        Assert.Empty(Engine.Errors);
    }
}
