// Stand-in for the game's own assembly (Assembly-CSharp): the classes and members the plug-in and
// the start call, with just enough plain vanilla behaviour to run them. Not the game: one shelter
// room, no physics, no rendering, no sound. Methods the plug-in hooks run through On.* (see
// HOOKS-Assembly-CSharp.cs); Player.Malnourished and Player.slugcatStats through MonoMod's Hook.
using System;
using System.Collections.Generic;
using System.Reflection;
using Menu.Remix.MixedUI;
using MonoMod.RuntimeDetour;
using RWCustom;
using UnityEngine;

namespace RWCustom
{
    public struct IntVector2
    {
        public int x;
        public int y;

        public IntVector2(int x, int y)
        {
            this.x = x;
            this.y = y;
        }
    }

    public static class Custom
    {
        public static Color[] FadableVectorCircleColors = { new Color(1f, 1f, 1f), new Color(0.5f, 0.5f, 0.5f) };

        public static int ManhattanDistance(IntVector2 a, IntVector2 b)
        {
            return Math.Abs(a.x - b.x) + Math.Abs(a.y - b.y);
        }

        // Eases 0..1 in and out around 0.5; a smaller k makes the middle steeper.
        public static float SCurve(float x, float k)
        {
            x = Mathf.Clamp01(x);
            if (x < 0.5f) return 0.5f * Mathf.Pow(2f * x, 1f / k);
            return 1f - 0.5f * Mathf.Pow(2f - 2f * x, 1f / k);
        }

        // Moves a share of the way toward the target, then at least a fixed step, without passing it.
        public static float LerpAndTick(float from, float to, float lerp, float tick)
        {
            from = Mathf.Lerp(from, to, lerp);
            return from < to ? Mathf.Min(from + tick, to) : Mathf.Max(from - tick, to);
        }

        public static float LerpMap(float value, float fromA, float fromB, float toA, float toB)
        {
            return Mathf.Lerp(toA, toB, Mathf.InverseLerp(fromA, fromB, value));
        }

        // 0 degrees points up, 90 to the right.
        public static Vector2 DegToVec(float degrees)
        {
            double radians = degrees * Math.PI / 180.0;
            return new Vector2((float)Math.Sin(radians), (float)Math.Cos(radians));
        }
    }
}

namespace Menu.Remix.MixedUI
{
    public class ConfigurableInfo
    {
        public string description;
        public object acceptable;

        public ConfigurableInfo(string description, object acceptable = null, string autoTab = "", params object[] tags)
        {
            this.description = description;
            this.acceptable = acceptable;
        }
    }

    public class Configurable<T>
    {
        public string key;
        public T defaultValue;
        public T Value;
        public ConfigurableInfo info;

        public Configurable(string key, T defaultValue, ConfigurableInfo info = null)
        {
            this.key = key;
            this.defaultValue = defaultValue;
            this.info = info;
            Value = defaultValue;
        }
    }

    public class OptionInterface
    {
        public class ConfigHolder
        {
            /// <summary>
            /// This stub's holder keeps nothing, so no value is ever saved or loaded. Remix's
            /// ConfigHolder keeps each bound configurable and stores its value in the mod's config.
            /// </summary>
            public Configurable<T> Bind<T>(string key, T defaultValue, ConfigurableInfo info = null)
            {
                return new Configurable<T>(key, defaultValue, info);
            }
        }

        public ConfigHolder config = new ConfigHolder();
        public OpTab[] Tabs;

        public virtual void Initialize()
        {
        }

        public virtual void Update()
        {
        }
    }

    public class OpTab
    {
        public OptionInterface owner;
        public string name;
        public List<UIelement> items = new List<UIelement>();

        public OpTab(OptionInterface owner, string name = "")
        {
            this.owner = owner;
            this.name = name;
        }

        public void AddItems(params UIelement[] elements)
        {
            items.AddRange(elements);
        }
    }

    public class UIelement
    {
        public Vector2 pos;
        public Vector2 size;
        public string description = "";
    }

    public class OpLabel : UIelement
    {
        public string text;
        public bool bigText;

        public OpLabel(float posX, float posY, string text = "TEXT", bool bigText = false) : this(new Vector2(posX, posY), new Vector2(), text)
        {
            this.bigText = bigText;
        }

