/*
 * A modal popup shown over a dark backdrop. ShowMessage fills in the title, the message and the
 * button labels, turns on the popup and the backdrop, and plays a sound. Clicking either button
 * hides both and then runs the matching callback. HideMessage closes the popup without running any
 * callback. To react to the player's choice, set OnPositiveButtonClicked or
 * OnNegativeButtonClicked before showing the popup.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupMessage : MonoBehaviour
{
    public Image DarkBackImage;
    public Text TextTitle;
    public Text TextMessage;
    public Button ButtonPositive;
    public Button ButtonNegative;

    public delegate void ButtonClickedDelegate();
    public ButtonClickedDelegate OnPositiveButtonClicked;
    public ButtonClickedDelegate OnNegativeButtonClicked;

    public AudioClip PopupSound;
    AudioSource audioSource;

    // Use this for initialization
    void Start()
    {
        // This stays null when the object has no AudioSource, and ShowMessage then plays no sound.
        audioSource = GetComponent<AudioSource>();
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void ShowMessage(string title, string message, string positiveButtonText = "OK", string negativeButtonText = "Cancel")
    {        
        if(title != null)
        {
            TextTitle.text = title;
        }

        if(message != null)
        {
            // Every occurrence of the marker NL becomes a line break, so "SavedNLWell done" shows
            // on two lines.
            TextMessage.text = message.Replace("NL", "\r\n");
        }

        if(ButtonPositive != null)
        {
            ButtonPositive.transform.FindChild("Text").GetComponent<Text>().text = positiveButtonText;
            // An empty or null label hides the button, so passing "" as the negative text leaves
            // only the OK button.
            ButtonPositive.gameObject.SetActive(!string.IsNullOrEmpty(positiveButtonText));
        }
        if (ButtonNegative != null)
        {
            ButtonNegative.transform.FindChild("Text").GetComponent<Text>().text = negativeButtonText;
            ButtonNegative.gameObject.SetActive(!string.IsNullOrEmpty(negativeButtonText));
        }

        gameObject.SetActive(true);
        DarkBackImage.gameObject.SetActive(true);
        if (audioSource != null) audioSource.PlayOneShot(PopupSound);
    }

    public void ShowPopupWithDefaultTexts()
    {
        gameObject.SetActive(true);
        DarkBackImage.gameObject.SetActive(true);
    }

    public void NegativeButtonClick()
    {
        gameObject.SetActive(false);
        DarkBackImage.gameObject.SetActive(false);

        if(OnNegativeButtonClicked != null)
            OnNegativeButtonClicked();
    }

    public void PositiveButtonClick()
    {
        gameObject.SetActive(false);
        DarkBackImage.gameObject.SetActive(false);

        // The popup is hidden before the callback runs, so the callback can reopen it with
        // ShowMessage without it being closed again.
        if(OnPositiveButtonClicked != null)
            OnPositiveButtonClicked();
    }

    public void HideMessage()
    {
        DarkBackImage.gameObject.SetActive(false);
        gameObject.SetActive(false);
    }
}
