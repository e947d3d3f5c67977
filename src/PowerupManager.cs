/*
 * Spawns powerups during fights and manages start-of-match powerups. In-fight spawns happen when a
 * drone's health fraction drops below a threshold drawn once at Start. Each side has a spawn cap
 * and a chance, also decided once at Start, of getting any spawns at all. The powerup is chosen by
 * weighted random from the entries suitable for that side's drone. Start powerups go through
 * StartPowPanel, and remote spawns and consumptions are matched by MultiplayerId. Reset clears the
 * counts and destroys every Powerup in the scene.
 */
using System;
using System.Linq;
using UnityEngine;

public class PowerupManager : MonoBehaviour
{
    public PowerupInfo[] InFightPowerups;
    public PowerupInfo[] AvailableStartPowerups;

    public StartPowerupButton StartPowButton;
    public StartPowerupPanel StartPowPanel;

    public RandomRangeFloat HealthRangeToSpawnPowerup;

    /// <summary>
    /// A health fraction. Spawning is allowed only at or below it.
    /// </summary>
    private float healthValueToSpawnPowerup;

    public int MaxInFightPowerup = 1;
    [Range(0, 1)]
    public float InFightPowerupProbability = 0.7f;

    /// <summary>
    /// Sum of the Chance weights of the candidates, recomputed on each selection.
    /// </summary>
    private int totalProbability = 0;

    public Transform PlayerPowerupTopPos;
    public Transform PlayerPowerupBottomPos;
    public Transform OpponentPowerupTopPos;
    public Transform OpponentPowerupBottomPos;

    private int spawnedPowerupCountForPlayer;
    private int spawnedPowerupCountForOpponent;

    /// <summary>
    /// Drawn at Start. With InFightPowerupProbability 0.7, each side has a 70% chance of getting
    /// in-fight powerups in this match.
    /// </summary>
    private bool mightSpawnForPlayer;
    private bool mightSpawnForOpponent;

    public CustomEvents.VoidDelegate OnPowerupConsumed;

    void Start()
    {
        healthValueToSpawnPowerup = HealthRangeToSpawnPowerup.GetValue;

        mightSpawnForPlayer = UnityEngine.Random.value <= InFightPowerupProbability;
        mightSpawnForOpponent = UnityEngine.Random.value <= InFightPowerupProbability;

        StartPowPanel.OnPowerupConsumed = StartupPowerupConsumed;
    }

    void Update()
    {

    }

    /// <summary>
    /// Checks each gate in turn: tournament mode, that side's chance roll, the health threshold and
    /// the per-side cap. Then it spawns at a random height on that side's column.
    /// </summary>
    public void SpawnInFightPowerupIfOK(bool forPlayer, float healthValue)
    {
        if (MatchInfo.CurrentMatch.IsBeatEmAllTournament)
        {
            return;
        }

        if (forPlayer && !mightSpawnForPlayer)
        {
            return;
        }
        if (!forPlayer && !mightSpawnForOpponent)
        {
            return;
        }

        // healthValue is a fraction. For example, with a threshold of 0.4, a health of 35 out of
        // 100 (0.35) passes and 50 out of 100 does not.
        if (healthValue > healthValueToSpawnPowerup)
        {
            return;
        }

        if (forPlayer && spawnedPowerupCountForPlayer >= MaxInFightPowerup)
        {
            return;
        }
        if (!forPlayer && spawnedPowerupCountForOpponent >= MaxInFightPowerup)
        {
            return;
        }

        Vector2 spawnPos;
        if (forPlayer)
        {
            float yPos = UnityEngine.Random.Range(PlayerPowerupBottomPos.position.y, PlayerPowerupTopPos.position.y);
            spawnPos = new Vector2(PlayerPowerupTopPos.position.x, yPos);

            // The count goes up here, so each accepted call uses one of MaxInFightPowerup slots.
            spawnedPowerupCountForPlayer++;
        }
        else
        {
            float yPos = UnityEngine.Random.Range(OpponentPowerupBottomPos.position.y, OpponentPowerupTopPos.position.y);
            spawnPos = new Vector2(OpponentPowerupTopPos.position.x, yPos);

            spawnedPowerupCountForOpponent++;
        }

        Powerup selectedPowerup = SelectRandomInFightPowerup(forPlayer);
        if (selectedPowerup != null)
        {
            Instantiate(selectedPowerup, spawnPos, Quaternion.identity);
        }
    }

