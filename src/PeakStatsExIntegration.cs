/*
 * Hides another plugin's stamina bar on demand by finding that plugin's assembly among loaded
 * BepInEx plugins and adding a Harmony postfix to its bar type's Update. On each Update, a
 * caller-supplied predicate decides what happens. If it says hide, the bar's CanvasGroup alpha is
 * set to 0 and the original alpha is remembered. Otherwise every remembered bar is restored.
 * Cleanup restores the bars and removes the patch.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using BepInEx.Logging;
using HarmonyLib;
using UnityEngine;

namespace SelectiveHider.Patches
{
    public class PeakStatsExIntegration
    {
        private const string PeakStatsExNamespace = "PeakStatsEx";
        private const string CharacterStaminaBarTypeName = "PeakStatsEx.MonoBehaviours.CharacterStaminaBar";

        private static readonly ManualLogSource _logger = BepInEx.Logging.Logger.CreateLogSource("PeakStatsExIntegration");
        /// <summary>
        /// Maps each hidden bar to its CanvasGroup and its alpha before hiding, so a bar at 0.8 is
        /// restored to 0.8 rather than 1. It is static because the Harmony postfix is static.
        /// </summary>
        private static readonly Dictionary<MonoBehaviour, KeyValuePair<CanvasGroup, float>> _hiddenBars = new Dictionary<MonoBehaviour, KeyValuePair<CanvasGroup, float>>();

        private static Func<bool> _shouldHide;
        private Harmony _harmony;

        public bool IsInitialized { get; private set; }

        public void Initialize(Func<bool> shouldHide)
        {
            try
            {
                var peakStatsExAssembly = FindPeakStatsExAssembly();
                if (peakStatsExAssembly == null)
                {
                    _logger.LogInfo("PeakStatsEx не найден. Интеграция отключена.");
                    return;
                }

                var characterStaminaBarType = peakStatsExAssembly.GetType(CharacterStaminaBarTypeName);
                var updateMethod = characterStaminaBarType != null
                    ? AccessTools.Method(characterStaminaBarType, "Update")
                    : null;

                if (updateMethod == null)
                {
                    _logger.LogWarning("Не удалось найти CharacterStaminaBar.Update в PeakStatsEx");
                    return;
                }

                // Stored before patching, so the first patched Update already sees the predicate.
                _shouldHide = shouldHide;
                _harmony = new Harmony("lanveno.SelectiveHider.PeakStatsExIntegration");
                _harmony.Patch(updateMethod,
                    postfix: new HarmonyMethod(typeof(PeakStatsExIntegration), nameof(CharacterStaminaBarUpdatePostfix)));
                IsInitialized = true;
                _logger.LogInfo("PeakStatsEx интеграция успешно инициализирована");
            }
            catch (Exception ex)
            {
                _logger.LogError($"Ошибка инициализации PeakStatsEx интеграции: {ex}");
                IsInitialized = false;
            }
        }

        /// <summary>
        /// Matches on the namespace of each plugin instance's type and returns the first match.
        /// Returns null when no loaded plugin matches.
        /// </summary>
        private static Assembly FindPeakStatsExAssembly()
        {
            foreach (var pluginInfo in BepInEx.Bootstrap.Chainloader.PluginInfos.Values)
            {
                var pluginType = pluginInfo?.Instance?.GetType();
                if (pluginType != null && pluginType.Namespace == PeakStatsExNamespace)
                {
                    return pluginType.Assembly;
                }
            }

            return null;
        }

        /// <summary>
        /// The bar type is only known at runtime, so the instance is taken as MonoBehaviour.
        /// Exceptions are logged at debug level rather than propagated out of Update.
        /// </summary>
        private static void CharacterStaminaBarUpdatePostfix(MonoBehaviour __instance)
        {
            try
            {
                if (_shouldHide != null && _shouldHide())
                {
                    Hide(__instance);
                }
                else if (_hiddenBars.Count > 0)
                {
                    // Checking the count first keeps the usual not-hidden path to a cheap check.
                    RestoreAll();
                }
            }
            catch (Exception ex)
            {
                _logger.LogDebug($"CharacterStaminaBarUpdatePostfix: {ex.Message}");
            }
        }

        private static void Hide(MonoBehaviour bar)
        {
            if (bar == null)
            {
                return;
            }

            // A recorded CanvasGroup that has since been destroyed compares equal to null under
            // Unity's operator, so it is captured again instead of reused.
            if (!_hiddenBars.TryGetValue(bar, out var entry) || entry.Key == null)
            {
                var canvasGroup = bar.GetComponent<CanvasGroup>();
                if (canvasGroup == null)
                {
                    // An added CanvasGroup starts at alpha 1, which is what restoring later puts
                    // back.
                    canvasGroup = bar.gameObject.AddComponent<CanvasGroup>();
                }

                // The alpha is captured only on the first hide, so later hides never record 0 as
                // the original.
                entry = new KeyValuePair<CanvasGroup, float>(canvasGroup, canvasGroup.alpha);
                _hiddenBars[bar] = entry;
            }

            if (entry.Key.alpha != 0f)
            {
                entry.Key.alpha = 0f;
            }
        }

        public static void RestoreAll()
        {
            foreach (var pair in _hiddenBars)
            {
                if (pair.Value.Key != null)
                {
                    pair.Value.Key.alpha = pair.Value.Value;
                }
            }

            // Clearing makes the next hide capture alpha again, and it drops entries whose group
            // was destroyed.
            _hiddenBars.Clear();
        }

        public void Cleanup()
        {
            try
            {
                RestoreAll();
                // The null-conditional covers Cleanup after Initialize failed or returned early.
                _harmony?.UnpatchSelf();
                _harmony = null;
                _shouldHide = null;
                IsInitialized = false;
            }
            catch
            {
            }
        }
    }
}
