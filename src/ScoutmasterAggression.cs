/*
 * Keeps one forced chase target for the room-owned Scoutmaster in the local player's scene. The
 * Harmony prefix at the end of this file passes each SetCurrentTarget call to
 * TryRedirectForcedTarget. When another room Scoutmaster exists in that scene, it sends
 * RPCA_SetCurrentTarget to all clients on that Scoutmaster and skips the original call. The
 * RPCA_SetCurrentTarget prefix then calls RegisterForcedTarget, which stores the Scoutmaster,
 * target and end time in static fields shared by every caller. GetTarget and IsActive read that
 * state and clear it once the chase is over, and the HoldPlayer prefix lets a hold run only while
 * IsActive is true.
 */
using BepInEx.Logging;
using HarmonyLib;
using Photon.Pun;
using UnityEngine;

namespace AdultSupervision
{
    internal static class ScoutmasterAggression
    {
        /// <summary>
        /// Only one forced chase is tracked at a time, so a new registration overwrites the
        /// previous Scoutmaster and target.
        /// </summary>
        private static Scoutmaster? _scoutmaster;
        private static Character? _target;
        /// <summary>
        /// Game time when the chase ends, for example Time.time 50 plus forceForTime 30 gives 80.
        /// </summary>
        private static float _forcedUntil;
        private static ManualLogSource? _logger;

        internal static void Bind(ManualLogSource logger)
        {
            _logger = logger;
        }

        /// <summary>
        /// True means the request was re-sent to another Scoutmaster and the patched
        /// SetCurrentTarget is skipped, while false lets the original call run unchanged.
        /// </summary>
        internal static bool TryRedirectForcedTarget(
            Scoutmaster? source,
            Character? target,
            float forceForTime)
        {
            if (target == null || forceForTime <= 0f)
            {
                return false;
            }

            Character? localCharacter = Character.localCharacter;

            if (localCharacter == null)
            {
                return false;
            }

            Scoutmaster? room = ScoutmasterSceneLookup.FindRoomScoutmasterInScene(
                localCharacter.gameObject.scene,
                false);

            // When the call already comes from the room Scoutmaster, redirecting would only send
            // the request back to itself, so the original call is allowed to run.
            if (room == null || room == source)
            {
                return false;
            }

            PhotonView roomView = room.GetComponent<PhotonView>();
            PhotonView targetView = target.photonView;

            // The RPC names the target by its ViewID, so a target without a PhotonView can't be
            // sent.
            if (roomView == null || !roomView.IsRoomView || targetView == null)
            {
                return false;
            }

            // RpcTarget.All includes this client, so the registering prefix runs here as well.
            roomView.RPC(
                nameof(Scoutmaster.RPCA_SetCurrentTarget),
                RpcTarget.All,
                targetView.ViewID,
                forceForTime);

            _logger?.LogInfo($"Redirected forced Scoutmaster aggression to {target.characterName} for {forceForTime:F0}s.");
            return true;
        }

        /// <summary>
        /// An id that resolves to no Character returns false and leaves any earlier chase in place.
        /// </summary>
        internal static bool RegisterForcedTarget(
            Scoutmaster scoutmaster,
            int targetViewId,
            float forceForTime)
        {
            if (forceForTime <= 0f || targetViewId < 0 || !IsManagedRoomScoutmaster(scoutmaster))
            {
                return false;
            }

            PhotonView? targetView = PhotonView.Find(targetViewId);
            Character? target = targetView != null ? targetView.GetComponent<Character>() : null;

            if (target == null)
            {
                return false;
            }

            _scoutmaster = scoutmaster;
            _target = target;
            _forcedUntil = Time.time + forceForTime;
            return true;
        }

        /// <summary>
        /// A different Scoutmaster gets null and the stored state stays as it is. The registered
        /// Scoutmaster clears its own state once the target is gone, dead or expired, so later
        /// calls find nothing.
        /// </summary>
        internal static Character? GetTarget(Scoutmaster scoutmaster)
        {
            if (_scoutmaster != scoutmaster ||
                _target == null ||
                _target.data == null ||
                _target.data.dead ||
                Time.time >= _forcedUntil)
            {
                if (_scoutmaster == scoutmaster)
                {
                    Clear(scoutmaster);
                }

                return null;
            }

            return _target;
        }

        internal static bool IsActive(Scoutmaster? scoutmaster)
        {
            return scoutmaster != null && GetTarget(scoutmaster) != null;
        }

        /// <summary>
        /// A Scoutmaster qualifies only if its PhotonView is a room view and
        /// ScoutmasterSceneLookup.IsInPlayerScene accepts it.
        /// </summary>
        private static bool IsManagedRoomScoutmaster(Scoutmaster scoutmaster)
        {
            if (scoutmaster == null)
            {
                return false;
            }

            PhotonView photonView = scoutmaster.GetComponent<PhotonView>();

            return photonView != null &&
                photonView.IsRoomView &&
                ScoutmasterSceneLookup.IsInPlayerScene(scoutmaster);
        }

        private static void Clear(Scoutmaster scoutmaster)
        {
            if (_scoutmaster != scoutmaster)
            {
                return;
            }

            _scoutmaster = null;
            _target = null;
            _forcedUntil = 0f;
        }
    }

    [HarmonyPatch(typeof(Scoutmaster), nameof(Scoutmaster.SetCurrentTarget))]
    internal static class ScoutmasterForcedTargetRedirectPatch
    {
        /// <summary>
        /// Returns false and skips the original only when the redirect succeeded. __0 and __1 are
        /// the target and the force time, taken by position.
        /// </summary>
        [HarmonyPrefix]
        private static bool RedirectForcedTarget(
            Scoutmaster __instance,
            Character __0,
            float __1)
        {
            return !ScoutmasterAggression.TryRedirectForcedTarget(
                __instance,
                __0,
                __1);
        }
    }
}
