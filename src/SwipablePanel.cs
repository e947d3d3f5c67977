/*
 * A horizontal carousel of Items laid out in Content. Update eases the content toward
 * targetPosition each frame, and quick horizontal touch swipes step to the previous or next item.
 * With CanCycle, stepping past either end wraps around. The selected index follows the shown item
 * unless NeedsExplicitSelection is set. Then SelectCurrentItem or SelectCurrentItemWithBuying sets
 * it and locks the panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class SwipablePanel : MonoBehaviour
{

    /// <summary>
    /// SelectedItem indexes this array, while navigation limits use TotalItems, so TotalItems
    /// should not be more than Items.Length.
    /// </summary>
    public Selectable[] Items;
    public Image Content;
    public int TotalItems;

    public bool IsEnabled = true;

    /// <summary>
    /// Distance the content moves for one item step.
    /// </summary>
    public float SingleContentWidth = 100f;

    private Vector2 targetPosition;
    /// <summary>
    /// Starts at 0, meaning the first item is shown.
    /// </summary>
    private int currentItemIndex;
    /// <summary>
    /// -1 means nothing is selected, and then SelectedItem returns null.
    /// </summary>
    private int selectedItemIndex = -1;

    public float MoveSpeed = 10.0f;

    private float fingerStartTime = 0.0f;
    private Vector2 fingerStartPos = Vector2.zero;

    private bool isSwipe = false;
    private bool swipeHandled;
    /// <summary>
    /// Compared with the squared distance, so 2500 means a swipe longer than 50 pixels.
    /// </summary>
    private float minSwipeDist = 2500;
    /// <summary>
    /// In seconds, so a swipe must end within half a second of starting.
    /// </summary>
    private float maxSwipeTime = 0.5f;

    public delegate void DisplayingItemChangedDelegate();

    public event DisplayingItemChangedDelegate OnDisplayingItemChanged;
    public Image ErrorPopup;
    private Transform contentTransform;
    public bool CanCycle;
    public bool NeedsExplicitSelection;
    // Use this for initialization
	void Start ()
	{
	    contentTransform = Content.transform;
        // The target starts at the current position so there is no movement at first.
        targetPosition = contentTransform.localPosition;
	}

	// Update is called once per frame
	void Update () {

	    // While disabled, both easing and touch input stop, so the content stays where it is, even
	    // partway through a move.
	    if (!IsEnabled)
	    {
	        return;
	    }

        // MoveSpeed 10 at about 0.016 s per frame covers about 16% of the remaining gap each
        // frame. The content nears the target smoothly but never quite lands on it.
        contentTransform.localPosition = Vector2.Lerp(contentTransform.localPosition, targetPosition, MoveSpeed * Time.deltaTime);

        if (Input.touchCount > 0)
        {
            // All touches share one start time and position, so with several fingers the last
            // Began touch sets them.
            foreach (Touch touch in Input.touches)
            {
                switch (touch.phase)
                {
                    case TouchPhase.Began:
                        isSwipe = true;
                        fingerStartTime = Time.time;
                        fingerStartPos = touch.position;
                        break;

                    case TouchPhase.Ended:
                        float gestureTime = Time.time - fingerStartTime;
                        float gestureDist = (touch.position - fingerStartPos).sqrMagnitude;

                        // A touch counts as a swipe only when it was not canceled, was quick
                        // enough and was long enough.
                        if (isSwipe && gestureTime < maxSwipeTime && gestureDist > minSwipeDist)
                        {
                            Vector2 direction = touch.position - fingerStartPos;
                            Vector2 swipeType = Vector2.zero;

                            // The larger axis decides the direction. A diagonal of (60, 40) counts
                            // as a right swipe.
                            if (Mathf.Abs(direction.x) > Mathf.Abs(direction.y))
                            {
                                // the swipe is horizontal:
                                swipeType = Vector2.right * Mathf.Sign(direction.x);
                            }
                            else
                            {
                                // the swipe is vertical:
                                swipeType = Vector2.up * Mathf.Sign(direction.y);
                            }

                            // Vertical swipes are found but ignored.
                            if (swipeType.x != 0.0f)
                            {
                                // A right swipe drags the content right, which shows the previous
                                // item.
                                if (swipeType.x > 0.0f)
                                {
                                    // MOVE RIGHT
                                    PreviousItem();
                                    swipeHandled = true;

                                }
                                else
                                {
                                    // MOVE LEFT
                                    NextItem();
                                    swipeHandled = true;
                                }
                            }
                        }
                        break;
                    case TouchPhase.Canceled:
                        isSwipe = false;
                        break;
                    default:
                        break;
                }
            }
        }
    }

    public void NextItem()
    {
        if (!IsEnabled)
        {
            return;
        }

        if (currentItemIndex < TotalItems - 1)
        {
            // Moving the content left by one width shows the next item. The y value comes from the
            // current position, so only x changes.
            targetPosition = new Vector2(targetPosition.x - SingleContentWidth, contentTransform.localPosition.y);
            currentItemIndex += 1;

            if (!NeedsExplicitSelection)
            {
                selectedItemIndex = currentItemIndex;
            }
            if (OnDisplayingItemChanged != null)
            {
                OnDisplayingItemChanged();
            }
        }
        else if(CanCycle)
        {
            // Wraps from the last item to the first. With width 100 at index 3, the target moves
            // +300 back to the first item's position.
            targetPosition = new Vector2(targetPosition.x + SingleContentWidth * currentItemIndex, contentTransform.localPosition.y);
            currentItemIndex = 0;
            if (!NeedsExplicitSelection)
            {
                selectedItemIndex = currentItemIndex;
            }
            if (OnDisplayingItemChanged != null)
            {
                OnDisplayingItemChanged();
            }
        }
    }

    public void PreviousItem()
    {
        if (!IsEnabled)
        {
            return;
        }

        if (currentItemIndex > 0)
        {
            targetPosition = new Vector2(targetPosition.x + SingleContentWidth, contentTransform.localPosition.y);
            currentItemIndex -= 1;
            if (!NeedsExplicitSelection)
            {
                selectedItemIndex = currentItemIndex;
            }
            if (OnDisplayingItemChanged != null)
            {
                OnDisplayingItemChanged();
            }
        }
        else if(CanCycle)
        {
            // Wraps from the first item to the last. With 4 items and width 100, the target moves
            // -300.
            targetPosition = new Vector2(targetPosition.x - (SingleContentWidth*(TotalItems - 1)), contentTransform.localPosition.y);
            currentItemIndex = TotalItems - 1;
            if (!NeedsExplicitSelection)
            {
                selectedItemIndex = currentItemIndex;
            }
            if (OnDisplayingItemChanged != null)
            {
                OnDisplayingItemChanged();
            }
        }
    }

    public void SelectCurrentItem()
    {
        if (!IsEnabled)
        {
            return;
        }
        // Locks the panel, and later navigation and selection calls are ignored until IsEnabled is
        // set true again.
        selectedItemIndex = currentItemIndex;
        IsEnabled = false;
    }

    public void SelectCurrentItemWithBuying(int howmanyCoins)
    {
        if (!IsEnabled)
        {
            return;
        }

        // Coins are taken and the item selected only when the balance covers the cost.
        if (VirtualCurrencyManager.Instance.CanBuyThisItem(howmanyCoins))
        {
            VirtualCurrencyManager.Instance.AddVirtualCurrency(-howmanyCoins, true);
            selectedItemIndex = currentItemIndex;
            IsEnabled = false;
        }
        else
        {
            var popup = ErrorPopup.GetComponent<PopupMessage>();
            popup.ShowMessage("Not enough coins", "Wanna buy more coins?", "Buy coins", "Cancel");
            // Adds to, rather than replaces, any handler already on the popup.
            popup.OnPositiveButtonClicked += () =>
            {
                UnityEngine.SceneManagement.SceneManager.LoadScene("armoryScene");
            };
        }
    }

    public Selectable SelectedItem
    {
        // The index must be below Items.Length.
        get { return selectedItemIndex >= 0 ? Items[selectedItemIndex] : null; }
    }

    /// <summary>
    /// Picks the first item with a matching Id. If none matches, the selection stays as it was. The
    /// shown item and content position do not change.
    /// </summary>
    public void SelectItemById(string id)
    {
        for (int i = 0; i < Items.Length; i++)
        {
            var selectable = Items[i];
            if (selectable.Id == id)
            {
                selectedItemIndex = i;
                return;
            }
        }
    }
}
