// Stand-in for Photon PUN 2 (Photon.Pun, Photon.Realtime) and its cloud, written from the game's own calls: an
// in-process game server shared by the players of one host, and one client per player's World, whose events wait
// in its queue until that world's next frame. Not Photon's code.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Photon.Realtime;
using UnityEngine;

namespace Photon.Realtime
{
    public class RoomOptions
    {
        public int MaxPlayers;
    }

    public class TypedLobby
    {
        public static readonly TypedLobby Default = new TypedLobby();
    }

    /// <summary>
    /// This Player carries no data, and each callback gets a fresh one; PUN's Player holds the
    /// actor's number and nickname.
    /// </summary>
    public class Player { }

    public enum DisconnectCause { DisconnectByClientLogic }

    public class RoomInfo
    {
        public string Name;
        /// <summary>
        /// Both stay true because rooms here can't be closed or hidden, whereas PUN lets them be
        /// set on the room.
        /// </summary>
        public bool IsOpen = true;
        public bool IsVisible = true;
        public bool RemovedFromList;
        public int PlayerCount;
        public int MaxPlayers;
    }

    public class Room
    {
        internal readonly List<Pun.Client> Players = new List<Pun.Client>();
        internal string Name;
        internal int MaxPlayers;
        public int PlayerCount => Players.Count;

        /// <summary>What the lobby is told of this room now.</summary>
        internal RoomInfo Info() => new RoomInfo { Name = Name, PlayerCount = PlayerCount, MaxPlayers = MaxPlayers, RemovedFromList = PlayerCount == 0 };
    }
}

namespace Photon.Pun
{
    public enum RpcTarget { Others }

    public class PunRPC : Attribute { }

    public class AppSettings
    {
        public string AppIdChat = "";
    }

    public class ServerSettings : ScriptableObject
    {
        public AppSettings AppSettings = new AppSettings();
    }

    public class PhotonView : MonoBehaviour
    {
        public int ViewID;

        public void RPC(string methodName, RpcTarget target, params object[] parameters) =>
            PhotonNetwork.Client.Rpc(ViewID, methodName, parameters);
    }

    public class MonoBehaviourPunCallbacks : MonoBehaviour
    {
        public virtual void OnEnable() => PhotonNetwork.AddCallbackTarget(this);
        public virtual void OnDisable() => PhotonNetwork.Client.Targets.Remove(this);
        public virtual void OnConnectedToMaster() { }
        public virtual void OnJoinedLobby() { }
        public virtual void OnRoomListUpdate(List<RoomInfo> roomList) { }
        public virtual void OnJoinedRoom() { }
        public virtual void OnJoinRoomFailed(short returnCode, string message) { }
        public virtual void OnPlayerEnteredRoom(Player newPlayer) { }
        public virtual void OnPlayerLeftRoom(Player otherPlayer) { }
        public virtual void OnDisconnected(DisconnectCause cause) { }
    }

    /// <summary>The rooms and the lobby; one for all the players of a host.</summary>
    public class Server
    {
        internal readonly Dictionary<string, Room> Rooms = new Dictionary<string, Room>();
        internal readonly List<Client> Lobby = new List<Client>();
        internal readonly Dictionary<World, Client> Clients = new Dictionary<World, Client>();

        internal void Listed(Room room)
        {
            var info = room.Info();
            foreach (var client in Lobby) client.Send(t => t.OnRoomListUpdate(new List<RoomInfo> { info }));
        }
    }

    internal enum State { Disconnected, Connecting, Master, Lobby, Room }

    internal class Client
    {
        internal readonly List<MonoBehaviourPunCallbacks> Targets = new List<MonoBehaviourPunCallbacks>();
        internal State State;
        internal Room Room;
        internal readonly Queue<Action> Inbox = new Queue<Action>();
        readonly World world;

        internal Client(World world)
        {
            this.world = world;
            world.Events += Deliver;
        }

        internal void Call(Action<MonoBehaviourPunCallbacks> callback)
        {
            foreach (var target in Targets.ToList()) callback(target);
        }

        internal void Send(Action<MonoBehaviourPunCallbacks> callback) => Inbox.Enqueue(() => Call(callback));

