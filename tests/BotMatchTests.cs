using UnityEngine;
using Xunit;

public class BotMatchTests : World
{
    [Fact]
    public void ABotMatchRunsToItsEndAndPaysTheWinner()
    {
        Game game = Fight();
        game.TakeAdOffer = false;
        int coins = Coins;

        Assert.Equal("startScene", game.PlayFight());

        Assert.True(Match.IsMatchOver);
        Assert.Equal(Match.DidPlayerWin ? coins + Match.PointsForWinner : coins + Match.PointsForLoser, Coins);
        Assert.Empty(Engine.Errors);
    }
}
