/*
 * Shop buttons that credit coins directly, with no store transaction. Each one grants four times
 * the amount in its name and then refreshes the player's coin display.
 */
using UnityEngine;

public class ShopManager : MonoBehaviour
{
    public ArmorySceneManager armorySceneManager;

	// Use this for initialization
	void Start ()
    {
	
	}
	
	// Update is called once per frame
	void Update ()
    {
	
	}

    public void Buy2000Coins()
    {
        // 2000 * 4 credits 8000 coins.
        VirtualCurrencyManager.Instance.AddVirtualCurrency(2000 * 4, true);
        armorySceneManager.RefreshPlayerCoins();
    }

    public void Buy5000Coins()
    {
        VirtualCurrencyManager.Instance.AddVirtualCurrency(5000 * 4, true);
        armorySceneManager.RefreshPlayerCoins();
    }

    public void Buy10000Coins()
    {
        VirtualCurrencyManager.Instance.AddVirtualCurrency(10000 * 4, true);
        armorySceneManager.RefreshPlayerCoins();
    }

    public void Buy50000Coins()
    {
        VirtualCurrencyManager.Instance.AddVirtualCurrency(50000 * 4, true);
        armorySceneManager.RefreshPlayerCoins();
    }
}
