// Stand-in for the game's modding library (TaiwuModdingLib), which is not on these machines:
// only the members that the plugin uses, written from its calls.
using HarmonyLib;
using System;

namespace TaiwuModdingLib.Core.Plugin
{
    [AttributeUsage(AttributeTargets.Class)]
    public class PluginConfig : Attribute
    {
        public string Name { get; }
        public string Author { get; }
        public string Version { get; }

        public PluginConfig(string name, string author, string version)
        {
            Name = name;
            Author = author;
            Version = version;
        }
    }

    public abstract class TaiwuRemakeHarmonyPlugin
    {
        /// <summary>The mod's id, set by whoever loads the plugin.</summary>
        public string ModIdStr;

        /// <summary>Applies every [HarmonyPatch] class of the plugin's assembly.</summary>
        public virtual void Initialize()
        {
            new Harmony(ModIdStr).PatchAll(GetType().Assembly);
        }

        public virtual void OnModSettingUpdate()
        {
        }
    }
}