        public OpLabel(Vector2 pos, Vector2 size, string text = "TEXT")
        {
            this.pos = pos;
            this.size = size;
            this.text = text;
        }
    }

    public class OpCheckBox : UIelement
    {
        public Configurable<bool> cfgEntry;

        public OpCheckBox(Configurable<bool> config, float posX, float posY) : this(config, new Vector2(posX, posY))
        {
        }

        /// <summary>
        /// In this stub the size stays zero, whereas Remix's OpCheckBox has a fixed 24 by 24 size.
        /// </summary>
        public OpCheckBox(Configurable<bool> config, Vector2 pos)
        {
            cfgEntry = config;
            this.pos = pos;
        }
    }

    public class OpTextBox : UIelement
    {
        public Configurable<float> cfgEntry;

        public OpTextBox(Configurable<float> config, Vector2 pos, float sizeX)
        {
            cfgEntry = config;
            this.pos = pos;
            size = new Vector2(sizeX, 24f);
        }
    }

    public class OpFloatSlider : UIelement
    {
        public Configurable<float> cfgEntry;
        public int length;
        public byte decimalNum;
        public bool vertical;

        public OpFloatSlider(Configurable<float> config, Vector2 pos, int length, byte decimalNum = 1, bool vertical = false)
        {
            cfgEntry = config;
            this.pos = pos;
            this.length = length;
            this.decimalNum = decimalNum;
            this.vertical = vertical;
        }
    }
}

namespace HUD
{
    public interface IOwnAHUD
    {
        HUD.OwnerType GetOwnerType();

        bool RevealMap { get; }
    }

    public class HUD
    {
        public enum OwnerType
        {
            Player
        }

        public FContainer[] fContainers;
        public RainWorld rainWorld;
        public IOwnAHUD owner;
        public List<HudPart> parts = new List<HudPart>();
        public List<FadeCircle> fadeCircles = new List<FadeCircle>();
        public FoodMeter foodMeter;
        public KarmaMeter karmaMeter;
        public RainMeter rainMeter;
        public GourmandMeter gourmandmeter;
        public bool HideGeneralHud;
        public bool showKarmaFoodRain;

        public HUD(FContainer[] fContainers, RainWorld rainWorld, IOwnAHUD owner)
        {
            this.fContainers = fContainers;
            this.rainWorld = rainWorld;
            this.owner = owner;
        }

        public void AddPart(HudPart part)
        {
            parts.Add(part);
        }

        // No audio in the stand-in.
        public void PlaySound(SoundID soundID)
        {
        }

        public void Update()
        {
            for (int i = 0; i < parts.Count; i++) parts[i].Update();
        }

        public void Draw(float timeStacker)
        {
            foreach (HudPart part in parts) part.Draw(timeStacker);
        }
    }

    public class HudPart
    {
        public HUD hud;

        public HudPart(HUD hud)
        {
            this.hud = hud;
        }

        public virtual void Update()
        {
        }

        public virtual void Draw(float timeStacker)
        {
        }

        public virtual void ClearSprites()
        {
        }
    }

    // The vanilla meter: shared food in co-op, or a pup's food when it belongs to a pup.
    public class FoodMeter : HudPart
    {
        public Player pup;
        public List<FoodMeter> pupBars;
        public int showCount;
        public int refuseCounter;
        public int visibleCounter;
        public float fade;
        public float lastFade;

        public FoodMeter(HUD hud, Player pup = null) : base(hud)
        {
            this.pup = pup;
        }

        public bool IsPupFoodMeter => pup != null;

        /// <summary>
        /// This stub only steps the shown count. The game's FoodMeter.Update also runs the meter's
        /// fading, its circles and its refuse animation.
        /// </summary>
        public override void Update()
        {
            UpdateShowCount();
        }

        public void RefuseFood() => On.HUD.FoodMeter.RefuseFoodChain(self => self.refuseCounter = 10)(this);

        public void UpdateShowCount() => On.HUD.FoodMeter.UpdateShowCountChain(self =>
        {
            int food = ((self.pup ?? self.hud.owner as Player).abstractCreature.state as PlayerState).foodInStomach;
            self.showCount += Math.Sign(food - self.showCount);
        })(this);

