// Stand-in for Photon.Pun.PhotonView: working replacement (view-id registry, ownership, RPCs by name to [PunRPC] methods).
using System;
using System.Linq;
using System.Reflection;
using Photon.Realtime;
using UnityEngine;

namespace Photon.Pun
{
    public class PhotonView : MonoBehaviour
    {
        [SerializeField] private int viewIdField;
        private int ownerActorNr;

        /// <summary>
        /// Setting the id registers the view; its owner becomes the actor the id was allocated for.
        /// </summary>
        public int ViewID
        {
            get => viewIdField;
            set
            {
                PhotonNetwork.UnregisterView(this);
                viewIdField = value;
                ownerActorNr = value / 1000;
                PhotonNetwork.RegisterView(this);
            }
        }

        public int OwnerActorNr => ownerActorNr;
        public new Player Owner => PhotonNetwork.CurrentRoom?.GetPlayer(ownerActorNr);
        public bool IsMine => ownerActorNr == 0 ? PhotonNetwork.IsMasterClient : ownerActorNr == PhotonNetwork.LocalPlayer.ActorNumber;

        private void Awake()
        {
            ownerActorNr = viewIdField / 1000;
            PhotonNetwork.RegisterView(this);
        }

        private void OnDestroy() => PhotonNetwork.UnregisterView(this);

        public void TransferOwnership(Player newOwner) => ownerActorNr = newOwner?.ActorNumber ?? 0;

        /// <summary>
        /// Calls run only on this client, at once, for All or for MasterClient on the master; other
        /// targets do nothing here, while PUN also sends calls to the matching remote players.
        /// </summary>
        public void RPC(string methodName, RpcTarget target, params object[] parameters)
        {
            if (target == RpcTarget.All || target == RpcTarget.MasterClient && PhotonNetwork.IsMasterClient)
            {
                Execute(methodName, parameters);
            }
        }

        /// <summary>
        /// A call to any player but the local one is dropped here; PUN sends it to that player.
        /// </summary>
        public void RPC(string methodName, Player targetPlayer, params object[] parameters)
        {
            if (targetPlayer != null && targetPlayer.IsLocal)
            {
                Execute(methodName, parameters);
            }
        }

        private void Execute(string methodName, object[] parameters)
        {
            parameters ??= new object[0];
            var info = new PhotonMessageInfo(PhotonNetwork.LocalPlayer, PhotonNetwork.Time, this);
            var found = false;
            foreach (var component in GetComponents<MonoBehaviour>())
            {
                var call = FindRpc(component.GetType(), methodName, parameters, info);
                if (call.method == null)
                {
                    continue;
                }
                found = true;
                try
                {
                    call.method.Invoke(component, call.arguments);
                }
                catch (TargetInvocationException exception)
                {
                    Debug.LogException(exception.InnerException);
                }
            }
            if (!found)
            {
                Debug.LogError($"RPC method '{methodName}' with {parameters.Length} parameters not found on object with PhotonView {ViewID}.");
            }
        }

        private static (MethodInfo method, object[] arguments) FindRpc(Type type, string name, object[] parameters, PhotonMessageInfo info)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (var method in t.GetMethods(flags).Where(m => m.Name == name && m.IsDefined(typeof(PunRPC))))
                {
                    var arguments = Arguments(method.GetParameters(), parameters, info);
                    if (arguments != null)
                    {
                        return (method, arguments);
                    }
                }
            }
            return (null, null);
        }

        /// <summary>
        /// Fits the sent values to the parameters: a trailing PhotonMessageInfo gets the message info,
        /// missing optional ones their default.
        /// </summary>
        private static object[] Arguments(ParameterInfo[] declared, object[] parameters, PhotonMessageInfo info)
        {
            if (parameters.Length > declared.Length)
            {
                return null;
            }
            var arguments = new object[declared.Length];
            for (var i = 0; i < declared.Length; i++)
            {
                var type = declared[i].ParameterType;
                if (i < parameters.Length)
                {
                    if (parameters[i] == null ? type.IsValueType : !type.IsInstanceOfType(parameters[i]))
                    {
                        return null;
                    }
                    arguments[i] = parameters[i];
                }
                else if (type == typeof(PhotonMessageInfo))
                {
                    arguments[i] = info;
                }
                else if (declared[i].HasDefaultValue)
                {
                    arguments[i] = declared[i].DefaultValue;
                }
                else
                {
                    return null;
                }
            }
            return arguments;
        }
    }
}
