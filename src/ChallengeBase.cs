/*
 * Holds one challenge's setup for other code to read: both drones, win and lose points (100 and 20
 * by default), the fight count (3) and two switches.
 */
using UnityEngine;

public class ChallengeBase : MonoBehaviour
{
    public Player PlayerDrone;
    public BotOpponent OpponentDrone;
    public int WinPoint = 100;
    public int LosePoint = 20;
    public int FightsCount = 3;
    public bool CanSpawnInFightPowerups = true;
    public bool PlayerCanExitChallengeMatch;

    public Player GetPlayerDrone()
    {
        return PlayerDrone;
    }

    public BotOpponent GetOpponentDrone()
    {
        return OpponentDrone;
    }
}
