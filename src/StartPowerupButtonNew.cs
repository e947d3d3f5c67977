/*
 * A start-of-game powerup button that shows the powerup's sprite. When used, it finds the object
 * tagged "Player" and, if the player can play, applies the powerup. It then takes the price off
 * the coin balance, tells its parent panel and destroys itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class StartPowerupButtonNew : MonoBehaviour
{
    private Powerup powerup;
    private Image icon;
    [HideInInspector]
    public StartPowerupPanel ParentPanel;
    private int price;
    public int Price { get { return price; } }

    public Powerup Powerup { get { return powerup; } }
    // Use this for initialization
    void Awake ()
    {
        // Needs a child named "Icon" with an Image. This runs in Awake so the icon exists before
        // SetPowerup is called.
        icon = transform.FindChild("Icon").GetComponent<Image>();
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
        GameObject p = GameObject.FindGameObjectWithTag("Player");
        if (p == null)
        {
            return;
        }
        Player player = p.GetComponent<Player>();
        if (!player.CanPlay)
        {
            return;
        }
        player.ConsumeStartPowerup(powerup);
        // A negative amount subtracts the price. No balance check is made here.
        VirtualCurrencyManager.Instance.AddVirtualCurrency(-price, true);

        // The panel is told before Destroy, which Unity carries out at the end of the frame, so
        // the panel can still read this button.
        ParentPanel.ChildPowerupConsumed(this);
        Destroy(gameObject);
    }
}
