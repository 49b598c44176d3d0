using UnityEngine; 
using System;

/// <summary>
/// Handles the Photon connection and matchmaking: random matches, private matches created or joined by
/// a room id, and the exchange of player data and match settings between both players before the game starts.
/// </summary>
public class PhotonServerController : MonoBehaviour
{
	public static MultiplayerActions multiplayerAction;
	//used to store the action that will be used after the Photon server is connected...
	
	//room name selection
	public static string roomId;
	
	public static PhotonView photonView;

	/// <summary>
	/// Caches the PhotonView of this object
	/// </summary>
	private void Start()
	{
		photonView = GetComponent<PhotonView>();
	}
	
	//connects to Photon Server if not connected
	//otherwise performs action1 if it's already connected
	public static void Initialize()
	{
		//if our status isn't connected...
		if(PhotonNetwork.connectionState!=ConnectionState.Connected)
		{
			Debug.Log("Initializing Photon...");
			// The mode's caller sets autoJoinLobby before this; it is reset here only for a fresh
			// connection, so a random search that must reconnect relies on
			// PerformActionBetweenMultiplayerMode joining the lobby itself.
			PhotonNetwork.autoJoinLobby = false;
			PhotonNetwork.ConnectUsingSettings("v1.0");
		}
		//if our status is connected...
		else if(PhotonNetwork.connectionState==ConnectionState.Connected)
		{
			Debug.Log("Photon already connected: " + PhotonNetwork.connectionState);
			// When already connected, OnConnectedToMaster will not fire again, so the pending
			// action is run directly.
			PerformActionBetweenMultiplayerMode();
		}
		else
		{
			// Unreachable, because the two branches above cover every state.
			PhotonNetwork.Reconnect();
		}
	}
	
	public static void InitializeAndResetPhotonServer()
	{
		Initialize();
	}
	
	public static void DisconnectFromServer()
	{
		if(PhotonNetwork.connectionState==ConnectionState.Connected)
		{
			Debug.Log("Disconecting from server...");
			// Leave room and lobby before disconnecting so the server drops this player from the
			// open random room.
			PhotonNetwork.LeaveRoom();
			PhotonNetwork.LeaveLobby();
			PhotonNetwork.Disconnect();	
		}
	}
	
	public void CancelQueueForMatch()
	{
		CancelInvoke("OnFoundRandomEnemyTimedOut");
		
		DisconnectFromServer();
		
		if(LobbyController._main!=null)
		{
			LobbyController._main.panel_JoiningMatch.SetActive(false);
		}
	}

			
	//RANDOM MATCH
	public static string GenerateRandomRoomId()
	{
		// Range's int overload excludes the max, so ids run from 1000 to 9998 and always have four
		// digits.
		roomId = UnityEngine.Random.Range(1000,9999).ToString();
		return roomId;
	}
	
	public static void TryToJoinRandomGame()
	{
		PhotonNetwork.autoJoinLobby = true;
		multiplayerAction = MultiplayerActions.Random;
		InitializeAndResetPhotonServer();
	}
	
	private void JoinRandomMatch(string _roomName)
	{
		PhotonNetwork.JoinRoom(_roomName);
	}
	
	private void CreateRandomMatch()
	{
		roomId = GenerateRandomRoomId();
		// The random room's name is independent of roomId; joiners find it through the room list,
		// not by id.
		string roomName = "SMFRoom_Random_"+UnityEngine.Random.Range(1,9999);
		
		RoomOptions roomOptions = new RoomOptions() { IsVisible = true, MaxPlayers = 2 };
		PhotonNetwork.CreateRoom(roomName, roomOptions, TypedLobby.Default);
		
		// If nobody joins within 10 seconds, OnFoundRandomEnemyTimedOut starts a match against a
		// simulated opponent; OnPhotonPlayerConnected and CancelQueueForMatch cancel this Invoke.
		Invoke("OnFoundRandomEnemyTimedOut",10f);
	}
	
	//called if room is opened but no players join in the created lobby
	private void OnFoundRandomEnemyTimedOut()
	{
		Debug.Log("OnFoundRandomEnemyTimedOut");
		DisconnectFromServer();
		
		MenuManager._main.menuMusicSelection.SelectRandomSong();
		// A simulated opponent always plays on Hard, unlike a real random match, which picks its
		// difficulty in RPC_PreStartGame.
		GameManager.gameDifficulty = GameManager.GameDifficulies.Hard;
		
		//use random enemy
		GameManager.userEnemy = new UserManager.User();
		GameManager.userEnemy.name = UserManager.GetRandomPlayerName();
		GameManager.userEnemy.games_played = UnityEngine.Random.Range(5,100);
		// Wins are drawn below games played, so the win count never exceeds it; Range excludes the
		// max.
		GameManager.userEnemy.games_win = UnityEngine.Random.Range(5,GameManager.userEnemy.games_played);
		// Character ids 1 to 10, since Range excludes 11.
		GameManager.userEnemy.characterSelectedId = UnityEngine.Random.Range(1,11);
		// Marks the match as simulated so the game skips network play for this opponent.
		GameManager.isFakedOnlineMode = true;

		LobbyController._main.PreLaunchGame(3f,true);
	}
	//RANDOM MATCH
	
