/*
 * Draws a row of ActiveItems active icons followed by inactive ones up to TotalItems, rebuilding
 * every icon each time Refresh is called.
 */
using UnityEngine;
using UnityEngine.UI;

public class ArmoryProgressbar : MonoBehaviour
{
    public Image ActiveImage;
    public Image InactiveImage;

    public int TotalItems = 5;
    public int ActiveItems = 3;
    public float XPadding = 25f;

	// Use this for initialization
	void Start ()
    {
	
	}
	
	// Update is called once per frame
	void Update ()
    {
	
	}

    public void Refresh()
    {
        // remove old children
        foreach (Transform t in transform)
        {
            // Unity destroys these at the end of the frame, so the old icons remain until then.
            Destroy(t.gameObject);
        }

        for (int item = 0; item < ActiveItems; item++)
        {
            Image img = Instantiate(ActiveImage);
            img.transform.parent = transform;
            img.rectTransform.anchoredPosition = new Vector2(item * XPadding, 0);
        }

        for (int item = 0; item < TotalItems - ActiveItems; item++)
        {
            Image img = Instantiate(InactiveImage);
            img.transform.parent = transform;
            // Inactive icons continue after the active ones; with TotalItems 5, ActiveItems 3 and
            // XPadding 25, actives sit at x 0, 25, 50 and inactives at 75, 100.
            img.rectTransform.anchoredPosition = new Vector2((item+ActiveItems) * XPadding, 0);
        }
    }

  
}
