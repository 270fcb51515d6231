/*
 * Pins down the branches and failing inputs behind the per-player food jobs: food and
 * malnourishment, the shelter door, cycle end, loading saved records and the meters. Each class's
 * constructor calls Host.Reset, so every test starts from default options and an empty
 * MalnourishedFoodData. Each test builds one or more games with Host.Game, with FOODDATA saves
 * from Host.Save or a literal string, and checks a single rule. Several tests first pass through
 * the plug-in's path and then switch co-op or an option off to see the vanilla path.
 */
using System.Linq;
using IndividualFoodBars;
using RWCustom;
using Xunit;

// The rules, branches and error paths that the jobs rest on, grouped by part.
public class FoodRules
{
    public FoodRules() => Host.Reset();

    [Fact]
    public void A_malnourished_player_who_fills_their_own_bar_recovers_alone()
    {
        RainWorldGame game = Host.Game(2, Host.Save("0<foodB>0<foodB>True<foodB>False", "1<foodB>0<foodB>True<foodB>False"));

        // Both players start malnourished with 0 food. Player 1's 9 is capped at 7, which fills
        // their bar and clears only their malnourishment, while wasMalnourished records that they
        // had it.
        game.P(1).AddFood(9);

        Assert.Equal(7, game.State(1).foodInStomach);
        Assert.Equal(new[] { true, false }, new[] { game.P(0).Malnourished, game.P(1).Malnourished });
        Assert.True(Main.fvars(game.Players[1]).wasMalnourished);
    }

    [Fact]
    public void An_NPC_slugcat_keeps_the_vanilla_food_and_malnourished_state()
    {
        RainWorldGame game = Host.Game(2);
        // A SlugNPC with player number -1 gets no per-player record. Its food stays in its own
        // state, and SetMalnourished falls through to the session's shared vanilla stats.
        AbstractCreature npc = new AbstractCreature(game.world, new CreatureTemplate(CreatureTemplate.Type.SlugNPC), null, new WorldCoordinate(0, 20, 2), new EntityID(9));
        npc.state = new PlayerState(npc, -1, SlugcatStats.Name.White, false);
        Player pup = new Player(npc, game.P(0).room);

        pup.AddFood(2);
        pup.SetMalnourished(true);

        Assert.Null(Main.fvars(npc));
        Assert.Equal(new[] { 2, 0, 0 }, new[] { Main.sta(npc).foodInStomach, game.State(0).foodInStomach, game.State(1).foodInStomach });
        Assert.True(pup.Malnourished);
        Assert.True(game.GetStorySession.characterStats.malnourished);
    }

    [Fact]
    public void Malnourished_reads_the_plugins_flag_in_co_op_and_the_vanilla_stats_without()
    {
        RainWorldGame game = Host.Game(2, Host.Save("0<foodB>0<foodB>True<foodB>False"));
        Assert.True(Main.IsMalnourished(0));
        Assert.True(game.P(0).Malnourished);

        // With co-op off, Malnourished reads the session's vanilla characterStats: false at first,
        // then true for any player once those stats are made malnourished.
        ModManager.CoopAvailable = false;
        Assert.False(game.P(0).Malnourished);
        game.GetStorySession.characterStats = new SlugcatStats(SlugcatStats.Name.White, true);
        Assert.True(game.P(1).Malnourished);

        ModManager.CoopAvailable = true;
        Main.fvars(game.Players[0]).malnourished = false;
        Assert.False(Main.IsMalnourished(0));
        // An index past the two players gives false instead of throwing.
        Assert.False(Main.IsMalnourished(5));
    }
}

public class ShelterDoorRules
{
    public ShelterDoorRules() => Host.Reset();

    private static bool Closes(RainWorldGame game)
    {
        // A new door per call, so closing state from an earlier call cannot carry over.
        ShelterDoor door = new ShelterDoor();
        door.Close();
        return door.closing;
    }

    [Fact]
    public void A_dead_player_counts_except_on_HARD()
    {
        RainWorldGame normal = Host.Game(2);
        normal.P(0).readyForWin = true;
        // A dead player lets the door close on NORMAL but holds it on HARD.
        normal.Players[1].Die();
        Assert.True(Closes(normal));

        RainWorldGame hard = Host.Game(2, "", Options.JollyDifficulty.HARD);
        hard.P(0).readyForWin = true;
        hard.Players[1].Die();
        Assert.False(Closes(hard));
    }