	//PRIVATE MATCH
	public static void TryToCreatePrivateMatch()
	{
		PhotonNetwork.autoJoinLobby = false;
		multiplayerAction = MultiplayerActions.Create;
		roomId = GenerateRandomRoomId();
		InitializeAndResetPhotonServer();
	}
	
	public static void CreatePrivateMatch()
	{
		string roomName = "SMF_PrivateRoom_"+roomId; 
		RoomOptions roomOptions = new RoomOptions() { IsVisible = false, MaxPlayers = 2 };
		PhotonNetwork.CreateRoom(roomName, roomOptions, TypedLobby.Default);
		Debug.Log("Creating private game with name: "+roomName);
	}
	
	public static void TryToJoinPrivateMatch(string _roomId)
	{
		PhotonNetwork.autoJoinLobby = false;
		multiplayerAction = MultiplayerActions.JoinPrivate;
		roomId = _roomId;
		InitializeAndResetPhotonServer();
		Debug.Log("Trying to join private game with name: "+roomId);
	}
	
	public static void JoinPrivateMatch()
	{
		string roomName = "SMF_PrivateRoom_"+roomId; 
		PhotonNetwork.JoinRoom(roomName);
		Debug.Log("Joining game with name: "+roomName);
	}
	//PRIVATE MATCH
	
	public static void PerformActionBetweenMultiplayerMode()
	{
		//if user is looking for a random game...
		if(multiplayerAction == MultiplayerActions.Random)
		{
			PhotonNetwork.JoinLobby();
			Debug.Log("Joining Lobby...");
		}
		//if user has joined a private game...
		else if (multiplayerAction == MultiplayerActions.JoinPrivate)
		{
			JoinPrivateMatch();
		}
		//if user has created a private game...
		else if (multiplayerAction == MultiplayerActions.Create)
		{
			CreatePrivateMatch();
		}
	}
	

	public virtual void OnConnectedToMaster()
	{
		Debug.Log("OnConnectedToMaster()");
		PerformActionBetweenMultiplayerMode();
	}
	
	/// <summary>
	/// Called when a join by name fails: for Random (a listed room taken first) it falls back to
	/// hosting.
	/// </summary>
	public virtual void OnPhotonJoinRoomFailed(object[] codeAndMsg)
	{
		Debug.Log("OnPhotonJoinRoomFailed()");
		
		//if user has created a random room but nobody joined...
		if(multiplayerAction == MultiplayerActions.Random)
		{
			CreateRandomMatch();
		}
		//if user searched for a private match id but room wasn't created...
		else if(multiplayerAction == MultiplayerActions.JoinPrivate)
		{
			// A wrong private id ends here: the player is told and disconnected, and no room is
			// created.
			LobbyController._main.JoinMatchNotFound();
			DisconnectFromServer();
		}
	}
	
	public virtual void OnFailedToConnectToPhoton(DisconnectCause cause)
    {
      	Debug.LogError("Cause: " + cause);
	    DisconnectFromServer();
    }	
	
	public virtual void OnJoinedLobby()
	{
		Debug.Log("OnJoinedLobby();");
		
		if(multiplayerAction == MultiplayerActions.Random)
		{
		}
	}
	
	private void OnReceivedRoomListUpdate ()
	{
		Debug.Log("OnReceivedRoomListUpdate()");
		LookForRandomRooms();
	}
	
	private void LookForRandomRooms()
	{
		Debug.Log("Looking for random rooms..");
		
		bool roomFounded = false;
		RoomInfo[] roomList = PhotonNetwork.GetRoomList();
        foreach (RoomInfo room in roomList)
		{
			//if room is open, may be a random room waiting for someone...
            if(room.IsOpen == true)
			{
				MonoBehaviour.print("game name is: "+room.Name);
				JoinRandomMatch(room.Name);
				roomFounded = true;
				break;
			}
        }
		
		//if no random room was founded, create a new one...
		if(roomFounded==false)
		{
			CreateRandomMatch();
		}
	}
	
	public void OnJoinedRoom() 
	{
		Debug.Log("Connected to Room: "+PhotonNetwork.room.Name); 
	}
	
	public virtual void OnPhotonInstantiate()
	{
		Debug.Log("OnPhotonInstantiate()");
	}
	