        /// <summary>What waited for this frame; what it leads to waits for the next.</summary>
        void Deliver()
        {
            for (var count = Inbox.Count; count > 0 && Inbox.Count > 0; count--) Inbox.Dequeue()();
        }

        internal void Rpc(int viewId, string methodName, object[] parameters)
        {
            // Outside a room the call is dropped silently, where PUN logs an error. The target
            // argument is never read: the call always goes to the other members.
            if (Room == null) return;
            foreach (var other in Room.Players.Where(p => p != this))
                other.Inbox.Enqueue(() =>
                {
                    var views = other.world.Active().SelectMany(o => o.components).OfType<PhotonView>();
                    foreach (var component in views.Where(v => v.ViewID == viewId).SelectMany(v => v.gameObject.components).ToList())
                    {
                        var method = component.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                        if (method != null && method.IsDefined(typeof(PunRPC))) method.Invoke(component, parameters);
                    }
                });
        }

        internal void LeaveLobby() => PhotonNetwork.Server.Lobby.Remove(this);
    }

    public static class PhotonNetwork
    {
        public static ServerSettings PhotonServerSettings = new ServerSettings();
        /// <summary>The host makes one for its players.</summary>
        public static Server Server = new Server();

        internal static Client Client
        {
            get
            {
                if (!Server.Clients.TryGetValue(World.Current, out var client))
                    Server.Clients[World.Current] = client = new Client(World.Current);
                return client;
            }
        }

        public static bool IsConnected => Client.State >= State.Master;

        public static Room CurrentRoom => Client.Room;

        public static bool ConnectUsingSettings()
        {
            var client = Client;
            if (client.State != State.Disconnected) return false;
            // The connection completes on the world's next frame without reading the server
            // settings or choosing a region, unlike PUN.
            client.State = State.Connecting;
            client.Inbox.Enqueue(() =>
            {
                client.State = State.Master;
                client.Call(t => t.OnConnectedToMaster());
            });
            return true;
        }

        public static bool JoinLobby()
        {
            var client = Client;
            if (client.State != State.Master) return false;
            client.State = State.Lobby;
            Server.Lobby.Add(client);
            client.Send(t => t.OnJoinedLobby());
            var rooms = Server.Rooms.Values.Select(r => r.Info()).ToList();
            client.Send(t => t.OnRoomListUpdate(rooms));
            return true;
        }

        /// <summary>Joins the room if it is not full, else creates it; a full room fails.</summary>
        public static bool JoinOrCreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
        {
            // The typed lobby is ignored, and only MaxPlayers is read from the options.
            var client = Client;
            if (client.State != State.Master && client.State != State.Lobby) return false;
            client.LeaveLobby();
            client.State = State.Master;
            if (Server.Rooms.TryGetValue(roomName, out var room) && room.PlayerCount >= room.MaxPlayers)
            {
                client.Send(t => t.OnJoinRoomFailed(32765, "Game full"));
                return true;
            }
            if (room == null) Server.Rooms[roomName] = room = new Room { Name = roomName, MaxPlayers = roomOptions.MaxPlayers };
            foreach (var other in room.Players) other.Send(t => t.OnPlayerEnteredRoom(new Player()));
            room.Players.Add(client);
            client.Room = room;
            client.State = State.Room;
            client.Send(t => t.OnJoinedRoom());
            Server.Listed(room);
            return true;
        }

        /// <summary>The others in the room are told; the client gets OnDisconnected and nothing after it.</summary>
        public static void Disconnect()
        {
            var client = Client;
            if (client.State == State.Disconnected) return;
            client.LeaveLobby();
            var room = client.Room;
            if (room != null)
            {
                room.Players.Remove(client);
                foreach (var other in room.Players) other.Send(t => t.OnPlayerLeftRoom(new Player()));
                if (room.PlayerCount == 0) Server.Rooms.Remove(room.Name);
                Server.Listed(room);
            }
            client.Room = null;
            client.State = State.Disconnected;
            client.Inbox.Clear();
            client.Send(t => t.OnDisconnected(DisconnectCause.DisconnectByClientLogic));
        }

        public static void AddCallbackTarget(object target)
        {
            if (target is MonoBehaviourPunCallbacks callbacks && !Client.Targets.Contains(callbacks)) Client.Targets.Add(callbacks);
        }
    }
}
