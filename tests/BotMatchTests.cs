using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class BotMatchTests : World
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
        Assert.Contains(Match.DidPlayerWin ? "Popup [You won!] 100 (Double it) (Continue)" : "Popup [You lost] 20 (Double it) (Continue)", seen);
        Assert.Equal(Match.DidPlayerWin ? coins + Match.PointsForWinner : coins + Match.PointsForLoser, Coins);
        Assert.Empty(Engine.Errors);
    }
}
