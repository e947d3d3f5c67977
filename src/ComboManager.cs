/*
 * Keeps two combo counters. The player's rises with each successful shot and clears on a miss. The
 * opponent's rises with each GotShot and clears only through ResetOpponentComboCount.
 */
using UnityEngine;
using UnityEngine.UI;

public class ComboManager : MonoBehaviour
{
    public Text TextPlayerCombo;
    public Text TextOpponentCombo;

    private int playerComboCount;
    private int opponentComboCount;

    public void SuccessfulShot(Weapon weapon)
    {
        playerComboCount++;
        ShowCombo(TextPlayerCombo, playerComboCount);
    }

    public void UnSuccessfulShot()
    {
        playerComboCount = 0;
        ShowCombo(TextPlayerCombo, playerComboCount);
    }

    public void GotShot(Shot shot)
    {
        opponentComboCount++;
        ShowCombo(TextOpponentCombo, opponentComboCount);
    }

    public void ResetOpponentComboCount()
    {
        opponentComboCount = 0;
        ShowCombo(TextOpponentCombo, opponentComboCount);
    }

    private void ShowCombo(Text comboText, int count)
    {
        // A label shows only from two hits in a row: a count of 1 hides it and 3 shows "Combo x3".
        // Below two the old text stays but is hidden.
        if (count >= 2)
        {
            comboText.text = "Combo x" + count;
        }
        comboText.gameObject.SetActive(count >= 2);
    }
}
