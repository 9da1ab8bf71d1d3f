using UnityEngine;

public class JoinButton : MonoBehaviour
{
  public GameObject NetworkObj;
  private bool IsClick = false;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    public void ClickFunc(){
        if(!IsClick){
             // The first click creates the network object; later clicks reconnect through its
             // RoomSelect.
             Instantiate(NetworkObj);
        }else{
                NetworkObj.GetComponent<RoomSelect>().Connect();
        }
        IsClick = true;

    }
}
