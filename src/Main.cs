using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using On;
using UnityEngine;
using MonoMod.RuntimeDetour;
using System.Reflection;
using BepInEx;
using RWCustom;
using HUD;
using SplitScreenCoop;
using static UnityEngine.Random;

namespace IndividualFoodBars
{
    [BepInPlugin(MOD_ID, "Individual Food Bars", "0.1.0")]
    public class Main : BaseUnityPlugin
    {
        private const string MOD_ID = "prisator.individualfoodbars";

        //Main is a state machine, but happens to be the only machine, the following is the state.

        public static Dictionary<AbstractCreature, Foodvars> foodvars = new Dictionary<AbstractCreature, Foodvars>();
        /// <summary>
        /// Filled from the saved "FOODDATA" section when a save loads, and from
        /// MalnourishedFoodData when a game starts malnourished. It is cleared in every
        /// RainWorldGame constructor before the data is applied.
        /// </summary>
        public static List<LoadedFoodData> FoodData = new List<LoadedFoodData>(); //The cycle that started this cycle, used for determining how much food to set per character
        /// <summary>
        /// Filled by GameWin when the cycle ends malnourished, because no save section is written
        /// in that case. It is moved into FoodData only when the next game starts from a
        /// malnourished save state; otherwise it is cleared.
        /// </summary>
        public static List<LoadedFoodData> MalnourishedFoodData = new List<LoadedFoodData>(); //The last cycle if you were malnourished

        /// <summary>
        /// Set only for the duration of orig in PlayerGrabUpdate and null outside it. RefuseFood
        /// uses it to find which player's separate meter should shake.
        /// </summary>
        public static Player overrideply = null; //Only used within every UI updating in GrabUpdate, namely only food meter.

        /// <summary>
        /// While false, IsMalnourished reads the loaded food data; once the story game constructor
        /// has applied that data, it reads the live Foodvars instead.
        /// </summary>
        public static bool foodinitiated = false; // When set to true that indicates the custom food states (Namely calculating food) is initiated.
        public static bool forceWinCondition = false; //Used to force win condition with the EXILED hook (due to MSC)
        public static bool forcedWinCondition = false; //Used to force win condition with the EXILED hook (due to MSC)

        public delegate SlugcatStats orig_slugcatStats(Player self);

        /// <summary>
        /// True only while AddFood, SubtractFood or AddQuarterFood run with CoopAvailable forced
        /// off. During that window the slugcatStats and SetMalnourished hooks turn coop back on
        /// around their own orig call and then off again.
        /// </summary>
        public static bool infoodblock = false; // Indicates within a function concerning food, this makes it so certain functions call a uniform value. (the shared food between those)

        public static bool oshacompliantshelters = false;
        public static bool rotund = false;
        public static bool splitscreen = false;


        /// <summary>
        /// One per slugcat AbstractCreature, keyed in foodvars. The food property reads and writes
        /// the creature's PlayerState directly, so no copy of the value is kept.
        /// </summary>
        public class Foodvars // Can contain more later, each food meter will reference this for data.
        {
            public AbstractCreature creature;
            public bool malnourished = false;
            /// <summary>
            /// Once set by SetMalnourished it stays true for the cycle. GameWin then carries zero
            /// surplus food forward for that player.
            /// </summary>
            public bool wasMalnourished = false;

            public bool prevreadytowin = false;
            public bool prevreadytostarve = false;


            public int food
            {
                get
                {
                    return (creature.state as PlayerState).foodInStomach;
                }
                set
                {
                    (creature.state as PlayerState).foodInStomach = value;
                }
            }

            public Foodvars(AbstractCreature creature)
            {
                this.creature = creature;
            }
        }

        /// <summary>
        /// One record per player number, in the order plynum, food, malnourished, dead. This
        /// matches the field order of the "&lt;foodB&gt;" string saved in GameWin.
        /// </summary>
        public class LoadedFoodData //Each loaded character will have a food data slot, which will be used to set food values on gamestart/restart
        {
            public int plynum;
            public int food;
            public bool malnourished;
            public bool dead;

            public LoadedFoodData(int plynum, int food, bool malnourished, bool dead)
            {
                this.plynum = plynum;
                this.food = food;
                this.malnourished = malnourished;
                this.dead = dead;
            }

        }

        //We need exception checks for option validation (as well as general code quality since we arent garbage.)
        //This is a special exception that basically just ensures we can amount to anything if the options explode.
        public static SystemException exception = null;

        //Each hook relies on this existing, if it doesnt, it shouldnt work.
        public static IndividualConfigStuff config;

        /// <summary>
        /// The config is built before OnModsInit is hooked. If it throws a SystemException, the
        /// exception is kept and logged later, and the options menu is not registered.
        /// </summary>
        public void OnEnable()
        {
            try
            {
                config = new IndividualConfigStuff(this);
            }
            //So we are catching a system exception, which the code below ONLY throws, which indicates that we have a source of breaking outside of just simple code errors, so we should boot up normally without pain of scissors mid brain.
            //We get this from a reference from an option validation.
            catch (SystemException e)
            {
                //Lets set our exception, which we will error on during load
                exception = e;
            }

            On.RainWorld.OnModsInit += OnModInit;
        }

        public static RainWorldGame game;

        /// <summary>
        /// game is static and can still be null before the first RainWorldGame is constructed.
        /// </summary>
        public static bool storysession
        {
            get
            {
                return game!=null && game.IsStorySession; //game could be null when queriening this property, the compounded if prevents this. THanks works on my machine! :>
            }
        }

        /// <summary>
        /// Malnourished and slugcatStats are property getters, so they are detoured by reflection.
        /// The target methods are looked up by name, so renaming PlayerMalnourished or slugcatStats
        /// makes GetMethod return null.
        /// </summary>
        public static void ApplyHooks()
        {
            On.Player.JollyFoodUpdate += JollyFoodOverride;
            On.Player.GrabUpdate += PlayerGrabUpdate;


            On.Player.AddFood += AddFood;
            On.Player.SubtractFood += SubtractFood;
            On.Player.AddQuarterFood += AddQuarterFood;
            On.Player.SetMalnourished += SetMalnourished;


            On.HUD.FoodMeter.RefuseFood += RefuseFood;
            On.HUD.FoodMeter.Draw += FoodMeterDraw;
            On.HUD.FoodMeter.UpdateShowCount += UpdateShowCount;

            On.AbstractCreature.ctor += AbstractCreatureCtor;
            On.RainWorldGame.ctor += RainWorldGame_ctor;
            On.RainWorldGame.Win += GameWin;
            On.RainWorldGame.GoToStarveScreen += GoToStarveScreen;
            On.RoomCamera.Update += RoomCameraUpdate;
            On.SaveState.LoadGame += OnLoadGame;

            On.StoryGameSession.CreateJollySlugStats += CreateJollySlugcats;

            On.ShelterDoor.Close += ShelterDoorClose;

            new Hook(typeof(Player).GetProperty("Malnourished", BindingFlags.Instance | BindingFlags.Public).GetGetMethod(),
                typeof(Main).GetMethod("PlayerMalnourished", BindingFlags.Static | BindingFlags.Public));

            new Hook(typeof(Player).GetProperty("slugcatStats", BindingFlags.Instance | BindingFlags.Public).GetGetMethod(),
                typeof(Main).GetMethod("slugcatStats", BindingFlags.Static | BindingFlags.Public));
        }

        /// <summary>
        /// Both compatibility flags are reset before the mod list is scanned. splitscreen is not
        /// reset, so once it is set it stays set.
        /// </summary>
        public static void OnModInit(On.RainWorld.orig_OnModsInit orig, RainWorld self)
        {
            oshacompliantshelters = false;
            rotund = false;

            orig(self);

            ApplyHooks();

            //This error means the options failed to load, so we only log it.
            if (exception == null)
            {


                MachineConnector.SetRegisteredOI(MOD_ID, config);

                foreach (ModManager.Mod mod in ModManager.ActiveMods)
                {
                    // The flags are only set when the config loaded without error. After a failed
                    // config load, all compatibility flags stay false.
                    if (mod.id == "osha-shelters") oshacompliantshelters = true;
                    else if (mod.id == "willowwisp.bellyplus") rotund = true;
                    else if (mod.id == "henpemaz_splitscreencoop") splitscreen = true;
                }
            }
            else
            {
                Debug.LogException(exception);
            }
        }

        /// <summary>
        /// The Foodvars entry is created before orig runs, so it already exists for any code the
        /// constructor calls. Only slugcats get an entry, which is why fvars returns null for other
        /// creatures.
        /// </summary>
        public static void AbstractCreatureCtor(On.AbstractCreature.orig_ctor orig, AbstractCreature self, World world, CreatureTemplate creatureTemplate, Creature realizedCreature, WorldCoordinate pos, EntityID ID)
        {
            if (creatureTemplate.type == CreatureTemplate.Type.Slugcat)
            {
                foodvars[self] = new Foodvars(self);
            }

            orig(self, world, creatureTemplate, realizedCreature, pos, ID);
        }

        public delegate bool orig_Malnourished(Player self);

        /// <summary>
        /// When infoodblock is set, the food calls run with coop off. Turning coop back on here
        /// lets orig return the per-player jolly stats instead of the shared single-player ones.
        /// </summary>
        public static SlugcatStats slugcatStats(orig_slugcatStats orig, Player self)
        {
            if (infoodblock) ModManager.CoopAvailable = true;

            SlugcatStats stats = orig(self);

            if (infoodblock) ModManager.CoopAvailable = false;

            return stats;
        }

