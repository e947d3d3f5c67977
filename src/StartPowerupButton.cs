/*
 * Holds the powerups given to AddPowerup, either as child buttons in a panel or, in single mode,
 * as one icon with a stored price. Toggle either animates the panel open or closed, or hands
 * Powerups[0] to the tagged Player, charges the price and hides itself.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class StartPowerupButton : MonoBehaviour {

	public StartPowerupChildButton ChildButtonPrefab;
	public Image panelChilds;

	private Animator animator;
	private bool isOpened = false;

	public Image Icon;

	private bool hasOnlyOnePowerup;
	private int price;

	[HideInInspector]
	List<Powerup> Powerups = new List<Powerup> ();
	List<StartPowerupChildButton> childButtons = new List<StartPowerupChildButton> ();

	public float ChildMargin = 40f;

	// Use this for initialization
	void Start () {
		animator = GetComponent<Animator> ();
	}

	// Update is called once per frame
	void Update () {
	}

	public void Clear()
	{
		foreach (var cb in childButtons) {
			Destroy (cb.gameObject);
		}

		childButtons.Clear ();
		Powerups.Clear ();
	}

	public void AddPowerup(Powerup pu, int price, bool onlyPowerupPlayerSelected)
	{
		Powerups.Add(pu);
		// Each call overwrites the flag, so the last call decides the mode.
		hasOnlyOnePowerup = onlyPowerupPlayerSelected;
		if (!onlyPowerupPlayerSelected) {
			AddButtonForPowerup (pu, price);
		} else {
			Icon.gameObject.SetActive (true);
			Icon.sprite = pu.GetComponent<SpriteRenderer>().sprite;
			this.price = price;
		}
	}

	private void AddButtonForPowerup(Powerup pu, int price)
	{
		StartPowerupChildButton child = Instantiate (ChildButtonPrefab, Vector2.zero, Quaternion.identity);
		child.SetPowerup (pu, price);
		child.ParentButton = this;
		child.transform.SetParent (panelChilds.transform, false);
		childButtons.Add (child);
	}

	public void ChildPowerupConsumed(StartPowerupChildButton child)
	{
		// Runs before the flag changes, so it takes the panel branch and flips the open state.
		Toggle ();
		childButtons.Remove (child);
		Powerups.Remove (child.Powerup);
		// With one child left, its sprite and price move to the icon and later taps use single
		// mode.
		if (childButtons.Count == 1) {
			Icon.gameObject.SetActive (true);
			Icon.sprite = childButtons [0].Powerup.GetComponent<SpriteRenderer> ().sprite;
			price = childButtons [0].Price;
			hasOnlyOnePowerup = true;
		}
	}

	public void Toggle()
	{
		if (hasOnlyOnePowerup) {
			Player player = GameObject.FindGameObjectWithTag ("Player").GetComponent<Player> ();
			// When the player cannot play, nothing is charged and the button stays visible.
			if (!player.CanPlay)
				return;
			
			player.ConsumeStartPowerup (Powerups [0]);
			// The negated price deducts currency.
			VirtualCurrencyManager.Instance.AddVirtualCurrency (-price, true);

			this.gameObject.SetActive (false);
		} else {
			animator.SetTrigger (isOpened ? "close" : "open");
			isOpened = !isOpened;
		}
	}
}
