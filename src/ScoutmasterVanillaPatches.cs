using HarmonyLib;

namespace AdultSupervision
{
    [HarmonyPatch(typeof(Scoutmaster), nameof(Scoutmaster.HoldPlayer))]
    internal static class ScoutmasterHoldPatch
    {
        [HarmonyPrefix]
        private static bool AllowForcedAttack(Scoutmaster __instance)
        {
            // Grabbing is allowed only while a forced target is active for this guide.
            return ScoutmasterAggression.IsActive(__instance);
        }
    }

    [HarmonyPatch(typeof(Scoutmaster), nameof(Scoutmaster.RPCA_SetCurrentTarget))]
    internal static class ScoutmasterTargetPatch
    {
        [HarmonyPrefix]
        private static bool PreserveForcedTarget(
            Scoutmaster __instance,
            ref int __0,
            float __1)
        {
            // A valid forced target is registered and the original applies it.
            if (__0 >= 0 &&
                __1 > 0f &&
                ScoutmasterAggression.RegisterForcedTarget(
                    __instance,
                    __0,
                    __1))
            {
                return true;
            }

            // Any other request, a clear (-1) or an unforced target, is dropped while a forced target
            // is still active, so the chase lasts its full time.
            if (ScoutmasterAggression.IsActive(__instance))
            {
                return false;
            }

            // Any other target is replaced with -1, so the guide never picks a target on its own.
            __0 = -1;
            return true;
        }
    }
}