        /// <summary>
        /// Returns null for creatures that have no entry. Callers such as SetMalnourished and
        /// PlayerMalnourished dereference the result without checking it.
        /// </summary>
        public static Foodvars fvars(AbstractCreature crit)
        {
            return foodvars.ContainsKey(crit) ? foodvars[crit] : null;
        }

        public static PlayerState sta(AbstractCreature crit)
        {
            return crit.state as PlayerState;
        }

        /// <summary>
        /// The static overrideply is restored to null after orig, so HUD calls made outside a
        /// player's grab update fall back to the vanilla meter.
        /// </summary>
        public static void PlayerGrabUpdate(On.Player.orig_GrabUpdate orig, Player self, bool eu) //We need this to identify what players HUD is going to be updated to solve the issue of colliding playermeters (or just meters simply). It also works with shared meters which is cool.
        {
            overrideply = self;
            orig(self, eu);
            overrideply = null;
        }

        public static void RefuseFood(On.HUD.FoodMeter.orig_RefuseFood orig, FoodMeter self)
        {
            if (!ModManager.CoopAvailable)
            {
                orig(self);
                return;
            }
            else if (overrideply != null && MyFoodMeter(overrideply) != null)
            {
                MyFoodMeter(overrideply).RefuseFood();
                return;
            }
            orig(self);
        }

        public static void FoodMeterDraw(On.HUD.FoodMeter.orig_Draw orig, FoodMeter self, float timeStacker)
        {
            if (!ModManager.CoopAvailable)
            {
                orig(self, timeStacker);
                return;
            }
            // Only the player-owned, non-pup vanilla meter is altered. Its own visibility counters
            // are zeroed every frame, so its fade is recomputed from zero each draw.
            bool isPlayerMeter = self.hud.owner.GetOwnerType() == HUD.HUD.OwnerType.Player && !self.IsPupFoodMeter;
            if (isPlayerMeter) //Player are special because they share with creatures names, ignore if the hud is for something else.
            {
                self.visibleCounter = 0;
                //The effectively forces continous determination of fade.
                self.lastFade = 0f;
                self.fade = 0f;
            }

            orig(self, timeStacker); //Draw.

            //We handle it post handling meters, as drawpos still uses cycle metercount for visibility determination and we arnt discarding that.
            //What we do here is just override fade to the maximum of all meters visibilities, which technically just determines if anything is visible, not all of cycle.

            if (isPlayerMeter)
            {
                // Runs after orig so that DrawPos still sees the vanilla fade logic. The final
                // fade becomes the highest fade among the separate meters; with no separate meters
                // it is 0.
                List<SeparateFoodMeter> meters = FoodMeters(self.hud);
                float maximum = 0f;
                foreach (SeparateFoodMeter meter in meters) {
                    maximum = Mathf.Max(maximum, meter.fade);
                }
                self.fade = maximum;
            }
        }

        public static void UpdateShowCount(On.HUD.FoodMeter.orig_UpdateShowCount orig, FoodMeter self)
        {
            if (!ModManager.CoopAvailable)
            {
                orig(self);
                return;
            }

            // For the player HUD under coop, vanilla show-count stepping is skipped entirely,
            // because each SeparateFoodMeter steps its own count.
            if (self.hud.owner.GetOwnerType() == HUD.HUD.OwnerType.Player && !self.IsPupFoodMeter)
            { //Again, we dont call a region that will completely fuck up all or a portion of foodmeters because it would fuck up the second player, otherwise you could call original and let it call only once if it failed.
                return; //And we dont wanat to call it if it failed soooo...
            }
            orig(self);

        }


        /// <summary>
        /// This hook is never registered in ApplyHooks.
        /// </summary>
        public static void GameUpdate(On.HUD.FoodMeter.orig_GameUpdate orig, FoodMeter self)
        {
            if (ModManager.CoopAvailable && !self.IsPupFoodMeter)
            {
                return;
            }

            orig(self);
        }

        //This hook changes it so the shelter requires all players
        //The shelter door door is delayed by the other player if one or more are still progressing.
        //If a player is dead, the door will be sealed as normal (None cocoon players are dead, unless they are supposed to be dead)
        //If a player are in malnourished mode (losing food within the cycle), they have to reach their food quarter pips to be able to progress.
        //Similarly, if a player hastn't reached the quarter pips on death, they are also required to reach it.
        //On forcesleep state (no cocoons), the player must be out of normal required timing to be counted as completed.
        //This hook has inbuilt support for non-vanilla shelters doors.
        public static void ShelterDoorClose(On.ShelterDoor.orig_Close orig, ShelterDoor self)
        {
            // If the other shelter mod is active or the option is off, the vanilla door behaviour
            // applies.
            if (oshacompliantshelters || !config.modifyShelterDoors.Value) { orig(self); return; }

            // The door only counts players with coop on and more than one player. A single player
            // goes straight to orig.
            if (ModManager.CoopAvailable && game.Players.Count > 1)
            {
                try
                {
                    int doorsAllowed = 0;
                    foreach (AbstractCreature player in game.PlayersToProgressOrWin)
                    {
                        // An absent or dead player counts toward closing, except on HARD, where
                        // they never count, so the door waits until the others also meet the
                        // count.
                        if (player.realizedCreature == null || player.state.dead)
                        {

                            //Hard mode delays cooldown as well. see beyond.
                            if (game.rainWorld.options.jollyDifficulty != Options.JollyDifficulty.HARD) doorsAllowed++;
                        }
                        else
                        {

                                // settledInShelter requires the player to be in a shelter room, more than 6
                                // Manhattan tiles from the first shortcut's start, inside the door
                                // range, and, under MMF, idle for over 10 ticks and not
                                // corridor-climbing. It only matters for the malnourished branch
                                // below.
                                bool settledInShelter = player.realizedCreature.room != null //First off there must be a room
                                                                                 //This one here makes sure you are close to the start of the shortcut still, making sure you aren't in a progress state to be blocked by a door for some reason
                                && player.Room.shelter && Custom.ManhattanDistance(player.pos.Tile, (player.realizedCreature as Player).room.shortcuts[0].StartTile) > 6
                                                                                                                                                                    //Also we have a braindead cooldown in the moment. So as a rule, you wont do anything too close to the shelter, as we dont want the door to handle this in-detail!
                                && (!ModManager.MMF || (player.realizedCreature as Player).bodyMode != Player.BodyModeIndex.CorridorClimb && (player.realizedCreature as Player).touchedNoInputCounter > 10) && ShelterDoor.IsTileInsideShelterRange(player.Room, player.pos.Tile);
                            //Also there must not be a stop to the shortcut delay.
                            if (((player.realizedCreature as Player).shortcutDelay <= 0) //, and we add a shelter specific door timeout because I hate this door so much? sure.
                                && player.realizedCreature.room != null && !player.realizedCreature.room.aimap.getAItile(player.pos.Tile).narrowSpace
                                //A player that is ready to win, ready to starve or sleeping outside the start shelter credits themselves.
                                && ((player.realizedCreature as Player).ReadyForWinJolly || (player.realizedCreature as Player).readyForWin || (player.realizedCreature as Player).ReadyForStarveJolly ||
                                ((player.realizedCreature as Player).Sleeping && !(player.realizedCreature as Player).stillInStartShelter) ||
                                // Malnourishment support, we countdown pips. MalnourishedRatio just determines the minimum score required to advance.
                                //then the player reference must be inside the door range, otherwise we wouldnt be able to advance
                                ((fvars(player).malnourished && !(player.realizedCreature as Player).stillInStartShelter && MalnourishedRatio() < 1f && game.rainWorld.options.jollyDifficulty != Options.JollyDifficulty.HARD && sta(player).foodInStomach < (player.realizedCreature as Player).slugcatStats.foodToHibernate) && settledInShelter)))
                            {
                                doorsAllowed++;
                            }
                        }
                    }
                    // Every player in PlayersToProgressOrWin must be counted. Otherwise the close
                    // call is dropped, and it can happen again on a later call.
                    if (doorsAllowed < game.PlayersToProgressOrWin.Count)
                    {
                        return;//Dont allow the door to close to the next cycle if the door count is less.
                    }
                    // orig runs with coop off so that the vanilla jolly checks do not veto the
                    // close the count above already allowed. Coop is restored afterwards.
                    ModManager.CoopAvailable = false;
                    orig(self);
                    ModManager.CoopAvailable = true;
                }
                catch (SystemException e)
                {
                    Debug.LogException(e);
                    orig(self);
                }
                return;
                
            }
            orig(self);
        }

        /// <summary>
        /// Looks up a player's malnourished flag by player number. Before food data is applied it
        /// reads the list matching the save's malnourished state; afterwards it reads the live
        /// Foodvars. It returns false when the player is not found.
        /// </summary>
        public static bool IsMalnourished(int plynum)
        {
            if (!foodinitiated)
            {
                foreach (LoadedFoodData dat in storysession && game.GetStorySession.saveState.malnourished ? MalnourishedFoodData : FoodData)
                {
                    if (dat.plynum == plynum) return dat.malnourished;
                }
            }
            else
            {
                foreach (KeyValuePair<AbstractCreature, Foodvars> fv in foodvars)
                {
                    if (sta(fv.Value.creature).playerNumber == plynum) return fv.Value.malnourished;
                }
            }

            return false;
        }

