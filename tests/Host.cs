using System.Collections.Generic;
using System.Linq;
using IndividualFoodBars;
using Xunit;

// The plug-in's hooks and state are static: the tests share one load and run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Loads the plug-in once, as the game does (OnEnable, then OnModsInit), and sets up games on it.
public static class Host
{
    public static readonly bool[] ModsSeenAtLoad;

    static Host()
    {
        ModManager.ActiveMods = new[] { "osha-shelters", "willowwisp.bellyplus", "henpemaz_splitscreencoop" }.Select(id => new ModManager.Mod { id = id }).ToList();
        ModManager.CoopAvailable = true;
        new Main().OnEnable();
        new RainWorld().OnModsInit();
        ModsSeenAtLoad = new[] { Main.oshacompliantshelters, Main.rotund, Main.splitscreen };
    }

    // Default settings: co-op on, no other mod active, the options at their defaults.
    public static void Reset()
    {
        ModManager.CoopAvailable = true;
        Main.oshacompliantshelters = Main.rotund = Main.splitscreen = false;
        SplitScreenCoop.SplitScreenCoop.alwaysSplit = SplitScreenCoop.SplitScreenCoop.dualDisplays = false;
        BPOptions.fatP1.Value = BPOptions.fatP2.Value = true;
        Main.config.plyFoodMul.Value = 1f;
        Main.config.malnourishedAfterDeath.Value = Main.config.modifyShelterDoors.Value = true;
        Main.config.colorlessMeters.Value = false;
        Main.MalnourishedFoodData.Clear();
    }

    public static RainWorldGame Game(int players, string save = "", Options.JollyDifficulty difficulty = Options.JollyDifficulty.NORMAL)
    {
        RainWorld rainWorld = new RainWorld();
        rainWorld.options.JollyPlayerCount = players;
        rainWorld.options.jollyDifficulty = difficulty;
        rainWorld.progression.storedSave = save;
        return new RainWorldGame(new ProcessManager(rainWorld));
    }

    // A save with the given FOODDATA records ("plynum<foodB>food<foodB>malnourished<foodB>dead").
    public static string Save(params string[] records) => "MALNOURISHED<svB>0<svA>FOODDATA<svB>" + string.Join("<foodA>", records);

    public static Player P(this RainWorldGame game, int n) => game.Players[n].realizedCreature as Player;

    public static PlayerState State(this RainWorldGame game, int n) => Main.sta(game.Players[n]);

    public static Main.SeparateFoodMeter Meter(this RainWorldGame game, int n) => Main.MyFoodMeter(game.P(n));

    public static void Step(this RainWorldGame game, int updates)
    {
        for (int i = 0; i < updates; i++)
        {
            game.Update();
            game.GrafUpdate(1f);
        }
    }

    public static List<string> SavedRecords(this RainWorldGame game) => game.rainWorld.progression.storedSave.Split("<svA>").Where(s => s.StartsWith("FOODDATA")).SelectMany(s => s.Substring("FOODDATA<svB>".Length).Split("<foodA>")).ToList();
}
