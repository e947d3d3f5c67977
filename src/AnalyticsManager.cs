/*
 * Sends one analytics event holding the chosen powerup ids joined by commas, so {"a","b"} is sent
 * as "a,b".
 */
using System.Collections.Generic;
using Analytics;

public static class AnalyticsManager
{
    public static void PlayerSelectedPowerups(string[] ids)
    {
        AnalyticsService.CustomEvent("PlayerSelectedPowerups", new Dictionary<string, object> { { "Powerups", string.Join(",", ids) } });
    }
}