        public static bool SplitscreenPermaSplit()
        {
            return SplitScreenCoop.SplitScreenCoop.alwaysSplit; //cross compatibility = bad idea.
        }

        public static bool SplitscreenDualDisplay()
        {
            return SplitScreenCoop.SplitScreenCoop.dualDisplays; //cross compatibility = bad idea.
        }

        public static void JollyFoodOverride(On.Player.orig_JollyFoodUpdate orig, Player self)
        {
            if (storysession)
            {
                //While MyFoodMeter works for arena meter initiation, it's very tricky to get around in the general context while it's obvious you dont mean to use it, the idea I had also failed since It's a pure reference.
                //I have made a pure conditional function below
                RoomCamera cam = game.cameras[0];
                // Starts with camera 0 and switches to the first camera that follows this player
                // and either differs in room or position from camera 0 or has a split-screen mode
                // on. Camera 0 otherwise.
                foreach (RoomCamera camera in self.abstractCreature.world.game.cameras)
                {
                    //This is the proper anti-dupe for the arena, while my equality is bad, It does everything it should get away.
                    //Do note rotund and the base game ignores splitscreen cameras, they both only consider the first player for the bars.
                    if ((cam.room != camera.room || cam.currentCameraPosition != camera.currentCameraPosition || (splitscreen && SplitscreenPermaSplit()) || (splitscreen && SplitscreenDualDisplay())) && camera.followAbstractCreature == self.abstractCreature)
                    {
                        cam = camera;
                        break;
                    }
                }
                SeparateFoodMeter meter = MyFoodMeter(self);
                // A meter attached to a different camera is removed from that camera's HUD before
                // a new one is created, so one player never has two meters.
                if (meter == null || meter.myCamera != cam)
                {
                    if (meter != null) { meter.ClearSprites(); meter.myCamera.hud.parts.Remove(meter); Debug.Log("Clearing food meter, mismatching cameras"); }
                    Debug.Log("Create new food meter");
                    // The meter's circle count and survival line are fixed at creation from the
                    // player's current stats. A stats change only shows once a new meter is
                    // created.
                    cam.hud.AddPart(new SeparateFoodMeter(cam.hud, cam, self.abstractCreature, self.slugcatStats.maxFood, self.slugcatStats.foodToHibernate));
                }
            }
        }

        public static void CreateJollySlugcats(On.StoryGameSession.orig_CreateJollySlugStats orig, StoryGameSession self, bool m)
        {
            orig(self, m);
            // Runs after orig so the per-player stats that orig created are replaced. The
            // malnourished flag comes from the loaded or live data rather than a shared value.
            for (int i = 0; i < self.game.world.game.Players.Count; i++)
            {
                PlayerState p = self.game.Players[i].state as PlayerState;
                // A null class in the jolly options means the player uses the save's own slugcat.
                SlugcatStats.Name name = self.game.rainWorld.options.jollyPlayerOptionsArray[p.playerNumber].playerClass;
                if (name == null)
                {
                    name = self.saveState.saveStateNumber;
                }

                Debug.Log("Creating slugclass for ply" + p.playerNumber.ToString() + ", Malnourished: " + IsMalnourished(p.playerNumber));

                self.characterStatsJollyplayer[p.playerNumber] = new SlugcatStats(name, IsMalnourished(p.playerNumber));

                // Integer truncation after multiplying by the option. For example, 7 max food and
                // 4 to hibernate at ×2 become 14 and 8.
                self.characterStatsJollyplayer[p.playerNumber].maxFood = (int)(self.characterStatsJollyplayer[p.playerNumber].maxFood * config.plyFoodMul.Value);
                self.characterStatsJollyplayer[p.playerNumber].foodToHibernate = (int)(self.characterStatsJollyplayer[p.playerNumber].foodToHibernate * config.plyFoodMul.Value);
            }
        }

        public static void SetMalnourished(On.Player.orig_SetMalnourished orig, Player self, bool m)
        {
            if (infoodblock)
            {
                ModManager.CoopAvailable = true;
            }

            // NPC slugcats keep the vanilla flag only and have no Foodvars written.
            if (!self.isNPC)
            {
                fvars(self.abstractCreature).malnourished = m;
                // wasMalnourished is only ever set here, never cleared, so it is sticky for the
                // cycle.
                if (m) fvars(self.abstractCreature).wasMalnourished = m;
            }

            orig(self, m);

            if (infoodblock)
            {
                ModManager.CoopAvailable = false;
            }
        }

        /// <summary>
        /// Runs orig with coop off so food is applied to this player's own state instead of through
        /// the shared jolly path. infoodblock lets the nested hooks restore coop where they need
        /// per-player stats.
        /// </summary>
        public static void AddFood(On.Player.orig_AddFood orig, Player self, int add) //Native cooperation bug with food overfill, player 0's data determines all food.
        {
            if (ModManager.CoopAvailable && !self.isNPC)
            {
                infoodblock = true;
                ModManager.CoopAvailable = false;
                orig(self, add);
                ModManager.CoopAvailable = true;
                infoodblock = false;
            }
            else orig(self, add);
        }

        public static void SubtractFood(On.Player.orig_SubtractFood orig, Player self, int sub)
        {
            if (ModManager.CoopAvailable && !self.isNPC)
            {
                infoodblock = true;
                ModManager.CoopAvailable = false;
                orig(self, sub);
                ModManager.CoopAvailable = true;
                infoodblock = false;
            }
            else orig(self, sub);
        }

        public static void AddQuarterFood(On.Player.orig_AddQuarterFood orig, Player self)
        {
            if (ModManager.CoopAvailable && !self.isNPC)
            {
                infoodblock = true;
                ModManager.CoopAvailable = false;
                orig(self);
                ModManager.CoopAvailable = true;
                infoodblock = false;
            }
            else orig(self);
        }

        /// <summary>
        /// Returns the meters in HUD part order. That order decides each meter's stacking row
        /// through MyFoodMeterIndex.
        /// </summary>
        public static List<SeparateFoodMeter> FoodMeters(HUD.HUD hud)
        { 
            List<SeparateFoodMeter> meters = new List<SeparateFoodMeter>();
            foreach(var part in hud.parts)
            {
                if (part is SeparateFoodMeter) meters.Add(part as SeparateFoodMeter); 
            }
            return meters;
        }

        public static int MyFoodMeterIndex(SeparateFoodMeter foodMeter, HUD.HUD hud)
        {
            return FoodMeters(hud).IndexOf(foodMeter);
        }

        /// <summary>
        /// Searches every camera's HUD, because the meter may be on a split-screen camera. Returns
        /// null if the player has no meter yet.
        /// </summary>
        public static SeparateFoodMeter MyFoodMeter(Player self)
        {
            foreach(RoomCamera cam in game.cameras)
            {
                foreach(HudPart part in cam.hud.parts)
                {
                    if (part is SeparateFoodMeter && (part as SeparateFoodMeter).ply == self.abstractCreature) return part as SeparateFoodMeter;
                }
            }

            return null;
        }

        public static void RoomCameraUpdate(On.RoomCamera.orig_Update orig, RoomCamera self)
        {


            orig(self);
        }

        //This determins wether the current journey of the players results in malnourished
        //Not taking into account things that refuse pips, like bruhmaster!
        //The idea here is suicide counts as starving/malnourished if the option is enabled.
        //This player count stuff could be included in a game reference but with my already existing management of this stuff, it was easier to do this than reference that.
        public static int NewMalnourishedCount()
        {
            // A player counts as malnourished if their food is below foodToHibernate. If the
            // option is on, dead or unrealised players count too. Any exception for a player is
            // logged and that player is not counted.
            if (game == null) return 0;
            int count = 0;
            foreach (AbstractCreature player in game.Players)
            {
                try
                {
                    if ((config.malnourishedAfterDeath.Value && ( player.state.dead || player.realizedCreature == null ))
                        || sta(player).foodInStomach < (player.realizedCreature as Player).slugcatStats.foodToHibernate) count++;
                }
                catch (SystemException e)
                {
                    Debug.LogException(e);
                }
            }
            return count;
        }

        //Used to check the ratio of players meeting or not meeting the enforced conditions.
        public static float MalnourishedRatio()
        {
            // Gives the share of players who are malnourished. For example, 1 of 4 players short
            // gives 0.25.
            if (game == null) return 0; return ((float)NewMalnourishedCount()) / game.Players.Count;
        }

