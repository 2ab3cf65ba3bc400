// Stand-in for Photon.Pun.PhotonView and the PUN behaviour bases (part of the Photon stand-in: RPCs
// are dispatched by name to [PunRPC] methods of the view's components when the target includes the
// local player).
using System;
using System.Linq;
using System.Reflection;
using ExitGames.Client.Photon;
using Photon.Realtime;
using UnityEngine;

namespace Photon.Pun
{
    public class PhotonView : MonoBehaviour
    {
        public int ViewID { get; set; }
        public bool IsMine => true;
        public Player Owner => PhotonNetwork.LocalPlayer;

        public void RPC(string methodName, RpcTarget target, params object[] parameters)
        {
            if (target == RpcTarget.Others || target == RpcTarget.OthersBuffered)
            {
                return;
            }
            if (target == RpcTarget.MasterClient && !PhotonNetwork.IsMasterClient)
            {
                return;
            }
            foreach (var component in GetComponents<MonoBehaviour>())
            {
                var method = FindRpc(component.GetType(), methodName, parameters?.Length ?? 0);
                if (method != null)
                {
                    method.Invoke(component, Arguments(method, parameters));
                }
            }
        }

        private static MethodInfo FindRpc(Type type, string name, int count)
        {
            for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                var method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.IsDefined(typeof(PunRPC)) && (m.GetParameters().Length == count || m.GetParameters().Length == count + 1));
                if (method != null)
                {
                    return method;
                }
            }
            return null;
        }

        private static object[] Arguments(MethodInfo method, object[] parameters)
        {
            parameters ??= new object[0];
            return method.GetParameters().Length == parameters.Length
                ? parameters
                : parameters.Append(new PhotonMessageInfo(PhotonNetwork.LocalPlayer, 0, null)).ToArray();
        }
    }

    public struct PhotonMessageInfo
    {
        public PhotonMessageInfo(Player player, int timestamp, PhotonView view)
        {
            Sender = player;
            SentServerTime = timestamp / 1000.0;
            photonView = view;
        }

        public Player Sender { get; }
        public double SentServerTime { get; }
        public PhotonView photonView { get; }
    }

    public class MonoBehaviourPun : MonoBehaviour
    {
        private PhotonView view;

        public PhotonView photonView => view ??= GetComponent<PhotonView>();
    }

    public class MonoBehaviourPunCallbacks : MonoBehaviourPun
    {
        public virtual void OnEnable() => PhotonNetwork.CallbackTargets.Add(this);

        public virtual void OnDisable() => PhotonNetwork.CallbackTargets.Remove(this);

        public virtual void OnJoinedRoom()
        {
        }

        public virtual void OnLeftRoom()
        {
        }

        public virtual void OnMasterClientSwitched(Player newMasterClient)
        {
        }

        public virtual void OnPlayerPropertiesUpdate(Player targetPlayer, Hashtable changedProps)
        {
        }
    }
}
