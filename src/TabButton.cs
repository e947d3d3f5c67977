/*
 * Switches the button image between its active and inactive sprites. If the sprite for the current
 * state is not set, the image is made transparent instead of showing an empty white box.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class TabButton : MonoBehaviour
{

    public Sprite InactiveBackground;
    public Sprite ActiveBackground;

    private Image thisImage;

	// Use this for initialization
	void Awake ()
	{
	    thisImage = GetComponent<Image>();
	    // Every tab starts inactive.
	    SetActive(false);
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void SetActive(bool value)
    {
        thisImage.sprite = value? ActiveBackground : InactiveBackground;
        // && binds tighter than ||, so this reads as a missing inactive sprite while inactive, or
        // a missing active sprite while active.
        if (InactiveBackground == null && !value || ActiveBackground == null && value)
        {
            thisImage.color = Color.clear;
        }
        else
        {
            thisImage.color = Color.white;
        }
    }
}
