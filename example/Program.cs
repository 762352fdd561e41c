// Plays the loader and the game: registers PeakStatsEx, loads the plugin and updates one bar.
using System;
using System.Linq;
using BepInEx;
using BepInEx.Bootstrap;
using PeakStatsEx.MonoBehaviours;
using SelectiveHider;
using UnityEngine;

// Passing --no-peakstatsex leaves PeakStatsEx unregistered, so Start runs with the add-on absent
// and the bar's Update adds no CanvasGroup.
if (!args.Contains("--no-peakstatsex"))
{
    Chainloader.PluginInfos["PeakStatsEx"] = new PluginInfo { Instance = new PeakStatsEx.Plugin() };
}

var plugin = new GameObject().AddComponent<SelectiveHiderPlugin>();
plugin.gameObject.SendMessage("Start");
var bar = new GameObject().AddComponent<CharacterStaminaBar>();
foreach (var arg in args.Where(a => a != "--no-peakstatsex"))
{
    // Bind returns the entry Start already bound, so this changes the value the integration's
    // check reads; bool.Parse throws on any argument other than true or false.
    plugin.Config.Bind("PeakStatsEx", "HideStaminaBar", true, "").Value = bool.Parse(arg);
    UpdateBar($"HideStaminaBar={arg}");
}

plugin.gameObject.SendMessage("OnDestroy");
UpdateBar("after OnDestroy");

void UpdateBar(string step)
{
    bar.gameObject.SendMessage("Update");
    var canvasGroup = bar.GetComponent<CanvasGroup>();
    Console.WriteLine($"{step}: " + (canvasGroup == null ? "no CanvasGroup" : $"alpha {canvasGroup.alpha}"));
}