        /// <summary>
        /// The vanilla body draws nothing here. The game's FoodMeter.Draw draws the meter's circles
        /// and its survival line.
        /// </summary>
        public override void Draw(float timeStacker) => On.HUD.FoodMeter.DrawChain((self, t) => { })(this, timeStacker);
    }

    public class KarmaMeter : HudPart
    {
        public float fade;
        public Vector2 pos = new Vector2(70f, 70f);

        public KarmaMeter(HUD hud) : base(hud)
        {
        }

        public float Radius => 22.5f;

        public bool AnyVisibility => fade > 0f;
    }

    public class RainMeter : HudPart
    {
        public float fade;

        public RainMeter(HUD hud) : base(hud)
        {
        }
    }

    public class GourmandMeter : HudPart
    {
        public float visibleRows;

        public GourmandMeter(HUD hud) : base(hud)
        {
        }
    }

    public class HUDCircle
    {
        public enum SnapToGraphic
        {
            FoodCircleA,
            FoodCircleB
        }

        public SnapToGraphic snapGraphic;
        public FSprite sprite;
        public FShader basicShader;
        public int color;
        public float snapRad;
        public float rad;
        public float lastRad;
        public float fade;
        public float lastFade;
        public bool visible;
        public Vector2 pos;

        public HUDCircle(HUD hud, SnapToGraphic snapGraphic, FContainer container, int color)
        {
            this.snapGraphic = snapGraphic;
            this.color = color;
            snapRad = snapGraphic == SnapToGraphic.FoodCircleA ? 8.5f : 6f;
            basicShader = hud.rainWorld.Shaders["Basic"];
            sprite = new FSprite(snapGraphic.ToString());
            container.AddChild(sprite);
        }

        public void Update()
        {
            lastRad = rad;
            lastFade = fade;
        }

        /// <summary>
        /// In this stub only visibility is passed to the sprite. The game's HUDCircle.Draw also
        /// places, scales, fades and colours the sprite from pos, rad and fade.
        /// </summary>
        public void Draw(float timeStacker)
        {
            sprite.isVisible = visible;
        }
    }

    public class FadeCircle
    {
        public Vector2 pos;
        public float rad;

        /// <summary>
        /// This stub ignores thickness, speed, maxRad, fadeSpeed and container, and the circle
        /// never grows or fades. The game's FadeCircle adds sprites to the container and expands
        /// and fades them over time.
        /// </summary>
        public FadeCircle(HUD hud, float rad, float thickness, float speed, float maxRad, float fadeSpeed, Vector2 pos, FContainer container)
        {
            this.rad = rad;
            this.pos = pos;
        }
    }
}

public enum SoundID
{
    HUD_Food_Meter_Fill_Plop_A,
    HUD_Food_Meter_Fill_Plop_B,
    HUD_Food_Meter_Fill_Quarter_Plop,
    HUD_Food_Meter_Fill_Fade_Circle,
    HUD_Food_Meter_Deplete_Plop_A,
    HUD_Food_Meter_Deplete_Plop_B
}

public static class ModManager
{
    public class Mod
    {
        public string id;
    }

    public static bool CoopAvailable;
    public static bool MMF;
    public static List<Mod> ActiveMods = new List<Mod>();
}

public static class MachineConnector
{
    private static readonly Dictionary<string, OptionInterface> registered = new Dictionary<string, OptionInterface>();

    public static void SetRegisteredOI(string modID, OptionInterface oi)
    {
        registered[modID] = oi;
    }

    public static OptionInterface GetRegisteredOI(string modID)
    {
        return registered.TryGetValue(modID, out OptionInterface oi) ? oi : null;
    }
}

public class Options
{
    public enum JollyDifficulty
    {
        EASY,
        NORMAL,
        HARD
    }

    public class JollyPlayerOptions
    {
        // null: the player plays the save's own slugcat.
        public SlugcatStats.Name playerClass;
    }

    public int JollyPlayerCount = 1;
    public JollyPlayerOptions[] jollyPlayerOptionsArray = { new JollyPlayerOptions(), new JollyPlayerOptions(), new JollyPlayerOptions(), new JollyPlayerOptions() };
    public JollyDifficulty jollyDifficulty = JollyDifficulty.NORMAL;
    public Vector2 SafeScreenOffset;
}

