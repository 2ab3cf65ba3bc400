// Stand-in for Photon.Realtime codes, enums and option types: plain stand-in with Photon's documented values.
using System.Collections.Generic;

namespace Photon.Realtime
{
    public static class ErrorCode
    {
        public const int OperationNotAllowedInCurrentState = -3;
        public const int JoinFailedFoundInactiveJoiner = 32749;
        public const int PluginReportedError = 32752;
        public const int CustomAuthenticationFailed = 32755;
        public const int GameDoesNotExist = 32758;
        public const int GameClosed = 32764;
        public const int GameFull = 32765;
        public const int GameIdAlreadyExists = 32766;
    }

    public static class EventCode
    {
        public const byte PropertiesChanged = 253;
    }

    public static class ParameterCode
    {
        public const byte Properties = 251;
        public const byte TargetActorNr = 253;
        public const byte ActorNr = 254;
    }

    public static class ActorProperties
    {
        public const byte UserId = 253;
        public const byte PlayerName = 255;
    }

    public enum DisconnectCause
    {
        None,
        DisconnectByClientLogic,
        DisconnectByDisconnectMessage
    }

    /// <summary>
    /// Fewer states and a different order than Realtime's ClientState, so the numeric values
    /// differ; compare states by name.
    /// </summary>
    public enum ClientState
    {
        PeerCreated,
        ConnectingToNameServer,
        ConnectedToNameServer,
        ConnectingToMasterServer,
        ConnectedToMasterServer,
        JoiningLobby,
        JoinedLobby,
        Joining,
        Joined,
        Leaving,
        Disconnecting,
        Disconnected
    }

    public enum ReceiverGroup
    {
        Others,
        All,
        MasterClient
    }

    public enum EventCaching
    {
        DoNotCache
    }

    public class RaiseEventOptions
    {
        public static readonly RaiseEventOptions Default = new();

        public EventCaching CachingOption;
        public ReceiverGroup Receivers;
        public int[] TargetActors;
    }

    public enum CustomAuthenticationType
    {
        Custom
    }

    public class AuthenticationValues
    {
        public CustomAuthenticationType AuthType { get; set; }
        public string UserId { get; set; }
        private readonly Dictionary<string, string> parameters = new();

        public void AddAuthParameter(string key, string value) => parameters[key] = value;
    }

    public class FriendInfo
    {
        public string UserId { get; internal set; }
        public bool IsOnline { get; internal set; }
        public string Room { get; internal set; }
    }

    public class ErrorInfo
    {
        /// <summary>
        /// Never set in this stub, so it is always null; Photon fills it from the server's error
        /// event.
        /// </summary>
        public readonly string Info;
    }

    public class AppSettings
    {
        public string AppIdRealtime;
        public string FixedRegion;
    }
}
