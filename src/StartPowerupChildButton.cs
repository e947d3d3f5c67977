/*
 * A powerup button whose Image sits on the same object. When used, it applies the powerup to the
 * tagged Player and charges the price. It then hides itself and reports to its parent
 * StartPowerupButton.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class StartPowerupChildButton : MonoBehaviour
{
    private Powerup powerup;
    private Image icon;
    [HideInInspector]
    public StartPowerupButton ParentButton;
    private int price;
    public int Price { get { return price; } }

    public Powerup Powerup { get { return powerup; } }
    // Use this for initialization
    void Awake ()
    {
        icon = GetComponent<Image>();
    }
	
	// Update is called once per frame
	void Update () {
	
	}

    public void SetPowerup(Powerup pu, int price)
    {
        this.powerup = pu;
        this.price = price;
        icon.sprite = pu.GetComponent<SpriteRenderer>().sprite;
    }

    public void ConsumePowerup()
    {
        // Assumes an object tagged "Player" with a Player component exists.
        Player player = GameObject.FindGameObjectWithTag("Player").GetComponent<Player>();
        if (!player.CanPlay)
        {
            return;
        }
        player.ConsumeStartPowerup(powerup);
        VirtualCurrencyManager.Instance.AddVirtualCurrency(-price, true);
        // The button is hidden rather than destroyed, so the parent can still use the reference it
        // gets next.
        gameObject.SetActive(false);
        ParentButton.ChildPowerupConsumed(this);
    }
}
