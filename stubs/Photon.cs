// Stand-in for Photon PUN with one client in the room: each view gets an ID when it is added, and an RPC
// is delivered at once, on this client, to the components of the view's object.
using System.Collections.Generic;
using UnityEngine;

namespace Photon.Pun
{
    public enum RpcTarget
    {
        All
    }

    public class PhotonView : MonoBehaviour
    {
        private static readonly Dictionary<int, PhotonView> Views = new();
        private static int _lastViewId;

        public int ViewID { get; private set; }
        public bool IsRoomView { get; set; }
        public bool IsMine { get; set; }

        public static PhotonView Find(int viewID) => Views.GetValueOrDefault(viewID);

        public void RPC(string methodName, RpcTarget target, params object[] parameters)
        {
            gameObject.CallOnComponents(methodName, parameters);
        }

        private void Awake()
        {
            ViewID = ++_lastViewId;
            Views[ViewID] = this;
        }
    }
}
