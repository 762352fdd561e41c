// Stand-in for the BepInEx loader: only the members that the plugin, example and tests call.
using System;
using System.Collections.Generic;
using BepInEx.Configuration;
using UnityEngine;

namespace BepInEx
{
    public class BepInPlugin : Attribute
    {
        /// <summary>
        /// This stub drops its arguments, while the BepInEx attribute keeps them as GUID, Name and
        /// Version.
        /// </summary>
        public BepInPlugin(string GUID, string Name, string Version)
        {
        }
    }

    public class PluginInfo
    {
        public BaseUnityPlugin Instance { get; set; }
    }

    public abstract class BaseUnityPlugin : MonoBehaviour
    {
        public ConfigFile Config { get; } = new ConfigFile();
    }
}

namespace BepInEx.Bootstrap
{
    public static class Chainloader
    {
        public static Dictionary<string, PluginInfo> PluginInfos { get; } = new Dictionary<string, PluginInfo>();
    }
}

namespace BepInEx.Configuration
{
    public class ConfigFile
    {
        /// <summary>
        /// Entries live only in memory here, while BepInEx writes bound settings to a .cfg file.
        /// </summary>
        private readonly Dictionary<string, object> _entries = new Dictionary<string, object>();

        // Binding the same section and key again returns the same entry.
        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description)
        {
            if (!_entries.TryGetValue($"{section}.{key}", out var entry))
            {
                entry = _entries[$"{section}.{key}"] = new ConfigEntry<T> { Value = defaultValue };
            }

            return (ConfigEntry<T>)entry;
        }
    }

    public class ConfigEntry<T>
    {
        public T Value { get; set; }
    }
}

namespace BepInEx.Logging
{
    public class ManualLogSource
    {
        private readonly string _sourceName;

        public ManualLogSource(string sourceName) => _sourceName = sourceName;

        public void LogInfo(object data) => Console.WriteLine($"[Info: {_sourceName}] {data}");

        public void LogWarning(object data) => Console.WriteLine($"[Warning: {_sourceName}] {data}");

        public void LogError(object data) => Console.WriteLine($"[Error: {_sourceName}] {data}");

        public void LogDebug(object data) => Console.WriteLine($"[Debug: {_sourceName}] {data}");
    }

    public static class Logger
    {
        public static ManualLogSource CreateLogSource(string sourceName) => new ManualLogSource(sourceName);
    }
}
