/*
 * Patches a game's cricket logic through Harmony. Mod settings are read into static fields, which
 * both patches consult. One patch freezes cricket age. The other runs after each cricket fight
 * record; on a win it may replace the player's cricket in the Taiwu character's inventory with a
 * newly created one of a different colour or part. The level-up stage runs first and the evolution
 * stage second, and the second works from the first stage's replacement when one was made in the
 * same call.
 */
using Config;
using GameData.Common;
using GameData.Domains;
using GameData.Domains.Character;
using GameData.Domains.Item;
using HarmonyLib;
using System;
using TaiwuModdingLib.Core.Plugin;

namespace QuQuSSR
{
    [PluginConfig("QuQuSSR", "作者甲", "0.0.3")]
    public class QuQuSSR : TaiwuRemakeHarmonyPlugin
    {
        /// <summary>
        /// Set from mod settings by OnModSettingUpdate and read by both patches; true makes the age
        /// patch replace the original age update.
        /// </summary>
        public static bool Life;
        public static bool Levelup;
        /// <summary>
        /// Used as a modulus on the win count, so a value of 0 throws a DivideByZeroException,
        /// which the postfix's empty catch swallows, leaving the cricket unchanged.
        /// </summary>
        public static int Levelup0;
        public static bool Evolution;
        /// <summary>
        /// Evolution0, Evolution1 and Evolution2 are minimum win counts for the evolution steps;
        /// the form change checks Evolution2 before Evolution1.
        /// </summary>
        public static int Evolution0;
        public static int Evolution1;
        public static int Evolution2;

