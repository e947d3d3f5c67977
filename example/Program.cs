/*
 * Reads a mode and a seed from the command line, sets up one match for that mode, plays it and
 * turns the outcome into an exit code. The armory mode runs ArmoryScene and skips the match
 * entirely. Every other mode builds a SceneBuilder, resets MatchInfo, adjusts the match, builds
 * the fight scene and hands control to Game.PlayFight.
 */
using System;
using System.Linq;
using Rooms;
using UnityEngine;

/// <summary>
/// The start: builds the scene as the menu and the scene file would, and plays it.
/// Modes: bot (default), challenge, tournament, beatemall, multiplayer, armory.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        string mode = args.Length > 0 ? args[0] : "bot";
        // The second argument seeds UnityEngine.Random and defaults to 3; a non-numeric value
        // makes int.Parse throw FormatException.
        UnityEngine.Random.InitState(args.Length > 1 ? int.Parse(args[1]) : 3);
        if (mode == "armory")
        {
            new ArmoryScene().Play();
            return Engine.Errors.Count == 0 ? 0 : 1;
        }
        var scene = new SceneBuilder();
        MatchInfo match = scene.NewMatch();
        var game = new Game(scene);
        switch (mode)
        {
            case "bot":
                // Bot mode adds the second start-powerup coin (index 1) to the match's startup
                // list.
                match.StartupPowerupInfos.Add(scene.StartPowerupCoins[1]);
                break;
            case "challenge":
                match.IsAChallenge = true;
                match.ChallengePrefab = scene.ChallengePrefab;
                break;
            case "tournament":
                match.IsATournamentLevel = true;
                match.TournamentLevelPrefab = scene.TournamentLevelPrefab;
                break;
            case "beatemall":
                match.IsBeatEmAllTournament = true;
                break;
            case "multiplayer":
                match.IsOpponentABot = false;
                match.OpponentDroneStrength = 2;
                // The remote side is pumped once per step through EachFrame, and its lines go
                // through game.Print.
                game.EachFrame = new RemoteDevice(Room.Open("You", "Rival", true, MultiplayerController.Instance), game.Print).Frame;
                break;
            default:
                Console.Error.WriteLine("Unknown mode " + mode + "; modes: bot, challenge, tournament, beatemall, multiplayer, armory");
                // Exit code 2 marks an unknown mode; it is returned before any fight scene is
                // built.
                return 2;
        }
        Console.WriteLine("Mode: " + mode + ", coins: " + VirtualCurrencyManager.Instance.TotalCurrency);
        scene.BuildFightScene();
        string next = game.PlayFight();
        Console.WriteLine("Score " + match.PlayerScore + "-" + match.OpponentScore + ", fights " + match.CurrentFight);
        // 0 only when another scene loaded within the time limit and Engine recorded no errors;
        // otherwise 1.
        return next != null && Engine.Errors.Count == 0 ? 0 : 1;
    }
}
