// Stand-in for the game's items (GameData.Domains.Item), which are not on these machines: only the
// members that the plugin uses, written from its calls, plus what the game's side needs to drive them.
using GameData.Common;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace GameData.Domains.Item
{
    public readonly record struct ItemKey(int Id);

    public class ItemDomain
    {
        private readonly Dictionary<int, Cricket> crickets = new Dictionary<int, Cricket>();
        private int nextId = 1;

        public bool TryGetElement_Crickets(int objectId, out Cricket element)
        {
            return crickets.TryGetValue(objectId, out element);
        }

        public Cricket GetElement_Crickets(int objectId)
        {
            return crickets[objectId];
        }

        public ItemKey CreateCricket(DataContext context, short colorId, short partId)
        {
            ItemKey key = new ItemKey(nextId++);
            crickets[key.Id] = new Cricket(key, colorId, partId);
            return key;
        }

        /// <summary>Records a fight of cricket itemId: its wins, or its losses, go up by one.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetCricketRecord(DataContext context, int itemId, bool win, int enemyItemId)
        {
            Cricket cricket = crickets[itemId];
            if (win)
                cricket.SetWinsCount(cricket.GetWinsCount() + 1, context);
            else
                cricket.SetLossesCount(cricket.GetLossesCount() + 1, context);
        }
    }

    public class Cricket
    {
        private ItemKey itemKey;
        private short colorId;
        private short partId;
        private int age;
        private short bestEnemyColorId;
        private short bestEnemyPartId;
        private int lossesCount;
        private int modificationState;
        private int winsCount;

        internal Cricket(ItemKey itemKey, short colorId, short partId)
        {
            this.itemKey = itemKey;
            this.colorId = colorId;
            this.partId = partId;
        }

        public short GetColorId() => colorId;
        public short GetPartId() => partId;
        public ItemKey GetItemKey() => itemKey;

        /// <summary>The higher grade of its colour and its part.</summary>
        public int GetGrade()
        {
            return Math.Max(Config.CricketParts.Instance[colorId].Grade, Config.CricketParts.Instance[partId].Grade);
        }

        public int GetAge() => age;
        public void SetAge(int value, DataContext context) => age = value;
        public short GetBestEnemyColorId() => bestEnemyColorId;
        public void SetBestEnemyColorId(short value, DataContext context) => bestEnemyColorId = value;
        public short GetBestEnemyPartId() => bestEnemyPartId;
        public void SetBestEnemyPartId(short value, DataContext context) => bestEnemyPartId = value;
        public int GetLossesCount() => lossesCount;
        public void SetLossesCount(int value, DataContext context) => lossesCount = value;
        public int GetModificationState() => modificationState;
        public void SetModificationState(int value, DataContext context) => modificationState = value;
        public int GetWinsCount() => winsCount;
        public void SetWinsCount(int value, DataContext context) => winsCount = value;

        /// <summary>The game's own ageing: the age grows by one.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateCricketAge(DataContext context)
        {
            age++;
        }
    }
}

namespace Config
{
    public readonly record struct CricketPartsItem(int Level, int Grade);

    /// <summary>
    /// The colour and part table. Colours 109-144 come in six bands of six, Level 0 for 139-144 up
    /// to Level 5 for 109-114. Parts 28-81 come in three bands of 18, graded by their offset in the
    /// band; parts 82-105 are graded 4, 5 and 6 in threes; parts 106-108 and colours 22-27 are
    /// grade 7, colours 1-21 grade 8. Every other id is Level 0, grade 0.
    /// </summary>
    public class CricketParts
    {
        public static readonly CricketParts Instance = new CricketParts();

        public CricketPartsItem this[int id] => new CricketPartsItem(id >= 109 && id <= 144 ? (144 - id) / 6 : 0, GradeOf(id));

        private static int GradeOf(int id)
        {
            if (id >= 1 && id <= 21)
                return 8;
            if ((id >= 22 && id <= 27) || (id >= 106 && id <= 108))
                return 7;
            if (id >= 82 && id <= 105)
                return 4 + (id - 82) % 3;
            if (id >= 28 && id <= 81)
            {
                int offset = (id - 28) % 18 + 1;
                return offset <= 12 ? (offset - 1) / 3 : 4 + (offset - 13) / 2;
            }
            return 0;
        }
    }
}
