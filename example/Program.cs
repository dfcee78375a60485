// Plays the game's part: loads the plugin and its settings, records fights and ages the cricket.
// Usage: dotnet run --project example -- <colour> <part> <enemyColour> <enemyPart> <fights> [Key=Value ...]
using GameData.Common;
using GameData.Domains;
using GameData.Domains.Item;
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

if (args.Length < 5)
{
    Console.Error.WriteLine("usage: <colour> <part> <enemyColour> <enemyPart> <fights> [Key=Value ...]");
    return 1;
}

const string modId = "QuQuSSR";
// Defaults are read from Config.lua first and the Key=Value arguments follow, so a later argument
// overrides the default for the same key; an argument without '=' throws.
var settings = File.ReadLines(Path.Combine(AppContext.BaseDirectory, "Config.lua"))
    .Select(line => Regex.Match(line, @"Key = ""(\w+)"".*DefaultValue = (\w+)"))
    .Where(match => match.Success)
    .Select(match => (match.Groups[1].Value, match.Groups[2].Value))
    .Concat(args.Skip(5).Select(arg => (arg.Split('=')[0], arg.Split('=')[1])));
// Each value is stored as a bool if it parses as one, otherwise as an int, so any other text makes
// int.Parse throw.
foreach (var (key, value) in settings)
    DomainManager.Mod.SetSetting(modId, key, bool.TryParse(value, out bool flag) ? flag : int.Parse(value));

var plugin = new QuQuSSR.QuQuSSR { ModIdStr = modId };
plugin.Initialize();
// This must come after the settings are stored, since the plugin reads them here.
plugin.OnModSettingUpdate();

var context = new DataContext();
var taiwu = DomainManager.Taiwu.GetTaiwu();
taiwu.AddInventoryItem(context, DomainManager.Item.CreateCricket(context, short.Parse(args[0]), short.Parse(args[1])), 1);
ItemKey enemy = DomainManager.Item.CreateCricket(context, short.Parse(args[2]), short.Parse(args[3]));

for (int fight = 1; fight <= int.Parse(args[4]); fight++)
{
    // Single requires the inventory to hold exactly one item.
    Cricket cricket = DomainManager.Item.GetElement_Crickets(taiwu.Inventory.Keys.Single().Id);
    DomainManager.Item.SetCricketRecord(context, cricket.GetItemKey().Id, true, enemy.Id);
    // The cricket is looked up again because recording a win can swap the held cricket for a new
    // item.
    cricket = DomainManager.Item.GetElement_Crickets(taiwu.Inventory.Keys.Single().Id);
    cricket.UpdateCricketAge(context);
    Console.WriteLine($"Fight {fight}: colour {cricket.GetColorId()}, part {cricket.GetPartId()}, grade {cricket.GetGrade()}, wins {cricket.GetWinsCount()}, age {cricket.GetAge()}");
}
return 0;
