// Stands in for Photon PUN and its game server: one local client and an in-process server that keeps rooms.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class PhotonNetwork
{
    public static bool autoJoinLobby = true;
    public static ConnectionState connectionState { get; private set; }
    public static Room room { get; private set; }
    public static bool isMasterClient { get { return room != null && master; } }

    private static bool master;
    private static Dictionary<string, Room> rooms = new Dictionary<string, Room>();

    // Stand-in hook: the RPCs this client sent to the other player.
    public static List<(string method, object[] args)> sentToOthers = new List<(string method, object[] args)>();

    public static void ConnectUsingSettings(string gameVersion)
    {
        connectionState = ConnectionState.Connected;
        if (autoJoinLobby)
            JoinLobby();
        else
            Send("OnConnectedToMaster");
    }

    public static void Reconnect()
    {
        ConnectUsingSettings(null);
    }

    public static void Disconnect()
    {
        LeaveRoom();
        // A disconnected client gets no more answers from the server.
        pending.Clear();
        connectionState = ConnectionState.Disconnected;
    }

    public static void JoinLobby()
    {
        Send("OnJoinedLobby");
        Send("OnReceivedRoomListUpdate");
    }

    public static void LeaveLobby()
    {
    }

    public static RoomInfo[] GetRoomList()
    {
        return rooms.Values.Where(r => r.visible).ToArray();
    }

    public static void CreateRoom(string roomName, RoomOptions options, TypedLobby typedLobby)
    {
        room = rooms[roomName] = new Room(roomName, options.IsVisible);
        master = true;
        Send("OnJoinedRoom");
    }

    // Joins an open room by name; where there is none, PUN's join-room failure callback with its code and message.
    public static void JoinRoom(string roomName)
    {
        Room r;
        if (!rooms.TryGetValue(roomName, out r) || !r.IsOpen)
        {
            Send("OnPhotonJoinRoomFailed", (object)new object[] { (short)32758, "Game does not exist" });
            return;
        }
        r.players++;
        room = r;
        master = false;
        Send("OnJoinedRoom");
    }

    public static void LeaveRoom()
    {
        if (room == null)
            return;
        if (--room.players == 0)
            rooms.Remove(room.Name);
        room = null;
    }

    // Callbacks reach the game on the next frame, as PUN dispatches them from its own Update.
    private static Queue<(string method, object[] args)> pending = new Queue<(string method, object[] args)>();
    private static PhotonHandler handler;

    private static void Send(string method, params object[] args)
    {
        if (handler == null)
            handler = new GameObject("PhotonHandler").AddComponent<PhotonHandler>();
        pending.Enqueue((method, args));
    }

    private class PhotonHandler : MonoBehaviour
    {
        private void Awake()
        {
            DontDestroyOnLoad(gameObject);
        }

        private void Update()
        {
            for (int n = pending.Count; n > 0; n--)
            {
                var call = pending.Dequeue();
                EngineLoop.Broadcast(call.method, call.args);
            }
        }
    }

    // Stand-in hooks: the other player, played by a test.
    public static void AddOtherPlayersRoom(string roomName, bool isVisible = true)
    {
        rooms[roomName] = new Room(roomName, isVisible);
    }

    public static void OtherPlayerJoins(string playerName)
    {
        room.players++;
        Send("OnPhotonPlayerConnected", new PhotonPlayer(playerName));
    }

    public static void DeliverFromOther(string method, params object[] args)
    {
        Send("OnRpcFromOther", method, args);
    }

    public static void ResetServer()
    {
        LeaveRoom();
        rooms.Clear();
        sentToOthers.Clear();
        pending.Clear();
        connectionState = ConnectionState.Disconnected;
        autoJoinLobby = true;
    }
}
