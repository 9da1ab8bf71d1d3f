/*
 * Joins a two-player Photon room named from RoomSelect.SelectRoomNum, settles who moves first,
 * then relays each game action to the opponent. Each public sender calls one RPC on
 * RpcTarget.Others, and the matching [PunRPC] method on the other client passes the values to
 * GameManager. The turn field is shared state that ends opposite on the two clients. Only the
 * client holding 1 can pass the turn.
 */
using UnityEngine;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine.SceneManagement;

public class NetWork : MonoBehaviourPunCallbacks
{

    PhotonView photonView;
    GameManager gameManager;
    public int turn = 0;

    void Awake()
    {
        photonView = GetComponent<PhotonView>();

    }

    void Start()
    {
        gameManager = GetComponent<GameManager>();
        // When already connected, the room is joined at once; otherwise OnConnectedToMaster joins
        // once the connection is made.
        if (PhotonNetwork.IsConnected)
        {
            string roomName = "Room"+RoomSelect.SelectRoomNum.ToString();
            // MaxPlayers 2 keeps a third client out; with JoinOrCreate the first of the pair
            // creates the room and the second joins it.
            PhotonNetwork.JoinOrCreateRoom(roomName, new RoomOptions { MaxPlayers = 2 }, TypedLobby.Default);

        }

        else
            PhotonNetwork.ConnectUsingSettings();
    }

    public override void OnConnectedToMaster()//接続
    {
        string roomName = "Room"+RoomSelect.SelectRoomNum.ToString();
        PhotonNetwork.JoinOrCreateRoom(roomName, new RoomOptions { MaxPlayers = 2 }, TypedLobby.Default);
    }

    public override void OnJoinRoomFailed(short returnCode, string message)//ルームに入れなかったとき
    {
        // A failed join drops the connection before going back to the Title scene.
        PhotonNetwork.Disconnect();
        SceneManager.LoadScene("Title");
    }


    void Update()
    {
    }

    public override void OnJoinedRoom()
    {

        PhotonNetwork.AddCallbackTarget(this);//ルームに対するイベントリスナー

    // Only the second arrival sees a count of 2 here; the first draws in OnPlayerEnteredRoom
    // instead, so both sides send a value.
    if (PhotonNetwork.CurrentRoom.PlayerCount==2)
            {
            turn = Random.Range(0, 2);
            photonView.RPC(nameof(TurnSend), RpcTarget.Others, turn);

            }
        

    }

    public override void OnPlayerEnteredRoom(Player newPlayer)
    {
        turn = Random.Range(0, 2);
        photonView.RPC(nameof(TurnSend), RpcTarget.Others, turn);
    }

    void GameStart()
    {
        Debug.Log("GameStart ");
        // Turn 0 draws four cards through CreateCardBase and turn 1 draws three.
        if (turn == 0)
        {
            gameManager.CreateCardBase();
            gameManager.CreateCardBase();
            gameManager.CreateCardBase();
            gameManager.CreateCardBase();
            gameManager.TurnAnim(0);
        }
        else
        {
            gameManager.CreateCardBase();
            gameManager.CreateCardBase();
            gameManager.CreateCardBase();
            gameManager.TurnAnim(1);
        }
        gameManager.CoinFunc(0);
    }
    public override void OnPlayerLeftRoom(Player otherPlayer)
    {
        // The remaining player gets GameSet(1), the same call the Lose RPC makes.
        gameManager.GameSet(1);
    }


    [PunRPC]
    private void TurnSend(int SendedData)//先攻、後行決定
    {
        // Random.Range(0, 2) yields 0 or 1. On a tie this side redraws and sends again. Once the
        // values differ, each client starts; for example local 0 and received 1 runs GameStart
        // with turn 0.
        if (turn == SendedData)
        {
            turn = Random.Range(0, 2);
            photonView.RPC(nameof(TurnSend), RpcTarget.Others, turn);
        }
        else
            GameStart();
    }

    //ターンエンドしたとき
    public void TurnEnd()
    {
        // This is ignored while a GameManager coroutine runs. The receiver's SendTurnPass sets its
        // turn to 1, so the two sides stay opposite.
        if (turn == 1 && !gameManager.Iscoroutine)
        {
            turn = 0;//先行
            photonView.RPC(nameof(SendTurnPass), RpcTarget.Others);

        }
    }

    [PunRPC]
    void SendTurnPass()
    {
        turn = 1;
        gameManager.TurnAnim(1);
    }


    //ヒーロー攻撃側
    public void HQAttackFunc(CardScript card)
    {
        photonView.RPC(nameof(HQAttack), RpcTarget.Others,card.strength,card.CardNum);
    }

    //ヒーロー攻撃受け取り
    [PunRPC]
    void HQAttack(int Damage,int num)
    {
        gameManager.HQDamageCall(Damage,num);
    }


    //カード召喚側
    public void SendCardFunc(int id)
    {
        photonView.RPC(nameof(SendCard), RpcTarget.Others, id);
    }

    //カード受け取り
    [PunRPC]
    void SendCard(int SendedData)
    {
        gameManager.CreateEnemyCard(SendedData);
    }

    //負けた時
    public void LoseFunc()
    {
        photonView.RPC(nameof(Lose), RpcTarget.Others);
    }

    //受け取り
    [PunRPC]
    public void Lose()
    {
        gameManager.GameSet(1);
    }

    public void SendSpellFunc(int id)
    {
        photonView.RPC(nameof(SendSpell), RpcTarget.Others, id);
    }

    //受け取り
    [PunRPC]
    void SendSpell(int SendedData)
    {
        StartCoroutine(gameManager.RecieveSpell(SendedData, 0));
        
    }


    //攻撃側
    public void SendBattleData(int Enemynum,int num)
    {
        photonView.RPC(nameof(BattleData), RpcTarget.Others,Enemynum, num);
    }

    //受け取り
    [PunRPC]
    void BattleData(int Enemynum,int num)
    {
        gameManager.ReceiveBattle(Enemynum, num);
    }

    //ルーム退出
    public void DisConnect()
    {
        PhotonNetwork.Disconnect();
    }
}
