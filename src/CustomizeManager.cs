/*
 * Coordinates the upgrade tab: refreshes each ArmoryCustomizePanel, plays the upgrade sound and
 * shows the purchase popups.
 */
using UnityEngine;

public class CustomizeManager : MonoBehaviour
{
    public ArmorySceneManager armorySceneManager;

    public PopupMessage Popup;

    public ArmoryCustomizePanel[] CustomizePanels;

    public AudioSource AudioSource;
    public AudioClip UpgradedSound;

    private void Start()
    {
        RefreshUI();
    }

    private void Update()
    {

    }

    public void AnItemUpgraded()
    {
        // Without an AudioSource the upgrade is silent.
        if (AudioSource != null)
        {
            AudioSource.PlayOneShot(UpgradedSound);
        }
    }

    public void RefreshUI()
    {
        foreach (ArmoryCustomizePanel panel in CustomizePanels)
        {
            panel.RefreshUI();
        }
    }

    public void ShowNotEnoughCoinsPopup()
    {
        // The "Buy coins" button switches to the shop tab.
        Popup.OnPositiveButtonClicked = delegate()
        {
            armorySceneManager.ShowShopTab();
        };
        Popup.ShowMessage("Oopps", "Not enough coins!", "Buy coins", "OK");
    }

    public void ShowCantBuyPopup()
    {
        // Cleared so a callback left by an earlier popup doesn't run.
        Popup.OnPositiveButtonClicked = null;
        Popup.ShowMessage("Oopps", "Can't buy this item", "OK", "Cancel");
    }

}
