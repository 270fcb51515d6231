// Stand-in for the SplitScreenCoop mod: its two split-screen settings, which the plug-in reads.
namespace SplitScreenCoop
{
    public class SplitScreenCoop
    {
        public static bool alwaysSplit;
        public static bool dualDisplays;
    }
}
