// Plain stand-in for R2API (PrefabAPI, LanguageAPI, R2API.Utils), written from Lash's calls; not R2API's code.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace R2API
{
    public static class PrefabAPI
    {
        // The clone starts inactive: the source is switched off while copying (no messages when it already sits in an inactive hierarchy).
        public static GameObject InstantiateClone(GameObject g, string nameToSet, bool registerNetwork = true)
        {
            bool was = g.activeSelf; g.SetActive(false);
            var c = UnityEngine.Object.Instantiate(g); g.SetActive(was); c.name = nameToSet; return c;
        }
    }
    public static class LanguageAPI
    {
        internal static readonly Dictionary<string, string> Tokens = new Dictionary<string, string>();
        public static void Add(string key, string value) => Tokens[key] = value;
    }
}

namespace R2API.Utils
{
    public enum CompatibilityLevel { EveryoneMustHaveMod }
    public enum VersionStrictness { EveryoneNeedsSameModVersion }
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Assembly)]
    public sealed class NetworkCompatibility : Attribute
    {
        public CompatibilityLevel CompatibilityLevel; public VersionStrictness VersionStrictness;
        public NetworkCompatibility(CompatibilityLevel compatibility, VersionStrictness versionStrictness) { CompatibilityLevel = compatibility; VersionStrictness = versionStrictness; }
    }
}
