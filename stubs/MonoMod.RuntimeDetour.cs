// Stand-in for MonoMod.RuntimeDetour: a Hook records its detour, and the stand-in's detourable
// methods (Player.Malnourished and Player.slugcatStats) run through Hook.Run, which calls the
// detour with an orig delegate bound to the vanilla body. No code is patched.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace MonoMod.RuntimeDetour
{
    public class Hook
    {
        private static readonly Dictionary<MethodBase, MethodInfo> detours = new Dictionary<MethodBase, MethodInfo>();

        public Hook(MethodBase from, MethodInfo to)
        {
            detours[from] = to;
        }

        public static TResult Run<TSelf, TResult>(MethodBase from, TSelf self, Func<TSelf, TResult> vanilla)
        {
            if (!detours.TryGetValue(from, out MethodInfo to)) return vanilla(self);
            Delegate orig = Delegate.CreateDelegate(to.GetParameters()[0].ParameterType, vanilla.Target, vanilla.Method);
            try
            {
                return (TResult)to.Invoke(null, new object[] { orig, self });
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }
    }
}
