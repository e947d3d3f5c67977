/*
 * Creates powerup buttons from a prefab and keeps them in a list. It moves its own anchored
 * position 120 units left for each active button. It passes a child's consumption on through
 * OnPowerupConsumed.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class StartPowerupPanel : MonoBehaviour
{
    private List<StartPowerupButtonNew> PowerupButtons = new List<StartPowerupButtonNew>(); 

    public StartPowerupButtonNew ButtonPrefab;
    public CustomEvents.VoidDelegate OnPowerupConsumed;

    private float width;
    private RectTransform rectTransform;
    
    public int ActivePowerupsCount { get { return PowerupButtons.Count; } }
	// Use this for initialization
	void Awake ()
	{
	    rectTransform = GetComponent<RectTransform>();
	    // Starting x of 210 is the position with no buttons.
	    rectTransform.anchoredPosition = new Vector2(210, 60);
    }
	
	// Update is called once per frame
	void Update () {
	
	}

    public void AddPowerup(Powerup pu, int price)
    {
        StartPowerupButtonNew article = Instantiate(ButtonPrefab, Vector2.zero, Quaternion.identity);
        article.SetPowerup(pu, price);
        article.ParentPanel = this;
        // Passing false keeps the prefab's local layout instead of its world position.
        article.transform.SetParent(transform, false);

        PowerupButtons.Add(article);
        // One button gives x = 90, three buttons give x = -150.
        rectTransform.anchoredPosition = new Vector2(210 - (120)*PowerupButtons.Count, 60);
    }

    public void ChildPowerupConsumed(StartPowerupButtonNew powerupButton)
    {
        if (OnPowerupConsumed != null)
        {
            // Fired before removal, so a handler still counts the consumed button in
            // ActivePowerupsCount.
            OnPowerupConsumed();
        }
        PowerupButtons.Remove(powerupButton);
        
        rectTransform.anchoredPosition = new Vector2(210 - (120) * PowerupButtons.Count, 60);
    }

    public void Clear()
    {
        foreach (var btn in PowerupButtons)
        {
            Destroy(btn.gameObject);
        }
        // Clear does not move the panel back to its start position.
        PowerupButtons.Clear();
    }
}
