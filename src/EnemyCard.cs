/*
 * Shows one opponent unit on the local board. GameManager.CreateEnemyCard sets CardNum and id, and
 * CreateCard then fills the face from the shared CardDataBase and places the card under Enemies in
 * the top row. A click on the local turn hands it to GameManager as an attack target. Damage
 * removes it and keeps the remaining slots packed.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class EnemyCard : MonoBehaviour
{
   [SerializeField]
   private CardDataBase cardDataBase;

   public int id = -1;
   public int cost;
   public int strength;
   
   public  int CardNum = -1;
   public bool IsMove = false;
   
   public TextMeshProUGUI CardCost;
   public TextMeshProUGUI CardName;
   public TextMeshProUGUI CardText;
   public TextMeshProUGUI CardStrength;

    public Image CardImage;

    public GameObject MovedImage;
    public GameObject CardFrame;

    private GameManager gameManager;
    private NetWork netManager;

    private Canvas canvas;


    void Start(){
        canvas = GameObject.Find("Canvas").GetComponent<Canvas>();

        if(transform.parent== null){
            transform.SetParent(canvas.transform,false);
        }

        GameObject getObject = GameObject.Find("GameManager");
        gameManager = getObject.GetComponent<GameManager>();
        netManager = getObject.GetComponent<NetWork>();

        // When GameManager has already set id and called CreateCard, this runs it again with the
        // same values.
        if(id !=  -1)CreateCard();
    }

    public void OnField(){
        // Top row at y 150; slot x is -245 + 110*CardNum, matching the local field columns.
        GetComponent<RectTransform>().anchoredPosition = new Vector3(-245 + 110*CardNum,150,0);
        GetComponent<RectTransform>().SetParent(GameObject.Find("Enemies").transform,false);

    }
    public void RePos(int num){
        // Only cards in slots after the removed one shift left by one.
        if(CardNum > num){
           CardNum--;
           GetComponent<RectTransform>().anchoredPosition = new Vector3(-245 + 110*CardNum,150,0); 
        }
    }

    public void CreateCard(){
        CardCost.text = cardDataBase.Cards[id].Cost.ToString();
        cost = cardDataBase.Cards[id].Cost;
        CardName.text = cardDataBase.Cards[id].Name;
        CardText.text = cardDataBase.Cards[id].Text;
        if(cardDataBase.Cards[id].Type == 0){
            CardStrength.text = cardDataBase.Cards[id].Strength.ToString();
            strength = cardDataBase.Cards[id].Strength;
        }
        CardImage.sprite = cardDataBase.Cards[id].Icon;
        OnField();

    }

    public void ClickFunc(){
        if(gameManager.Iscoroutine)return;
        // Targets can be picked only on turn 1, the local player's turn.
        if(netManager.turn == 1){
          gameManager.EnemySelected(gameObject);
        }
    }
    
    public void Moved(bool flag){
        if(flag){
           IsMove = false;
           MovedImage.SetActive(true);
        }else{
            IsMove = true;
            MovedImage.SetActive(false);
        }
    }

    public void Damage(int damage){
        strength -= damage;
        // EnemyCard-tagged objects in later slots move down. Destroy waits until the end of the
        // frame, so the strength text still updates.
        if(strength <= 0){
            gameManager.EnemyFieldCard--;
            GameObject[] Cards = GameObject.FindGameObjectsWithTag("EnemyCard");
            foreach (GameObject card in Cards) {
                card.GetComponent<EnemyCard>().RePos(CardNum);
            }
            Destroy(gameObject);
        }
        CardStrength.text = strength.ToString();

    }



    void Update()
    {   
        
    }
}
