/*
 * Switches the armory between its shop and customize tabs and keeps the coin label in step with
 * the currency manager. It subscribes in Start and unsubscribes in OnDestroy, so the singleton
 * never calls into a destroyed label.
 */
using UnityEngine;
using UnityEngine.UI;

public class ArmorySceneManager : MonoBehaviour
{
    public GameObject ShopPanel;
    public GameObject CustomizePanel;
    public TabButton ShopTabButton;
    public TabButton CustomizeTabButton;
    public Text TextCoins;

    private void Start()
    {
        VirtualCurrencyManager.Instance.OnCurrencyChanged += RefreshPlayerCoins;
        // Draws the current balance at once instead of waiting for the first change.
        RefreshPlayerCoins();
    }

    private void OnDestroy()
    {
        VirtualCurrencyManager.Instance.OnCurrencyChanged -= RefreshPlayerCoins;
    }

    public void ShowShopTab()
    {
        ShowTab(true);
    }

    public void ShowCustomizeTab()
    {
        ShowTab(false);
    }

    private void ShowTab(bool shop)
    {
        // Exactly one panel and its tab button are active at a time: true shows the shop pair and
        // false the customize pair.
        ShopPanel.SetActive(shop);
        ShopTabButton.SetActive(shop);
        CustomizePanel.SetActive(!shop);
        CustomizeTabButton.SetActive(!shop);
    }

    public void RefreshPlayerCoins()
    {
        TextCoins.text = VirtualCurrencyManager.Instance.TotalCurrency.ToString();
    }
}
