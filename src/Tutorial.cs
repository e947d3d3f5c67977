using UnityEngine;

public class Tutorial : MonoBehaviour {

    public delegate void GotItDelegate();

    public GotItDelegate OnGotIt;

	// Use this for initialization
	void Start () 
    {
	
	}
	
	// Update is called once per frame
	void Update () 
    {
	
	}

    public void GotIt()
    {
        PlayerPrefs.SetInt("TutorialRead", 1);
        if (OnGotIt != null)
        {
            OnGotIt();
        }
        Destroy(gameObject);
    }
}