        //What happens here?
        //
        //Each player has the food count used to determine malnourished state modified to set in the next start, if not malnourished the food counts are saved with the cycle.
        //We also have to account for death, cocoons and non-cocoons. This is similarily stored like the computeed food, but with a variable showing if a player ended up dead or not.
        public static void GameWin(On.RainWorldGame.orig_Win orig, RainWorldGame self, bool malnourished, bool fromWarpPoint)
        {
            // If a process change is already pending, or coop is off, the vanilla win runs with no
            // food data recorded.
            if (self.manager.upcomingProcess != null)
            {
                orig(self, malnourished, fromWarpPoint);
                return;
            }
            else if (!ModManager.CoopAvailable)
            {
                orig(self, malnourished, fromWarpPoint);
                return;
            }

            string foodDataSection = "";

            //Then we compare to determine difficulty related malnourished, the rest is based on the players statistics from the cycle.
            try
            {
                // The malnourished share needed is above 0 on HARD, above 0.5 on NORMAL, and above
                // 0.75 otherwise. For example, 3 of 4 short (0.75) is malnourished on NORMAL but
                // not on EASY.
                if (self.rainWorld.options.jollyDifficulty == Options.JollyDifficulty.HARD) malnourished = MalnourishedRatio() > 0f; //No pips can refuse food in non-malnourished mode, complete or nothing.
                else if (self.rainWorld.options.jollyDifficulty == Options.JollyDifficulty.NORMAL) malnourished = MalnourishedRatio() > .5f;
                else malnourished = MalnourishedRatio() > .75f; //Easy has majorly more preferences. If you read the above comment, No! you cannot abuse this by dieing, which among obviously being suicidal and dangeerous IS NOT suggested from me, it will CRIPPLE your run as you dont go through your cocoon.
                //This possibly could be handled better mathematically but it just works.
            }
            catch (SystemException e)
            {
                Debug.LogException(e);
            }

            //Where my dumb brain starts.

            for (int z = 0; z < self.Players.Count; z++)
            {
                PlayerState playerState = sta(self.Players[z]); //The foodstats between slugstats and state are shared, we cant get the state chosen food through normal means (by choice, not forced)

                //physical object doesnt exist or they are dead.

                if (self.Players[z].state.dead || self.Players[z].realizedCreature == null)
                {

                    //Hey kids, we enforce nothing but a negative for food and who are malnourished (if the ratio marks us as malnourished lol)
                    if (malnourished)
                    {
                        // A dead player carries 0 food forward and the dead flag false. They are
                        // malnourished next cycle only if the option is on.
                        MalnourishedFoodData.Add(new LoadedFoodData(playerState.playerNumber, 0, config.malnourishedAfterDeath.Value, false));
                    }
                    else foodDataSection += (foodDataSection == "" ? "" : "<foodA>") + playerState.playerNumber.ToString() + "<foodB>" + 0.ToString() + "<foodB>" + config.malnourishedAfterDeath.Value.ToString() + "<foodB>" + false.ToString();

                    continue;
                }

                //Why if we are in an arena or safari, do we even care about this?
                //Oh it also calculates overstuffing

                //We want to calculate food only on the cycle outcome, not before it.

                int food = fvars(self.Players[z]).wasMalnourished ? 0 : GetFood(playerState) - (self.Players[z].realizedCreature as Player).slugcatStats.foodToHibernate;

                //Remove overstuffing, put only half of the remaining overstuffing on the next cycle.

                if (food > (self.Players[z].realizedCreature as Player).slugcatStats.maxFood)
                {
                    // Food above maxFood is halved and the remainder dropped. For example, with
                    // max 7, a surplus of 11 becomes 7 + 4/2 = 9.
                    int over = food - (self.Players[z].realizedCreature as Player).slugcatStats.maxFood;
                    int normal = food - over;

                    over /= 2;

                    food = normal + over;
                }

                //Determine malnourished next cycle wise of this cycle.

                bool nextCycleNaturalMalnourished = GetFood(playerState) < (self.Players[z].realizedCreature as Player).slugcatStats.foodToHibernate;

                //Determine malnourished next cycle wise of this cycle if was malnourished.
                //
                //This handles tricky jolly mechanics, as these things just cannot be summed easily.

                bool nextCycleMalnourished = fvars(self.Players[z]).malnourished && GetFood(playerState) < (self.Players[z].realizedCreature as Player).slugcatStats.foodToHibernate;

                // A malnourished outcome keeps the data in memory only, because no save section is
                // written for it below. The data is read back by the next constructor when the
                // save is malnourished.
                if (malnourished) //Returns or not.
                {
                    if (!self.Players[z].state.dead) MalnourishedFoodData.Add(new LoadedFoodData(playerState.playerNumber, food, nextCycleNaturalMalnourished, nextCycleMalnourished));
                    else MalnourishedFoodData.Add(new LoadedFoodData(playerState.playerNumber, 0, config.malnourishedAfterDeath.Value, false));
                }
                else //Without malnourishment, the data is not required to handle loaded data.
                {
                    if (!self.Players[z].state.dead) foodDataSection += (foodDataSection == "" ? "" : "<foodA>") + playerState.playerNumber.ToString() + "<foodB>" + food.ToString() + "<foodB>" + nextCycleNaturalMalnourished.ToString() + "<foodB>" + nextCycleMalnourished.ToString();
                    else foodDataSection += (foodDataSection == "" ? "" : "<foodA>") + playerState.playerNumber.ToString() + "<foodB>" + 0.ToString() + "<foodB>" + config.malnourishedAfterDeath.Value.ToString() + "<foodB>" + false.ToString();
                }
            }

            Debug.Log("DATA: " + foodDataSection);

            //No data, no cycle saving as unrecognized. Otherwise, the game tells the save to save as unrecognized. we use unrecognized to add our own saving data.
            if (foodDataSection != "" && !malnourished)
            {
                //The data is in the following format:

                /*

                - Start - increment inside "", always has a section indicator

                "<svA>FOODDATA<svB>" + one or more "plynumber<foodB>food<foodB>malnourished<foodB>dead", joined by "<foodA>" ... 1 to infinite players supported (1~4 in normal, but) ... put side by side, <> verbosity is so the game statement code doesnt get confused with anything at all, extremely safe.

                - end

                */

                self.GetStorySession.saveState.AddUnrecognized(new string[] { "FOODDATA", foodDataSection }); //Safe against mods that utilize section feature from unrecognised, changes right inside the field not another.
            }

            orig(self, malnourished, fromWarpPoint);
        }

        /// <summary>
        /// When the companion mod is active, its belly count replaces foodInStomach, so the count
        /// can exceed maxFood.
        /// </summary>
        public static int GetFood(PlayerState stat)
        {
            if (!rotund) return stat.foodInStomach;
            else return GetOverFood(stat);
        }

        public static int GetOverFood(PlayerState stat)
        {

            // Player numbers 0–3 map to the companion's per-player options. Any other number falls
            // through and indexes game.Players by player number.
            if (stat.playerNumber == 0 && !BPOptions.fatP1.Value || stat.playerNumber == 1 && !BPOptions.fatP2.Value || stat.playerNumber == 2 && !BPOptions.fatP3.Value || stat.playerNumber == 3 && !BPOptions.fatP4.Value)
            {
                return stat.foodInStomach;
            }

            return RotundWorld.AbsBellyClass.GetAbsBelly(game.Players[stat.playerNumber]).myFoodInStomach; //get overfood for bellyplus compat
        }

        public static void GoToStarveScreen(On.RainWorldGame.orig_GoToStarveScreen orig, RainWorldGame self)
        {
            // Under coop with more than one player, the starve screen is never opened from here.
            if (ModManager.CoopAvailable && game.Players.Count > 1) return; //let map handle it
            orig(self);
        }

        //We should probably not use it for our own shared reference becuaes this reference cleans up.

        public static void OnLoadGame(On.SaveState.orig_LoadGame orig, SaveState self, string str, RainWorldGame game)
        {
            orig(self, str, game);

            // An empty string or a safari session loads nothing, but the FOODDATA strings are
            // still stripped below.
            if (str == "" || self.progression.rainWorld.safariMode) //The save section doesnt exist or it's a safari runtime cycle which doesnt save data.
            {
                Debug.Log("INDIVIDUAL FOOD FOUND NOTHING TO LOAD");
            }
            else
            {

                //There is a valid set of files to check first.
                //We can check the sections for verification of if our sectiond ata exists.

                //Sections are denoted by <svA> first followed by Mod info, then inside the same section the saved bytes, otherwise if isnt a registered save piece, unrecognized.


                string[] chunks = Regex.Split(str, "<svA>");
                List<string[]> sections = new List<string[]>();

                for (int u = 0; u < chunks.Length; u++)
                {
                    // Splits each "<svA>" chunk into a key and its data at "<svB>". Empty leading
                    // chunks are skipped.
                    string[] pair = Regex.Split(chunks[u], "<svB>");
                    if (pair.Length > 0 && pair[0].Length > 0)
                    {
                        sections.Add(pair);
                    }
                }

                foreach(string[] section in sections)
                {
                    if(section[0] == "FOODDATA")
                    {
                        //The following data is avaliable: plynum food malnourished dead


                        string[] records = Regex.Split(section[1], "<foodA>");
                        Debug.Log("Found Food Data! " + section[1]);
                        foreach (string record in records)
                        {
                            string[] fields = Regex.Split(record, "<foodB>");
                            int plynum, food;
                            bool malnourished, dead;
                            // A record is used only if all four fields parse. A malformed record
                            // is skipped silently, and one with fewer than four fields throws.
                            if (int.TryParse(fields[0], out plynum) && int.TryParse(fields[1], out food) && bool.TryParse(fields[2], out malnourished) && bool.TryParse(fields[3], out dead))
                            {
                                FoodData.Add(new LoadedFoodData(plynum, food, malnourished, dead));
                                Debug.Log("FOOD DATA LOADED: " + plynum.ToString() + " FOOD: " + food.ToString() + " MALNOURISHED: " + malnourished.ToString() + " DEAD: " + dead.ToString());
                            }
                        }
                    }
                }
            }

            // FOODDATA strings are removed after parsing so they are not saved back a second time.
            // The index and count step back by one after each removal.
            int count = self.unrecognizedSaveStrings.Count;
            for (int i = 0; i < count; i++)
            {
                string saveString = self.unrecognizedSaveStrings[i];
                if (saveString.Contains("FOODDATA")) { self.unrecognizedSaveStrings.RemoveAt(i); i--; count--; }
            }
        }

