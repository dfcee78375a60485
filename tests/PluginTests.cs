using GameData.Common;
using GameData.Domains;
using GameData.Domains.Item;
using System.Linq;
using Xunit;

// The plugin's settings and the game's domains are static: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public class PluginTests
    {
        private const string ModId = "QuQuSSR";
        // As the game loads it: created and patched once for the whole run.
        private static readonly QuQuSSR.QuQuSSR Plugin = Load();
        private readonly DataContext context = new DataContext();

        private static QuQuSSR.QuQuSSR Load()
        {
            var plugin = new QuQuSSR.QuQuSSR { ModIdStr = ModId };
            plugin.Initialize();
            return plugin;
        }

        // A new game with the mod's seven settings stored, then read by the plugin.
        private static void Settings(bool life = false, bool levelup = false, int levelup0 = 1, bool evolution = false,
            int evolution0 = 1, int evolution1 = 2, int evolution2 = 3)
        {
            DomainManager.Mod = new ModDomain();
            DomainManager.Taiwu = new TaiwuDomain();
            DomainManager.Item = new ItemDomain();
            var settings = new (string, object)[] { ("Life", life), ("Levelup", levelup), ("Levelup0", levelup0),
                ("Evolution", evolution), ("Evolution0", evolution0), ("Evolution1", evolution1), ("Evolution2", evolution2) };
            foreach (var (key, value) in settings)
                DomainManager.Mod.SetSetting(ModId, key, value);
            Plugin.OnModSettingUpdate();
        }

        // A cricket with these wins in the Taiwu's inventory.
        private Cricket Hold(int colour, int part, int wins)
        {
            Cricket cricket = DomainManager.Item.GetElement_Crickets(DomainManager.Item.CreateCricket(context, (short)colour, (short)part).Id);
            cricket.SetWinsCount(wins, context);
            DomainManager.Taiwu.GetTaiwu().AddInventoryItem(context, cricket.GetItemKey(), 1);
            return cricket;
        }

        // The game records the fight; returns the one cricket that the Taiwu then holds.
        private Cricket Fight(Cricket cricket, int enemyColour, int enemyPart, bool win = true)
        {
            ItemKey enemy = DomainManager.Item.CreateCricket(context, (short)enemyColour, (short)enemyPart);
            DomainManager.Item.SetCricketRecord(context, cricket.GetItemKey().Id, win, enemy.Id);
            return DomainManager.Item.GetElement_Crickets(DomainManager.Taiwu.GetTaiwu().Inventory.Keys.Single().Id);
        }

        [Fact]
        public void OnModSettingUpdateTakesEachSettingFromTheMod()
        {
            foreach (var (life, levelup, evolution, first) in new[] { (true, false, false, 1), (false, true, false, 11), (false, false, true, 21) })
            {
                Settings(life, levelup, first, evolution, first + 1, first + 2, first + 3);
                Assert.Equal((life, levelup, first, evolution, first + 1, first + 2, first + 3),
                    (QuQuSSR.QuQuSSR.Life, QuQuSSR.QuQuSSR.Levelup, QuQuSSR.QuQuSSR.Levelup0, QuQuSSR.QuQuSSR.Evolution,
                     QuQuSSR.QuQuSSR.Evolution0, QuQuSSR.QuQuSSR.Evolution1, QuQuSSR.QuQuSSR.Evolution2));
            }
        }

        [Theory]
        [InlineData(true, 0)]
        [InlineData(false, 6)]
        public void LifeKeepsTheAgeAtZeroElseTheGameAgesTheCricket(bool life, int age)
        {
            Settings(life: life);
            Cricket cricket = Hold(139, 28, 0);
            cricket.SetAge(5, context);
            cricket.UpdateCricketAge(context);
            Assert.Equal(age, cricket.GetAge());
        }

        [Fact]
        public void AWinAtAMultipleOfLevelup0StepsTheCricketUpAndKeepsItsRecord()
        {
            Settings(levelup: true, levelup0: 2);
            Cricket old = Hold(139, 34, 1);
            old.SetAge(3, context);
            old.SetBestEnemyColorId(141, context);
            old.SetBestEnemyPartId(40, context);
            old.SetLossesCount(4, context);
            old.SetModificationState(5, context);
            Cricket held = Fight(old, 139, 28);
            Assert.NotEqual(old.GetItemKey(), held.GetItemKey());
            Assert.Equal(new[] { 140, 35, 3, 141, 40, 4, 5, 2 }, new[] { held.GetColorId(), held.GetPartId(), held.GetAge(),
                held.GetBestEnemyColorId(), held.GetBestEnemyPartId(), held.GetLossesCount(), held.GetModificationState(), held.GetWinsCount() });
        }

        [Fact]
        public void AtEvolution2WinsTheCricketChangesFormToTheRowOfItsColourLevel()
        {
            Settings(evolution: true);
            Cricket held = Fight(Hold(133, 28, 2), 139, 28);
            Assert.Contains(held.GetColorId(), new short[] { 9, 10, 21 });
            Assert.Equal(0, held.GetPartId());
        }

        [Theory]
        [InlineData(false, 34, 2, 2)] // a loss
        [InlineData(true, 37, 1, 1)] // an opponent three grades below
        [InlineData(true, 34, 0, 2)] // wins not a multiple of Levelup0
        [InlineData(true, 34, 0, 0)] // Levelup0 = 0 throws, and the handler ends
        public void NoLevelUpWithoutAComparableWinAtAMultipleOfLevelup0(bool win, int part, int wins, int levelup0)
        {
            Settings(levelup: true, levelup0: levelup0);
            Cricket old = Hold(139, part, wins);
            Assert.Equal(old.GetItemKey(), Fight(old, 139, 28, win).GetItemKey());
        }

        [Theory]
        [InlineData(139, 30, 140, 30)] // a part stops at the last offset of its grade's row, in each band
        [InlineData(139, 48, 140, 48)]
        [InlineData(139, 66, 140, 66)]
        [InlineData(139, 45, 140, 107)] // the band tops
        [InlineData(139, 63, 140, 106)]
        [InlineData(139, 81, 140, 108)]
        [InlineData(139, 82, 140, 83)] // the threes of 82-105
        [InlineData(139, 83, 140, 84)]
        [InlineData(139, 84, 140, 84)]
        [InlineData(144, 28, 144, 29)] // a colour at the end of its band stays
        [InlineData(114, 28, 114, 29)]
        [InlineData(144, 30, 144, 30)] // at its caps the cricket keeps its item
        public void ALevelUpStepsColourAndPartWithinTheirBands(int colour, int part, int newColour, int newPart)
        {
            Settings(levelup: true);
            Cricket old = Hold(colour, part, 0);
            Cricket held = Fight(old, colour, part);
            Assert.Equal(new[] { newColour, newPart }, new int[] { held.GetColorId(), held.GetPartId() });
            Assert.Equal(colour == newColour && part == newPart, old.GetItemKey() == held.GetItemKey());
        }

        [Theory]
        [InlineData(139, 30, 1, new[] { 139 }, 37)] // from Evolution0 below grade 3: the band's tenth id
        [InlineData(139, 50, 1, new[] { 139 }, 55)]
        [InlineData(139, 66, 1, new[] { 139 }, 73)]
        [InlineData(139, 40, 2, new[] { 139 }, 44)] // from Evolution1 below grade 6: the band's top
        [InlineData(139, 50, 2, new[] { 139 }, 62)]
        [InlineData(139, 70, 2, new[] { 139 }, 80)]
        [InlineData(22, 28, 3, new[] { 11, 14, 18 }, 0)] // at grade 7 the form's row is picked by colour 22-27
        [InlineData(27, 28, 3, new[] { 3, 5, 8, 17, 19 }, 0)]
        [InlineData(139, 107, 3, new[] { 0 }, 0)]
        public void EvolutionTiersFollowTheWins(int colour, int part, int wins, int[] newColours, int newPart)
        {
            Settings(evolution: true);
            Cricket held = Fight(Hold(colour, part, wins - 1), colour, part);
            Assert.Contains(held.GetColorId(), newColours);
            Assert.Equal(newPart, held.GetPartId());
        }

        [Fact]
        public void ALevelUpAndAnEvolutionInOneFightLeaveOneCricketEvolvedFromTheNewOne()
        {
            Settings(levelup: true, evolution: true, evolution1: 5, evolution2: 9);
            Cricket held = Fight(Hold(139, 28, 0), 139, 28);
            Assert.Equal(new[] { 140, 37 }, new int[] { held.GetColorId(), held.GetPartId() });
        }
    }
}