        /// <summary>
        /// Returns min when num &lt;= min and max when num &gt;= max, so a value below the range
        /// jumps up to min: Clamp(145, 139, 144) is 144 and Clamp(5, 139, 144) is 139.
        /// </summary>
        public static int Clamp(int num, int min, int max)
        {
            return num <= min ? min : num >= max ? max : num;
        }
        /// <summary>
        /// Each key string must match a setting name of this mod, or the field keeps its current
        /// value.
        /// </summary>
        public override void OnModSettingUpdate()
        {
            DomainManager.Mod.GetSetting(ModIdStr, "Life", ref Life);
            DomainManager.Mod.GetSetting(ModIdStr, "Levelup", ref Levelup);
            DomainManager.Mod.GetSetting(ModIdStr, "Levelup0", ref Levelup0);
            DomainManager.Mod.GetSetting(ModIdStr, "Evolution", ref Evolution);
            DomainManager.Mod.GetSetting(ModIdStr, "Evolution0", ref Evolution0);
            DomainManager.Mod.GetSetting(ModIdStr, "Evolution1", ref Evolution1);
            DomainManager.Mod.GetSetting(ModIdStr, "Evolution2", ref Evolution2);
        }
    }
    /// <summary>
    /// Targets Cricket.UpdateCricketAge by name, so a renamed method leaves the patch unapplied.
    /// </summary>
    [HarmonyPatch(typeof(Cricket), "UpdateCricketAge")]
    public static class QuQuSSR_UpdateCricketAge_Patch
    {
        /// <summary>
        /// Returning false skips the original method; each call instead sets age to 0, so age stays
        /// at 0 while Life is on.
        /// </summary>
        public static bool Prefix(Cricket __instance, DataContext context)
        {
            if (QuQuSSR.Life)
            {
                __instance.SetAge(0, context);
                return false;
            }
            return true;
        }
    }
    /// <summary>
    /// Postfix on ItemDomain.SetCricketRecord, so it runs after the original with the same
    /// arguments.
    /// </summary>
    [HarmonyPatch(typeof(ItemDomain), "SetCricketRecord")]
    public static class QuQuSSR_SetCricketRecord_Patch
    {
        public static void Postfix(DataContext context, int itemId, bool win, int enemyItemId)
        {
            // Losses fall through with no change.
            if (win)
            {
                // Replacements are removed from and added to this character's inventory, so the
                // cricket is expected to be held there.
                Character taiwu = DomainManager.Taiwu.GetTaiwu();
                Cricket newCricket = null;
                // Indexed by grade 0 to 6; only the last entry of each row is read, as the highest
                // part offset allowed at that grade.
                int[][] gradePartOffsets = new int[][]
                {
                    new int[] { 1, 2, 3 }, //白(3颗)0
                    new int[] { 4, 5, 6 }, //赤(3颗)1
                    new int[] { 7, 8, 9 }, //青(3颗)2
                    new int[] { 10, 11, 12 }, //金(3颗)3
                    new int[] { 13, 14 }, //宝(2颗)4
                    new int[] { 15, 16 }, //天(2颗)5
                    new int[] { 17, 18 }, //神(2颗)6
                };
                // Six rows of colour ids to pick a form from; rows are chosen either by colour
                // level or, at grade 7, by the switch on colorId below.
                int[][] formColorIds = new int[][]
                {
                    new int[] { 3, 5, 8, 17, 19 }, //混沌再生蛐对应部位
                    new int[] { 9, 10, 21 }, //宝器孑烂蛐对应部位
                    new int[] { 1, 7, 15, 20 }, //异宝再生蛐对应部位
                    new int[] { 6, 12 }, //神醺再生蛐对应部位
                    new int[] { 2, 4, 13, 16 }, //木精孑烂蛐对应部位
                    new int[] { 11, 14, 18 }, //武魂孑烂蛐对应部位
                };
                // Both crickets must be found or nothing happens.
                if (DomainManager.Item.TryGetElement_Crickets(itemId, out var cricket) && DomainManager.Item.TryGetElement_Crickets(enemyItemId, out var enemy))
                {
                    // Captured before any change so the original can be removed from the inventory
                    // afterwards.
                    ItemKey cricketKey = cricket.GetItemKey();
                    // Any exception ends the rest of this call silently; an inventory swap made
                    // before the throw is kept.
                    try
                    {
                        // grade is read once from the original cricket, so the evolution checks use
                        // the grade from before any level-up in this call.
                        int grade = cricket.GetGrade();
                        // Level-up only applies below grade 7.
                        if (QuQuSSR.Levelup && grade < 7)
                        {
                            // The cricket may be at most 2 grades above its enemy, and wins must
                            // be a multiple of Levelup0: with Levelup0 = 5, wins of 5, 10 or 15
                            // qualify.
                            if (cricket.GetGrade() - enemy.GetGrade() <= 2 && cricket.GetWinsCount() % QuQuSSR.Levelup0 == 0)
                            {
                                int colorId = cricket.GetColorId();
                                int partId = cricket.GetPartId();
                                // Each level adds 1 to the colour id and clamps it into a six-wide
                                // range; at level 0, 140 becomes 141 while 144 stays 144. A level
                                // outside 0 to 5 leaves colorId unchanged.
                                switch (CricketParts.Instance[colorId].Level)
                                {
                                    case 0:
                                        colorId = QuQuSSR.Clamp(colorId + 1, 139, 144); //金进化
                                        break;
                                    case 1:
                                        colorId = QuQuSSR.Clamp(colorId + 1, 133, 138); //宝进化
                                        break;
                                    case 2:
                                        colorId = QuQuSSR.Clamp(colorId + 1, 127, 132); //玉进化
                                        break;
                                    case 3:
                                        colorId = QuQuSSR.Clamp(colorId + 1, 121, 126); //珍进化
                                        break;
                                    case 4:
                                        colorId = QuQuSSR.Clamp(colorId + 1, 115, 120); //灵进化
                                        break;
                                    case 5:
                                        colorId = QuQuSSR.Clamp(colorId + 1, 109, 114); //异进化
                                        break;
                                }
                                if (grade < 7)
                                {
                                    // maxPartOffset is the last entry of this grade's row and is the
                                    // highest part offset allowed at that grade. Grade 4 gives 14.
                                    int maxPartOffset = gradePartOffsets[grade][gradePartOffsets[grade].Length - 1];
                                    // Parts 28 to 45 form a block whose offset is partId - 27; the
                                    // part moves up one unless that passes the grade's maximum. At
                                    // grade 1 (max 6), part 32 becomes 33, part 33 stays 33, and
                                    // part 40 drops to 33. Part 45 maps to 107.
                                    if (partId >= 28 && partId <= 45)
                                    {
                                        if (partId == 45)
                                            partId = 107;
                                        else
                                            partId = partId - 27 + 1 > maxPartOffset ? maxPartOffset + 27 : partId + 1;
                                    }
                                    else if (partId >= 46 && partId <= 63)
                                    {
                                        // Same rule with base 45 for parts 46 to 63; part 63 maps
                                        // to 106.
                                        if (partId == 63)
                                            partId = 106;
                                        else
                                            partId = partId - 45 + 1 > maxPartOffset ? maxPartOffset + 45 : partId + 1;
                                    }
                                    else if (partId >= 64 && partId <= 81)
                                    {
                                        // Same rule with base 63 for parts 64 to 81; part 81 maps
                                        // to 108.
                                        if (partId == 81)
                                            partId = 108;
                                        else
                                            partId = partId - 63 + 1 > maxPartOffset ? maxPartOffset + 63 : partId + 1;
                                    }
                                    else if (partId >= 82 && partId <= 105)
                                    {
                                        // Parts 82 to 105 step in threes: remainder 1 moves up one
                                        // above grade 3, remainder 2 moves up one above grade 4,
                                        // remainder 0 never moves. Part 82 at grade 4 becomes 83;
                                        // part 83 needs grade 5 to become 84.
                                        switch ((partId - 81) % 3)
                                        {
                                            case 1:
                                                if (grade > 3)
                                                    partId++;
                                                break;
                                            case 2:
                                                if (grade > 4)
                                                    partId++;
                                                break;
                                        }
                                    }
                                }
                                // A replacement is made only when colour or part changed;
                                // otherwise newCricket stays null and the evolution stage uses the
                                // original.
                                if (colorId != cricket.GetColorId() || partId != cricket.GetPartId())
                                {
                                    // The new cricket gets the old one's age, best-enemy ids,
                                    // losses, modification state and wins; the old item is then
                                    // removed and the new one added.
                                    ItemKey newKey = DomainManager.Item.CreateCricket(context, (short)colorId, (short)partId);
                                    newCricket = DomainManager.Item.GetElement_Crickets(newKey.Id);
                                    newCricket.SetAge(cricket.GetAge(), context);
                                    newCricket.SetBestEnemyColorId(cricket.GetBestEnemyColorId(), context);
                                    newCricket.SetBestEnemyPartId(cricket.GetBestEnemyPartId(), context);
                                    newCricket.SetLossesCount(cricket.GetLossesCount(), context);
                                    newCricket.SetModificationState(cricket.GetModificationState(), context);
                                    newCricket.SetWinsCount(cricket.GetWinsCount(), context);
                                    taiwu.RemoveInventoryItem(context, cricketKey, 1, false, true);
                                    taiwu.AddInventoryItem(context, newKey, 1);
                                }
                            }
                        }
                        //进化化形
                        if (QuQuSSR.Evolution && grade < 8)
                        {
                            // Grade gap and win count come from the original cricket, not from a
                            // level-up replacement.
                            if (cricket.GetGrade() - enemy.GetGrade() <= 2 && cricket.GetWinsCount() >= QuQuSSR.Evolution0)
                            {
                                // Taking the level-up replacement when there is one means its key,
                                // not the already removed original's, is removed below.
                                Cricket current = newCricket ?? cricket;
                                int colorId = current.GetColorId();
                                int partId = current.GetPartId();
                                // Equal to current's win count, since a level-up replacement
                                // copies the wins.
                                int wins = cricket.GetWinsCount();
                                // Reaching Evolution2 wins gives a form change, which takes
                                // priority over the part changes below.
                                if (wins >= QuQuSSR.Evolution2 && grade < 8)//蛐形态进化
                                {
                                    // random.Next(0, n) returns 0 to n - 1, so each entry of the
                                    // chosen row is equally likely.
                                    Random random = new Random();
                                    int formColorId;
                                    int colorLevel = CricketParts.Instance[colorId].Level;
                                    // At grade 7, colour ids 22 to 27 map to rows 5 down to 0;
                                    // colorId 24 picks 6 or 12 from row 3. Any other colour gives
                                    // form colour 0.
                                    if (grade == 7)
                                    {
                                        switch (colorId)
                                        {
                                            case 22:
                                                formColorId = formColorIds[5][random.Next(0, formColorIds[5].Length)];
                                                break;
                                            case 23:
                                                formColorId = formColorIds[4][random.Next(0, formColorIds[4].Length)];
                                                break;
                                            case 24:
                                                formColorId = formColorIds[3][random.Next(0, formColorIds[3].Length)];
                                                break;
                                            case 25:
                                                formColorId = formColorIds[2][random.Next(0, formColorIds[2].Length)];
                                                break;
                                            case 26:
                                                formColorId = formColorIds[1][random.Next(0, formColorIds[1].Length)];
                                                break;
                                            case 27:
                                                formColorId = formColorIds[0][random.Next(0, formColorIds[0].Length)];
                                                break;
                                            default:
                                                formColorId = 0;
                                                break;
                                        }
                                    }
                                    else
                                    {
                                        // colorLevel indexes the six rows above, so the colour's Level
                                        // must be 0 to 5.
                                        formColorId = formColorIds[colorLevel][random.Next(0, formColorIds[colorLevel].Length)];
                                    }
                                    // The new form is created with part 0.
                                    ItemKey newKey = DomainManager.Item.CreateCricket(context, (short)formColorId, 0);
                                    newCricket = DomainManager.Item.GetElement_Crickets(newKey.Id);
                                    newCricket.SetAge(current.GetAge(), context);
                                    newCricket.SetBestEnemyColorId(current.GetBestEnemyColorId(), context);
                                    newCricket.SetBestEnemyPartId(current.GetBestEnemyPartId(), context);
                                    newCricket.SetLossesCount(current.GetLossesCount(), context);
                                    newCricket.SetModificationState(current.GetModificationState(), context);
                                    newCricket.SetWinsCount(current.GetWinsCount(), context);
                                    taiwu.RemoveInventoryItem(context, current.GetItemKey(), 1, false, true);
                                    taiwu.AddInventoryItem(context, newKey, 1);
                                }
                                else if (grade < 7)
                                {
                                    // From Evolution1 wins below grade 6, parts in each block jump
                                    // to a fixed part: 30 becomes 44, 50 becomes 62. Parts 44, 45,
                                    // 62, 63, 80 and 81 are not in these ranges and stay.
                                    if (wins >= QuQuSSR.Evolution1 && grade < 6)//蛐天赋进化
                                    {
                                        if (partId >= 28 && partId <= 43)
                                        {
                                            partId = 44;
                                        }
                                        else if (partId >= 46 && partId <= 61)
                                        {
                                            partId = 62;
                                        }
                                        else if (partId >= 64 && partId <= 79)
                                        {
                                            partId = 80;
                                        }
                                    }
                                    else if (wins >= QuQuSSR.Evolution0 && grade < 3)//蛐升天赋
                                    {
                                        if (partId >= 28 && partId <= 36)
                                        {
                                            partId = 37;
                                        }
                                        else if (partId >= 46 && partId <= 54)
                                        {
                                            partId = 55;
                                        }
                                        else if (partId >= 64 && partId <= 72)
                                        {
                                            partId = 73;
                                        }
                                    }
                                    // Unlike the level-up path, this always replaces the cricket,
                                    // even when partId did not change.
                                    ItemKey newKey = DomainManager.Item.CreateCricket(context, (short)colorId, (short)partId);
                                    newCricket = DomainManager.Item.GetElement_Crickets(newKey.Id);
                                    newCricket.SetAge(current.GetAge(), context);
                                    newCricket.SetBestEnemyColorId(current.GetBestEnemyColorId(), context);
                                    newCricket.SetBestEnemyPartId(current.GetBestEnemyPartId(), context);
                                    newCricket.SetLossesCount(current.GetLossesCount(), context);
                                    newCricket.SetModificationState(current.GetModificationState(), context);
                                    newCricket.SetWinsCount(current.GetWinsCount(), context);
                                    taiwu.RemoveInventoryItem(context, current.GetItemKey(), 1, false, true);
                                    taiwu.AddInventoryItem(context, newKey, 1);
                                }
                            }
                        }
                    }
                    catch { }
                }
            }
        }
    }
}
