/*
 * Reads the HideStaminaBar setting once and gives the integration a lambda that rereads the
 * entry's Value on every call, so later changes to the entry reach it; OnDestroy ends the
 * integration through Cleanup.
 */
using BepInEx;
using SelectiveHider.Patches;

namespace SelectiveHider
{
    [BepInPlugin("lanveno.SelectiveHider", "SelectiveHider", "1.0.0")]
    public class SelectiveHiderPlugin : BaseUnityPlugin
    {
        private readonly PeakStatsExIntegration _peakStatsExIntegration = new PeakStatsExIntegration();

        // Start runs after every plugin's Awake, so PeakStatsEx is registered by then.
        private void Start()
        {
            var hideStaminaBar = Config.Bind("PeakStatsEx", "HideStaminaBar", true, "Hide the PeakStatsEx stamina bar");
            _peakStatsExIntegration.Initialize(() => hideStaminaBar.Value);
        }

        private void OnDestroy()
        {
            _peakStatsExIntegration.Cleanup();
        }
    }
}
