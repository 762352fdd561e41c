/*
 * xUnit tests that drive the plugin and a stamina bar through SendMessage, as the engine would,
 * then read the bar's CanvasGroup alpha. xUnit makes a new instance for each test, so the
 * constructor sends console output to a log that the assertions search and registers PeakStatsEx.
 * Dispose unloads the plugin and empties the registry. The cases cover a missing add-on, hiding,
 * restoring a saved alpha, a destroyed group, unloading and a throwing check.
 */
using System;
using System.IO;
using BepInEx;
using BepInEx.Bootstrap;
using HarmonyLib;
using PeakStatsEx.MonoBehaviours;
using SelectiveHider;
using SelectiveHider.Patches;
using UnityEngine;
using Xunit;

// One class, so the tests run one after another: the integration's state and Harmony's patches are global.
public class PluginTests : IDisposable
{
    private readonly StringWriter _log = new StringWriter();
    private readonly SelectiveHiderPlugin _plugin = new GameObject().AddComponent<SelectiveHiderPlugin>();
    private readonly CharacterStaminaBar _bar = new GameObject().AddComponent<CharacterStaminaBar>();

    public PluginTests()
    {
        Console.SetOut(_log);
        Chainloader.PluginInfos["PeakStatsEx"] = new PluginInfo { Instance = new PeakStatsEx.Plugin() };
    }

    public void Dispose()
    {
        _plugin.gameObject.SendMessage("OnDestroy");
        Chainloader.PluginInfos.Clear();
    }

    /// <summary>
    /// Sets the entry that the plugin bound in Start, because Bind returns the existing one, then
    /// runs one bar Update and returns the CanvasGroup's alpha.
    /// </summary>
    private float Update(bool hide)
    {
        _plugin.Config.Bind("PeakStatsEx", "HideStaminaBar", true, "").Value = hide;
        _bar.gameObject.SendMessage("Update");
        return _bar.GetComponent<CanvasGroup>().alpha;
    }

    [Fact]
    public void WithoutPeakStatsExNothingIsPatched()
    {
        Chainloader.PluginInfos.Clear();
        _plugin.gameObject.SendMessage("Start");
        _bar.gameObject.SendMessage("Update");
        Assert.Contains("не найден", _log.ToString());
        Assert.Null(_bar.GetComponent<CanvasGroup>());
    }

    [Fact]
    public void HidingAddsCanvasGroupAtZero()
    {
        _plugin.gameObject.SendMessage("Start");
        Assert.Contains("успешно инициализирована", _log.ToString());
        Assert.Equal(0f, Update(true));
    }

    [Fact]
    public void ShowingRestoresSavedAlphaAndRebuildsDestroyedGroup()
    {
        // Trace: hiding saves the preset 0.5, and showing brings it back. Once the group is
        // destroyed, hiding yields a new group at 0, and showing then gives 1, the default alpha
        // of the new group.
        _bar.gameObject.AddComponent<CanvasGroup>().alpha = 0.5f;
        _plugin.gameObject.SendMessage("Start");
        Update(true);
        Assert.Equal(0f, Update(true));
        Assert.Equal(0.5f, Update(false));
        Update(true);
        UnityEngine.Object.Destroy(_bar.GetComponent<CanvasGroup>());
        Assert.Equal(0f, Update(true));
        Assert.Equal(1f, Update(false));
    }

    [Fact]
    public void UnloadingRestoresAndUnpatches()
    {
        _bar.gameObject.AddComponent<CanvasGroup>().alpha = 0.5f;
        _plugin.gameObject.SendMessage("Start");
        Update(true);
        // Unloading must put the saved 0.5 back and remove the patches, so a later hide request
        // changes nothing.
        _plugin.gameObject.SendMessage("OnDestroy");
        Assert.Equal(0.5f, _bar.GetComponent<CanvasGroup>().alpha);
        Assert.Equal(0.5f, Update(true));
        Assert.False(Harmony.HasAnyPatches("lanveno.SelectiveHider.PeakStatsExIntegration"));
    }

    [Fact]
    public void ThrowingCheckIsLoggedAtDebug()
    {
        var integration = new PeakStatsExIntegration();
        integration.Initialize(() => throw new InvalidOperationException("сбой"));
        _bar.gameObject.SendMessage("Update");
        integration.Cleanup();
        Assert.Contains("[Debug: PeakStatsExIntegration] CharacterStaminaBarUpdatePostfix: сбой", _log.ToString());
    }
}
