/*
 * Forwards this button's ButtonId to RoomSelect.ClickRommButton when clicked.
 */
using Photon.Pun;
using UnityEngine;
using UnityEngine.SceneManagement;

public class RoomButton : MonoBehaviour
{
    public int ButtonId = -1;
    public RoomSelect roomSelect;

    public void ClickFunc(){
        roomSelect.ClickRommButton(ButtonId);
    }
}
