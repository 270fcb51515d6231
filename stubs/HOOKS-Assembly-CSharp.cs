// Stand-in for MonoMod's generated hook assembly (HOOKS-Assembly-CSharp): the On.* events that the
// plug-in adds to. The stand-in's methods run their own body through the handlers added here, the
// newest outermost, each handler's orig calling the next.
using System;

namespace On
{
    internal static class HookChain
    {
        internal static TOrig Wrap<THook, TOrig>(THook handlers, TOrig body, Func<THook, TOrig, TOrig> bind) where THook : Delegate
        {
            if (handlers == null) return body;
            // Every call rebuilds the chain from the handlers added so far, so a handler added
            // between calls wraps the next call.
            foreach (THook handler in handlers.GetInvocationList()) body = bind(handler, body);
            return body;
        }
    }

    public static class RainWorld
    {
        public delegate void orig_OnModsInit(global::RainWorld self);
        public delegate void hook_OnModsInit(orig_OnModsInit orig, global::RainWorld self);
        public static event hook_OnModsInit OnModsInit;
        internal static orig_OnModsInit OnModsInitChain(orig_OnModsInit body) => HookChain.Wrap(OnModsInit, body, (hook, orig) => self => hook(orig, self));
    }

    public static class Player
    {
        public delegate void orig_JollyFoodUpdate(global::Player self);
        public delegate void hook_JollyFoodUpdate(orig_JollyFoodUpdate orig, global::Player self);
        public static event hook_JollyFoodUpdate JollyFoodUpdate;
        internal static orig_JollyFoodUpdate JollyFoodUpdateChain(orig_JollyFoodUpdate body) => HookChain.Wrap(JollyFoodUpdate, body, (hook, orig) => self => hook(orig, self));

        public delegate void orig_GrabUpdate(global::Player self, bool eu);
        public delegate void hook_GrabUpdate(orig_GrabUpdate orig, global::Player self, bool eu);
        public static event hook_GrabUpdate GrabUpdate;
        internal static orig_GrabUpdate GrabUpdateChain(orig_GrabUpdate body) => HookChain.Wrap(GrabUpdate, body, (hook, orig) => (self, eu) => hook(orig, self, eu));

        public delegate void orig_AddFood(global::Player self, int add);
        public delegate void hook_AddFood(orig_AddFood orig, global::Player self, int add);
        public static event hook_AddFood AddFood;
        internal static orig_AddFood AddFoodChain(orig_AddFood body) => HookChain.Wrap(AddFood, body, (hook, orig) => (self, add) => hook(orig, self, add));

        public delegate void orig_SubtractFood(global::Player self, int sub);
        public delegate void hook_SubtractFood(orig_SubtractFood orig, global::Player self, int sub);
        public static event hook_SubtractFood SubtractFood;
        internal static orig_SubtractFood SubtractFoodChain(orig_SubtractFood body) => HookChain.Wrap(SubtractFood, body, (hook, orig) => (self, sub) => hook(orig, self, sub));

        public delegate void orig_AddQuarterFood(global::Player self);
        public delegate void hook_AddQuarterFood(orig_AddQuarterFood orig, global::Player self);
        public static event hook_AddQuarterFood AddQuarterFood;
        internal static orig_AddQuarterFood AddQuarterFoodChain(orig_AddQuarterFood body) => HookChain.Wrap(AddQuarterFood, body, (hook, orig) => self => hook(orig, self));

        public delegate void orig_SetMalnourished(global::Player self, bool m);
        public delegate void hook_SetMalnourished(orig_SetMalnourished orig, global::Player self, bool m);
        public static event hook_SetMalnourished SetMalnourished;
        internal static orig_SetMalnourished SetMalnourishedChain(orig_SetMalnourished body) => HookChain.Wrap(SetMalnourished, body, (hook, orig) => (self, m) => hook(orig, self, m));
    }

    public static class AbstractCreature
    {
        public delegate void orig_ctor(global::AbstractCreature self, global::World world, global::CreatureTemplate creatureTemplate, global::Creature realizedCreature, global::WorldCoordinate pos, global::EntityID ID);
        public delegate void hook_ctor(orig_ctor orig, global::AbstractCreature self, global::World world, global::CreatureTemplate creatureTemplate, global::Creature realizedCreature, global::WorldCoordinate pos, global::EntityID ID);
        public static event hook_ctor ctor;
        internal static orig_ctor ctorChain(orig_ctor body) => HookChain.Wrap(ctor, body, (hook, orig) => (self, world, template, realized, pos, ID) => hook(orig, self, world, template, realized, pos, ID));
    }

