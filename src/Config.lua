return {
	Title = "QuQuSSR",
	Author = "作者甲",
	Version = "0.0.3",
	BackendPlugins = { "QuQuSSR.dll" },
	DefaultSettings = {
		{ Key = "Life", SettingType = "Toggle", DisplayName = "蛐蛐不老", DefaultValue = true },
		{ Key = "Levelup", SettingType = "Toggle", DisplayName = "胜后升级", DefaultValue = true },
		{ Key = "Levelup0", SettingType = "Slider", MinValue = 1, MaxValue = 10, DisplayName = "升级所需胜场", DefaultValue = 1 },
		{ Key = "Evolution", SettingType = "Toggle", DisplayName = "进化化形", DefaultValue = true },
		{ Key = "Evolution0", SettingType = "Slider", MinValue = 1, MaxValue = 100, DisplayName = "蛐升天赋", DefaultValue = 5 },
		{ Key = "Evolution1", SettingType = "Slider", MinValue = 1, MaxValue = 100, DisplayName = "蛐天赋进化", DefaultValue = 10 },
		{ Key = "Evolution2", SettingType = "Slider", MinValue = 1, MaxValue = 100, DisplayName = "蛐形态进化", DefaultValue = 20 },
	},
}