        public static bool PlayerMalnourished(orig_Malnourished orig, Player self)
        {
            
            if (self.isNPC) return orig(self); //This as false will cause weird problems for AI

            // With coop on, the flag comes only from Foodvars; with coop off, only from the
            // vanilla getter. NPCs always use the vanilla getter.
            return (!ModManager.CoopAvailable && orig(self)) || ( ModManager.CoopAvailable && fvars(self.abstractCreature).malnourished);
        }

        public static void TrySetBellyStateFood(AbstractCreature ply, int food)
        {
            if (rotund)
            {
                SetBellyStateFood((ply.state as PlayerState).playerNumber, food);
            }
        }

        //Inside of bellyplus we have our own hook for our food state, this allows us to set that value there.
        //Rotund here refers to bellyplus as well, we specify it explicetly so we can add or change more features to the bellyplus support system later, we kinda support rotundworld as well, we just use a convolated reference rotund <-> bellyplus.
        //I love the massive terminology confusion that brings into the code! Definitely adds character.
        public static void SetBellyStateFood(int plynum, int food)
        {
            RotundWorld.AbsBellyClass.GetAbsBelly(game.Players[plynum]).myFoodInStomach = food;
        }

        public static void RainWorldGame_ctor(On.RainWorldGame.orig_ctor orig, RainWorldGame self, ProcessManager manager)
        {
            foodinitiated = false;
            game = self;
            // foodvars is cleared before orig, so the slugcats that orig constructs get fresh
            // entries through the AbstractCreature hook.
            FoodData.Clear();
            foodvars.Clear(); //Must clear because Expedition.

            orig(self, manager);

            //Handles Starting/Restarting at the campaign start cycle, we asume they are the same, food wise.
            if (self.IsStorySession) //You wouldnt want this in an arena session or any session that doesnt specify story session that is.
            {
                // A malnourished save restores the in-memory data from GameWin in place of loaded
                // data. Otherwise that in-memory data is discarded.
                if (self.GetStorySession.saveState.malnourished)
                {
                    foreach (LoadedFoodData data in MalnourishedFoodData) //Malnourished, grab all previously saved food info in its place.
                    {
                        FoodData.Add(data);
                    }
                    MalnourishedFoodData.Clear(); //Clear because food state may change. (Also is used for malnourished start cycle. (Saint starting malnourished and be malnourished in the following cycle))
                }
                else MalnourishedFoodData.Clear(); //Restart cycle.

                foreach (AbstractCreature ply in self.Players)
                {
                    foreach (LoadedFoodData data in FoodData)
                    {
                        if (data.plynum == sta(ply).playerNumber) //And set food stats here.
                        {
                            Debug.Log("setting food data");
                            // The food is clamped to 0 and to base maxFood without the multiplier.
                            // With the companion mod, only the lower bound of 0 applies.
                            fvars(ply).food = rotund ? Mathf.Max(data.food, 0) : Mathf.Clamp(data.food, 0, new SlugcatStats(sta(ply).slugcatCharacter, false).maxFood);
                            TrySetBellyStateFood(ply, data.food);
                            fvars(ply).malnourished = data.malnourished; // The dead check is in initiation, right below. This is how we account for malnourished state in regards to available food, instead of doing what were doing.
                            fvars(ply).wasMalnourished = data.malnourished;
                            // Die is called a second time when the creature is realized, so a
                            // realized body is also killed.
                            if (data.dead)
                            {
                                ply.Die();
                                if (ply.realizedCreature != null)
                                {
                                    ply.Die();
                                } //In case of the player being a cocoon.
                            }
                            break;
                        }
                    }
                }
                // Set only for story sessions. Elsewhere IsMalnourished keeps reading the lists.
                foodinitiated = true;
            }
        }

        /// <summary>
        ///  We could just use markets but this is a advanced version of markets as well! also works well alongside bellyplus
        /// </summary>
        public class SeparateFoodMeter : HudPart
        {
            public AbstractCreature ply;

            public FSprite lineSprite;
            public FSprite darkFade;
            public List <MeterCircle> circles;
            public Vector2 pos;
            public Vector2 lastPos;
            public float fade;
            public float lastFade;
            public int lastCount;
            public int visibleCounter;
            public int showCount;
            public int showCountDelay;
            public int initPlopCircle;
            public int initPlopDelay;
            public int refuseCounter;
            public int eatCircles;
            public int eatCircleDelay;
            public int timeCounter;
            public float downInCorner;
            public int maxFood;
            public int survivalLimit;
            public QuarterPipShower quarterPipShower;
            public int sleepScreenPhase;

            public float forceSleep = 0f;
            private float lastShowSurvLim;
            private float showSurvLim;
            private float survLimFrom;
            private float survLimTo;
            private float survLimProg;
            private int notInShelter;
            public RoomCamera myCamera;

            public int CurrentFood
            {
                get
                {
                    return GetFood(ply.state as PlayerState);
                }
            }

            public int QuarterFood
            {
                get
                {
                    return (ply.state as PlayerState).quarterFoodPoints;
                }
            }

            //how far each circle is spaced from each other.
            public float CircleDistance(float timeStacker)
            {
                return 30f;
            }

            public Vector2 DrawPos(float timeStacker)
            {
                return Vector2.Lerp(this.lastPos, this.pos, timeStacker);
            }

            public float TotalWidth(float timeStacker)
            {
                // Assumes at least one circle, so a meter with maxFood 0 would fail here.
                return this.circles[this.circles.Count - 1].DrawPos(timeStacker).x - this.circles[0].DrawPos(timeStacker).x + this.circles[0].circles[0].snapRad;
            }

            public FContainer fContainer
            {
                get
                {
                    return this.hud.fContainers[1];
                }
            }

            public int ShowSurvivalLimit
            {
                get
                {
                    return Mathf.RoundToInt(this.showSurvLim);
                }
            }

            public void MoveSurvivalLimit(float to, bool smooth)
            {
                if (to == this.survLimTo)
                {
                    return;
                }
                if (smooth)
                {
                    this.survLimFrom = this.showSurvLim;
                    this.survLimTo = to;
                    this.survLimProg = 0f;
                    return;
                }
                this.showSurvLim = to;
                this.lastShowSurvLim = to;
                this.survLimTo = to;
                this.survLimFrom = to;
                this.survLimProg = 1f;
            }

            /// <param name="hud"></param>
            /// <param name="roomCamera"></param>
            /// <param name="player"></param>
            /// <param name="maxFood"></param>
            /// <param name="survivalLimit"></param>
            public SeparateFoodMeter(HUD.HUD hud, RoomCamera roomCamera, AbstractCreature player, int maxFood, int survivalLimit) : base(hud)
            {
                // The base position keeps at least 50 by 25 pixels from the corner, or the safe
                // screen offset plus margins if that is larger.
                this.pos = new Vector2(Mathf.Max(50f, hud.rainWorld.options.SafeScreenOffset.x + 5.5f), Mathf.Max(25f, hud.rainWorld.options.SafeScreenOffset.y + 17.25f));
                this.lastPos = this.pos;
                this.ply = player;
                this.maxFood = maxFood;
                this.survivalLimit = survivalLimit;
                this.myCamera = roomCamera;
                this.showSurvLim = survivalLimit;
                this.lastShowSurvLim = survivalLimit;
                this.survLimFrom = survivalLimit;
                this.survLimTo = survivalLimit;
                this.survLimProg = 1f;
                this.circles = new List<MeterCircle>();
                for (int i = 0; i < maxFood; i++)
                {
                    this.circles.Add(new MeterCircle(this, i));
                    this.circles[i].AddGradient();
                }
                this.darkFade = new FSprite("Futile_White", true);
                this.darkFade.shader = hud.rainWorld.Shaders["FlatLight"];
                this.darkFade.color = new Color(0f, 0f, 0f);
                this.fContainer.AddChild(this.darkFade);
                this.lineSprite = new FSprite("pixel", true);
                this.lineSprite.scaleX = 2f;
                this.lineSprite.scaleY = 34.5f;
                this.fContainer.AddChild(this.lineSprite);
                for (int j = 0; j < this.circles.Count; j++)
                {
                    this.circles[j].AddCircles();
                }
                this.quarterPipShower = new QuarterPipShower(this);

                this.lastCount = CurrentFood;
                // The meter starts showing current food with no plop animation. Food is capped to
                // the circle count by NewShowCount.
                this.NewShowCount(this.lastCount);
            }

            public override void ClearSprites()
            {
                this.fContainer.RemoveChild(this.darkFade);
                this.fContainer.RemoveChild(this.lineSprite);
                foreach (var circ in this.circles)
                {
                    this.fContainer.RemoveChild(circ.gradient);
                    foreach (var hcirc in circ.circles)
                    {
                        this.fContainer.RemoveChild(hcirc.sprite);
                    }
                }
                foreach (var bonus in this.quarterPipShower.bonusCircles)
                {
                    this.fContainer.RemoveChild(bonus);
                }
                foreach (var bonus in this.quarterPipShower.bonusCircles2)
                {
                    this.fContainer.RemoveChild(bonus);
                }
                this.fContainer.RemoveChild(this.quarterPipShower.quarterPips);
            }

            public void NewShowCount(int cnt)
            {
                this.showCount = cnt;
                this.lastCount = cnt;
                for (int i = 0; i < this.circles.Count; i++)
                {
                    this.circles[i].foodPlopped = (i < cnt);
                }
            }