    /// <summary>
    /// Weighted pick. The candidates are the entries for that side (ForBot false for the player,
    /// true for the bot) whose prefab lists the drone, sorted by Chance.
    /// </summary>
    private Powerup SelectRandomInFightPowerup(bool forPlayer)
    {
        var powerups = Enumerable.Empty<PowerupInfo>();
        if (forPlayer)
            powerups = InFightPowerups.Where(f => !f.ForBot && f.PowerupPrefab.SuitableDrones.Contains(MatchInfo.CurrentMatch.PlayerDrone.DroneName)).OrderBy(p => p.Chance);
        else
            powerups = InFightPowerups.Where(f => f.ForBot && f.PowerupPrefab.SuitableDrones.Contains(MatchInfo.CurrentMatch.BotDrone.DroneName)).OrderBy(p => p.Chance);

        totalProbability = 0;

        foreach (var powerup in powerups)
        {
            totalProbability += powerup.Chance;
        }

        // For example, chances 10, 30 and 60 give a total of 100, and a roll of 35 skips the first
        // (35 − 10 = 25) and picks the second because 25 < 30.
        float random = UnityEngine.Random.value * totalProbability;

        foreach (var powerup in powerups)
        {
            if (random < powerup.Chance)
            {
                return powerup.PowerupPrefab;
            }
            random -= powerup.Chance;
        }

        // Reached when the roll equals the total, because Random.value can return 1. It returns
        // the highest-chance entry, or null if there are no candidates.
        return powerups.Select(p => p.PowerupPrefab).LastOrDefault();
    }

    /// <summary>
    /// Spawns the powerup the other side announced by id, on the opponent's column at the given
    /// height. A matching entry must exist in InFightPowerups.
    /// </summary>
    public void SpawnPowerupAtPos(byte powerupId, float yPos)
    {
        PowerupInfo selectedPowerup = InFightPowerups.Where(fp => fp.PowerupPrefab.MultiplayerId == powerupId).FirstOrDefault();

        Vector2 spawnPos = new Vector2(OpponentPowerupTopPos.position.x, yPos);

        Instantiate(selectedPowerup.PowerupPrefab, spawnPos, Quaternion.identity);
    }

    public void ConsumeStartPowerup()
    {

    }

    public void Reset()
    {
        spawnedPowerupCountForOpponent = 0;
        spawnedPowerupCountForPlayer = 0;

        // Finds every active Powerup in the scene, including ones already on the field, so none
        // carry over into the next round.
        Powerup[] powerups = FindObjectsOfType<Powerup>();

        foreach (var powerup in powerups)
        {
            Destroy(powerup.gameObject);
        }
    }

    public void ClearStartPowerups()
    {
        StartPowPanel.Clear();
        StartPowPanel.gameObject.SetActive(false);
    }

    /// <summary>
    /// Looks up the start powerup by the coin item's Id, which is used as its Name, and adds it to
    /// the panel at the item's price.
    /// </summary>
    public void AddStartPowerupByInfo(CoinInfo info, bool onlyPowerupPlayerSelected)
    {
        if (!StartPowPanel.gameObject.activeSelf)
        {
            StartPowPanel.gameObject.SetActive(true);
        }

        Powerup selectedPowerup = GetStartPowerupByName(info.Id);

        StartPowPanel.AddPowerup(selectedPowerup, info.Price);
    }

    public void AddStartPowerup(PowerupInfo powerupInfo)
    {
        if (powerupInfo == null)
        {
            return;
        }

        if (!StartPowPanel.gameObject.activeSelf)
        {
            StartPowPanel.gameObject.SetActive(true);
        }

        // Start powerups added this way cost nothing.
        Powerup selectedPowerup = GetStartPowerupByName(powerupInfo.Name);

        StartPowPanel.AddPowerup(selectedPowerup, 0);
    }

    public Powerup GetStartPowerupByName(string name)
    {
        PowerupInfo powerup = AvailableStartPowerups.Where(pr => pr.Name == name).FirstOrDefault();

        if (powerup != null)
        {
            return powerup.PowerupPrefab;
        }

        return null;
    }

    /// <summary>
    /// Applies a start powerup that the other side used, through ConsumeThis, so no consume message
    /// is sent back.
    /// </summary>
    public void ConsumePowerup(byte multiplayerId, IDrone consumerDrone)
    {
        PowerupInfo powerup = AvailableStartPowerups.Where(pr => pr.PowerupPrefab.MultiplayerId == multiplayerId).FirstOrDefault();

        if (powerup != null)
        {
            // The instance is created at a fixed position (100, 100) only to call ConsumeThis on
            // it.
            Powerup currentPowerup = Instantiate(powerup.PowerupPrefab, new Vector2(100, 100), Quaternion.identity);
            currentPowerup.ConsumeThis(consumerDrone);
        }
    }

    public int ActiveStartupPowerupCount
    {
        get
        {
            return StartPowPanel.ActivePowerupsCount;
        }
    }

    /// <summary>
    /// Passes the panel's consumption event on to OnPowerupConsumed listeners, if any are set.
    /// </summary>
    private void StartupPowerupConsumed()
    {
        if (OnPowerupConsumed != null)
        {
            OnPowerupConsumed();
        }
    }
}
