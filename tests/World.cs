using System;
using System.IO;
using System.Reflection;
using Ads;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts each test from a clean engine, empty prefs (tutorial already read) and fresh singletons, with the
/// prefabs of the example's scene builder and a fresh match against a bot, as the menu would set it.
/// </summary>
public abstract class World
{
    protected readonly SceneBuilder Scene;
    protected readonly MatchInfo Match;

    protected World()
    {
        Engine.Reset();
        PlayerPrefs.FilePath = Path.Combine(AppContext.BaseDirectory, "dronefights-tests.json");
        PlayerPrefs.DeleteAll();
        PlayerPrefs.SetInt("TutorialRead", 1);
        Fresh(typeof(VirtualCurrencyManager), "_Instance");
        Fresh(typeof(Armory), "_Instance");
        Fresh(typeof(Leaderboard), "_Instance");
        Fresh(typeof(MultiplayerController), "instance");
        typeof(RateUsManager).GetField("playCount", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 0);
        AdService.VideoReady = true;
        AdService.ViewerResult = ShowResult.Finished;
        UnityEngine.Random.InitState(1);
        Scene = new SceneBuilder();
        Match = Scene.NewMatch();
    }

    protected static void Fresh(Type type, string field)
    {
        type.GetField(field, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
    }

    /// <summary>Builds the fight scene and gives the example's player, printing nothing.</summary>
    protected Game Fight()
    {
        Scene.BuildFightScene();
        return new Game(Scene) { Print = text => { } };
    }

    /// <summary>Runs frames until the fight has started (the player can play).</summary>
    protected void UntilFightStarts()
    {
        Assert.True(Engine.Run(30, () => Scene.GameManager.GameState == GameManager.GameStates.Playing));
    }

    protected static int Coins
    {
        get { return VirtualCurrencyManager.Instance.TotalCurrency; }
    }
}
