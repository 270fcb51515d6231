/*
 * Drives the plug-in loaded once by Host through the game's own calls and checks what each job
 * produces: registration at load, the options page, per-player food and malnourishment, per-player
 * meters, the shelter door, food saved at a win and read back, BellyPlus overflow and split-screen
 * meters. Every test builds fresh games with Host.Game after the constructor resets shared static
 * settings. It then calls hooked game methods directly and asserts on player state, meters, save
 * strings or the pending process.
 */
using System;
using System.Linq;
using System.Reflection;
using IndividualFoodBars;
using Menu.Remix.MixedUI;
using RotundWorld;
using UnityEngine;
using Xunit;

// One test a job, through the plug-in as the game loads it.
public class JobTests
{
    /// <summary>
    /// xUnit makes a new instance for each test, but the plug-in's options and MalnourishedFoodData
    /// are static, so they are reset here before every test.
    /// </summary>
    public JobTests() => Host.Reset();

    [Fact]
    public void Load_applies_every_hook_registers_the_options_page_and_reads_the_mods()
    {
        RainWorldGame game = Host.Game(2);

        Assert.Same(Main.config, MachineConnector.GetRegisteredOI("prisator.individualfoodbars"));
        // All three flags are true because Host's static constructor listed the three mod ids as
        // active before loading.
        Assert.Equal(new[] { true, true, true }, Host.ModsSeenAtLoad);
        // Every On.* event must hold exactly one handler: two means a hook was added twice, and
        // none fails through a null backing field. Because the events are field-like, the list is
        // read from the private static field of the same name.
        foreach (Type hooks in typeof(On.Player).Assembly.GetTypes().Where(t => t.Namespace != null && t.Namespace.StartsWith("On")))
        {
            foreach (EventInfo hook in hooks.GetEvents())
            {
                Assert.Single(((Delegate)hooks.GetField(hook.Name, BindingFlags.Static | BindingFlags.NonPublic).GetValue(null)).GetInvocationList());
            }
        }
        // Setting only player 1's per-player flag must change only player 1's Malnourished.
        Main.fvars(game.Players[1]).malnourished = true;
        Assert.Equal(new[] { false, true }, new[] { game.P(0).Malnourished, game.P(1).Malnourished });
    }

    [Fact]
    public void Options_page_lays_out_the_multiplier_and_three_switches_and_Elements_lays_them_on_a_page()
    {
        IndividualConfigStuff page = Main.config;
        page.Initialize();
        var items = page.Tabs[0].items;
        Assert.Same(page.plyFoodMul, Assert.Single(items.OfType<OpTextBox>()).cfgEntry);
        Assert.Equal(new[] { page.malnourishedAfterDeath, page.modifyShelterDoors, page.colorlessMeters }, items.OfType<OpCheckBox>().Select(box => box.cfgEntry));
        Assert.Equal(5, items.OfType<OpLabel>().Count());

        // Elements returns an empty list but appends to the same first tab, so its items are those
        // past the earlier count.
        int before = items.Count;
        Assert.Empty(page.Elements(0, 300f, 400f));
        var added = items.Skip(before).ToList();
        OpTextBox multiplier = Assert.Single(added.OfType<OpTextBox>());
        Assert.Same(page.plyFoodMul, multiplier.cfgEntry);
        // Given x 300 and y 400, the box sits 31 to the right at (331, 400). The switches step
        // down 30 each (370, 340, 310) in the order opposite to Initialize's, with four labels
        // instead of five.
        Assert.Equal(new Vector2(331f, 400f), multiplier.pos);
        Assert.Equal(new[] { page.colorlessMeters, page.modifyShelterDoors, page.malnourishedAfterDeath }, added.OfType<OpCheckBox>().Select(box => box.cfgEntry));
        Assert.Equal(new[] { 370f, 340f, 310f }, added.OfType<OpCheckBox>().Select(box => box.pos.y));
        Assert.Equal(4, added.OfType<OpLabel>().Count());
    }

