/*
 * On load, hands the logger to two patch classes and applies every Harmony patch in the assembly
 * under the plug-in's id. On each frame, it looks up the room guide in the local player's scene
 * and asks for that guide's ragdoll damping.
 */
using BepInEx;
using HarmonyLib;

namespace AdultSupervision
{
    [BepInPlugin(PluginGuid, "Adult Supervision", "1.0.0")]
    public class AdultSupervisionPlugin : BaseUnityPlugin
    {
        private const string PluginGuid = "adultsupervision";

        private void Awake()
        {
            ScoutmasterAggression.Bind(Logger);
            ScoutmasterVoidWarpPatch.Bind(Logger);
            // The Bind calls come first, so both classes hold a logger before any patch is
            // applied.
            new Harmony(PluginGuid).PatchAll();
            Logger.LogInfo("Adult Supervision loaded.");
        }

        /// <summary>
        /// Runs each frame, so a ragdoll whose parts appear later still gets its damping.
        /// </summary>
        private void Update()
        {
            Character? localCharacter = Character.localCharacter;
            Scoutmaster? room = localCharacter != null
                ? ScoutmasterSceneLookup.FindRoomScoutmasterInScene(localCharacter.gameObject.scene, false)
                : null;
            // Stays null when there is no local player or no room guide in its scene, and then the
            // frame does nothing.
            Character? character = room != null ? room.GetComponent<Character>() : null;

            if (character != null)
            {
                ScoutmasterRagdollDamping.ApplyOnce(character, Logger);
            }
        }
    }
}
