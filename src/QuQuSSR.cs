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
        /// These are filled from the mod settings by OnModSettingUpdate and are read on every
        /// recorded fight.
        /// </summary>
        public static bool Life;
        public static bool Levelup;
        public static int Levelup0;
        public static bool Evolution;
        public static int Evolution0;
        public static int Evolution1;
        public static int Evolution2;

        public static int Clamp(int num, int min, int max)
        {
            // Returns min for num up to min and max for num from max, otherwise num. Clamp(140,
            // 139, 144) is 140 and Clamp(130, 139, 144) is 139.
            return num < (min + 1) ? min : num > (max - 1) ? max : num;
        }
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
    [HarmonyPatch(typeof(Cricket), "UpdateCricketAge")]
    public static class QuQuSSR_UpdateCricketAge_Patch
    {
        /// <summary>
        /// Returning false skips the game's own ageing, so the age stays at 0 while Life is on.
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
    [HarmonyPatch(typeof(ItemDomain), "SetCricketRecord")]
    public static class QuQuSSR_SetCricketRecord_Patch
    {
        public static void Postfix(DataContext context, int itemId, bool win, int enemyItemId)
        {
            if (win)
            {
                Character taiwu = DomainManager.Taiwu.GetTaiwu();
                Cricket newCricket = null;
                // Each row lists the part offsets available at one grade, indexed by grade 0 to 6.
                int[][] cricketTypeArray = new int[][]
                {
                    new int[] { 1, 2, 3 }, //白(3颗)0
                    new int[] { 4, 5, 6 }, //赤(3颗)1
                    new int[] { 7, 8, 9 }, //青(3颗)2
                    new int[] { 10, 11, 12 }, //金(3颗)3
                    new int[] { 13, 14 }, //宝(2颗)4
                    new int[] { 15, 16 }, //天(2颗)5
                    new int[] { 17, 18 }, //神(2颗)6
                };
                // Each row lists candidate colour ids for a form change. One is picked at random.
                int[][] finalLajiCricketArray = new int[][]
                {
                    new int[] { 3, 5, 8, 17, 19 }, //混沌再生蛐对应部位
                    new int[] { 9, 10, 21 }, //宝器孑烂蛐对应部位
                    new int[] { 1, 7, 15, 20 }, //异宝再生蛐对应部位
                    new int[] { 6, 12 }, //神醺再生蛐对应部位
                    new int[] { 2, 4, 13, 16 }, //木精孑烂蛐对应部位
                    new int[] { 11, 14, 18 }, //武魂孑烂蛐对应部位
                };
                // Nothing happens unless both the winner and the opponent resolve to crickets.
                if (DomainManager.Item.TryGetElement_Crickets(itemId, out var aft) && DomainManager.Item.TryGetElement_Crickets(enemyItemId, out var ene))
                {
                    // The key is taken before any replacement so the removal below targets the
                    // cricket that fought.
                    ItemKey rem = aft.GetItemKey();
                    try
                    {
                        // grd is read once from the original cricket, so the evolution checks use
                        // the grade from before any level-up in this call.
                        int grd = aft.GetGrade();
                        if (QuQuSSR.Levelup && grd < 7)
                        {
                            // Comparable means this cricket's grade is at most two above the
                            // opponent's. Levelup0 must be nonzero: zero throws on the modulo, and
                            // the empty catch then ends the whole handler with no change.
                            if (aft.GetGrade() - ene.GetGrade() <= 2 && aft.GetWinsCount() % QuQuSSR.Levelup0 == 0)
                            {
                                int colNum = aft.GetColorId();
                                int prtNum = aft.GetPartId();
                                switch (CricketParts.Instance[colNum].Level)
                                {
                                    case 0:
                                        // Each colour level moves within its own six-id band. Any
                                        // colour outside the band is pulled to the band's nearest
                                        // end, not just one step.
                                        colNum = QuQuSSR.Clamp(colNum + 1, 139, 144); //金进化
                                        break;
                                    case 1:
                                        colNum = QuQuSSR.Clamp(colNum + 1, 133, 138); //宝进化
                                        break;
                                    case 2:
                                        colNum = QuQuSSR.Clamp(colNum + 1, 127, 132); //玉进化
                                        break;
                                    case 3:
                                        colNum = QuQuSSR.Clamp(colNum + 1, 121, 126); //珍进化
                                        break;
                                    case 4:
                                        colNum = QuQuSSR.Clamp(colNum + 1, 115, 120); //灵进化
                                        break;
                                    case 5:
                                        colNum = QuQuSSR.Clamp(colNum + 1, 109, 114); //异进化
                                        break;
                                }
                                if (grd < 7)
                                {
                                    // pnum is the last entry of this grade's row and is the
                                    // highest part offset allowed at that grade. Grade 4 gives 14.
                                    int pnum = cricketTypeArray[grd][cricketTypeArray[grd].Length - 1];
                                    if (prtNum >= 28 && prtNum <= 45)
                                    {
                                        if (prtNum == 45)
                                            prtNum = 107;
                                        else
                                            prtNum = prtNum - 27 + 1 > pnum ? pnum + 27 : prtNum + 1;
                                    }
                                    else if (prtNum >= 46 && prtNum <= 63)
                                    {
                                        if (prtNum == 63)
                                            prtNum = 106;
                                        else
                                            prtNum = prtNum - 45 + 1 > pnum ? pnum + 45 : prtNum + 1;
                                    }
                                    else if (prtNum >= 64 && prtNum <= 81)
                                    {
                                        if (prtNum == 81)
                                            prtNum = 108;
                                        else
                                            prtNum = prtNum - 63 + 1 > pnum ? pnum + 63 : prtNum + 1;
                                    }
                                    else if (prtNum >= 82 && prtNum <= 105)
                                    {
                                        // Parts 82 to 105 repeat in threes. Offset 1 steps up only
                                        // above grade 3, offset 2 only above grade 4, and offset 0
                                        // never moves.
                                        int checkcount = (prtNum - 81) % 3;
                                        switch (checkcount)
                                        {
                                            case 1:
                                                if (grd > 3)
                                                    prtNum++;
                                                break;
                                            case 2:
                                                if (grd > 4)
                                                    prtNum++;
                                                break;
                                        }
                                    }
                                }
                                // A new cricket is made only when colour or part actually changed,
                                // so a cricket already at its caps keeps its item.
                                if (colNum != aft.GetColorId() || prtNum != aft.GetPartId())
                                {
                                    ItemKey itm = DomainManager.Item.CreateCricket(context, (short)colNum, (short)prtNum);
                                    newCricket = DomainManager.Item.GetElement_Crickets(itm.Id);
                                    newCricket.SetAge(aft.GetAge(), context);
                                    newCricket.SetBestEnemyColorId(aft.GetBestEnemyColorId(), context);
                                    newCricket.SetBestEnemyPartId(aft.GetBestEnemyPartId(), context);
                                    newCricket.SetLossesCount(aft.GetLossesCount(), context);
                                    newCricket.SetModificationState(aft.GetModificationState(), context);
                                    newCricket.SetWinsCount(aft.GetWinsCount(), context);
                                    // The old cricket is removed before the new one is added. The
                                    // copied age, best enemy, losses, modification state and wins
                                    // keep the record across the swap.
                                    taiwu.RemoveInventoryItem(context, rem, 1, false, true);
                                    taiwu.AddInventoryItem(context, itm, 1);
                                }
                            }
                        }
                        //进化化形
                        if (QuQuSSR.Evolution && grd < 8)
                        {
                            if (aft.GetGrade() - ene.GetGrade() <= 2 && aft.GetWinsCount() >= QuQuSSR.Evolution0)
                            {
                                // This instance is always overwritten by one of the two branches
                                // below.
                                Cricket cfm = new Cricket();
                                // If the level-up above already replaced the cricket, evolution
                                // works from that new one and removes it rather than the original,
                                // which has already left the inventory.
                                if (newCricket != null)
                                {
                                    cfm = newCricket;
                                }
                                else
                                {
                                    cfm = aft;
                                }
                                int colNum = cfm.GetColorId();
                                int prtNum = cfm.GetPartId();
                                // Wins are read from the original cricket. Any replacement got the
                                // same count copied, so the value matches.
                                int num = aft.GetWinsCount();
                                // Checks run from the highest threshold down, so a cricket past
                                // Evolution2 only changes form and gets no talent step. Every path
                                // here already has at least Evolution0 wins, from the check above.
                                if (num >= QuQuSSR.Evolution2 && grd < 8)//蛐形态进化
                                {
                                    System.Random ran = new Random();
                                    int tym;
                                    int typeId = Config.CricketParts.Instance[colNum].Level;
                                    if (grd == 7)
                                    {
                                        // At grade 7 the target row is picked by colour id 22 to
                                        // 27 instead of by Level. Any other colour gives colour id
                                        // 0.
                                        switch (colNum)
                                        {
                                            case 22:
                                                tym = finalLajiCricketArray[5][ran.Next(0, finalLajiCricketArray[5].Length)];
                                                break;
                                            case 23:
                                                tym = finalLajiCricketArray[4][ran.Next(0, finalLajiCricketArray[4].Length)];
                                                break;
                                            case 24:
                                                tym = finalLajiCricketArray[3][ran.Next(0, finalLajiCricketArray[3].Length)];
                                                break;
                                            case 25:
                                                tym = finalLajiCricketArray[2][ran.Next(0, finalLajiCricketArray[2].Length)];
                                                break;
                                            case 26:
                                                tym = finalLajiCricketArray[1][ran.Next(0, finalLajiCricketArray[1].Length)];
                                                break;
                                            case 27:
                                                tym = finalLajiCricketArray[0][ran.Next(0, finalLajiCricketArray[0].Length)];
                                                break;
                                            default:
                                                tym = 0;
                                                break;
                                        }
                                    }
                                    else
                                    {
                                        // typeId indexes the six rows above, so the colour's Level
                                        // must be 0 to 5.
                                        tym = finalLajiCricketArray[typeId][ran.Next(0, finalLajiCricketArray[typeId].Length)];
                                    }
                                    // The new form is created with part id 0 and only carries over
                                    // the record fields copied below.
                                    ItemKey itm = DomainManager.Item.CreateCricket(context, (short)tym, (short)0);
                                    newCricket = DomainManager.Item.GetElement_Crickets(itm.Id);
                                    newCricket.SetAge(cfm.GetAge(), context);
                                    newCricket.SetBestEnemyColorId(cfm.GetBestEnemyColorId(), context);
                                    newCricket.SetBestEnemyPartId(cfm.GetBestEnemyPartId(), context);
                                    newCricket.SetLossesCount(cfm.GetLossesCount(), context);
                                    newCricket.SetModificationState(cfm.GetModificationState(), context);
                                    newCricket.SetWinsCount(cfm.GetWinsCount(), context);
                                    ItemKey itmrem = cfm.GetItemKey();
                                    taiwu.RemoveInventoryItem(context, itmrem, 1, false, true);
                                    taiwu.AddInventoryItem(context, itm, 1);
                                }
                                else if (grd < 7)
                                {
                                    if (num >= QuQuSSR.Evolution1 && grd < 6)//蛐天赋进化
                                    {
                                        // Any part below the top of its band jumps straight to the
                                        // band's top id.
                                        if (prtNum >= 28 && prtNum <= 43)
                                        {
                                            prtNum = 44;
                                        }
                                        else if (prtNum >= 46 && prtNum <= 61)
                                        {
                                            prtNum = 62;
                                        }
                                        else if (prtNum >= 64 && prtNum <= 79)
                                        {
                                            prtNum = 80;
                                        }
                                    }
                                    else if (num >= QuQuSSR.Evolution0 && grd < 3)//蛐升天赋
                                    {
                                        // Below grade 3, parts in the lower nine of each band rise
                                        // to that band's tenth id.
                                        if (prtNum >= 28 && prtNum <= 36)
                                        {
                                            prtNum = 37;
                                        }
                                        else if (prtNum >= 46 && prtNum <= 54)
                                        {
                                            prtNum = 55;
                                        }
                                        else if (prtNum >= 64 && prtNum <= 72)
                                        {
                                            prtNum = 73;
                                        }
                                    }
                                    // Unlike the level-up path, this always replaces the cricket,
                                    // even when prtNum did not change.
                                    ItemKey itm = DomainManager.Item.CreateCricket(context, (short)colNum, (short)prtNum);
                                    newCricket = DomainManager.Item.GetElement_Crickets(itm.Id);
                                    newCricket.SetAge(cfm.GetAge(), context);
                                    newCricket.SetBestEnemyColorId(cfm.GetBestEnemyColorId(), context);
                                    newCricket.SetBestEnemyPartId(cfm.GetBestEnemyPartId(), context);
                                    newCricket.SetLossesCount(cfm.GetLossesCount(), context);
                                    newCricket.SetModificationState(cfm.GetModificationState(), context);
                                    newCricket.SetWinsCount(cfm.GetWinsCount(), context);
                                    ItemKey itmrem = cfm.GetItemKey();
                                    taiwu.RemoveInventoryItem(context, itmrem, 1, false, true);
                                    taiwu.AddInventoryItem(context, itm, 1);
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
