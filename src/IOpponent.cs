/*
 * Lets other code tint an opponent with a given colour.
 */
using UnityEngine;

public interface IOpponent
{
    void ColorThis(Color color);
}
