/*
 * Builds the armory screen's objects and runs one scripted session on it, printing what a player
 * would see. Play first constructs a SceneBuilder, whose constructor registers the scene list, and
 * then calls Build. Build hands a single popup to the customize manager, the drone buy manager and
 * the purchaser, and the two managers also share one AudioSource. It creates one customize panel
 * per value of SceneBuilder.AllDrones and pairs each drone with a buy button and a price by
 * position. UpgradeButton and AnswerPopup read the fields Build fills, so they only work after
 * Build has run.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The armory screen as its scene file holds it (the customize and shop tabs, a buy button for each drone not
/// owned, a customize panel with three upgrade buttons for each drone, the shop's four offers and a popup),
/// and a player on it.
/// </summary>
public class ArmoryScene
{
    /// <summary>
    /// Prices by position: entry i belongs to the i-th value of SceneBuilder.AllDrones (enum
    /// declaration order). The array needs at least as many entries as DroneNames has values, or
    /// Build throws IndexOutOfRangeException when ToArray forces the pricing Select.
    /// </summary>
    public static readonly int[] DronePrices = { 0, 200, 1500, 4000, 10000, 900000 };

    /// <summary>
    /// Sink for every printed line; replace it to capture the session's text instead of writing it
    /// to the console.
    /// </summary>
    public Action<string> Print = Console.WriteLine;
    /// <summary>
    /// These fields are set by Build and stay null until it runs; UpgradeButton, AnswerPopup and
    /// Play all read them.
    /// </summary>
    public ArmorySceneManager Manager;
    public DroneBuyManager DroneBuyManager;
    public CustomizeManager CustomizeManager;
    public Purchaser Purchaser;
    public PopupMessage Popup;

    public void Build()
    {
        // The scene name is the same constant the SceneBuilder constructor adds to the build list.
        Engine.Build(SceneBuilder.ArmoryScene, () =>
        {
            Transform canvas = SceneBuilder.Obj("Canvas").AddComponent<RectTransform>();
            // One popup serves the whole screen. It starts with an empty title and message and
            // with both buttons labelled, and its dark backdrop starts inactive.
            Popup = SceneBuilder.Popup("Popup", canvas, SceneBuilder.Ui<Image>("DarkBack", canvas, false), string.Empty, string.Empty, "OK", "Cancel");
            Manager = SceneBuilder.Obj("ArmorySceneManager").AddComponent<ArmorySceneManager>();
            Manager.TextCoins = SceneBuilder.Ui<Text>("TextCoins", canvas);
            Manager.ShopTabButton = SceneBuilder.Ui<TabButton>("ShopTab", canvas);
            Manager.CustomizeTabButton = SceneBuilder.Ui<TabButton>("CustomizeTab", canvas);
            // Each tab gets its own pair of sprites, which differ only by name.
            foreach (TabButton tab in new[] { Manager.ShopTabButton, Manager.CustomizeTabButton })
            {
                tab.ActiveBackground = new Sprite { name = "TabActive" };
                tab.InactiveBackground = new Sprite { name = "TabInactive" };
            }
            // The shop panel starts hidden and the customize panel shown; Play later prints
            // ShopPanel.activeSelf to report which is open.
            Manager.ShopPanel = SceneBuilder.Ui<RectTransform>("ShopPanel", canvas, false).gameObject;
            Manager.CustomizePanel = SceneBuilder.Ui<RectTransform>("CustomizePanel", canvas).gameObject;

            // Both managers are components on the ArmorySceneManager's own GameObject.
            CustomizeManager = Manager.gameObject.AddComponent<CustomizeManager>();
            CustomizeManager.armorySceneManager = Manager;
            CustomizeManager.Popup = Popup;
            // DroneBuyManager is given this same AudioSource below, so the two managers play
            // through one source.
            CustomizeManager.AudioSource = Manager.gameObject.AddComponent<AudioSource>();
            // CustomizePanel reads the CustomizeManager field, so this line must stay after that
            // field is assigned; otherwise every panel and upgrade button would receive null.
            // Panels follow AllDrones order.
            CustomizeManager.CustomizePanels = SceneBuilder.AllDrones.Select(d => CustomizePanel(d, Manager.CustomizePanel.transform)).ToArray();

            DroneBuyManager = Manager.gameObject.AddComponent<DroneBuyManager>();
            DroneBuyManager.armorySceneManager = Manager;
            DroneBuyManager.customizeManager = CustomizeManager;
            DroneBuyManager.Popup = Popup;
            DroneBuyManager.AudioSource = CustomizeManager.AudioSource;
            // Select's index pairs each drone with DronePrices[i], so the second drone in
            // AllDrones costs 200. The buy buttons are children of the customize panel.
            DroneBuyManager.DroneBuyInfos = SceneBuilder.AllDrones.Select((d, i) => new DroneBuyManager.DroneBuyInfo
            {
                DroneName = d,
                Price = DronePrices[i],
                BuyButton = SceneBuilder.Ui<Button>("Buy" + d, Manager.CustomizePanel.transform)
            }).ToArray();

            // The purchaser sits under the shop panel and gets its own AudioSource, separate from
            // the managers' shared one.
            Purchaser = SceneBuilder.Ui<Purchaser>("Purchaser", Manager.ShopPanel.transform);
            Purchaser.Popup = Popup;
            Purchaser.AudioSource = Purchaser.gameObject.AddComponent<AudioSource>();
        });
    }

    /// <summary>
    /// The three upgrade rows are Speed, FireRate and Strength. Each row name feeds both the
    /// progress bar's object name and the upgrade button's object name.
    /// </summary>
    private ArmoryCustomizePanel CustomizePanel(DroneNames drone, Transform parent)
    {
        ArmoryCustomizePanel panel = SceneBuilder.Ui<ArmoryCustomizePanel>("Customize" + drone, parent);
        panel.DroneName = drone;
        panel.CustomizeManager = CustomizeManager;
        panel.SpeedProgressbar = Progressbar(panel, "Speed");
        panel.FireRateProgressbar = Progressbar(panel, "FireRate");
        panel.StrengthProgressbar = Progressbar(panel, "Strength");
        return panel;
    }

    /// <summary>
    /// Builds the bar and, as its sibling under the panel, the button named "Upgrade" + item that
    /// UpgradeButton looks up later. Only the bar is returned; the button is reached through the
    /// panel's children.
    /// </summary>
    private ArmoryProgressbar Progressbar(ArmoryCustomizePanel panel, string item)
    {
        ArmoryProgressbar bar = SceneBuilder.Ui<ArmoryProgressbar>(item + "Progressbar", panel.transform);
        // The active and inactive item images come from separate prefabs, not from children of the
        // bar.
        bar.ActiveImage = SceneBuilder.Prefab("ActiveItem").AddComponent<Image>();
        bar.InactiveImage = SceneBuilder.Prefab("InactiveItem").AddComponent<Image>();
        ArmoryBuyButton button = SceneBuilder.Ui<ArmoryBuyButton>("Upgrade" + item, panel.transform);
        SceneBuilder.Ui<Text>("Text", button.transform);
        button.DroneName = panel.DroneName;
        button.ItemName = item;
        // Every upgrade starts at 100 coins with a PriceFactor of 1.5.
        button.Price = 100;
        button.PriceFactor = 1.5f;
        // This reads the field, so Progressbar, like CustomizePanel, must only run after Build has
        // set CustomizeManager.
        button.customizeManagerObj = CustomizeManager;
        button.customizePanel = panel;
        return bar;
    }

    public ArmoryBuyButton UpgradeButton(DroneNames drone, string item)
    {
        // Finds the drone's panel by DroneName, then the panel's direct child "Upgrade" + item.
        // First throws InvalidOperationException when no panel matches. A wrong item name makes
        // FindChild return null and the GetComponent call throw.
        return CustomizeManager.CustomizePanels.First(p => p.DroneName == drone).transform.FindChild("Upgrade" + item).GetComponent<ArmoryBuyButton>();
    }

    /// <summary>Taps the popup's positive button if it shows one, else its negative one, after printing it.</summary>
    public void AnswerPopup(bool positive)
    {
        // Runs a frame before reading the popup. When the popup is inactive, it returns with
        // nothing tapped and no second frame.
        Engine.Frame();
        if (!Popup.gameObject.activeSelf)
        {
            return;
        }
        Print("Popup [" + Popup.TextTitle.text + "] " + Popup.TextMessage.text);
        // A positive answer falls back to the negative button when the positive one is hidden.
        if (positive && Popup.ButtonPositive.gameObject.activeSelf)
        {
            Popup.PositiveButtonClick();
        }
        else
        {
            Popup.NegativeButtonClick();
        }
        // The closing frame comes after the tap, so Play's next step reads coins and panels one
        // frame later.
        Engine.Frame();
    }

    /// <summary>Buys a drone, upgrades its speed, tries a drone it can't afford, opens the shop and tries to buy coins.</summary>
    public void Play()
    {
        // Only the constructor's side effects are wanted: the scene list and the prefabs. The
        // instance itself is not kept.
        new SceneBuilder();
        Build();
        Engine.Frame();
        Manager.ShowCustomizeTab();
        Print("Coins: " + Manager.TextCoins.text);
        // Picks the first drone whose buy button is active. When every buy button is hidden, drone
        // is null and the buy-and-upgrade block is skipped.
        DroneBuyManager.DroneBuyInfo drone = DroneBuyManager.DroneBuyInfos.FirstOrDefault(d => d.BuyButton.gameObject.activeSelf);
        if (drone != null)
        {
            Print("Buying " + drone.DroneName + " for " + drone.Price);
            // BuyDrone takes the enum value's name as a string. The popup that follows is
            // accepted.
            DroneBuyManager.BuyDrone(drone.DroneName.ToString());
            AnswerPopup(true);
            ArmoryBuyButton speed = UpgradeButton(drone.DroneName, "Speed");
            Print("Upgrading its speed for " + speed.Price);
            speed.TryBuy();
            // The upgrade attempt's popup, if one shows, is answered with its negative button.
            AnswerPopup(false);
            Print("Coins: " + Manager.TextCoins.text);
        }
        // The last drone has the last and largest DronePrices entry (900000). Its popup is
        // answered positively.
        DroneBuyManager.DroneBuyInfo dear = DroneBuyManager.DroneBuyInfos.Last();
        Print("Buying " + dear.DroneName + " for " + dear.Price);
        DroneBuyManager.BuyDrone(dear.DroneName.ToString());
        AnswerPopup(true);
        // This reports the shop panel's state after that answer, then starts the 2000-coin
        // purchase, whose popup is declined.
        Print("Shop open: " + Manager.ShopPanel.activeSelf + ", buying 2000 coins");
        Purchaser.Buy2000Coins();
        AnswerPopup(false);
        Print("Coins: " + Manager.TextCoins.text);
    }
}