            public override void Update()
            {
                for (int i = this.circles.Count - 1; i >= 0; i--)
                {
                    this.circles[i].Update();
                }
                // A change in food makes the meter visible for 200 updates and, if both meters are
                // hidden, pulls it down into the corner.
                if (this.lastCount != this.CurrentFood)
                {
                    if (this.hud.karmaMeter != null && this.fade == 0f && this.hud.karmaMeter.fade == 0f)
                    {
                        this.downInCorner = 1f;
                    }
                    this.lastCount = this.CurrentFood;
                    this.visibleCounter = 200;
                }
                this.lastFade = this.fade;
                this.lastPos = this.pos;
                this.lastShowSurvLim = this.showSurvLim;
                if (this.showSurvLim != this.survLimTo)
                {
                    // Larger moves of the survival line take longer. For example, a move of 2 pips
                    // takes (2+2)×20 = 80 updates.
                    this.survLimProg = Mathf.Min(1f, this.survLimProg + 1f / ((2f + Mathf.Abs(this.survLimFrom - this.survLimTo)) * 20f));
                    this.showSurvLim = Mathf.Lerp(this.survLimFrom, this.survLimTo, Custom.SCurve(this.survLimProg, 0.65f));
                }

                GameUpdate();

                if (this.fade > 0f)
                {
                    if (this.lastFade == 0f)
                    {
                        this.initPlopCircle = -1;
                        this.initPlopDelay = 0;
                    }
                    if (this.initPlopCircle < this.circles.Count)
                    {
                        this.initPlopDelay--;
                        if (this.initPlopDelay < 1)
                        {
                            if (this.initPlopCircle >= 0)
                            {
                                this.circles[this.initPlopCircle].InitPlop();
                            }
                            this.initPlopCircle++;
                            // Circles appear one at a time, at least 2 updates apart, with the gap
                            // growing by one for every 3 circles.
                            this.initPlopDelay = Mathf.Max(2, this.initPlopCircle / 3);
                        }
                    }
                    this.timeCounter++;
                }
                if (this.refuseCounter > 0)
                {
                    this.refuseCounter--;
                }
                if (this.notInShelter > 0)
                {
                    this.notInShelter--;
                }
                if (this.hud.HideGeneralHud)
                {
                    this.fade = 0f;
                }
            }

            private void GameUpdate()
            {
                //We dont want to decide for non players in shared attention, otherwise everything horribly breaks.
                if (this.hud.owner.RevealMap || this.refuseCounter > 0 || hud.showKarmaFoodRain)
                {
                    // This always evaluates to 1, so the meter fades fully in on the map or while
                    // refusing food.
                    float targetFade = Mathf.Max((this.visibleCounter > 0) ? 1f : 0f, 1f);
                    if (hud.showKarmaFoodRain)
                    {
                        targetFade = 1f;
                    }
                    if (this.fade < targetFade)
                    {
                        this.fade = Mathf.Min(targetFade, this.fade + 0.1f);
                    }
                    else
                    {
                        this.fade = Mathf.Max(targetFade, this.fade - 0.1f);
                    }
                    this.UpdateShowCount();
                }
                else
                {
                    if (this.visibleCounter > 0)
                    {
                        if (!ModManager.MMF || !this.hud.HideGeneralHud)
                        {
                            this.visibleCounter--;
                        }
                        this.fade = Mathf.Min(1f, this.fade + 0.1f);
                    }
                    else
                    {
                        // Fades out over 80 updates (1 / 0.0125) once the visible counter runs
                        // out.
                        this.fade = Mathf.Max(0f, this.fade - 0.0125f);
                    }
                    if (this.fade == 1f)
                    {
                        this.UpdateShowCount();
                    }
                    else if (this.fade == 0f)
                    {
                        this.showCountDelay = 15;
                    }
                }
                if (this.quarterPipShower != null)
                {
                    this.quarterPipShower.Update();
                }
                if (this.downInCorner > 0f && this.hud.karmaMeter.AnyVisibility)
                {
                    this.downInCorner = Mathf.Max(0f, this.downInCorner - 0.0625f);
                }
                else if (this.fade > 0f && this.hud.karmaMeter.fade == 0f && !this.hud.karmaMeter.AnyVisibility)
                {
                    this.downInCorner = Mathf.Min(1f, this.downInCorner + 0.0625f);
                }
                int myindex = MyFoodMeterIndex(this, hud);
                // The row index is this meter's index, plus the pup bars for meters after the
                // first, plus gourmand rows for meters after the first. Each row is 25 pixels.
                float row = myindex + ((myindex != 0 && this.hud.foodMeter.pupBars != null) ? this.hud.foodMeter.pupBars.Count : 0);
                if (this.hud.gourmandmeter != null && myindex != 0)
                {
                    row += this.hud.gourmandmeter.visibleRows;
                }
                if (this.ply.realizedCreature != null && (this.ply.realizedCreature as Player).forceSleepCounter > 0)
                {
                    this.forceSleep = Custom.LerpAndTick(this.forceSleep, Mathf.Pow(Mathf.InverseLerp(10f, 260f, (this.ply.realizedCreature as Player).forceSleepCounter), 0.75f), 0.014f, 1f / Mathf.Lerp(180f, 4f, this.forceSleep));
                }
                else if (this.ply.realizedCreature != null && (this.ply.realizedCreature as Player).room != null && (this.ply.realizedCreature as Player).room.abstractRoom.shelter && !(this.ply.realizedCreature as Player).inShortcut && (this.ply.realizedCreature as Player).input[0].y < 0 && !(this.ply.realizedCreature as Player).input[0].jmp && !(this.ply.realizedCreature as Player).input[0].thrw && !(this.ply.realizedCreature as Player).input[0].pckp && (this.ply.realizedCreature as Player).IsTileSolid(1, 0, -1) && ((this.ply.realizedCreature as Player).input[0].x == 0 || ((!(this.ply.realizedCreature as Player).IsTileSolid(1, -1, -1) || !(this.ply.realizedCreature as Player).IsTileSolid(1, 1, -1)) && (this.ply.realizedCreature as Player).IsTileSolid(1, (this.ply.realizedCreature as Player).input[0].x, 0))))
                {
                    this.forceSleep = Mathf.Max(-1f, this.forceSleep - 0.016666668f);
                }
                else
                {
                    this.forceSleep = Mathf.Max(0f, this.forceSleep - 0.033333335f);
                }

                // When forceSleep is at 1, the survival line moves onto current food. A negative
                // value pushes it past the survival limit, away from the food.
                this.MoveSurvivalLimit(Mathf.Lerp(this.survivalLimit, this.CurrentFood, this.forceSleep), false);

                this.pos = Vector2.Lerp(new Vector2(Mathf.Max(50f, this.hud.rainWorld.options.SafeScreenOffset.x + 5.5f), Mathf.Max(25f, this.hud.rainWorld.options.SafeScreenOffset.y + 17.25f) + 5f + 25f * row), this.hud.karmaMeter.pos + new Vector2(0f, 25f * row) + Custom.DegToVec(Mathf.Lerp(90f, 135f, this.downInCorner)) * (this.hud.karmaMeter.Radius + 22f + Custom.SCurve(Mathf.Pow(this.hud.rainMeter.fade, 0.4f), 0.5f) * 8f), Custom.SCurve(1f - this.downInCorner, 0.5f));
            }

            private void UpdateShowCount()
            {
                if (this.ply.realizedCreature == null)
                    return;

                int currentFood = CurrentFood;

                Debug.Log("showcount " + this.showCount.ToString());

                // Adds one circle each time the delay reaches 0, with a delay of 10 updates
                // between circles. Food above the circle count only increases showCount.
                if (this.showCount < currentFood)
                {
                    if (this.showCountDelay != 0)
                    {
                        this.showCountDelay--;
                        return;
                    }
                    this.showCountDelay = 10;
                    if (this.showCount >= 0 && this.showCount < this.circles.Count && !this.circles[Mathf.Min(this.showCount, this.circles.Count - 1)].foodPlopped)
                    {
                        this.circles[Mathf.Min(this.showCount, this.circles.Count - 1)].FoodPlop();
                    }
                    this.showCount++;

                    if (this.quarterPipShower != null)
                    {
                        this.quarterPipShower.Reset();
                    }
                    return;
                }
                if (this.showCount > currentFood)
                {
                    if (this.eatCircleDelay == 0)
                    {
                        this.eatCircleDelay = 40;
                    }
                    this.eatCircleDelay--;
                    if (this.eatCircleDelay < 1)
                    {
                        // Circles are only eaten while showCount is within range, so overflow
                        // above the circle count is counted down silently first.
                        if (this.showCount <= this.circles.Count)
                        {
                            this.circles[Mathf.Min(this.showCount - 1, this.circles.Count - 1)].EatFade();
                        }
                        this.showCount--;
                        this.eatCircleDelay = 0;
                    }
                }
            }

            public void RefuseFood()
            {
                this.refuseCounter = 10;
            }

