// Stand-in for the BellyPlus mod (RotundWorld): its options, its bonus pip settings and the belly
// state it keeps per creature, which holds food beyond a slugcat's maximum.
using System.Runtime.CompilerServices;
using Menu.Remix.MixedUI;

public class BPOptions
{
    public static Configurable<bool> fatP1 = new Configurable<bool>("fatP1", true);
    public static Configurable<bool> fatP2 = new Configurable<bool>("fatP2", true);
    public static Configurable<bool> fatP3 = new Configurable<bool>("fatP3", true);
    public static Configurable<bool> fatP4 = new Configurable<bool>("fatP4", true);
}

namespace RotundWorld
{
    public class BellyPlus
    {
        public static bool visualsOnly;
        public static int MaxBonusPips = 3;

        public static bool VisualsOnly()
        {
            return visualsOnly;
        }
    }

    public class AbsBellyClass
    {
        private static readonly ConditionalWeakTable<AbstractCreature, AbsBellyClass> bellies = new ConditionalWeakTable<AbstractCreature, AbsBellyClass>();

        public int myFoodInStomach;

        public static AbsBellyClass GetAbsBelly(AbstractCreature creature)
        {
            return bellies.GetOrCreateValue(creature);
        }
    }
}