public class RainWorld
{
    public Options options = new Options();
    public PlayerProgression progression;
    public bool safariMode;
    public Dictionary<string, FShader> Shaders = new Dictionary<string, FShader> { { "FlatLight", new FShader("FlatLight") }, { "Basic", new FShader("Basic") } };

    public RainWorld()
    {
        progression = new PlayerProgression(this);
    }

    public void OnModsInit() => On.RainWorld.OnModsInitChain(self => { })(this);
}

public class PlayerProgression
{
    public RainWorld rainWorld;
    public SlugcatStats.Name PlayingAsSlugcat = SlugcatStats.Name.White;
    // The save state's string, as the last won cycle stored it.
    public string storedSave = "";

    public PlayerProgression(RainWorld rainWorld)
    {
        this.rainWorld = rainWorld;
    }
}

public class ProcessManager
{
    public enum ProcessID
    {
        SleepScreen,
        StarveScreen
    }

    public RainWorld rainWorld;
    public ProcessID? upcomingProcess;

    public ProcessManager(RainWorld rainWorld)
    {
        this.rainWorld = rainWorld;
    }
}

public class SlugcatStats
{
    public class Name
    {
        public static readonly Name White = new Name("White");
        public static readonly Name Yellow = new Name("Yellow");
        public static readonly Name Red = new Name("Red");

        public readonly string value;

        public Name(string value)
        {
            this.value = value;
        }

        public override string ToString() => value;
    }

    public Name name;
    public bool malnourished;
    public int maxFood;
    public int foodToHibernate;

    public SlugcatStats(Name slugcat, bool malnourished)
    {
        name = slugcat;
        this.malnourished = malnourished;
        if (slugcat == Name.Yellow) { maxFood = 5; foodToHibernate = 3; }
        else if (slugcat == Name.Red) { maxFood = 9; foodToHibernate = 6; }
        else { maxFood = 7; foodToHibernate = 4; }
    }
}

// The save is "<svA>"-joined "KEY<svB>VALUE" sections; sections this class does not write itself are
// kept whole and written back.
public class SaveState
{
    public SlugcatStats.Name saveStateNumber;
    public PlayerProgression progression;
    public bool malnourished;
    public List<string> unrecognizedSaveStrings = new List<string>();

    public SaveState(SlugcatStats.Name saveStateNumber, PlayerProgression progression)
    {
        this.saveStateNumber = saveStateNumber;
        this.progression = progression;
    }

    public void LoadGame(string str, RainWorldGame game) => On.SaveState.LoadGameChain((self, save, g) =>
    {
        self.unrecognizedSaveStrings.Clear();
        foreach (string section in save.Split(new[] { "<svA>" }, StringSplitOptions.RemoveEmptyEntries))
        {
            string[] pair = section.Split(new[] { "<svB>" }, StringSplitOptions.None);
            if (pair[0] == "MALNOURISHED") self.malnourished = pair[1] == "1";
            else self.unrecognizedSaveStrings.Add(section);
        }
    })(this, str, game);

    /// <summary>
    /// This stub writes only the MALNOURISHED key itself. The game's SaveState writes many more
    /// keys of its own.
    /// </summary>
    public string SaveToString()
    {
        List<string> sections = new List<string> { "MALNOURISHED<svB>" + (malnourished ? "1" : "0") };
        sections.AddRange(unrecognizedSaveStrings);
        return string.Join("<svA>", sections);
    }

    public void AddUnrecognized(string[] parts)
    {
        unrecognizedSaveStrings.Add(string.Join("<svB>", parts));
    }
}

public class StoryGameSession
{
    public RainWorldGame game;
    public SaveState saveState;
    public SlugcatStats characterStats;
    public SlugcatStats[] characterStatsJollyplayer = new SlugcatStats[4];

    public StoryGameSession(RainWorldGame game)
    {
        this.game = game;
        saveState = new SaveState(game.rainWorld.progression.PlayingAsSlugcat, game.rainWorld.progression);
    }

    public void CreateJollySlugStats(bool m) => On.StoryGameSession.CreateJollySlugStatsChain((self, malnourished) =>
    {
        foreach (AbstractCreature player in self.game.Players)
        {
            PlayerState state = player.state as PlayerState;
            self.characterStatsJollyplayer[state.playerNumber] = new SlugcatStats(state.slugcatCharacter, malnourished);
        }
    })(this, m);
}