            public override void Draw(float timeStacker)
            {
                float fade = Mathf.Lerp(this.lastFade, this.fade, timeStacker);
                for (int i = this.circles.Count - 1; i >= 0; i--)
                {
                    this.circles[i].Draw(timeStacker);
                }
                // timeCounter is used as the lerp factor and is clamped to 1, so once it passes 1
                // the current survival value is drawn.
                this.lineSprite.x = this.DrawPos(timeStacker).x + this.CircleDistance(timeStacker) * (Mathf.Lerp(this.lastShowSurvLim, this.showSurvLim, this.timeCounter) - 0.25f);
                this.lineSprite.y = this.DrawPos(timeStacker).y;
                this.lineSprite.alpha = fade;
                this.lineSprite.color = Color.white;
                this.darkFade.x = this.DrawPos(timeStacker).x + this.CircleDistance(timeStacker) * this.circles.Count * 0.35f;
                this.darkFade.y = this.DrawPos(timeStacker).y - 70f;
                this.darkFade.scaleX = 37.5f;
                this.darkFade.scaleY = 18.75f;
                this.darkFade.alpha = 0.2f * Mathf.Pow(fade, 2f);
                if (this.quarterPipShower != null)
                {
                    this.quarterPipShower.Draw(timeStacker);
                }
            }

            public class MeterCircle
            {
                public MeterCircle(SeparateFoodMeter meter, int number)
                {
                    this.meter = meter;
                    this.number = number;
                    this.slowXAdd = this.XAdd(1f);
                    this.lastSlowXAdd = this.slowXAdd;
                }

                public Vector2 DrawPos(float timeStacker)
                {
                    return this.meter.DrawPos(timeStacker) + new Vector2(Mathf.Lerp(this.lastSlowXAdd, this.slowXAdd, timeStacker), 0f);
                }

                public float XAdd(float timeStacker)
                {
                    // Circles at or past the survival limit are shifted half a spacing to the
                    // right. For example, circle 5 with a limit of 4 sits at 150 + 15 = 165.
                    return this.meter.CircleDistance(timeStacker) * this.number + ((this.number >= this.meter.ShowSurvivalLimit) ? this.meter.CircleDistance(timeStacker) / 2f : 0f);
                }

                public void AddGradient()
                {
                    this.gradient = new FSprite("Futile_White", true);
                    this.gradient.shader = this.meter.hud.rainWorld.Shaders["FlatLight"];
                    this.gradient.color = new Color(0f, 0f, 0f);
                    this.meter.fContainer.AddChild(this.gradient);
                }

                public void AddCircles()
                {
                    this.circles = new HUD.HUDCircle[] //we have no additionally need for more circles. Infinite visible step counters would be horrifying, so we would need a clone of showcount to handle that.
                    {
                        new HUD.HUDCircle(this.meter.hud, HUD.HUDCircle.SnapToGraphic.FoodCircleA, this.meter.fContainer, 0),
                        new HUD.HUDCircle(this.meter.hud, HUD.HUDCircle.SnapToGraphic.FoodCircleB, this.meter.fContainer, 0)
                    };
                    this.circles[0].rad = 0f;
                    this.circles[0].lastRad = 0f;
                    this.circles[1].rad = 0f;
                    this.circles[1].lastRad = 0f;
                    this.rads = new float[this.circles.Length, 2];
                    for (int i = 0; i < this.rads.GetLength(0); i++)
                    {
                        this.rads[i, 0] = this.circles[i].snapRad;
                    }
                }

                public void InitPlop()
                {
                    this.rads[0, 0] = this.circles[0].snapRad - 1.5f;
                    this.rads[0, 1] += 0.5f;
                    this.rads[1, 1] += 0.5f;
                    this.plopped = true;
                }

                public void FoodPlop()
                {
                    this.foodPlopped = true;
                    this.rads[1, 1] += 2f;
                    this.foodPlopDelay = 16;
                    this.meter.hud.PlaySound(SoundID.HUD_Food_Meter_Fill_Plop_A);
                }

                public void QuarterCirclePlop()
                {
                    this.rads[0, 0] += 1.5f;
                    this.meter.hud.PlaySound(SoundID.HUD_Food_Meter_Fill_Quarter_Plop);
                    this.meter.hud.fadeCircles.Add(new HUD.FadeCircle(this.meter.hud, 10f, 4f, 0.82f, 14f, 4f, this.DrawPos(1f), this.meter.fContainer));
                }

                public void EatFade()
                {
                    this.eatCounter = 50;
                    this.eaten = true;
                    this.rads[0, 0] = this.circles[0].snapRad + 1.5f;
                    this.rads[0, 1] += 0.6f;
                    this.meter.hud.PlaySound(SoundID.HUD_Food_Meter_Deplete_Plop_A);
                }

                public void Update()
                {
                    this.lastSlowXAdd = this.slowXAdd;
                    this.slowXAdd = Custom.LerpAndTick(this.slowXAdd, this.XAdd(1f), 0.06f, 2f);
                    for (int i = 0; i < this.rads.GetLength(0); i++)
                    {
                        if (!this.plopped)
                        {
                            this.rads[i, 0] = this.circles[i].snapRad / 2f;
                            this.rads[i, 1] = 0f;
                        }
                        else
                        {
                            this.rads[i, 0] += this.rads[i, 1];
                            // A damped spring: the velocity decays faster below the target radius
                            // and is pulled toward snapRad at 0.2 per update.
                            this.rads[i, 1] *= (this.rads[i, 0] < this.circles[i].snapRad) ? 0.8f : 0.95f;
                            this.rads[i, 1] += (this.circles[i].snapRad - this.rads[i, 0]) * 0.2f;
                            this.rads[i, 0] = Custom.LerpAndTick(this.rads[i, 0], this.circles[i].snapRad, 0.0001f, 0.2f);
                        }
                    }
                    this.circles[0].color = 0;
                    for (int j = 0; j < this.circles.Length; j++)
                    {
                        this.circles[j].Update();
                        this.circles[j].pos = this.DrawPos(1f);
                        this.circles[j].rad = this.rads[j, 0];
                    }
                    this.circles[0].fade = (this.plopped ? this.meter.fade : 0f);
                    if (this.eaten)
                    {
                        this.eatCounter--;
                        if (this.eatCounter < 1)
                        {
                            this.foodPlopped = false;
                            this.eaten = false;
                        }
                        this.circles[1].fade = Mathf.Pow(Mathf.InverseLerp(0f, 35f, this.eatCounter), 1.2f) * this.meter.fade;
                        if (this.eatCounter > 30f)
                        {
                            this.rads[0, 0] = Custom.LerpAndTick(this.rads[0, 0], 13f + 0.5f * Mathf.Sin(Mathf.InverseLerp(30f, 50f, this.eatCounter) * Mathf.PI), 0.02f, 1.5f + 0.5f * Mathf.InverseLerp(30f, 50f, this.eatCounter));
                            this.rads[0, 1] *= 0f;
                        }
                        else if (this.eatCounter == 29)
                        {
                            this.rads[0, 1] = -1.5f;
                            this.meter.hud.PlaySound(SoundID.HUD_Food_Meter_Deplete_Plop_B);
                        }
                        // While being eaten, the inner circle shrinks from full radius to half
                        // over the last 40 updates.
                        this.rads[1, 0] = Custom.LerpMap(this.eatCounter, 40f, 0f, this.circles[1].snapRad, this.circles[1].snapRad / 2f);
                    }
                    else
                    {
                        if (this.meter.refuseCounter > 0)
                        {
                            this.rads[0, 0] += Mathf.Lerp(-1f, 1f, UnityEngine.Random.value) * 0.5f;
                            this.rads[1, 0] += Mathf.Lerp(-0.25f, 1f, UnityEngine.Random.value);
                            this.rads[1, 1] += UnityEngine.Random.value * 0.4f;
                            if (this.rads[1, 0] + 1f > this.rads[0, 0])
                            {
                                this.rads[0, 0] = this.rads[1, 0] + 1f;
                                this.rads[0, 1] += 0.2f + UnityEngine.Random.value * 0.4f;
                            }
                        }
                        this.circles[1].fade = (this.plopped && this.foodPlopped) ? this.meter.fade : 0f;
                    }
                    if (this.foodPlopDelay > 0)
                    {
                        this.foodPlopDelay--;
                        if (this.foodPlopDelay == 12)
                        {
                            this.rads[0, 0] = this.circles[0].snapRad + 2f;
                            this.rads[0, 1] += 1f;
                            this.meter.hud.PlaySound(SoundID.HUD_Food_Meter_Fill_Plop_B);
                        }
                        else if (this.foodPlopDelay == 0)
                        {
                            this.meter.hud.fadeCircles.Add(new HUD.FadeCircle(this.meter.hud, 10f, 10f, 0.82f, 30f, 4f, this.DrawPos(1f), this.meter.fContainer));
                            this.meter.hud.PlaySound(SoundID.HUD_Food_Meter_Fill_Fade_Circle);
                        }
                    }
                    if (this.meter.lastFade == 0f)
                    {
                        this.plopped = false;
                    }
                    this.circles[0].visible = this.plopped;
                    this.circles[1].visible = (this.plopped && this.foodPlopped);
                }

