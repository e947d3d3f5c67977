/*
 * Drone shop tab in which each DroneBuyInfo links a drone name to its buy button and price. Buying
 * checks the balance, then adds the drone to Armory, which charges and saves. It then hides the
 * buttons of owned drones, refreshes the upgrade tab and shows a popup offering to go there.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public class DroneBuyManager : MonoBehaviour
{
    public PopupMessage Popup;
    public ArmorySceneManager armorySceneManager;
    public CustomizeManager customizeManager;

    /// <summary>
    /// Serializable so the DroneBuyInfos array can be edited in the Inspector.
    /// </summary>
    [System.Serializable]
    public class DroneBuyInfo
    {
        public DroneNames DroneName;
        public Button BuyButton;
        public int Price;
    }

    public DroneBuyInfo[] DroneBuyInfos;

    public AudioSource AudioSource;
    public AudioClip DroneAcquiredSound;

    void Start()
    {
        RefreshUI();
    }

    // Update is called once per frame
    void Update()
    {

    }

    private void RefreshUI()
    {
        foreach (var dr in DroneBuyInfos)
        {
            // A button shows only while its drone is not owned.
            dr.BuyButton.gameObject.SetActive(!Armory.Instance.HasThisDrone(dr.DroneName));
        }
    }

    /// <summary>
    /// String form for UI button events; the name must be a DroneNames member and have an entry in
    /// DroneBuyInfos that supplies the price.
    /// </summary>
    public void BuyDrone(string droneName)
    {
        DroneNames dname = (DroneNames)System.Enum.Parse(typeof(DroneNames), droneName);
        BuyDrone(DroneBuyInfos.Where(d => d.DroneName == dname).FirstOrDefault().Price, dname);
    }

    private void BuyDrone(int price, DroneNames droneName)
    {
        if (VirtualCurrencyManager.Instance.CanBuyThisItem(price))
        {
            Armory.Instance.AddDroneToArmory(droneName, price);
            RefreshUI();
            // Upgrade panels refresh so the new drone can be upgraded at once.
            customizeManager.RefreshUI();

            ShowBoughtPopup();
        }
        else
        {
            ShowNotEnoughCoinsPopup();
        }
    }

    public void ShowNotEnoughCoinsPopup()
    {
        Popup.OnPositiveButtonClicked = delegate()
        {
            armorySceneManager.ShowShopTab();
        };
        Popup.ShowMessage("Oopps", "Not enough coins!", "Buy coins", "OK");
    }

    public void ShowCantBuyPopup()
    {
        Popup.OnPositiveButtonClicked = null;
        Popup.ShowMessage("Oopps", "Can't buy this item", "OK", "Cancel");
    }

    private void ShowBoughtPopup()
    {
        AudioSource.PlayOneShot(DroneAcquiredSound);

        Popup.OnPositiveButtonClicked = delegate()
        {
            // "Let's do it" jumps to the upgrade tab.
            armorySceneManager.ShowCustomizeTab();
        };
        Popup.ShowMessage("New drone acquired", "You can upgrade new drone", "Let's do it", "Not now");
    }

}
