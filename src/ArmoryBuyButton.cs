/*
 * Upgrade button for one stat of one drone: TryBuy raises the stat by one, saves it through the
 * drone's setter, charges Price and recomputes the price shown on the button. The price grows with
 * how far the owned stat is above its default, starting from the Price set before Start.
 */
using UnityEngine;
using System.Linq;
using UnityEngine.UI;

public class ArmoryBuyButton : MonoBehaviour
{
    public int Price;
    public float PriceFactor;

    public DroneNames DroneName;
    public string ItemName;

    public CustomizeManager customizeManagerObj;
    public ArmoryCustomizePanel customizePanel;

    private int initialPrice;

    // Use this for initialization
    void Start()
    {
        // Keeps the configured price as the base for later recalculations, because RefreshText
        // overwrites Price.
        initialPrice = Price;
        RefreshText();
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void TryBuy()
    {
        DroneArmoryInfo d = Armory.Instance.Drones.Where(tmp => tmp.DroneName == DroneName).FirstOrDefault();

        // The drone isn't owned, so there is nothing to upgrade.
        if (d == null)
        {
            customizeManagerObj.ShowCantBuyPopup();
        }
        else
        {
            if (VirtualCurrencyManager.Instance.CanBuyThisItem(Price))
            {
                if (d != null)
                {
                    // ItemName must match one of these three strings exactly.
                    if (ItemName == "Speed")
                        d.SetSpeed(d.Speed + 1, true);
                    else if (ItemName == "FireRate")
                        d.SetFireRate(d.FireRate + 1, true);
                    else if (ItemName == "Strength")
                        d.SetStrength(d.Strength + 1, true);

                    VirtualCurrencyManager.Instance.AddVirtualCurrency(-Price, true);
                    RefreshText();

                    customizePanel.Upgraded();
                }
                else
                {
                    customizeManagerObj.ShowCantBuyPopup();
                }
            }
            else
            {
                customizeManagerObj.ShowNotEnoughCoinsPopup();
            }
        }
    }

    private void RefreshText()
    {
        DroneArmoryInfo da = Armory.Instance.Defaults.Where(d => d.DroneName == DroneName).FirstOrDefault();
        DroneArmoryInfo dprop = Armory.Instance.Drones.Where(d => d.DroneName == DroneName).FirstOrDefault();

        if (dprop != null && da != null)
        {
            int delta = 0;

            if (ItemName == "Speed")
                delta = dprop.Speed - da.Speed;
            else if (ItemName == "FireRate")
                delta = dprop.FireRate - da.FireRate;
            else if (ItemName == "Strength")
                delta = dprop.Strength - da.Strength;

            if (delta > 0)
            {
                // With initialPrice 100, PriceFactor 1.5 and the stat two above default, Price
                // becomes (int)(100 * 1.5 * 2) = 300; at delta 0 Price keeps its current value.
                Price = (int)(initialPrice * PriceFactor * delta);
            }

            // Expects a child named "Text" holding a UI Text.
            transform.FindChild("Text").GetComponent<Text>().text = Price.ToString();
        }

    }
}
