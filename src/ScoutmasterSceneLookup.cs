using Photon.Pun;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace AdultSupervision
{
    internal static class ScoutmasterSceneLookup
    {
        /// <summary>
        /// Returns the first guide among the scene's objects and their children whose view belongs
        /// to the room, or null when there is none.
        /// </summary>
        internal static Scoutmaster? FindRoomScoutmasterInScene(Scene scene, bool includeInactive)
        {
            foreach (GameObject root in scene.GetRootGameObjects())
            {
                foreach (Scoutmaster scoutmaster in root.GetComponentsInChildren<Scoutmaster>(includeInactive))
                {
                    PhotonView photonView = scoutmaster.GetComponent<PhotonView>();

                    if (photonView != null && photonView.IsRoomView)
                    {
                        return scoutmaster;
                    }
                }
            }

            return null;
        }

        internal static bool IsInPlayerScene(Scoutmaster scoutmaster)
        {
            Character? localCharacter = Character.localCharacter;

            return localCharacter != null &&
                scoutmaster.gameObject.scene == localCharacter.gameObject.scene;
        }

        /// <summary>
        /// True only for the guide that the room lookup returns for the local character's scene.
        /// </summary>
        internal static bool IsPrimaryInPlayerScene(Scoutmaster scoutmaster)
        {
            Character? localCharacter = Character.localCharacter;

            return localCharacter != null &&
                FindRoomScoutmasterInScene(localCharacter.gameObject.scene, false) == scoutmaster;
        }
    }
}
