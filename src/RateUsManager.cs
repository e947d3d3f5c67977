/*
 * Shows the rate popup once the play count reaches a threshold. A saved "Rated" flag turns it off
 * for good. Choosing "Not now" resets the count and doubles the saved threshold.
 */
using UnityEngine;

public class RateUsManager : MonoBehaviour
{
    public int PlayCountForRatePopup = 3;

    private bool isActive;
    private const string GAME_DOWNLOAD_URL = "market://details?id=com.sampledev.dronefights";

    public PopupMessage RatePopup;

	void Start ()
	{
	    isActive = PlayerPrefs.GetInt("Rated", 0) == 0;
	    PlayCountForRatePopup = PlayerPrefs.GetInt("PlayCountForRatePopup", PlayCountForRatePopup);
	}

	void Update () {
	
	}

    public void ShowPopup()
    {
        if (!isActive)
        {
            return;
        }

        // With the threshold at 3, the popup appears on the first ShowPopup call after three
        // Played calls.
        if (PlayCountForRatePopup <= playCount)
        {
            RatePopup.OnPositiveButtonClicked = () => {
                PlayerPrefs.SetInt("Rated", 1);
                Application.OpenURL(GAME_DOWNLOAD_URL);
            };

            RatePopup.OnNegativeButtonClicked = () =>
            {
                playCount = 0;
                // A threshold of 3 becomes 6, then 12, and each value is saved for later sessions.
                PlayCountForRatePopup *= 2;
                PlayerPrefs.SetInt("PlayCountForRatePopup", PlayCountForRatePopup);
                isActive = true;
            };
            RatePopup.ShowMessage("Rate Us", "Please rate us if you like our game", "Rate", "Not now");
            // The popup stays off until the player declines it, which turns it back on.
            isActive = false;
        }
    }

    /// <summary>
    /// Static, so it is shared by every instance and kept across scene loads, but it is not saved
    /// to PlayerPrefs.
    /// </summary>
    private static int playCount = 0;

    public static void Played()
    {
        playCount += 1;
    }

}
