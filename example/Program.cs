// The start: does the host's part and no more. The game loads the plug-in and calls OnEnable, then
// OnModsInit; the rest happens through its hooks while a co-op cycle is played on the stand-in.
// Usage: dotnet run --project example -- 3 5   (one co-op player per number, who eats that food)
using System;
using System.Linq;
using IndividualFoodBars;
using Menu.Remix.MixedUI;

// Runs the plug-in through a scripted co-op session. It enables the plug-in and prints each
// element of its registered options page. It then gives each player a meal and ticks and draws the
// game until every food meter shows its player's food. Finally it closes a shelter door, wins the
// cycle and starts a second game from the stored save. The options page is looked up only after
// OnEnable and OnModsInit have run, and both games share one RainWorld and ProcessManager, so the
// calls must keep this order.
int[] meals = args.Length > 0 ? args.Select(int.Parse).ToArray() : new[] { 3, 5 };

ModManager.CoopAvailable = true;
RainWorld rainWorld = new RainWorld();
// One player per number. The options hold four player slots, so more than four numbers cannot be
// indexed when the game builds its players.
rainWorld.options.JollyPlayerCount = meals.Length;
ProcessManager manager = new ProcessManager(rainWorld);

new Main().OnEnable();
rainWorld.OnModsInit();

OptionInterface optionsPage = MachineConnector.GetRegisteredOI("prisator.individualfoodbars");
optionsPage.Initialize();
Console.WriteLine("== Options page ==");
foreach (UIelement element in optionsPage.Tabs[0].items)
{
    string what = element is OpLabel label ? "\"" + label.text + "\"" : element is OpCheckBox box ? box.cfgEntry.key + " = " + box.cfgEntry.Value : element is OpTextBox text ? text.cfgEntry.key + " = " + text.cfgEntry.Value : "";
    Console.WriteLine($"{element.GetType().Name} at {element.pos}: {what}");
}

Console.WriteLine("== Cycle 1 ==");
RainWorldGame game = new RainWorldGame(manager);
game.Update();
for (int i = 0; i < meals.Length; i++) (game.Players[i].realizedCreature as Player).AddFood(meals[i]);
// The loop is capped at 300 ticks, so it ends even if some meter never reaches the food that
// Main.GetFood reports.
for (int step = 0; step < 300 && game.Players.Any(p => Main.MyFoodMeter(p.realizedCreature as Player).showCount != Main.GetFood(Main.sta(p))); step++)
{
    game.Update();
    game.GrafUpdate(1f);
}
PrintPlayers(game);

foreach (AbstractCreature abstractPlayer in game.Players)
{
    Player player = abstractPlayer.realizedCreature as Player;
    // Example: a White slugcat has a foodToHibernate of 4, so a stomach of 3 leaves this false and
    // a stomach of 5 sets it.
    player.ReadyForWinJolly = Main.sta(abstractPlayer).foodInStomach >= player.slugcatStats.foodToHibernate;
}
ShelterDoor door = new ShelterDoor();
door.Close();
Console.WriteLine("Shelter door closed: " + door.closing);

game.Win(false, false);
Console.WriteLine("Upcoming: " + manager.upcomingProcess);
Console.WriteLine("Saved: " + rainWorld.progression.storedSave);

Console.WriteLine("== Cycle 2 ==");
// Cleared so the second cycle starts with no pending screen; storedSave is kept and is loaded by
// the next game's constructor.
manager.upcomingProcess = null;
RainWorldGame next = new RainWorldGame(manager);
next.Update();
next.GrafUpdate(1f);
PrintPlayers(next);

static void PrintPlayers(RainWorldGame game)
{
    foreach (AbstractCreature abstractPlayer in game.Players)
    {
        Player player = abstractPlayer.realizedCreature as Player;
        Main.SeparateFoodMeter meter = Main.MyFoodMeter(player);
        Console.WriteLine($"Player {Main.sta(abstractPlayer).playerNumber}: food {Main.sta(abstractPlayer).foodInStomach}/{player.slugcatStats.maxFood}, malnourished {player.Malnourished}, dead {abstractPlayer.state.dead}");
        Console.WriteLine($"  meter on camera {Array.IndexOf(game.cameras, meter.myCamera)} row {Main.MyFoodMeterIndex(meter, meter.hud)}: shows {meter.showCount}, {meter.circles.Count} circles, survival line at {meter.ShowSurvivalLimit}, colour {meter.circles[0].circles[0].sprite.color}");
    }
}
