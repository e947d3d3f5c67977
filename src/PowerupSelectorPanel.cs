/*
 * Counts the selected powerup buttons against MaxSelect and gathers the CoinInfo of the selected
 * ones. When selection is done, it checks the total price with the currency manager. If the player
 * cannot afford it, a popup offers to open the armory scene. Otherwise it raises
 * OnPowerupSelectionDone with the chosen infos.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class PowerupSelectorPanel : MonoBehaviour {

    public PowerupSelectorButton[] Buttons;

    public Color NotSelectedColor;
    public Color SelectedColor;

    public int MaxSelect = 2;
    public PopupMessage Popup;

    /// <summary>
    /// Kept in step with the buttons only through Select, UnSelect and UnSelectAll. It is not
    /// recounted from each button's IsSelected.
    /// </summary>
    private int selectedCount;

    public delegate void PowerupSelectedDelegate(CoinInfo[] selectedPowerupInfos);

    public event PowerupSelectedDelegate OnPowerupSelectionDone;

    void Start () {
	    UnSelectAll();
	}

	void Update () {
	}

    public void UnSelectAll()
    {
        foreach (PowerupSelectorButton button in Buttons)
        {
            button.UnSelect();
        }
        selectedCount = 0;
    }

    public void Select(PowerupSelectorButton button)
    {
        selectedCount += 1;
    }

    public void UnSelect(PowerupSelectorButton button)
    {
        selectedCount -= 1;
    }

    public bool CanSelect(Powerup powerup)
    {
        // Only the count matters, not which powerup is asked about. With MaxSelect 2 and two
        // already selected, this returns false.
        return selectedCount < MaxSelect;
    }

    public CoinInfo[] SelectedPowerupInfos
    {
        get
        {
            List<CoinInfo> coins = new List<CoinInfo>();

            // The result follows the order of the Buttons array, and each selected button must
            // carry a CoinInfo component.
            foreach (PowerupSelectorButton button in Buttons.Where(b => b.IsSelected == true))
            {
                coins.Add(button.GetComponent<CoinInfo>());
            }

            return coins.ToArray();
        }
    }


    public void ShowPowerupInfo(string title, string desc)
    {
        Popup.ShowMessage(title, desc, string.Empty, "Got it");
    }

    public void SelectionDone()
    {
        CoinInfo[] selectedPowerups = SelectedPowerupInfos;
        // Prices 3 and 5 give 8. An empty selection gives 0.
        int totalPrice = selectedPowerups.Sum(p => p.Price);

        if (!VirtualCurrencyManager.Instance.CanBuyThisItem(totalPrice))
        {
            Popup.ShowMessage("Not enough coins", "You have not enough coins for the powerups you've selected!", "Buy more coins", "No problem");
            // Assigning replaces any handler already on the popup rather than adding to it.
            Popup.OnPositiveButtonClicked = () => {
                SceneManager.LoadScene("armoryScene");
            };
            // Returning here means the event is not raised when funds are short.
            return;
        }

        if (OnPowerupSelectionDone != null)
        {
            OnPowerupSelectionDone(selectedPowerups);
        }
    }

    public void CurrentlySelectedDroneChanged(DroneNames newDroneName)
    {
        foreach (var btn in Buttons)
        {
            btn.CurrentlySelectedDroneChanged(newDroneName);
        }
    }
}
