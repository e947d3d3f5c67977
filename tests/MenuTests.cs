/*
 * Builds menu screens by hand in startScene under a bare canvas with one shared popup, then drives
 * their public methods and checks what shows. Build wraps each setup so every test gets that
 * popup, and runs one frame before the test acts. Label reads a button's Text child, or null when
 * the button is hidden. AssertPopup checks that the popup and its dark back are both up, with the
 * given title, message and button labels. The tests cover popups, the powerup selector, the
 * swipable panel, tab buttons, the rate-us prompt, saved match results and SelfDestroy timing.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static SceneBuilder;

/// <summary>The menu screens the example does not build, built here as their scenes hold them, with a popup on the canvas.</summary>
public class MenuTests : World
{
    private Transform canvas;
    private PopupMessage popup;
    private PowerupSelectorPanel panel;
    private SwipablePanel swipe;
    private int shownChanges;

    private void Build(Action build)
    {
        Engine.Build("startScene", () =>
        {
            canvas = Obj("Canvas").AddComponent<RectTransform>();
            // The popup is built with "Title", "Message", "OK" and "Cancel", which a later test
            // expects to stay when ShowMessage gets null.
            popup = SceneBuilder.Popup("Popup", canvas, Ui<Image>("DarkBack", canvas, false), "Title", "Message", "OK", "Cancel");
            build();
        });
        Engine.Frame();
    }

    private static string Label(Button button)
    {
        return button.gameObject.activeSelf ? button.transform.FindChild("Text").GetComponent<Text>().text : null;
    }

    private void AssertPopup(string title, string message, string positive, string negative)
    {
        Assert.True(popup.gameObject.activeSelf && popup.DarkBackImage.gameObject.activeSelf);
        Assert.Equal(new[] { title, message, positive, negative }, new[] { popup.TextTitle.text, popup.TextMessage.text, Label(popup.ButtonPositive), Label(popup.ButtonNegative) });
    }

    private void AssertLoadsArmoryOnPositive()
    {
        popup.PositiveButtonClick();
        Engine.Frame();
        Assert.Equal(SceneBuilder.ArmoryScene, SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void APopupShowsItsTextsAndRunsTheClickedCallbackOnceHidden()
    {
        Build(() => { });
        bool? shownInCallback = null;
        // Records whether the popup was still shown when the callback ran; the test expects it
        // already hidden.
        popup.OnPositiveButtonClicked = () => shownInCallback = popup.gameObject.activeSelf;
        // The NL in the message becomes a CRLF line break. The empty negative label hides that
        // button, so Label reads null.
        popup.ShowMessage("Saved", "SavedNLWell done", "Yes", "");

        AssertPopup("Saved", "Saved\r\nWell done", "Yes", null);
        popup.PositiveButtonClick();
        Assert.False(shownInCallback);
        Assert.False(popup.DarkBackImage.gameObject.activeSelf);
    }

    [Fact]
    public void APopupKeepsTextsItIsNotGivenAndOnlyAButtonRunsACallback()
    {
        Build(() => { });
        int negatives = 0;
        popup.OnNegativeButtonClicked = () => negatives++;
        // Null texts leave the built texts in place, and a null positive label hides that button.
        popup.ShowMessage(null, null, null, "Back");
        AssertPopup("Title", "Message", null, "Back");
        popup.HideMessage();
        // HideMessage does not run the callback. Showing the default texts and clicking the
        // negative button runs it once, and both the popup and its dark back end hidden.
        popup.ShowPopupWithDefaultTexts();
        popup.NegativeButtonClick();

        Assert.Equal(1, negatives);
        Assert.False(popup.gameObject.activeSelf || popup.DarkBackImage.gameObject.activeSelf);
    }

    private PowerupSelectorButton[] SelectorScene()
    {
        // Only GX512 may use the fourth powerup, so its button shows only while that drone is
        // chosen.
        Scene.StartPowerups[3].PowerupPrefab.SuitableDrones = new[] { DroneNames.GX512 };
        Build(() =>
        {
            panel = Ui<PowerupSelectorPanel>("PowerupSelectorPanel", canvas);
            panel.SelectedColor = new Color(0, 1, 0);
            panel.Popup = popup;
            // Four buttons priced 50, 60, 70 and 80, each tied to the start powerup and coin id at
            // the same index.
            panel.Buttons = new[] { 50, 60, 70, 80 }.Select((price, i) =>
            {
                PowerupSelectorButton button = Ui<PowerupSelectorButton>("Powerup" + i, panel.transform);
                button.SelectorPanel = panel;
                button.PowerupPrefab = Scene.StartPowerups[i].PowerupPrefab;
                button.PowerupInfoTitle = "Info" + i;
                button.PowerupInfoDescription = "About" + i;
                CoinInfo coin = button.gameObject.AddComponent<CoinInfo>();
                coin.Price = price;
                coin.Id = Scene.StartPowerups[i].Name;
                return button;
            }).ToArray();
        });
        return panel.Buttons;
    }

    [Fact]
    public void ThePowerupSelectorHandsOnAtMostMaxSelectPowerups()
    {
        PowerupSelectorButton[] buttons = SelectorScene();
        CoinInfo[] chosen = null;
        panel.OnPowerupSelectionDone += coins => chosen = coins;
        foreach (PowerupSelectorButton button in buttons.Take(3))
        {
            button.Toggle();
        }
        // The third toggle is refused, so that button keeps the not-selected colour and only 50
        // and 60 are handed on. The fourth button, limited to GX512, is hidden. Finishing the
        // selection spends no coins, which stay at 300.
        panel.SelectionDone();

        Assert.Equal(new[] { true, true, true, false }, buttons.Select(b => b.gameObject.activeSelf));
        Assert.Equal(new[] { 50, 60 }, chosen.Select(c => c.Price));
        Assert.Equal(new[] { panel.SelectedColor, panel.NotSelectedColor }, new[] { buttons[0], buttons[2] }.Select(b => b.GetComponent<Button>().colors.highlightedColor));
        Assert.Equal(300, Coins);
    }

    [Fact]
    public void AnUnselectedPowerupFreesItsPlaceAndUnSelectAllFreesAll()
    {
        PowerupSelectorButton[] buttons = SelectorScene();
        buttons[0].Toggle();
        buttons[1].Toggle();
        // Unselecting the first frees its place, so the third fits and gives 60 and 70. After
        // UnSelectAll, two new toggles give 50 and 60.
        buttons[0].Toggle();
        buttons[2].Toggle();
        Assert.Equal(new[] { 60, 70 }, panel.SelectedPowerupInfos.Select(c => c.Price));
        panel.UnSelectAll();
        buttons[0].Toggle();
        buttons[1].Toggle();
        Assert.Equal(new[] { 50, 60 }, panel.SelectedPowerupInfos.Select(c => c.Price));
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void APowerupButtonShowsOnlyForDronesThatCanUseIt(bool gxChosen)
    {
        // Only the true row chooses a drone, the player prefab renamed GX512; the false row leaves
        // no drone chosen.
        Match.PlayerDrone = gxChosen ? Scene.PlayerPrefab : null;
        Scene.PlayerPrefab.DroneName = DroneNames.GX512;
        PowerupSelectorButton button = SelectorScene()[3];
        Assert.Equal(gxChosen, button.gameObject.activeSelf);

        if (gxChosen)
        {
            button.Toggle();
        }
        // Switching drones flips the fourth button's visibility. In the true row its selection is
        // dropped, since the first two then give exactly 50 and 60.
        panel.CurrentlySelectedDroneChanged(gxChosen ? DroneNames.SIMPLEDRONE : DroneNames.GX512);
        Assert.Equal(!gxChosen, button.gameObject.activeSelf);
        Assert.True(panel.Buttons[0].gameObject.activeSelf);
        panel.Buttons[0].Toggle();
        panel.Buttons[1].Toggle();
        Assert.Equal(new[] { 50, 60 }, panel.SelectedPowerupInfos.Select(c => c.Price));
    }

    [Fact]
    public void ThePowerupSelectorPopupGivesInfoAndStopsASelectionBeyondTheCoins()
    {
        PowerupSelectorButton[] buttons = SelectorScene();
        buttons[1].ShowInfo();
        AssertPopup("Info1", "About1", null, "Got it");

        bool done = false;
        panel.OnPowerupSelectionDone += coins => done = true;
        // 300 - 200 leaves 100, less than the 110 for the 50 and 60 powerups. SelectionDone
        // therefore shows the coins popup and does not hand on the selection.
        VirtualCurrencyManager.Instance.AddVirtualCurrency(-200);
        buttons[0].Toggle();
        buttons[1].Toggle();
        panel.SelectionDone();

        Assert.False(done);
        AssertPopup("Not enough coins", "You have not enough coins for the powerups you've selected!", "Buy more coins", "No problem");
        AssertLoadsArmoryOnPositive();
    }

    private void SwipeScene(Action<SwipablePanel> setUp = null)
    {
        Build(() =>
        {
            // Three items a, b and c. The assertions show each step moves the content 100 to the
            // left, so item i sits at x -100 * i.
            swipe = Ui<SwipablePanel>("SwipablePanel", canvas);
            swipe.Content = Ui<Image>("Content", swipe.transform);
            swipe.Items = new[] { "a", "b", "c" }.Select(id =>
            {
                Selectable item = Ui<Selectable>(id, swipe.Content.transform);
                item.Id = id;
                return item;
            }).ToArray();
            swipe.TotalItems = 3;
            swipe.ErrorPopup = popup.gameObject.AddComponent<Image>();
            swipe.OnDisplayingItemChanged += () => shownChanges++;
            setUp?.Invoke(swipe);
        });
    }

    /// <summary>
    /// Waits two seconds for the content to settle, then gives the selected id and the content's
    /// rounded x as id@x.
    /// </summary>
    private string Shown()
    {
        Engine.Run(2);
        return swipe.SelectedItem?.Id + "@" + (int)Math.Round(swipe.Content.transform.localPosition.x);
    }

    [Fact]
    public void TheSwipablePanelStepsThroughItsItemsAndStopsAtTheEnds()
    {
        SwipeScene();
        // Only real moves count: a to b, b to c and c back to b make 3, while the step past c and
        // the step back before a add none.
        swipe.PreviousItem();
        Assert.Null(swipe.SelectedItem);
        swipe.NextItem();
        swipe.NextItem();
        swipe.NextItem();
        Assert.Equal("c@-200", Shown());
        swipe.PreviousItem();

        Assert.Equal("b@-100", Shown());
        Assert.Equal(3, shownChanges);
    }

    [Fact]
    public void ACyclingPanelWrapsAroundBothEnds()
    {
        // With CanCycle, going back from a wraps to c at -200, and going on from c wraps to a at
        // 0.
        SwipeScene(s => s.CanCycle = true);
        swipe.PreviousItem();
        Assert.Equal("c@-200", Shown());
        swipe.NextItem();
        Assert.Equal("a@0", Shown());
    }

    private static void Swipe(float dx, float dy, float seconds)
    {
        // Each swipe is a touch begun at (400, 240), held for the given seconds and ended dx, dy
        // away, with each phase lasting its wait plus 0.01 seconds. The empty SetTouches
        // afterwards lifts the finger.
        foreach (var (x, y, phase, wait) in new[] { (0f, 0f, TouchPhase.Began, 0f), (0f, 0f, TouchPhase.Stationary, seconds), (dx, dy, TouchPhase.Ended, 0f) })
        {
            Input.SetTouches(new Touch { position = new Vector2(400 + x, 240 + y), phase = phase });
            Engine.Run(wait + 0.01f);
        }
        Input.SetTouches();
    }

    [Fact]
    public void OnlyAQuickLongSidewaysSwipeTurnsThePanel()
    {
        SwipeScene();
        // Two quick left swipes of 100 move a to c, and the right swipe with a 20 rise moves back
        // to b. A slow 0.6-second swipe, a short 40 swipe and a mostly vertical swipe all leave b.
        Swipe(-100, 0, 0.1f);
        Swipe(-100, 0, 0.1f);
        Swipe(100, 20, 0.1f);
        Assert.Equal("b@-100", Shown());
        Swipe(-100, 0, 0.6f);
        Swipe(-40, 0, 0.1f);
        Swipe(20, -100, 0.1f);
        Assert.Equal("b@-100", Shown());
    }

    [Fact]
    public void AnExplicitSelectionFreezesThePanelButNotSelectItemById()
    {
        SwipeScene(s => s.NeedsExplicitSelection = true);
        swipe.NextItem();
        // With NeedsExplicitSelection, stepping moves the view but selects nothing, so the id part
        // is empty. After SelectCurrentItem on b the panel is disabled and ignores NextItem and
        // swipes. SelectItemById still works, and an unknown id keeps c.
        Assert.Equal("@-100", Shown());
        swipe.SelectCurrentItem();
        swipe.NextItem();
        Swipe(-100, 0, 0.1f);
        Assert.Equal("b@-100", Shown());
        Assert.False(swipe.IsEnabled);
        swipe.SelectItemById("c");
        swipe.SelectItemById("x");
        Assert.Equal("c", swipe.SelectedItem.Id);
    }

    [Fact]
    public void SelectingWithBuyingTakesTheCoinsOrOffersMoreCoins()
    {
        SwipeScene(s => s.NeedsExplicitSelection = true);
        // 400 is more than the 300 coins, so nothing is selected and the buy-coins popup shows. A
        // price of 100 then selects a, leaves 200 and disables the panel.
        swipe.SelectCurrentItemWithBuying(400);
        Assert.Null(swipe.SelectedItem);
        Assert.True(swipe.IsEnabled);
        AssertPopup("Not enough coins", "Wanna buy more coins?", "Buy coins", "Cancel");
        swipe.SelectCurrentItemWithBuying(100);
        Assert.Equal("a", swipe.SelectedItem.Id);
        Assert.Equal(200, Coins);
        Assert.False(swipe.IsEnabled);
        AssertLoadsArmoryOnPositive();
    }

    [Theory]
    [InlineData(true, true)]
    [InlineData(false, true)]
    [InlineData(true, false)]
    public void ATabButtonShowsItsStateAndIsClearWithoutASprite(bool inactiveSprite, bool activeSprite)
    {
        TabButton tab = null;
        Build(() =>
        {
            tab = Ui<TabButton>("ShopTabButton", canvas);
            tab.InactiveBackground = inactiveSprite ? new Sprite { name = "Off" } : null;
            tab.ActiveBackground = activeSprite ? new Sprite { name = "On" } : null;
        });
        Image image = tab.GetComponent<Image>();
        Assert.Equal((tab.InactiveBackground, inactiveSprite ? Color.white : Color.clear), (image.sprite, image.color));
        tab.SetActive(true);
        Assert.Equal((tab.ActiveBackground, activeSprite ? Color.white : Color.clear), (image.sprite, image.color));
    }

    private RateUsManager RateScene(int plays)
    {
        RateUsManager rate = null;
        Build(() =>
        {
            rate = Obj("RateUsManager").AddComponent<RateUsManager>();
            rate.RatePopup = popup;
        });
        // Play counts add up across RateScene calls: 2 plays do not ask, and one more makes 3,
        // which does.
        for (int i = 0; i < plays; i++)
        {
            RateUsManager.Played();
        }
        rate.ShowPopup();
        return rate;
    }

    [Fact]
    public void RateUsAsksAfterEnoughPlaysAndRatingOpensTheStoreForGood()
    {
        RateScene(2);
        Assert.False(popup.gameObject.activeSelf);
        RateScene(1);
        AssertPopup("Rate Us", "Please rate us if you like our game", "Rate", "Not now");
        Application.OpenedUrls.Clear();
        // Rating stores 1 under Rated and opens the store page once. After that even 10 more plays
        // never ask again.
        popup.PositiveButtonClick();

        Assert.Equal(1, PlayerPrefs.GetInt("Rated"));
        Assert.Equal(new[] { "market://details?id=com.sampledev.dronefights" }, Application.OpenedUrls);
        RateScene(10);
        Assert.False(popup.gameObject.activeSelf);
    }

    [Fact]
    public void NotNowDoublesThePlayCountAndStartsCountingAgain()
    {
        RateUsManager rate = RateScene(3);
        // The need of 3 plays becomes 6 and counting starts over, so 2 more plays stay below it
        // and nothing shows.
        popup.NegativeButtonClick();
        Assert.Equal(6, rate.PlayCountForRatePopup);
        Assert.Equal(0, PlayerPrefs.GetInt("Rated"));
        RateScene(2);
        Assert.False(popup.gameObject.activeSelf);
    }

    [Fact]
    public void WinsAndLossesAreCountedAndSavedWithNobodySignedIn()
    {
        // Two wins and one loss end up as 2 and 1 in PlayerPrefs.
        Leaderboard.Instance.SendMatchResultRelated(true);
        Leaderboard.Instance.SendMatchResultRelated(false);
        Leaderboard.Instance.SendMatchResultRelated(true);

        Assert.Equal((2, 1), (PlayerPrefs.GetInt("MatchesWon"), PlayerPrefs.GetInt("MatchesLose")));
    }

    private GameObject Destroyable(bool justInactivate, bool cycling = false)
    {
        GameObject go = null;
        Build(() =>
        {
            go = Obj("Effect");
            SelfDestroy self = go.AddComponent<SelfDestroy>();
            self.Delay = 1;
            self.JustInactivate = justInactivate;
            self.Cycling = cycling;
        });
        return go;
    }

    private static string States(GameObject go, int halfSeconds)
    {
        // Samples the state every 0.49 seconds after a first 0.25, so samples fall between
        // half-second marks: x means destroyed, 1 active, 0 inactive.
        Engine.Run(0.25f);
        return string.Concat(Enumerable.Range(0, halfSeconds).Select(i =>
        {
            Engine.Run(0.49f);
            return go == null ? "x" : go.activeSelf ? "1" : "0";
        }));
    }

    [Fact]
    public void SelfDestroyDestroysItsObjectAfterTheDelay()
    {
        // With a one-second delay the object is still there at 0.74 seconds and gone by 1.23.
        Assert.Equal("1xx", States(Destroyable(false), 3));
    }

    [Fact]
    public void SelfDestroyCanJustInactivateOrCycle()
    {
        GameObject once = Destroyable(true);
        // JustInactivate hides the object after one second but keeps it, and reactivating it
        // starts the delay again. Cycling flips it every second, so two samples land in each
        // one-second span.
        Assert.Equal("1000", States(once, 4));
        once.SetActive(true);
        Assert.Equal("100", States(once, 3));
        Assert.Equal("1001100110", States(Destroyable(true, true), 10));
    }
}