	private void OnPhotonPlayerConnected(PhotonPlayer player)
	{
		Debug.Log("OnPhotonPlayerConnected: "+player);
		// A joining player stops the timeout so the simulated opponent does not start alongside a
		// real match.
		CancelInvoke("OnFoundRandomEnemyTimedOut");
		
		// Only the master starts the handshake, so RPC_PreStartGame runs once on both clients.
		if(PhotonNetwork.isMasterClient)
		{
			AudioManager.PlaySound("user_join");
			photonView.RPC("RPC_PreStartGame", PhotonTargets.All,"PRESTART");
		}
	}
	
	[PunRPC]
    public void RPC_PreStartGame(string msg)
	{
		GameManager.gameMode = GameManager.GameModes.Online;
		
		//send data to the server...
		string[] MY_USER_DATA = new string[8];
		MY_USER_DATA[0] = UserManager.user.name;
		MY_USER_DATA[1] = UserManager.user.games_played.ToString();
		MY_USER_DATA[2] = UserManager.user.games_win.ToString();
		MY_USER_DATA[3] = MenuManager.currentCharacterModelId.ToString();
		
		//just master client chooses the game settings...
		if(multiplayerAction == MultiplayerActions.Random)
		{
			MenuManager._main.menuMusicSelection.SelectRandomSong();
			// Range(1,3) yields 1 or 2, so the values cast to difficulty are only 1 and 2.
			GameManager.gameDifficulty = (GameManager.GameDifficulies)UnityEngine.Random.Range(1,3);
		}
		MY_USER_DATA[4] = Menu_MusicSelection.currentSong.ToString();
		MY_USER_DATA[5] = ((int)GameManager.gameDifficulty).ToString();
		MY_USER_DATA[6] = BaseRhythmGame.musicBpm.ToString();
		
		//generate a random background for my game...
		MY_USER_DATA[7] = EnvironmentManager.GenerateBackgrondForMultiplayer().ToString();
		
		//send my user data to the enemy...
		photonView.RPC("ReceiveEnemyData", PhotonTargets.Others,MY_USER_DATA);
	}
	
	
	[PunRPC]
    public void ReceiveEnemyData(string[] enemyData)
	{
		Debug.Log("Enemy user data received...");
		
		short gamesPlayed, gamesWin, characterId, background;
		if(enemyData == null || enemyData.Length < 8 || enemyData[0] == null
			|| !short.TryParse(enemyData[1], out gamesPlayed)
			|| !short.TryParse(enemyData[2], out gamesWin)
			|| !short.TryParse(enemyData[3], out characterId)
			|| !short.TryParse(enemyData[7], out background))
		{
			Debug.LogWarning("Invalid enemy user data received.");
			return;
		}
		
		short song = 0, difficulty = 0, bpm = 0;
		// Only the non-master applies song, difficulty and bpm, so only it validates them; song is
		// 1-based, hence the range 1..Count.
		if(PhotonNetwork.isMasterClient==false)
		{
			if(!short.TryParse(enemyData[4], out song)
				|| !short.TryParse(enemyData[5], out difficulty)
				|| !short.TryParse(enemyData[6], out bpm)
				|| song < 1 || song > SongsManager.songs.Count
				|| !Enum.IsDefined(typeof(GameManager.GameDifficulies), (GameManager.GameDifficulies)difficulty))
			{
				Debug.LogWarning("Invalid match settings received.");
				return;
			}
		}
		
		GameManager.userEnemy = new UserManager.User();
		GameManager.userEnemy.name = enemyData[0];
		GameManager.userEnemy.games_played =  gamesPlayed;
		GameManager.userEnemy.games_win =  gamesWin;
		GameManager.userEnemy.characterSelectedId = characterId;
		
		//force to load other background as master client
		EnvironmentManager.forceToLoadBackground = true;
		EnvironmentManager.randomBackground = background;
		
		Debug.Log("Receiving match settings: "+PhotonNetwork.isMasterClient+" >> "+enemyData[4]+" / "+enemyData[5]+" / "+enemyData[6]);
		
		//not master client cant select difficulity, song or stage
		//it have to receive its from master client...
		if(PhotonNetwork.isMasterClient==false)
		{
			Menu_MusicSelection.currentSong = song;
			GameManager.gameDifficulty =  (GameManager.GameDifficulies)difficulty;
			SongsManager.selectedSong = SongsManager.songs[Menu_MusicSelection.currentSong -1];
			BaseRhythmGame.musicBpm = bpm;
		}
		
		//wait for another user received other user data...
		if(PhotonNetwork.isMasterClient)
		{
			photonView.RPC("RPC_StartGame", PhotonTargets.All,"PRESTART");
		}
	}
	
	[PunRPC]
    public void RPC_StartGame(string msg)
	{
		Debug.Log("Room ready for a fight... lauching game!");		
		LobbyController._main.PreLaunchGame(3f,false);
	}
	
    public enum MultiplayerActions
    {
        None,
        Create,
        JoinPrivate,
		Random
    };
}
