/*
 * A toggle button for one powerup. It shows itself only when the powerup's SuitableDrones include
 * the current drone. On click it asks its SelectorPanel whether selection is allowed, then records
 * the new state and recolors itself with the panel's colors. The panel is told of each select and
 * deselect.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

[RequireComponent(typeof(Button))]
public class PowerupSelectorButton : MonoBehaviour
{
    private bool isSelected = false;

    public PowerupSelectorPanel SelectorPanel;
    public string PowerupInfoTitle;
    public string PowerupInfoDescription;
    public Powerup PowerupPrefab;
    private Button thisButton = null;

    // Use this for initialization
    void Awake()
    {
        thisButton = GetComponent<Button>();
    }
    void Start()
    {
        // When no player drone has been chosen, visibility is judged against
        // DroneNames.SIMPLEDRONE.
        if (MatchInfo.CurrentMatch.PlayerDrone == null)
            gameObject.SetActive(PowerupPrefab.SuitableDrones.Contains(DroneNames.SIMPLEDRONE));
        else
            gameObject.SetActive(PowerupPrefab.SuitableDrones.Contains(MatchInfo.CurrentMatch.PlayerDrone.DroneName));
    }
    void Update()
    {

    }

    public bool IsSelected
    {
        get { return isSelected; }
    }

    public void Toggle()
    {
        if (isSelected)
        {
            // deselezione
            SelectorPanel.UnSelect(this);
            isSelected = false;
        }
        else
        {
            // If the panel refuses, the button stays unselected, but its colors are still
            // reapplied below.
            if (SelectorPanel.CanSelect(PowerupPrefab))
            {
                // selezione
                SelectorPanel.Select(this);
                isSelected = true;
            }
        }
        SetColors();
    }

    /// <summary>
    /// This clears the selected state without calling the panel.
    /// </summary>
    public void UnSelect()
    {
        isSelected = false;
        SetColors();
    }

    void SetColors()
    {
        ColorBlock cb = thisButton.colors;
        // The highlighted color is set as well, so the selection stays visible while the pointer
        // is over the button.
        cb.normalColor = isSelected ? SelectorPanel.SelectedColor : SelectorPanel.NotSelectedColor;
        cb.highlightedColor = isSelected ? SelectorPanel.SelectedColor : SelectorPanel.NotSelectedColor;
        thisButton.colors = cb;
    }


    public void ShowInfo()
    {
        SelectorPanel.ShowPowerupInfo(PowerupInfoTitle, PowerupInfoDescription);
    }

    public void CurrentlySelectedDroneChanged(DroneNames newDroneName)
    {
        if (PowerupPrefab.SuitableDrones.Contains(newDroneName))
        {
            gameObject.SetActive(true);
        }
        else
        {
            if (isSelected)
            {
                Toggle();
            }
            gameObject.SetActive(false);
        }
    }
}
