/*
 * Shows one drone's speed, fire-rate and strength levels as progress bars. The values come from
 * the player's armory entry for DroneName, or from the default entry when the player has none.
 * Upgraded redraws the bars first and then notifies the CustomizeManager.
 */
using System.Linq;
using UnityEngine;

public class ArmoryCustomizePanel : MonoBehaviour
{
    public DroneNames DroneName;
    public ArmoryProgressbar SpeedProgressbar;
    public ArmoryProgressbar FireRateProgressbar;
    public ArmoryProgressbar StrengthProgressbar;
    public CustomizeManager CustomizeManager;

    public void RefreshUI()
    {
        // The player's own entry wins, and the default list is used only when the player's list
        // has no match for DroneName.
        DroneArmoryInfo info = Armory.Instance.Drones.FirstOrDefault(d => d.DroneName == DroneName)
            ?? Armory.Instance.Defaults.FirstOrDefault(d => d.DroneName == DroneName);

        RefreshProgressbar(SpeedProgressbar, info.Speed, info.MaxSpeed);
        RefreshProgressbar(FireRateProgressbar, info.FireRate, info.MaxFireRate);
        RefreshProgressbar(StrengthProgressbar, info.Strength, info.MaxStrength);
    }

    public void Upgraded()
    {
        RefreshUI();
        CustomizeManager.AnItemUpgraded();
    }

    private void RefreshProgressbar(ArmoryProgressbar progressbar, int activeItems, int totalItems)
    {
        // Both counts are set before Refresh so the bar redraws from the new pair.
        progressbar.ActiveItems = activeItems;
        progressbar.TotalItems = totalItems;
        progressbar.Refresh();
    }
}