public class RainWorldGame
{
    public ProcessManager manager;
    public RainWorld rainWorld;
    public StoryGameSession session;
    public World world;
    public List<AbstractCreature> Players = new List<AbstractCreature>();
    public RoomCamera[] cameras;

    // One shelter room; a slugcat per co-op player, each followed by a camera with its HUD.
    public RainWorldGame(ProcessManager manager) => On.RainWorldGame.ctorChain((self, processManager) =>
    {
        self.manager = processManager;
        self.rainWorld = processManager.rainWorld;
        self.session = new StoryGameSession(self);
        SaveState saveState = self.session.saveState;
        saveState.LoadGame(self.rainWorld.progression.storedSave ?? "", self);
        self.world = new World(self);
        for (int i = 0; i < self.rainWorld.options.JollyPlayerCount; i++)
        {
            AbstractCreature player = new AbstractCreature(self.world, new CreatureTemplate(CreatureTemplate.Type.Slugcat), null, new WorldCoordinate(0, 10 + 4 * i, 2), new EntityID(i));
            player.state = new PlayerState(player, i, self.rainWorld.options.jollyPlayerOptionsArray[i].playerClass ?? saveState.saveStateNumber, false);
            player.realizedCreature = new Player(player, self.world.GetAbstractRoom(0).realizedRoom);
            self.Players.Add(player);
        }
        self.session.characterStats = new SlugcatStats(saveState.saveStateNumber, saveState.malnourished);
        self.session.CreateJollySlugStats(saveState.malnourished);
        self.cameras = self.Players.ConvertAll(player => new RoomCamera(self, player)).ToArray();
    })(this, manager);

    public bool IsStorySession => session != null;

    public StoryGameSession GetStorySession => session;

    public List<AbstractCreature> PlayersToProgressOrWin => Players;

    public void Update()
    {
        foreach (AbstractCreature player in Players) (player.realizedCreature as Player)?.Update(true);
        foreach (RoomCamera camera in cameras) camera.Update();
    }

    public void GrafUpdate(float timeStacker)
    {
        foreach (RoomCamera camera in cameras) camera.hud.Draw(timeStacker);
    }

    public void Win(bool malnourished, bool fromWarpPoint) => On.RainWorldGame.WinChain((self, m, warp) =>
    {
        self.GetStorySession.saveState.malnourished = m;
        self.rainWorld.progression.storedSave = self.GetStorySession.saveState.SaveToString();
        self.manager.upcomingProcess = ProcessManager.ProcessID.SleepScreen;
    })(this, malnourished, fromWarpPoint);

    public void GoToStarveScreen() => On.RainWorldGame.GoToStarveScreenChain(self => self.manager.upcomingProcess = ProcessManager.ProcessID.StarveScreen)(this);
}

public class World
{
    public RainWorldGame game;
    public AbstractRoom[] abstractRooms;

    public World(RainWorldGame game)
    {
        this.game = game;
        AbstractRoom shelter = new AbstractRoom(new IntVector2(40, 20), true);
        shelter.realizedRoom = new Room(shelter);
        abstractRooms = new[] { shelter };
    }

    public AbstractRoom GetAbstractRoom(int room) => abstractRooms[room];
}

public class AbstractRoom
{
    public IntVector2 size;
    public bool shelter;
    public Room realizedRoom;

    public AbstractRoom(IntVector2 size, bool shelter)
    {
        this.size = size;
        this.shelter = shelter;
    }
}

// A box of tiles with a two-tile floor and its entrance shortcut at the left.
public class Room
{
    public struct ShortcutData
    {
        public IntVector2 StartTile;
    }

    public AbstractRoom abstractRoom;
    public ShortcutData[] shortcuts = { new ShortcutData { StartTile = new IntVector2(1, 2) } };
    public AImap aimap;

    public Room(AbstractRoom abstractRoom)
    {
        this.abstractRoom = abstractRoom;
        aimap = new AImap(this);
    }

    public bool IsSolid(IntVector2 tile)
    {
        return tile.y < 2 || tile.x < 0 || tile.x >= abstractRoom.size.x || tile.y >= abstractRoom.size.y;
    }
}

public class AImap
{
    public Room room;

