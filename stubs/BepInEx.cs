// Plain stand-in for BepInEx (plug-in base, attributes, paths, BepInEx.Configuration, BepInEx.Logging), written from Lash's calls; not BepInEx's code.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using BepInEx.Configuration;
using BepInEx.Logging;
using UnityEngine;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BepInPlugin : Attribute
    {
        public string GUID, Name, Version;
        public BepInPlugin(string GUID, string Name, string Version) { this.GUID = GUID; this.Name = Name; this.Version = Version; }
    }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class BepInDependency : Attribute
    {
        public enum DependencyFlags { HardDependency = 1, SoftDependency = 2 }
        public string DependencyGUID; public DependencyFlags Flags;
        public BepInDependency(string DependencyGUID, DependencyFlags Flags = DependencyFlags.HardDependency) { this.DependencyGUID = DependencyGUID; this.Flags = Flags; }
    }
    public sealed class PluginInfo { public string Location; public BepInPlugin Metadata; }
    public static class Paths { public static string ConfigPath = Path.Combine(Directory.GetCurrentDirectory(), "BepInEx", "config"); }
    public abstract class BaseUnityPlugin : MonoBehaviour
    {
        public PluginInfo Info { get; }
        public ConfigFile Config { get; }
        protected ManualLogSource Logger { get; }
        // Set up before Awake, as the loader does when it creates the plug-in.
        protected BaseUnityPlugin()
        {
            var meta = GetType().GetCustomAttribute<BepInPlugin>() ?? throw new InvalidOperationException(GetType() + " has no [BepInPlugin]");
            Info = new PluginInfo { Location = GetType().Assembly.Location, Metadata = meta };
            Config = new ConfigFile(Path.Combine(Paths.ConfigPath, meta.GUID + ".cfg"), true);
            Logger = new ManualLogSource(meta.Name);
        }
    }
}

namespace BepInEx.Configuration
{
    public class ConfigFile
    {
        public string ConfigFilePath { get; }
        readonly Dictionary<(string, string), string> stored = new Dictionary<(string, string), string>();
        readonly List<(string section, string key, string description, Func<string> text)> entries = new List<(string, string, string, Func<string>)>();
        public ConfigFile(string configPath, bool saveOnInit)
        {
            ConfigFilePath = configPath;
            if (File.Exists(configPath))
            {
                string section = "";
                foreach (var raw in File.ReadAllLines(configPath))
                {
                    var l = raw.Trim(); int eq = l.IndexOf('=');
                    if (l.Length == 0 || l[0] == '#') continue;
                    if (l[0] == '[' && l.EndsWith("]")) section = l.Substring(1, l.Length - 2).Trim();
                    else if (eq > 0) stored[(section, l.Substring(0, eq).Trim())] = l.Substring(eq + 1).Trim();
                }
            }
            // Saves even when the file already exists, and with no entries bound yet that leaves
            // the file empty until the first Bind; BepInEx saves on init only when the file is
            // missing.
            if (saveOnInit) Save();
        }
        /// <summary>
        /// Each call adds a new entry, so binding the same section and key twice writes it twice;
        /// BepInEx returns the entry that is already bound.
        /// </summary>
        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description)
        {
            var e = new ConfigEntry<T>(this, defaultValue);
            // A value that does not parse keeps the default, which is written back.
            if (stored.TryGetValue((section, key), out var s)) try { e.value = (T)Read(typeof(T), s); } catch (Exception x) when (!(x is NotSupportedException)) { }
            entries.Add((section, key, description, () => Write(e.Value)));
            Save(); return e;
        }
        /// <summary>
        /// Only float, bool and KeyboardShortcut can be read back here; BepInEx's converter also
        /// handles types such as int, string and enums.
        /// </summary>
        static object Read(Type t, string s) => t == typeof(float) ? float.Parse(s, CultureInfo.InvariantCulture) : t == typeof(bool) ? bool.Parse(s)
            : t == typeof(KeyboardShortcut) ? (object)KeyboardShortcut.Deserialize(s) : throw new NotSupportedException("Config type " + t);
        static string Write(object v) => v is float f ? f.ToString(CultureInfo.InvariantCulture) : v is bool b ? (b ? "true" : "false") : v.ToString();
        public void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(ConfigFilePath)));
            File.WriteAllLines(ConfigFilePath, entries.GroupBy(e => e.section).SelectMany(g => new[] { "[" + g.Key + "]", "" }
                .Concat(g.SelectMany(e => new[] { "# " + e.description.Replace("\n", "\n# "), e.key + " = " + e.text(), "" }))));
        }
    }
    public sealed class ConfigEntry<T>
    {
        readonly ConfigFile file; internal T value;
        internal ConfigEntry(ConfigFile file, T value) { this.file = file; this.value = value; }
        public T Value { get => value; set { this.value = value; file.Save(); } }
    }
    public struct KeyboardShortcut
    {
        public KeyCode MainKey { get; }
        public KeyCode[] Modifiers { get; }
        public KeyboardShortcut(KeyCode mainKey, params KeyCode[] modifiers) { MainKey = mainKey; Modifiers = modifiers ?? new KeyCode[0]; }
        /// <summary>
        /// BepInEx's IsDown also fails when other modifier keys are held; this one checks only the
        /// listed ones.
        /// </summary>
        public bool IsDown() => MainKey != KeyCode.None && Input.GetKeyDown(MainKey) && (Modifiers ?? new KeyCode[0]).All(Input.GetKey);
        public override string ToString() => string.Join(" + ", new[] { MainKey }.Concat(Modifiers ?? new KeyCode[0]));
        /// <summary>
        /// A bad key name throws here, and Bind's catch then keeps the default; BepInEx's
        /// Deserialize logs the error and returns an empty shortcut.
        /// </summary>
        internal static KeyboardShortcut Deserialize(string s)
        {
            var keys = s.Split('+').Select(k => (KeyCode)Enum.Parse(typeof(KeyCode), k.Trim())).ToArray();
            return new KeyboardShortcut(keys[0], keys.Skip(1).ToArray());
        }
    }
}

namespace BepInEx.Logging
{
    public class ManualLogSource
    {
        public string SourceName { get; }
        public ManualLogSource(string sourceName) { SourceName = sourceName; }
        /// <summary>
        /// Writes straight to the console; BepInEx sends messages to its log listeners.
        /// </summary>
        void Log(string level, object data) => Console.WriteLine($"[{level,-7}: {SourceName}] {data}");
        public void LogInfo(object data) => Log("Info", data);
        public void LogError(object data) => Log("Error", data);
    }
}