                public void Draw(float timeStacker)
                {
                    this.gradient.scale = 6.25f;
                    this.gradient.alpha = 0.1f * Mathf.Pow(Mathf.Max(0f, Mathf.Lerp(this.meter.lastFade, this.meter.fade, timeStacker)), 2f);
                    Vector2 vector = this.DrawPos(timeStacker);
                    this.gradient.x = vector.x;
                    this.gradient.y = vector.y;
                    for (int i = 0; i < this.circles.Length; i++)
                    {
                        this.circles[i].Draw(timeStacker);
                        this.circles[i].sprite.element = Futile.atlasManager.GetElementWithName(this.circles[i].snapGraphic.ToString());
                        this.circles[i].sprite.scale = this.circles[i].rad / this.circles[i].snapRad;
                        this.circles[i].sprite.alpha = 1f;
                        this.circles[i].sprite.shader = this.circles[i].basicShader;
                        this.circles[i].sprite.alpha = Mathf.Lerp(this.circles[i].lastFade, this.circles[i].fade, timeStacker);
                        this.circles[i].sprite.color = Custom.FadableVectorCircleColors[this.circles[i].color];
                        this.circles[i].sprite.x = vector.x;
                        this.circles[i].sprite.y = vector.y;

                        //colorlessness support.
                        if(this.meter.ply.realizedCreature != null && !config.colorlessMeters.Value) this.circles[i].sprite.color = this.meter.ply.realizedCreature.ShortCutColor();
                    }
                }

                public SeparateFoodMeter meter;

                public HUD.HUDCircle[] circles;

                public FSprite gradient;

                public int number;

                public float[,] rads;

                public bool plopped;

                public bool foodPlopped;

                public bool eaten;

                public int foodPlopDelay;

                public int eatCounter;

                public float slowXAdd;

                public float lastSlowXAdd;
            }

            public class QuarterPipShower //Shows current pip on foodmeter circle, and initiates the counter that shows quarterpips (displayquarterfood)
            {
                public QuarterPipShower(SeparateFoodMeter owner)
                {
                    this.owner = owner;
                    this.quarterPips = new FSprite("pixel", true);
                    owner.fContainer.AddChild(this.quarterPips);

                    if (Main.rotund) InitBellyPlus(owner);
                }

                public void InitBellyPlus(SeparateFoodMeter owner)
                {
                    bool isVisualizeMode = RotundWorld.BellyPlus.VisualsOnly();
                    if (!isVisualizeMode)
                    {
                        this.bonusCircles = new List<FSprite>();
                        this.bonusCircles2 = new List<FSprite>();
                        for (int i = 0; i < RotundWorld.BellyPlus.MaxBonusPips; i++)
                        {
                            this.bonusCircles.Add(new FSprite("pixel", true));
                            owner.fContainer.AddChild(this.bonusCircles[i]);
                            this.bonusCircles2.Add(new FSprite("pixel", true));
                            owner.fContainer.AddChild(this.bonusCircles2[i]);
                        }
                    }
                }

                public void Reset()
                {
                    this.displayQuarterFood = owner.QuarterFood;
                }

                public void Update()
                {
                    this.lastQuarterPipSin = this.quarterPipSin;
                    this.lastLightUp = this.lightUp;

                    if (this.displayQuarterFood > 0)
                    {
                        this.quarterPipSin++;
                    }
                    this.lightUp *= 0.95f;

                    // A quarter pip is counted up every 20 updates only while the meter is at
                    // least half visible. It plops onto the next empty circle if there is one.
                    if (owner.QuarterFood > this.displayQuarterFood)
                    {
                        owner.visibleCounter = 80;//Otherwise it isnt seen.

                        if (owner.fade < 0.5f) //So it can be seen on the cycle it counts.
                        {
                            this.quarterPipDelay = 20;
                        }
                        else if (this.quarterPipDelay > 0)
                        {
                            this.quarterPipDelay--;
                            return;
                        }
                        else
                        {
                            this.quarterPipDelay = 20;
                            this.displayQuarterFood++;
                            this.lightUp = 1f;
                            if (owner.showCount < owner.circles.Count)
                            {
                                owner.circles[owner.showCount].QuarterCirclePlop();
                                return;
                            }
                        }
                    }
                }

                public void DrawBellyPlus(float timeStacker)
                {
                    //Handles visibility prerequisites (bonuspips)
                    if (this.owner.visibleCounter == 1 && this.bonusCircles != null)
                    {
                        for (int i = 0; i < this.bonusCircles.Count; i++)
                        {
                            this.bonusCircles[i].isVisible = false;
                            this.bonusCircles2[i].isVisible = false;
                        }
                    }
                    if (this.owner.showCount >= this.owner.maxFood && !RotundWorld.BellyPlus.VisualsOnly())
                    {
                        int lastCircle = owner.circles.Count - 1;
                        float alpha = 0f;
                        bool visible = owner.circles[lastCircle].circles[1].sprite.isVisible;
                        if (visible)
                        {
                            alpha = owner.circles[lastCircle].circles[1].sprite.alpha;
                        }
                        // The bonus pip count is limited to 4 per bonus circle. For example, 6
                        // over max with 3 bonus circles gives min(6, 12) = 6.
                        int bonusPips = Mathf.Min(owner.CurrentFood - owner.maxFood, RotundWorld.BellyPlus.MaxBonusPips * 4);
                        for (int i = 0; i < RotundWorld.BellyPlus.MaxBonusPips; i++)
                        {
                            this.bonusCircles[i].isVisible = false;
                            this.bonusCircles2[i].isVisible = false;
                            if (bonusPips >= 1 + 4 * i)
                            {
                                BonusPipVisibility(this, timeStacker, this.bonusCircles[i], i, false, alpha, bonusPips);
                            }
                            // Stops at the first bonus circle that is not yet full, so the flipped
                            // second sprite only shows for full groups of four.
                            if (bonusPips < 4 + 4 * i)
                            {
                                return;
                            }
                            BonusPipVisibility(this, timeStacker, this.bonusCircles2[i], i, true, alpha, bonusPips);
                        }
                    }
                }
                
                public static void BonusPipVisibility(QuarterPipShower self, float timeStacker, FSprite mySprite, int circleCount, bool flipped, float alpha, int pipShow)
                {
                    mySprite.isVisible = true;
                    int lastCircle = self.owner.circles.Count - 1;
                    int quarterLimit = (pipShow < 4 * (circleCount + 1)) ? 3 : 2;
                    // The quarter sprite index is limited to 3 for a partial group and to 2 for a
                    // full group.
                    int quarters = Mathf.Min(pipShow - circleCount * 4, quarterLimit);
                    mySprite.element = Futile.atlasManager.GetElementWithName("QuarterPips" + quarters.ToString());
                    mySprite.scale = Mathf.Lerp(self.owner.circles[lastCircle].circles[0].lastRad, self.owner.circles[lastCircle].circles[0].rad, timeStacker) / self.owner.circles[lastCircle].circles[0].snapRad;
                    mySprite.x = self.owner.circles[lastCircle].DrawPos(timeStacker).x + self.owner.CircleDistance(timeStacker) * (circleCount + 1);
                    mySprite.y = self.owner.circles[lastCircle].DrawPos(timeStacker).y;
                    mySprite.color = self.owner.circles[lastCircle].circles[0].sprite.color;
                    mySprite.alpha = alpha / ((pipShow >= 4 * (circleCount + 1)) ? 1 : 2);
                    if (flipped)
                    {
                        mySprite.rotation = 180f;
                    }
                }

                public void Draw(float timeStacker)
                {
                    if (Main.rotund) DrawBellyPlus(timeStacker);
                    // Only 1–3 quarters are drawn, and only while there is an unfilled circle to
                    // draw them on.
                    if (this.displayQuarterFood < 1 || this.displayQuarterFood > 3)
                    {
                        this.quarterPips.isVisible = false;
                        return;
                    }
                    if (this.owner.showCount >= this.owner.circles.Count)
                    {
                        this.quarterPips.isVisible = false;
                        return;
                    }
                    this.quarterPips.isVisible = true;
                    this.quarterPips.element = Futile.atlasManager.GetElementWithName("QuarterPips" + this.displayQuarterFood.ToString());

                    //Alpha of pips flicker between quarterpip critieria of flickering and critieria of not, and also lit up. It doesnt show when showdisplay opacity is visible at all

                    this.quarterPips.alpha = Mathf.Lerp(this.owner.circles[this.owner.showCount].circles[0].lastFade, this.owner.circles[this.owner.showCount].circles[0].fade, timeStacker) * Mathf.Lerp(Mathf.Lerp(0.2f, 0.5f, Mathf.Pow(Mathf.Clamp01(0.5f + 0.5f * Mathf.Sin(Mathf.Lerp(this.lastQuarterPipSin, this.quarterPipSin, timeStacker) / 20f)), 0.4f)), 0.6f, Mathf.Pow(Mathf.Max(0f, Mathf.Lerp(this.lastLightUp, this.lightUp, timeStacker)), 2f));

                    this.quarterPips.scale = Mathf.Lerp(this.owner.circles[this.owner.showCount].circles[0].lastRad, this.owner.circles[this.owner.showCount].circles[0].rad, timeStacker) / this.owner.circles[this.owner.showCount].circles[0].snapRad;
                    this.quarterPips.x = this.owner.circles[this.owner.showCount].DrawPos(timeStacker).x;
                    this.quarterPips.y = this.owner.circles[this.owner.showCount].DrawPos(timeStacker).y;
                    this.quarterPips.color = this.owner.circles[this.owner.showCount].circles[0].sprite.color;
                }

                public SeparateFoodMeter owner;
                public FSprite quarterPips;
                public List<FSprite> bonusCircles = new List<FSprite>();
                public List<FSprite> bonusCircles2 = new List<FSprite>();
                public int displayQuarterFood;
                public int quarterPipDelay;

                public float quarterPipSin;
                public float lastQuarterPipSin;

                public float lightUp;
                public float lastLightUp;
            }
        }
    }
}
