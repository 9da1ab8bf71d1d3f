/*
 * Builds the lobby screen: after connecting and joining the lobby it spawns eleven buttons, ten
 * for rooms 0 to 9 and one for the title. Each room list update first merges Photon's changes into
 * cachedRoomList, then redraws the room labels from the whole cache. Picking a room stores its
 * number in the static SelectRoomNum, which NetWork reads to name the room, and then loads Main.
 */
using Photon.Pun;
using Photon.Realtime;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

public class RoomSelect : MonoBehaviourPunCallbacks
{

    public static int SelectRoomNum;
    /// <summary>
    /// Labels are indexed by button. Index 10 is the title button, which UpdateRoomListView never
    /// rewrites.
    /// </summary>
    TextMeshProUGUI[] text = new TextMeshProUGUI[11];
    Canvas canvas;
    public GameObject ButtonPrefab;
    PhotonView photonView;

    Dictionary<string, RoomInfo> cachedRoomList;


    private void Start()
    {
        cachedRoomList = new Dictionary<string, RoomInfo>();//ルームリストのインスタンス化
        Connect();//photonに接続
    }

    public void Connect()//photonに接続
    {
        PhotonNetwork.ConnectUsingSettings();
    }
    public override void OnConnectedToMaster()//photonに接続
    {
        if (PhotonNetwork.IsConnected)
        {
            PhotonNetwork.JoinLobby();
        }
        else
            PhotonNetwork.ConnectUsingSettings();

    }
    public override void OnJoinedLobby()//ルーム作成
    {
        for (int i = 0; i < 11; i++)
        {
            GameObject button = Instantiate(ButtonPrefab);
            canvas = GameObject.Find("Canvas").GetComponent<Canvas>();
            button.transform.SetParent(canvas.transform, false);
            // Buttons stack downward 31 units apart: i = 0 sits at y 140 and i = 10 at y −170.
            button.GetComponent<RectTransform>().anchoredPosition = new Vector3(0, 140 - 31 * i, 0);
            button.GetComponent<RoomButton>().ButtonId = i;
            text[i] = button.transform.GetChild(0).GetComponent<TextMeshProUGUI>();
            text[i].text = "Room" + i.ToString() + " 空室";
            if (i == 10)
            {
                // ClickRommButton treats -1 as the disconnect request.
                button.GetComponent<RoomButton>().ButtonId = -1;
                text[i].text = "タイトルへ戻る";
            }


        }
    }

    //ルームリストが更新されたとき呼ばれる
    public override void OnRoomListUpdate(List<RoomInfo> roomList)
    {
        Debug.Log("ルームリストが更新されました");
        UpdateCachedRoomList(roomList);
        UpdateRoomListView();
    }

    /// <summary>
    /// ルーム情報を保存
    /// </summary>
    /// <param name="roomList"></param>
    private void UpdateCachedRoomList(List<RoomInfo> roomList)
    {
        foreach (RoomInfo info in roomList)
        {
            // Removed from rooms list
            if (!info.IsOpen || !info.IsVisible || info.RemovedFromList)
            {
                if (cachedRoomList.ContainsKey(info.Name))
                {
                    cachedRoomList.Remove(info.Name);
                }

                continue;
            }
            // Update cached room info
            if (cachedRoomList.ContainsKey(info.Name))
            {
                cachedRoomList[info.Name] = info;
            }
            // Add new room info to cache
            else
            {
                cachedRoomList.Add(info.Name, info);
            }
        }
    }

    private void UpdateRoomListView()
    {
        // All ten room labels are reset first, so a room gone from the cache reads as empty again.
        for (int i = 0; i < 10; i++)
        {
            text[i].text = "Room" + i.ToString() + " 空室";
        }
        int j = 0;
        foreach (RoomInfo roomInfo in cachedRoomList.Values)
        {
            if (roomInfo.Name == null || !roomInfo.Name.StartsWith("Room", System.StringComparison.Ordinal))
                continue;
            // The number comes from the text after "Room": Room7 gives j = 7. Names that don't
            // parse or fall outside 0–9 have no button and are skipped.
            if (!int.TryParse(roomInfo.Name.Substring(4), out j) || j < 0 || j >= 10)
                continue;
            // A room at its player limit shows as in use and any other as waiting; NetWork's rooms
            // fill at 2.
            if (roomInfo.PlayerCount == roomInfo.MaxPlayers)
                text[j].text = "Room" + j.ToString() + " 使用中";
            else
                text[j].text = "Room" + j.ToString() + "待機中";
            Debug.Log("部屋名:" + roomInfo.Name + "人数：" + roomInfo.PlayerCount.ToString() + "Max:" + roomInfo.MaxPlayers.ToString());

        }
    }

    public void ClickRommButton(int i)
    {
        if (i == -1)
        {
            // Disconnecting triggers OnDisconnected, which destroys every object tagged
            // RoomButton.
            PhotonNetwork.Disconnect();
        }
        else
        {
            if (!PhotonNetwork.IsConnected)//photonに接続
            {
                PhotonNetwork.ConnectUsingSettings();
            }
            SelectRoomNum = i;
            SceneManager.LoadScene("Main");

        }
    }
    public override void OnDisconnected(DisconnectCause cause)
    {
        var buttons = GameObject.FindGameObjectsWithTag("RoomButton");
        foreach (var b in buttons)
        {
            Destroy(b);
        }
    }

}