    [Fact]
    public void A_malnourished_player_short_of_food_counts_once_away_from_the_entrance_except_on_HARD()
    {
        string save = Host.Save("0<foodB>0<foodB>True<foodB>False");
        // Player 0 is malnourished with 0 food while player 1 is ready with 4. The door closes
        // with player 0 at the starting position, but not once player 0 is moved to
        // WorldCoordinate(0, 5, 2), nor at all on HARD.
        RainWorldGame normal = Host.Game(2, save);
        normal.P(1).ReadyForWinJolly = true;
        normal.P(1).AddFood(4);
        Assert.True(Closes(normal));

        normal = Host.Game(2, save);
        normal.P(1).ReadyForWinJolly = true;
        normal.P(1).AddFood(4);
        normal.Players[0].pos = new WorldCoordinate(0, 5, 2);
        Assert.False(Closes(normal));

        RainWorldGame hard = Host.Game(2, save, Options.JollyDifficulty.HARD);
        hard.P(1).ReadyForWinJolly = true;
        hard.P(1).AddFood(4);
        Assert.False(Closes(hard));
    }

    [Fact]
    public void The_vanilla_door_closes_with_the_option_off_with_osha_shelters_or_for_one_player()
    {
        // The vanilla door is used when the option is off or osha-shelters is active, and closes
        // there with no one ready; with one player it closes too, while two players with no one
        // ready keep it open.
        Main.config.modifyShelterDoors.Value = false;
        Assert.True(Closes(Host.Game(2)));

        Main.config.modifyShelterDoors.Value = true;
        Main.oshacompliantshelters = true;
        Assert.True(Closes(Host.Game(2)));

        Main.oshacompliantshelters = false;
        Assert.True(Closes(Host.Game(1)));
        Assert.False(Closes(Host.Game(2)));
    }
}

public class CycleEndRules
{
    public CycleEndRules() => Host.Reset();

    /// <summary>
    /// Of four players, the short ones eat nothing and the rest eat 5, more than the 4 needed. One
    /// short is enough on HARD, NORMAL needs three of four rather than two, and EASY does not trip
    /// at three.
    /// </summary>
    [Theory]
    [InlineData(Options.JollyDifficulty.HARD, 1, true)]
    [InlineData(Options.JollyDifficulty.NORMAL, 2, false)]
    [InlineData(Options.JollyDifficulty.NORMAL, 3, true)]
    [InlineData(Options.JollyDifficulty.EASY, 3, false)]
    public void The_share_of_short_players_decides_malnourishment_by_difficulty(Options.JollyDifficulty difficulty, int shortPlayers, bool malnourished)
    {
        RainWorldGame game = Host.Game(4, "", difficulty);
        for (int i = shortPlayers; i < 4; i++) game.P(i).AddFood(5);

        game.Win(false, false);

        Assert.Equal(malnourished, game.GetStorySession.saveState.malnourished);
        // A malnourished cycle writes no FOODDATA records and keeps all four in memory instead;
        // otherwise the four are saved and memory stays empty.
        Assert.Equal(malnourished ? 0 : 4, game.SavedRecords().Count);
        Assert.Equal(malnourished ? 4 : 0, Main.MalnourishedFoodData.Count);
    }

    [Fact]
    public void A_malnourished_cycle_keeps_its_data_in_memory_for_the_next_game_only()
    {
        RainWorldGame game = Host.Game(2, "", Options.JollyDifficulty.HARD);
        // On HARD player 0 ends short, so the cycle is malnourished. The next game on the same
        // manager gives only player 0 malnourished stats and player 1 6 - 4 = 2 food, then empties
        // the memory.
        game.P(1).AddFood(6);
        game.Win(false, false);

        RainWorldGame next = new RainWorldGame(game.manager);
        Assert.Equal(new[] { true, false }, next.GetStorySession.characterStatsJollyplayer.Take(2).Select(stats => stats.malnourished));
        Assert.Equal(2, next.State(1).foodInStomach);
        Assert.Empty(Main.MalnourishedFoodData);
    }

    [Fact]
    public void Dead_and_absent_players_carry_no_food_and_the_death_option_as_malnourishment()
    {
        RainWorldGame game = Host.Game(3, "", Options.JollyDifficulty.EASY);
        // Player 0's 4 is exactly the hibernation amount, so nothing carries. Dead player 1 and
        // unrealized player 2 save 0 too, and with the death option off every record is not
        // malnourished.
        game.P(0).AddFood(4);
        game.Players[1].Die();
        game.Players[2].realizedCreature = null;
        Main.config.malnourishedAfterDeath.Value = false;

        game.Win(false, false);

        Assert.Equal(new[] { "0<foodB>0<foodB>False<foodB>False", "1<foodB>0<foodB>False<foodB>False", "2<foodB>0<foodB>False<foodB>False" }, game.SavedRecords());
    }

    [Fact]
    public void Without_co_op_or_with_a_process_pending_the_vanilla_win_saves_no_food_data()
    {
        RainWorldGame game = Host.Game(2);
        // A pending starve screen, or co-op off, leaves the win to vanilla, which writes no food
        // records.
        game.manager.upcomingProcess = ProcessManager.ProcessID.StarveScreen;
        game.Win(false, false);
        Assert.Empty(game.SavedRecords());

        game = Host.Game(2);
        ModManager.CoopAvailable = false;
        game.Win(false, false);
        Assert.Empty(game.SavedRecords());
    }