    public AImap(Room room)
    {
        this.room = room;
    }

    // A tile is narrow when solid ground lies right above it.
    public AItile getAItile(IntVector2 pos) => new AItile { narrowSpace = room.IsSolid(new IntVector2(pos.x, pos.y + 1)) };
}

public class AItile
{
    public bool narrowSpace;
}

public class ShelterDoor
{
    public bool closing;

    public void Close() => On.ShelterDoor.CloseChain(self => self.closing = true)(this);

    public static bool IsTileInsideShelterRange(AbstractRoom room, IntVector2 pos)
    {
        return room.shelter && pos.x >= 0 && pos.y >= 0 && pos.x < room.size.x && pos.y < room.size.y;
    }
}

public struct EntityID
{
    public int number;

    public EntityID(int number)
    {
        this.number = number;
    }
}

public struct WorldCoordinate
{
    public int room;
    public int x;
    public int y;

    public WorldCoordinate(int room, int x, int y)
    {
        this.room = room;
        this.x = x;
        this.y = y;
    }

    public IntVector2 Tile => new IntVector2(x, y);
}

public class CreatureTemplate
{
    public enum Type
    {
        Slugcat,
        SlugNPC
    }

    public Type type;

    public CreatureTemplate(Type type)
    {
        this.type = type;
    }
}

public class CreatureState
{
    public bool dead;
}

public class PlayerState : CreatureState
{
    public int playerNumber;
    public SlugcatStats.Name slugcatCharacter;
    public int foodInStomach;
    public int quarterFoodPoints;

    public PlayerState(AbstractCreature crit, int playerNumber, SlugcatStats.Name slugcatCharacter, bool isGhost)
    {
        this.playerNumber = playerNumber;
        this.slugcatCharacter = slugcatCharacter;
    }
}

public class AbstractCreature
{
    public World world;
    public CreatureTemplate creatureTemplate;
    public Creature realizedCreature;
    public WorldCoordinate pos;
    public EntityID ID;
    public CreatureState state;

    public AbstractCreature(World world, CreatureTemplate creatureTemplate, Creature realizedCreature, WorldCoordinate pos, EntityID ID) => On.AbstractCreature.ctorChain((self, w, template, realized, p, id) =>
    {
        self.world = w;
        self.creatureTemplate = template;
        self.realizedCreature = realized;
        self.pos = p;
        self.ID = id;
    })(this, world, creatureTemplate, realizedCreature, pos, ID);

    public AbstractRoom Room => world.GetAbstractRoom(pos.room);

    public void Die()
    {
        state.dead = true;
    }
}

public class Creature
{
    public AbstractCreature abstractCreature;
    public Room room;

    public Creature(AbstractCreature abstractCreature, Room room)
    {
        this.abstractCreature = abstractCreature;
        this.room = room;
    }

    public virtual Color ShortCutColor() => Color.white;

    /// <summary>
    /// This stub ignores bChunk and offsets from the abstract tile position. The game's
    /// Creature.IsTileSolid offsets from the tile of the given body chunk.
    /// </summary>
    public bool IsTileSolid(int bChunk, int relX, int relY)
    {
        return room.IsSolid(new IntVector2(abstractCreature.pos.x + relX, abstractCreature.pos.y + relY));
    }
}

public class Player : Creature, HUD.IOwnAHUD
{
    public enum BodyModeIndex
    {
        Default,
        CorridorClimb
    }

    public struct InputPackage
    {
        public int x;
        public int y;
        public bool jmp;
        public bool thrw;
        public bool pckp;
    }

    private static readonly Color[] playerColors = { new Color(1f, 1f, 1f), new Color(1f, 1f, 0.45f), new Color(1f, 0.45f, 0.45f), new Color(0.1f, 0.6f, 1f) };

    public InputPackage[] input = new InputPackage[10];
    public BodyModeIndex bodyMode;
    public int touchedNoInputCounter;
    public int shortcutDelay;
    public int forceSleepCounter;
    public bool inShortcut;
    public bool readyForWin;
    public bool ReadyForWinJolly;
    public bool ReadyForStarveJolly;
    public bool Sleeping;
    public bool stillInStartShelter;

    public Player(AbstractCreature abstractCreature, Room room) : base(abstractCreature, room)
    {
    }

    public bool RevealMap { get; set; }

