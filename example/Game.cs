/*
 * Drives the fight scene frame by frame as a player would and prints what appears on screen.
 * PlayFight loops in 0.02-second steps. On each step it dismisses any tutorial, sets steering and
 * fire input through Steer, runs the optional EachFrame hook and advances one engine frame. It
 * stops as soon as SceneManager.LoadCount changes; otherwise Watch prints newly shown texts and
 * popups and taps a popup button. The shown set persists across steps so that each appearance is
 * printed once, and adTaken limits the ad offer to one tap per Game.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The host's part at play: runs the frames, plays the player as a person would (steers toward the
/// opponent's height, fires, taps a start powerup, taps the popups' buttons) and prints what the player sees.
/// </summary>
public class Game
{
    public readonly SceneBuilder Scene;
    public Action<string> Print = Console.WriteLine;
    /// <summary>
    /// Optional hook run before each engine frame; Program sets it to a RemoteDevice's Frame in
    /// multiplayer mode.
    /// </summary>
    public Action EachFrame;
    /// <summary>
    /// When true, the first win or lose popup that shows a positive button gets that button tapped.
    /// Every later popup gets its negative button.
    /// </summary>
    public bool TakeAdOffer = true;
    public bool TapStartPowerup = true;

    /// <summary>
    /// Objects currently counted as on screen. Seen adds an object the first step it is active and
    /// drops it once it goes inactive, so a popup shown twice is reported twice.
    /// </summary>
    private readonly HashSet<GameObject> shown = new HashSet<GameObject>();
    private bool adTaken;

    public Game(SceneBuilder scene)
    {
        Scene = scene;
    }

    /// <summary>Plays the fight scene until the game loads another scene, and returns that scene's name (null if time runs out).</summary>
    public string PlayFight(float maxSeconds = 600)
    {
        // Comparing load counts rather than scene names means a reload of the same scene also ends
        // the loop.
        int loads = SceneManager.LoadCount;
        // t only counts steps; the default 600 seconds gives about 30000 steps before null is
        // returned.
        for (float t = 0; t < maxSeconds; t += 0.02f)
        {
            Tutorial tutorial = UnityEngine.Object.FindObjectsOfType<Tutorial>().FirstOrDefault();
            if (tutorial != null)
            {
                Print("Tutorial: tapping Got it");
                tutorial.GotIt();
            }
            Steer();
            if (EachFrame != null)
            {
                EachFrame();
            }
            Engine.Frame();
            // On the step that loads a scene, Watch is skipped and the new scene's name is
            // returned.
            if (SceneManager.LoadCount != loads)
            {
                Print("Coins: " + VirtualCurrencyManager.Instance.TotalCurrency);
                Print("Scene loaded: " + SceneManager.GetActiveScene().name);
                return SceneManager.GetActiveScene().name;
            }
            Watch();
        }
        return null;
    }

    private void Steer()
    {
        Player player = Scene.GameManager.Player;
        var opponent = Scene.OpponentManager.CurrentOpponent as MonoBehaviour;
        // The vertical axis is reset to 0 every step, so input stops whenever the early return
        // below is taken. Without a player, the axis named "Vertical" is reset.
        Input.SetAxis(player == null ? "Vertical" : player.VerticalAxisName, 0);
        if (player == null || !player.CanPlay || opponent == null || !opponent.gameObject.activeInHierarchy)
        {
            return;
        }
        var body = player.GetComponent<Rigidbody2D>();
        float dy = opponent.transform.position.y - player.transform.position.y;
        // Target acceleration: it cancels gravity (-gravity.y times gravityScale), pulls toward
        // the opponent's height with gain 6 and damps vertical speed with gain 4. Example: gravity
        // -9.81, scale 0.5, dy 2 and speed 1 give 4.905 + 12 - 4 = 12.905.
        float accel = -Physics2D.gravity.y * body.gravityScale + 6f * dy - 4f * body.velocity.y;
        // The axis value is accel divided by VerticalForce and is not clamped here.
        Input.SetAxis(player.VerticalAxisName, accel / player.VerticalForce);
        // Fires only when the player is within 0.6 units of the opponent's height.
        if (Math.Abs(dy) < 0.6f)
        {
            Input.PressButton(player.FireButtonName);
        }
        // Taps the first start-powerup button found, on every step one exists, unless
        // TapStartPowerup is false.
        StartPowerupButtonNew startPowerup = UnityEngine.Object.FindObjectsOfType<StartPowerupButtonNew>().FirstOrDefault();
        if (TapStartPowerup && startPowerup != null)
        {
            Print("Tapping the start powerup " + startPowerup.Powerup.name + " (" + startPowerup.Price + " coins)");
            startPowerup.ConsumePowerup();
        }
    }

    private void Watch()
    {
        // Each direct child of PanelFightStarting must carry a Text; a child without one gives
        // null and the Seen call throws.
        foreach (Text text in Scene.Canvas.FindChild("PanelFightStarting").Cast<Transform>().Select(t => t.GetComponent<Text>()))
        {
            if (Seen(text.gameObject))
            {
                Print(text.text);
            }
        }
        // Popups are checked in Scene.Popups order. A newly shown popup is printed and answered in
        // the same step.
        foreach (PopupMessage popup in Scene.Popups)
        {
            if (Seen(popup.gameObject))
            {
                Print("Popup [" + popup.TextTitle.text + "] " + popup.TextMessage.text + Label(popup.ButtonPositive) + Label(popup.ButtonNegative));
                Click(popup);
            }
        }
    }

    private bool Seen(GameObject go)
    {
        // Returns true only on the first step an object is active in the hierarchy; going inactive
        // resets that.
        if (!go.activeInHierarchy)
        {
            shown.Remove(go);
            return false;
        }
        return shown.Add(go);
    }

    private static string Label(Button button)
    {
        // Reads the label from the button's child named Text; a hidden button adds an empty
        // string.
        return button.gameObject.activeSelf ? " (" + button.transform.FindChild("Text").GetComponent<Text>().text + ")" : string.Empty;
    }

    private void Click(PopupMessage popup)
    {
        // Only the win and lose popups count as the ad offer.
        bool offer = popup == Scene.GameManager.PopupWin || popup == Scene.GameManager.PopupLose;
        if (offer && TakeAdOffer && !adTaken && popup.ButtonPositive.gameObject.activeSelf)
        {
            adTaken = true;
            Print("Tapping" + Label(popup.ButtonPositive));
            popup.PositiveButtonClick();
        }
        else if (popup.ButtonNegative.gameObject.activeSelf)
        {
            Print("Tapping" + Label(popup.ButtonNegative));
            popup.NegativeButtonClick();
        }
    }
}
