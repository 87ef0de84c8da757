/*
 * Uses two Harmony prefixes to keep the room Scoutmaster inside the world. TeleportFarAway is
 * skipped on the client that owns the room view. WarpPlayerRPC is skipped for a room Scoutmaster
 * whose destination height is 1000 or more, and this is logged once per instance.
 */
using HarmonyLib;
using Photon.Pun;
using System.Collections.Generic;
using UnityEngine;

namespace AdultSupervision
{
    [HarmonyPatch(typeof(Scoutmaster), nameof(Scoutmaster.TeleportFarAway))]
    internal static class ScoutmasterTeleportFarAwayPatch
    {
        [HarmonyPrefix]
        private static bool PreventTeleportToVoid(Scoutmaster __instance)
        {
            PhotonView? photonView = __instance.GetComponent<PhotonView>();

            // The original runs unless the view is both a room view and owned here.
            return photonView == null ||
                !photonView.IsRoomView ||
                !photonView.IsMine;
        }
    }

    [HarmonyPatch(typeof(Character), nameof(Character.WarpPlayerRPC))]
    internal static class ScoutmasterVoidWarpPatch
    {
        /// <summary>
        /// Instance ids already logged, so repeated blocked warps log only once.
        /// </summary>
        private static readonly HashSet<int> LoggedScoutmasters = new();
        private static BepInEx.Logging.ManualLogSource? _logger;

        internal static void Bind(BepInEx.Logging.ManualLogSource logger)
        {
            _logger = logger;
        }

        [HarmonyPrefix]
        private static bool PreventVoidWarp(
            Character __instance,
            Vector3 __0)
        {
            // A y of 999 lets the warp run, while 1000 blocks it for a room Scoutmaster.
            if (__0.y < 1000f)
            {
                return true;
            }

            Scoutmaster? scoutmaster = __instance.GetComponent<Scoutmaster>();

            PhotonView? photonView = scoutmaster != null
                ? scoutmaster.GetComponent<PhotonView>()
                : null;

            if (scoutmaster == null || photonView == null || !photonView.IsRoomView)
            {
                return true;
            }

            if (LoggedScoutmasters.Add(scoutmaster.GetInstanceID()))
            {
                _logger?.LogInfo(
                    $"Prevented out-of-world warp for room Scoutmaster (target={__0}).");
            }

            // Skipping the RPC leaves the Scoutmaster where it is.
            return false;
        }
    }
}
