/*
 * Tags a scene object with an Id and a kind (powerup or drone) and holds a callback for when it is
 * selected.
 */
using UnityEngine;

public class Selectable : MonoBehaviour {

    public delegate void SelectedDelegate();
    public SelectedDelegate OnSelected;

    public string Id;
    public SelectableTypes SelectableType;

    public enum SelectableTypes
    {
        Powerup,
        Drone
    }
}
