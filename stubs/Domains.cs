// Stand-in for the game's backend (GameData), which is not on these machines: only the members
// that the plugin uses, written from its calls, plus what the game's side needs to drive them.
using GameData.Domains.Character;
using GameData.Domains.Item;
using System.Collections.Generic;

namespace GameData.Common
{
    public class DataContext
    {
    }
}

namespace GameData.Domains
{
    public static class DomainManager
    {
        public static ModDomain Mod = new ModDomain();
        public static TaiwuDomain Taiwu = new TaiwuDomain();
        public static ItemDomain Item = new ItemDomain();
    }

    public class ModDomain
    {
        private readonly Dictionary<(string, string), object> settings = new Dictionary<(string, string), object>();

        /// <summary>Stores a setting of a mod, as the player changes it in the game.</summary>
        public void SetSetting(string modIdStr, string key, object value)
        {
            settings[(modIdStr, key)] = value;
        }

        public void GetSetting(string modIdStr, string key, ref bool value)
        {
            if (settings.TryGetValue((modIdStr, key), out object stored))
                value = (bool)stored;
        }

        public void GetSetting(string modIdStr, string key, ref int value)
        {
            if (settings.TryGetValue((modIdStr, key), out object stored))
                value = (int)stored;
        }
    }

    public class TaiwuDomain
    {
        private readonly Character.Character taiwu = new Character.Character();

        public Character.Character GetTaiwu()
        {
            return taiwu;
        }
    }
}

namespace GameData.Domains.Character
{
    public class Character
    {
        /// <summary>The items held, each with its amount.</summary>
        public readonly Dictionary<ItemKey, int> Inventory = new Dictionary<ItemKey, int>();

        public void AddInventoryItem(GameData.Common.DataContext context, ItemKey itemKey, int amount)
        {
            Inventory.TryGetValue(itemKey, out int held);
            Inventory[itemKey] = held + amount;
        }

        /// <summary>The two flags are the game's own; the stand-in does not use them.</summary>
        public void RemoveInventoryItem(GameData.Common.DataContext context, ItemKey itemKey, int amount, bool flag1, bool flag2)
        {
            Inventory[itemKey] -= amount;
            if (Inventory[itemKey] <= 0)
                Inventory.Remove(itemKey);
        }
    }
}
