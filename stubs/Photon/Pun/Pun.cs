// Stand-in for Photon.Pun RpcTarget, PunRPC, PhotonMessageInfo, PhotonStream, IPunObservable, ServerSettings: plain stand-in.
using System;
using System.Collections.Generic;
using Photon.Realtime;

namespace Photon.Pun
{
    public enum RpcTarget
    {
        All,
        Others,
        MasterClient
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class PunRPC : Attribute
    {
    }

    public struct PhotonMessageInfo
    {
        public PhotonMessageInfo(Player sender, double sentServerTime, PhotonView view)
        {
            Sender = sender;
            SentServerTime = sentServerTime;
            photonView = view;
        }

        public Player Sender { get; }
        public double SentServerTime { get; }
        public PhotonView photonView { get; }
    }

    /// <summary>
    /// No other client observes this process's views, so nothing drives serialization; a stream keeps
    /// what is written for reading back.
    /// </summary>
    public class PhotonStream
    {
        private readonly Queue<object> values = new();

        public bool IsWriting { get; internal set; }

        public void SendNext(object value) => values.Enqueue(value);

        public object ReceiveNext() => values.Dequeue();
    }

    public interface IPunObservable
    {
        void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info);
    }

    public class ServerSettings
    {
        public AppSettings AppSettings = new();
    }
}
