/*
 * Drives bot fights through the test world. One test plays a whole match and checks the payout.
 * One holds the player at one height and counts the bot's hits over a fixed number of frames. One
 * checks that the bot's new move starts slowly once the player enters the shot area.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class BotMatchTests : FightWorld
{
    [Fact]
    public void ABotMatchRunsToItsEndAndPaysTheWinner()
    {
        Game game = Fight();
        var seen = new List<string>();
        game.Print = seen.Add;
        game.TakeAdOffer = false;
        int coins = Coins;

        Assert.Equal("startScene", game.PlayFight());

        Assert.True(Match.IsMatchOver);
        // The win and loss branches check both the popup text and the coin change, so the test
        // holds whichever side wins.
        Assert.Contains(Match.DidPlayerWin ? "Popup [You won!] 100 (Double it) (Continue)" : "Popup [You lost] 20 (Double it) (Continue)", seen);
        Assert.Equal(Match.DidPlayerWin ? coins + Match.PointsForWinner : coins + Match.PointsForLoser, Coins);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TheBotHitsAPlayerThatHoldsItsHeightAndDoesNotFire()
    {
        Fight();
        Scene.PowerupManager.InFightPowerupProbability = 0;
        UntilFightStarts();
        Player player = Scene.GameManager.Player;
        Hover(player);
        int hits = 0;
        float health = player.currentHealth;

        // Counts each frame where health fell, not the amount lost, so at least five separate hits
        // are needed over 45 * 50 frames.
        for (int frame = 0; frame < 45 * 50; frame++)
        {
            Engine.Frame();
            hits += player.currentHealth < health ? 1 : 0;
            health = player.currentHealth;
        }

        Assert.True(hits >= 5, hits + " hits");
    }

    [Fact]
    public void ThePlayerEnteringTheShotAreaStartsTheBotsNewMoveSlowly()
    {
        Fight();
        UntilFightStarts();
        BotOpponent bot = Scene.OpponentManager.CurrentBot;
        Engine.Run(1);
        Vector3 before = bot.transform.position;

        bot.PlayerAreaChanged(BotTriggerArea.AreaTypes.ShotArea);
        Engine.Frame();

        // One frame after the trigger the bot may have moved at most 0.05.
        Assert.InRange((bot.transform.position - before).magnitude, 0, 0.05f);
    }
}