    [Fact]
    public void Each_co_op_player_eats_into_their_own_food()
    {
        RainWorldGame game = Host.Game(2);

        // Player 1 ends with 3 - 1 = 2. Player 0's five quarters make one full pip plus one
        // quarter, so (1, 1). Neither player touches the other's counts.
        game.P(1).AddFood(3);
        game.P(1).SubtractFood(1);
        for (int i = 0; i < 5; i++) game.P(0).AddQuarterFood();

        Assert.Equal((1, 1), (game.State(0).foodInStomach, game.State(0).quarterFoodPoints));
        Assert.Equal((2, 0), (game.State(1).foodInStomach, game.State(1).quarterFoodPoints));
        Assert.True(ModManager.CoopAvailable);
    }

    [Fact]
    public void Each_player_gets_stats_times_the_multiplier_and_a_malnourished_state_of_their_own()
    {
        // At multiplier 2 both players get maxFood 14 and foodToHibernate 8, twice the 7 and 4 the
        // other tests rely on. Only player 0's record is malnourished, so only player 0's stats
        // and property say so.
        Main.config.plyFoodMul.Value = 2f;
        RainWorldGame game = Host.Game(2, Host.Save("0<foodB>0<foodB>True<foodB>False"));

        SlugcatStats[] stats = game.GetStorySession.characterStatsJollyplayer;
        Assert.Equal((14, 8, true), (stats[0].maxFood, stats[0].foodToHibernate, stats[0].malnourished));
        Assert.Equal((14, 8, false), (stats[1].maxFood, stats[1].foodToHibernate, stats[1].malnourished));
        Assert.Equal(new[] { true, false }, new[] { game.P(0).Malnourished, game.P(1).Malnourished });

        game.P(0).SetMalnourished(false);
        game.P(1).SetMalnourished(true);
        Assert.Equal(new[] { false, true }, new[] { game.P(0).Malnourished, game.P(1).Malnourished });
    }

    [Fact]
    public void Each_player_gets_an_own_meter_in_their_row_that_fills_with_their_food()
    {
        RainWorldGame game = Host.Game(2);
        game.Step(1);
        game.P(1).AddFood(2);
        // Sixty steps after eating let player 1's meter count up to the 2 new pips.
        game.Step(60);

        Main.SeparateFoodMeter first = game.Meter(0), second = game.Meter(1);
        // The HUD lists both meters in player order. Player 1's meter shows 2 with two circles
        // plopped and a survival mark at 4, is tinted with player 1's shortcut colour, and copies
        // the vanilla meter's fade.
        Assert.Equal(new[] { first, second }, Main.FoodMeters(game.cameras[0].hud));
        Assert.Equal((0, 2), (first.showCount, second.showCount));
        Assert.Equal(new[] { true, true, false }, second.circles.Take(3).Select(circle => circle.foodPlopped));
        Assert.Equal(4, second.ShowSurvivalLimit);
        Assert.Equal(game.P(1).ShortCutColor(), second.circles[0].circles[0].sprite.color);
        Assert.Equal(second.fade, game.cameras[0].hud.foodMeter.fade);
    }

    [Fact]
    public void Shelter_door_waits_until_every_player_counts()
    {
        RainWorldGame game = Host.Game(2);
        ShelterDoor door = new ShelterDoor();

        // Player 0 ready alone keeps the door open; once player 1 also sleeps, every player counts
        // and the door closes.
        game.P(0).ReadyForWinJolly = true;
        door.Close();
        Assert.False(door.closing);

        game.P(1).Sleeping = true;
        door.Close();
        Assert.True(door.closing);
        Assert.True(ModManager.CoopAvailable);
    }

    [Fact]
    public void Winning_a_cycle_saves_each_players_food_beyond_hibernation()
    {
        RainWorldGame game = Host.Game(2);
        // With 4 needed to hibernate, 7 and 5 leave 3 and 1 as the saved records. No one is short,
        // so the game goes to the sleep screen and nothing waits in memory.
        game.P(0).AddFood(7);
        game.P(1).AddFood(5);

        game.Win(false, false);

        Assert.Equal(new[] { "0<foodB>3<foodB>False<foodB>False", "1<foodB>1<foodB>False<foodB>False" }, game.SavedRecords());
        Assert.Equal(ProcessManager.ProcessID.SleepScreen, game.manager.upcomingProcess);
        Assert.Empty(Main.MalnourishedFoodData);

        // With two players, GoToStarveScreen sets no process; CycleEndRules checks that one player
        // still gets the starve screen.
        game.manager.upcomingProcess = null;
        game.GoToStarveScreen();
        Assert.Null(game.manager.upcomingProcess);
    }

