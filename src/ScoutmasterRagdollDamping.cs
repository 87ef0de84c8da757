/*
 * Makes the Scoutmaster's ragdoll parts slightly more damped, at most once per character, and lets
 * the Scoutmaster sprint on the client that owns its view. ApplyOnce records a character only
 * after changing at least one part, so a ragdoll that isn't ready yet can be tried again later.
 * The CheckSprint prefix reports sprinting directly for a forward-moving, non-climbing primary
 * Scoutmaster.
 */
using BepInEx.Logging;
using HarmonyLib;
using Photon.Pun;
using System.Collections.Generic;

namespace AdultSupervision
{
    internal static class ScoutmasterRagdollDamping
    {
        private const float AddedLinearDamping = 0.1f;
        private const float AddedAngularDamping = 0.1f;

        /// <summary>
        /// Damping is added rather than set, so a second pass would stack, for example 0.5, then
        /// 0.6, then 0.7. Ids are never removed.
        /// </summary>
        private static readonly HashSet<int> DampenedCharacters = new();

        internal static void ApplyOnce(Character character, ManualLogSource logger)
        {
            int id = character.GetInstanceID();

            if (DampenedCharacters.Contains(id))
            {
                return;
            }

            CharacterRagdoll? ragdoll = character.GetComponentInChildren<CharacterRagdoll>();

            // Returning here records no id, so a later call can try again.
            if (ragdoll == null || ragdoll.partList == null || ragdoll.partList.Count == 0)
            {
                return;
            }

            int changedParts = 0;

            for (int i = 0; i < ragdoll.partList.Count; i++)
            {
                Bodypart bodypart = ragdoll.partList[i];

                if (bodypart == null || bodypart.Rig == null)
                {
                    continue;
                }

                // A part at 0.05 ends at 0.15.
                bodypart.Rig.linearDamping += AddedLinearDamping;
                bodypart.Rig.angularDamping += AddedAngularDamping;
                changedParts++;
            }

            if (changedParts == 0)
            {
                return;
            }

            DampenedCharacters.Add(id);
            logger.LogInfo($"Added light ragdoll damping to {changedParts} Scoutmaster body parts.");
        }
    }

    [HarmonyPatch(typeof(Character), nameof(Character.CheckSprint))]
    internal static class ScoutmasterSprintPatch
    {
        [HarmonyPrefix]
        private static bool AllowScoutmasterSprint(
            Character __instance,
            ref bool __result)
        {
            Scoutmaster? scoutmaster = __instance.GetComponent<Scoutmaster>();
            CharacterData? data = __instance.data;
            CharacterInput? input = __instance.input;

            if (scoutmaster == null ||
                data == null ||
                input == null ||
                !input.sprintIsPressed ||
                input.movementInput.y <= 0.01f ||
                data.isClimbing ||
                data.isRopeClimbing ||
                data.isVineClimbing ||
                !ScoutmasterSceneLookup.IsPrimaryInPlayerScene(scoutmaster))
            {
                return true;
            }

            PhotonView photonView = scoutmaster.GetComponent<PhotonView>();

            // Only the client that owns the Scoutmaster's view forces sprinting.
            if (photonView == null || !photonView.IsMine)
            {
                return true;
            }

            __result = true;
            return false;
        }
    }
}
