/*
 * Spawns the fight's opponent at OpponentSpawnPos, either a bot or a network-driven Opponent,
 * tints it with a random color from OpponentColors and keeps it as CurrentOpponent. Bots are also
 * tracked in a list. ResetOpponent and StartFighting walk that list to reset, reposition and ready
 * the bots, and callers shrink it through RemoveBot to tell whether any bots remain.
 */
using UnityEngine;
using System.Collections.Generic;

public class OpponentManager : MonoBehaviour
{
    public Opponent OpponentPrefab;
    public BotOpponent BotPrefab;
    public Transform OpponentSpawnPos;
    public IOpponent CurrentOpponent;
    public BotOpponent CurrentBot;
    public Color[] OpponentColors;
    /// <summary>
    /// The list holds only bots; a networked opponent is reached through CurrentOpponent alone.
    /// </summary>
    private List<BotOpponent> currentBots = new List<BotOpponent>();

    void Start()
    {

    }

    void Update()
    {

    }

    public void SpawnBot(DroneNames playerDrone)
    {
        if (currentBots == null)
        {
            currentBots = new List<BotOpponent>();
        }
        CurrentBot = Instantiate(BotPrefab, OpponentSpawnPos.position, Quaternion.identity);
        CurrentOpponent = CurrentBot;
        // The int overload of Random.Range excludes the upper bound, so any index it returns is
        // valid, but OpponentColors must not be empty.
        CurrentOpponent.ColorThis(OpponentColors[Random.Range(0, OpponentColors.Length)]);
        CurrentBot.SetPowersByPlayerDrone(playerDrone);
        currentBots.Add(CurrentBot);
    }

    /// <summary>
    /// Unlike the other overload, this spawns the given prefab, skips the powers based on the
    /// player's drone and returns the new bot.
    /// </summary>
    public BotOpponent SpawnBot(BotOpponent botPrefab)
    {
        if (currentBots == null)
        {
            currentBots = new List<BotOpponent>();
        }
        CurrentBot = Instantiate(botPrefab, OpponentSpawnPos.position, Quaternion.identity);
        CurrentOpponent = CurrentBot;
        CurrentOpponent.ColorThis(OpponentColors[Random.Range(0, OpponentColors.Length)]);
        currentBots.Add(CurrentBot);
        return CurrentBot;
    }

    public void SpawnMultiplayerOpponent()
    {
        CurrentOpponent = Instantiate(OpponentPrefab, OpponentSpawnPos.position, Quaternion.identity);
        CurrentOpponent.ColorThis(OpponentColors[Random.Range(0, OpponentColors.Length)]);
    }

    public void ResetOpponent(bool resetPosition = true)
    {
        foreach (var item in currentBots)
        {
            item.Reset();
            if (resetPosition)
            {
                item.transform.position = OpponentSpawnPos.position;
            }
        }
        if (CurrentOpponent is Opponent)
        {
            (CurrentOpponent as Opponent).Reset();
        }
    }

    public void StartFighting()
    {
        foreach (var item in currentBots)
        {
            // Each bot is reset before being readied, so every fight starts from a reset state.
            item.Reset();
            item.MakeReady();
        }
        if (CurrentOpponent is Opponent)
        {
            (CurrentOpponent as Opponent).MakeReady();
        }
    }

    public Transform OpponentTransform
    {
        get
        {
            // This throws if no opponent has been spawned, because the cast of null yields null.
            return (CurrentOpponent as MonoBehaviour).transform;
        }
    }

    public void RespositionBot(int botIndex, Vector2 newPos)
    {
        currentBots[botIndex].transform.position = newPos;
    }

    public void BotsToTheOriginalPosition()
    {
    }

    public void RemoveBot(BotOpponent bot)
    {
        currentBots.Remove(bot);
    }

    /// <summary>
    /// Stays true until every spawned bot has been passed to RemoveBot or RemoveAllBots.
    /// </summary>
    public bool ThereAreBotsAlive
    {
        get
        {
            return currentBots.Count > 0;
        }
    }

    public List<BotOpponent> CurrentBots
    {
        get
        {
            return currentBots;
        }
    }

    /// <summary>
    /// This only empties the list; the bot objects and CurrentBot are left untouched.
    /// </summary>
    public void RemoveAllBots()
    {
        currentBots.Clear();
    }
}