    [Fact]
    public void A_single_player_still_goes_to_the_starve_screen()
    {
        RainWorldGame game = Host.Game(1);
        game.GoToStarveScreen();
        Assert.Equal(ProcessManager.ProcessID.StarveScreen, game.manager.upcomingProcess);
    }
}

public class LoadRules
{
    public LoadRules() => Host.Reset();

    [Fact]
    public void Malformed_records_are_skipped_and_loaded_food_is_clamped_at_zero()
    {
        // The record with player "x" and the one with "yes" as malnourished are dropped, so player
        // 0 keeps 0 food and health. Player 1's -3 clamps to 0 with malnourishment kept, and only
        // that record stays in FoodData.
        RainWorldGame game = Host.Game(2, Host.Save("x<foodB>1<foodB>True<foodB>False", "1<foodB>-3<foodB>True<foodB>False", "0<foodB>2<foodB>yes<foodB>False"));

        Assert.Equal((0, false), (game.State(0).foodInStomach, game.P(0).Malnourished));
        Assert.Equal((0, true), (game.State(1).foodInStomach, game.P(1).Malnourished));
        Assert.Single(Main.FoodData);
    }

    [Fact]
    public void An_empty_save_loads_no_food_data()
    {
        // A following game whose save has no food data clears what the previous load put in
        // FoodData.
        Host.Game(2, Host.Save("0<foodB>2<foodB>False<foodB>False"));
        Host.Game(2);
        Assert.Empty(Main.FoodData);
    }
}

public class MeterRules
{
    public MeterRules() => Host.Reset();

    [Fact]
    public void Quarter_pips_show_on_the_next_empty_circle_and_meters_can_be_colorless()
    {
        // Player 1 has one pip and two quarters. The pip fills circle 0, so the two quarters show
        // at circle 1's x. With colorless meters on, circles use the fixed circle colour instead
        // of the player's.
        Main.config.colorlessMeters.Value = true;
        RainWorldGame game = Host.Game(2);
        game.Step(1);
        game.P(1).AddFood(1);
        game.P(1).AddQuarterFood();
        game.P(1).AddQuarterFood();
        game.Step(80);

        Main.SeparateFoodMeter meter = game.Meter(1);
        Assert.Equal(2, meter.quarterPipShower.displayQuarterFood);
        Assert.True(meter.quarterPipShower.quarterPips.isVisible);
        Assert.Equal(meter.circles[1].DrawPos(1f).x, meter.quarterPipShower.quarterPips.x);
        Assert.Equal(Custom.FadableVectorCircleColors[0], meter.circles[0].circles[0].sprite.color);
    }

    [Fact]
    public void A_full_players_refused_food_shakes_their_own_meter_and_outside_a_grab_update_the_vanilla_one()
    {
        RainWorldGame game = Host.Game(2);
        game.Step(1);
        game.P(1).AddFood(7);
        game.P(1).input[0].pckp = true;
        game.P(1).GrabUpdate(true);
        // Player 1 is full at 7 and presses pickup, so only their own meter gets refuseCounter 10.
        // A direct call to the vanilla RefuseFood still shakes the vanilla meter.
        Assert.Equal(new[] { 0, 10, 0 }, new[] { game.Meter(0).refuseCounter, game.Meter(1).refuseCounter, game.cameras[0].hud.foodMeter.refuseCounter });

        game.cameras[0].hud.foodMeter.RefuseFood();
        Assert.Equal(10, game.cameras[0].hud.foodMeter.refuseCounter);
    }

    [Fact]
    public void The_vanilla_meter_works_as_before_without_co_op_and_for_a_pup()
    {
        RainWorldGame game = Host.Game(2);
        HUD.HUD hud = game.cameras[0].hud;
        // A meter made for player 1 outside the HUD behaves as vanilla: after one Update it shows
        // 1 of 2 pips and keeps its fade. With co-op on, the HUD's own meter ignores player 0's 3
        // pips.
        HUD.FoodMeter pupMeter = new HUD.FoodMeter(hud, game.P(1)) { fade = 0.5f };
        game.P(1).AddFood(2);
        game.P(0).AddFood(3);
        pupMeter.Update();
        pupMeter.Draw(1f);
        hud.foodMeter.Update();
        Assert.Equal((1, 0.5f, 0), (pupMeter.showCount, pupMeter.fade, hud.foodMeter.showCount));

        // With co-op off, the HUD meter counts up, keeps its fade and takes the refusal shake as
        // vanilla does.
        ModManager.CoopAvailable = false;
        hud.foodMeter.fade = 0.5f;
        hud.foodMeter.Update();
        hud.foodMeter.Draw(1f);
        hud.foodMeter.RefuseFood();
        Assert.Equal((1, 0.5f, 10), (hud.foodMeter.showCount, hud.foodMeter.fade, hud.foodMeter.refuseCounter));
    }
}