    public static class RainWorldGame
    {
        public delegate void orig_ctor(global::RainWorldGame self, global::ProcessManager manager);
        public delegate void hook_ctor(orig_ctor orig, global::RainWorldGame self, global::ProcessManager manager);
        public static event hook_ctor ctor;
        internal static orig_ctor ctorChain(orig_ctor body) => HookChain.Wrap(ctor, body, (hook, orig) => (self, manager) => hook(orig, self, manager));

        public delegate void orig_Win(global::RainWorldGame self, bool malnourished, bool fromWarpPoint);
        public delegate void hook_Win(orig_Win orig, global::RainWorldGame self, bool malnourished, bool fromWarpPoint);
        public static event hook_Win Win;
        internal static orig_Win WinChain(orig_Win body) => HookChain.Wrap(Win, body, (hook, orig) => (self, malnourished, fromWarpPoint) => hook(orig, self, malnourished, fromWarpPoint));

        public delegate void orig_GoToStarveScreen(global::RainWorldGame self);
        public delegate void hook_GoToStarveScreen(orig_GoToStarveScreen orig, global::RainWorldGame self);
        public static event hook_GoToStarveScreen GoToStarveScreen;
        internal static orig_GoToStarveScreen GoToStarveScreenChain(orig_GoToStarveScreen body) => HookChain.Wrap(GoToStarveScreen, body, (hook, orig) => self => hook(orig, self));
    }

    public static class RoomCamera
    {
        public delegate void orig_Update(global::RoomCamera self);
        public delegate void hook_Update(orig_Update orig, global::RoomCamera self);
        public static event hook_Update Update;
        internal static orig_Update UpdateChain(orig_Update body) => HookChain.Wrap(Update, body, (hook, orig) => self => hook(orig, self));
    }

    public static class SaveState
    {
        public delegate void orig_LoadGame(global::SaveState self, string str, global::RainWorldGame game);
        public delegate void hook_LoadGame(orig_LoadGame orig, global::SaveState self, string str, global::RainWorldGame game);
        public static event hook_LoadGame LoadGame;
        internal static orig_LoadGame LoadGameChain(orig_LoadGame body) => HookChain.Wrap(LoadGame, body, (hook, orig) => (self, str, game) => hook(orig, self, str, game));
    }

    public static class StoryGameSession
    {
        public delegate void orig_CreateJollySlugStats(global::StoryGameSession self, bool m);
        public delegate void hook_CreateJollySlugStats(orig_CreateJollySlugStats orig, global::StoryGameSession self, bool m);
        public static event hook_CreateJollySlugStats CreateJollySlugStats;
        internal static orig_CreateJollySlugStats CreateJollySlugStatsChain(orig_CreateJollySlugStats body) => HookChain.Wrap(CreateJollySlugStats, body, (hook, orig) => (self, m) => hook(orig, self, m));
    }

    public static class ShelterDoor
    {
        public delegate void orig_Close(global::ShelterDoor self);
        public delegate void hook_Close(orig_Close orig, global::ShelterDoor self);
        public static event hook_Close Close;
        internal static orig_Close CloseChain(orig_Close body) => HookChain.Wrap(Close, body, (hook, orig) => self => hook(orig, self));
    }
}

namespace On.HUD
{
    public static class FoodMeter
    {
        public delegate void orig_RefuseFood(global::HUD.FoodMeter self);
        public delegate void hook_RefuseFood(orig_RefuseFood orig, global::HUD.FoodMeter self);
        public static event hook_RefuseFood RefuseFood;
        internal static orig_RefuseFood RefuseFoodChain(orig_RefuseFood body) => HookChain.Wrap(RefuseFood, body, (hook, orig) => self => hook(orig, self));

        public delegate void orig_Draw(global::HUD.FoodMeter self, float timeStacker);
        public delegate void hook_Draw(orig_Draw orig, global::HUD.FoodMeter self, float timeStacker);
        public static event hook_Draw Draw;
        internal static orig_Draw DrawChain(orig_Draw body) => HookChain.Wrap(Draw, body, (hook, orig) => (self, timeStacker) => hook(orig, self, timeStacker));

        public delegate void orig_UpdateShowCount(global::HUD.FoodMeter self);
        public delegate void hook_UpdateShowCount(orig_UpdateShowCount orig, global::HUD.FoodMeter self);
        public static event hook_UpdateShowCount UpdateShowCount;
        internal static orig_UpdateShowCount UpdateShowCountChain(orig_UpdateShowCount body) => HookChain.Wrap(UpdateShowCount, body, (hook, orig) => self => hook(orig, self));

        /// <summary>
        /// Only the orig delegate is given here, while HookGen also emits a matching hook delegate
        /// and an event for every method.
        /// </summary>
        public delegate void orig_GameUpdate(global::HUD.FoodMeter self);
    }
}
