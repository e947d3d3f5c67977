/*
 * Holds one tournament level's bot, win and lose points and fight count; the getter returns the
 * bot.
 */
using UnityEngine;

public class TournamentLevel : MonoBehaviour
{
    public BotOpponent OpponentDrone;
    public int WinPoint = 100;
    public int LosePoint = 20;
    public int FightsCount = 3;

    public BotOpponent GetOpponentDrone()
    {
        return OpponentDrone;
    }
}