    public HUD.HUD.OwnerType GetOwnerType() => HUD.HUD.OwnerType.Player;

    public bool isNPC => abstractCreature.creatureTemplate.type == CreatureTemplate.Type.SlugNPC;

    public override Color ShortCutColor() => isNPC ? base.ShortCutColor() : playerColors[State.playerNumber % playerColors.Length];

    private PlayerState State => abstractCreature.state as PlayerState;

    private StoryGameSession Session => abstractCreature.world.game.GetStorySession;

    // In a co-op story game each player has stats of their own.
    private bool JollyStats => ModManager.CoopAvailable && abstractCreature.world.game.IsStorySession && !isNPC;

    // In a co-op story game the food of every player but the first goes to the first.
    private bool SharedFood => JollyStats && State.playerNumber != 0;

    private Player FirstPlayer => abstractCreature.world.game.Players[0].realizedCreature as Player;

    public SlugcatStats slugcatStats => Hook.Run(MethodBase.GetCurrentMethod(), this, self => self.JollyStats ? self.Session.characterStatsJollyplayer[self.State.playerNumber] : self.Session.characterStats);

    public bool Malnourished => Hook.Run(MethodBase.GetCurrentMethod(), this, self => self.slugcatStats.malnourished);

    public void SetMalnourished(bool m) => On.Player.SetMalnourishedChain((self, malnourished) =>
    {
        SlugcatStats stats = new SlugcatStats(self.slugcatStats.name, malnourished);
        if (self.JollyStats) self.Session.characterStatsJollyplayer[self.State.playerNumber] = stats;
        else self.Session.characterStats = stats;
    })(this, m);

    public void AddFood(int add) => On.Player.AddFoodChain((self, amount) =>
    {
        if (self.SharedFood) { self.FirstPlayer.AddFood(amount); return; }
        self.State.foodInStomach = Math.Min(self.State.foodInStomach + amount, self.slugcatStats.maxFood);
        if (self.Malnourished && self.State.foodInStomach >= self.slugcatStats.maxFood) self.SetMalnourished(false);
    })(this, add);

    public void SubtractFood(int sub) => On.Player.SubtractFoodChain((self, amount) =>
    {
        if (self.SharedFood) { self.FirstPlayer.SubtractFood(amount); return; }
        self.State.foodInStomach = Math.Max(self.State.foodInStomach - amount, 0);
    })(this, sub);

    public void AddQuarterFood() => On.Player.AddQuarterFoodChain(self =>
    {
        if (self.SharedFood) { self.FirstPlayer.AddQuarterFood(); return; }
        if (self.State.foodInStomach >= self.slugcatStats.maxFood) return;
        if (++self.State.quarterFoodPoints < 4) return;
        self.State.quarterFoodPoints = 0;
        self.AddFood(1);
    })(this);

    public void Update(bool eu)
    {
        if (ModManager.CoopAvailable) JollyFoodUpdate();
        GrabUpdate(eu);
    }

    public void JollyFoodUpdate() => On.Player.JollyFoodUpdateChain(self => { })(this);

    // Trying to eat (pick-up held) while full makes the meter refuse the food.
    public void GrabUpdate(bool eu) => On.Player.GrabUpdateChain((self, e) =>
    {
        if (self.input[0].pckp && self.State.foodInStomach >= self.slugcatStats.maxFood) self.abstractCreature.world.game.cameras[0].hud.foodMeter.RefuseFood();
    })(this, eu);
}

public class RoomCamera
{
    public Room room;
    public int currentCameraPosition;
    public AbstractCreature followAbstractCreature;
    public HUD.HUD hud;

    public RoomCamera(RainWorldGame game, AbstractCreature follow)
    {
        followAbstractCreature = follow;
        room = follow.Room.realizedRoom;
        hud = new HUD.HUD(new[] { new FContainer(), new FContainer() }, game.rainWorld, follow.realizedCreature as Player);
        hud.AddPart(hud.karmaMeter = new HUD.KarmaMeter(hud));
        hud.AddPart(hud.rainMeter = new HUD.RainMeter(hud));
        hud.AddPart(hud.foodMeter = new HUD.FoodMeter(hud));
    }

    public void Update() => On.RoomCamera.UpdateChain(self => self.hud.Update())(this);
}