    [Fact]
    public void Next_cycle_applies_each_players_saved_food_malnourishment_and_death()
    {
        // Player 0's saved 9 arrives capped at 7 with malnourishment, and player 1's record marks
        // them dead. The unrelated OTHER entry must survive among the unrecognized strings.
        RainWorldGame game = Host.Game(2, "MALNOURISHED<svB>0<svA>OTHER<svB>kept<svA>FOODDATA<svB>0<foodB>9<foodB>True<foodB>False<foodA>1<foodB>2<foodB>False<foodB>True");

        Assert.Equal((7, true, false), (game.State(0).foodInStomach, game.P(0).Malnourished, game.State(0).dead));
        Assert.Equal((2, false, true), (game.State(1).foodInStomach, game.P(1).Malnourished, game.State(1).dead));
        Assert.Equal(new[] { "OTHER<svB>kept" }, game.GetStorySession.saveState.unrecognizedSaveStrings);
    }

    [Fact]
    public void BellyPlus_food_over_the_maximum_is_counted_drawn_and_carried_to_the_next_cycle()
    {
        Main.rotund = true;
        // Fattening is off for the second player, so player 1's belly of 20 is not counted as
        // overflow.
        BPOptions.fatP2.Value = false;
        RainWorldGame game = Host.Game(2);
        AbsBellyClass.GetAbsBelly(game.Players[0]).myFoodInStomach = 14;
        AbsBellyClass.GetAbsBelly(game.Players[1]).myFoodInStomach = 20;
        game.P(1).AddFood(5);
        game.Step(1);

        Main.SeparateFoodMeter.QuarterPipShower pips = game.Meter(0).quarterPipShower;
        // Player 0's belly of 14 lights the first two bonus circles of the first row but only the
        // first of the second row.
        Assert.Equal(new[] { true, true }, pips.bonusCircles.Take(2).Select(sprite => sprite.isVisible));
        Assert.Equal(new[] { true, false }, pips.bonusCircles2.Take(2).Select(sprite => sprite.isVisible));

        game.Win(false, false);
        // Player 0 saves 8. Player 1 saves 1, the same as in the plain win with 5 food.
        Assert.Equal(new[] { "0<foodB>8<foodB>False<foodB>False", "1<foodB>1<foodB>False<foodB>False" }, game.SavedRecords());

        // A new game on the same manager puts the saved 8 into both player 0's stomach and its
        // BellyPlus belly.
        RainWorldGame next = new RainWorldGame(game.manager);
        Assert.Equal(8, next.State(0).foodInStomach);
        Assert.Equal(8, AbsBellyClass.GetAbsBelly(next.Players[0]).myFoodInStomach);
    }

    [Fact]
    public void Split_screen_puts_each_players_meter_on_the_camera_that_follows_them()
    {
        // With always-split on, each meter follows its own player's camera. Turning it off and
        // stepping again gathers both meters on camera 0's HUD and leaves camera 1's empty.
        Main.splitscreen = true;
        SplitScreenCoop.SplitScreenCoop.alwaysSplit = true;
        RainWorldGame game = Host.Game(2);
        game.Step(1);
        Assert.Equal(new[] { game.cameras[0], game.cameras[1] }, new[] { game.Meter(0).myCamera, game.Meter(1).myCamera });

        SplitScreenCoop.SplitScreenCoop.alwaysSplit = false;
        game.Step(1);
        Assert.Equal(2, Main.FoodMeters(game.cameras[0].hud).Count);
        Assert.Empty(Main.FoodMeters(game.cameras[1].hud));
    }
}
