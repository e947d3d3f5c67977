/*
 * Keeps win and loss counts in PlayerPrefs and, only when the local user is signed in, reports
 * total currency, wins and a scaled win ratio to leaderboards through one lazily created shared
 * instance.
 */
using UnityEngine;

public class Leaderboard
{
	private readonly string LEADERBOARD_ID_HIGHSCORE = "YOUR_HIGHSCORE_LEADERBOARD_ID";
	private readonly string LEADERBOARD_ID_MATCHESWON = "YOUR_MATCHESWON_LEADERBOARD_ID";
	private readonly string LEADERBOARD_ID_WONLOSERATIO = "YOUR_WONLOSERATIO_LEADERBOARD_ID";

	private static Leaderboard _Instance = null;

	/// <summary>
	/// Created on first access and reused for all later calls.
	/// </summary>
	public static Leaderboard Instance {
		get{ 
			if (_Instance == null)
				_Instance = new Leaderboard ();

			return _Instance;
		}
	}

	private static System.Action<bool> su;
	private static System.Action<bool> sv;

	public void SendScore(){
		if (Social.localUser != null) {
			if (Social.localUser.authenticated) {
				Social.ReportScore (VirtualCurrencyManager.Instance.TotalCurrency, LEADERBOARD_ID_HIGHSCORE, null);
			}
		}
	}

	public void SendMatchResultRelated(bool won){
		int matchesWon = PlayerPrefs.GetInt ("MatchesWon", 0);
		int matchesLost = PlayerPrefs.GetInt ("MatchesLose", 0);
		if (won) {
			matchesWon++; 
			PlayerPrefs.SetInt ("MatchesWon", matchesWon);
		} else {
			matchesLost++; 
			PlayerPrefs.SetInt ("MatchesLose", matchesLost);
		}
		// Counts are saved before any reporting, so they persist even when nobody is signed in.
		PlayerPrefs.Save ();
		// Wins per thousand matches, truncated: 3 wins and 1 loss give 3/4*1000 = 750. The sum is
		// never zero, since one count was just incremented.
		int ratio = (int)((float)matchesWon / (matchesWon + matchesLost) * 1000);

		if (Social.localUser != null) {
			if (Social.localUser.authenticated) {
				Social.ReportScore (matchesWon, LEADERBOARD_ID_MATCHESWON, (bool b) => {
				});
				Social.ReportScore (ratio, LEADERBOARD_ID_WONLOSERATIO, (bool b) => {
				}); 
			}
		}


	}
}
