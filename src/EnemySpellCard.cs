/*
 * Displays a spell the opponent cast. GameManager.RecieveSpell instantiates it, sets id and calls
 * CreateCard, which fills the face from CardDataBase and places it at the centre under Enemies.
 * RecieveSpell destroys it after one second.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class EnemySpellCard : MonoBehaviour
{
    [SerializeField]
    private CardDataBase cardDataBase;

    public int id = -1;
    public int cost;
    public int strength;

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

        // Runs CreateCard again when the caller has already set id.
        if(id !=  -1)CreateCard();
    }

    public void OnField(){
        // The same centre spot where the local player's own spell is shown.
        GetComponent<RectTransform>().anchoredPosition = new Vector3(0,50,0);
        GetComponent<RectTransform>().SetParent(GameObject.Find("Enemies").transform,false);

    }

    public void CreateCard(){
        CardCost.text = cardDataBase.Cards[id].Cost.ToString();
        cost = cardDataBase.Cards[id].Cost;
        CardName.text = cardDataBase.Cards[id].Name;
        CardText.text = cardDataBase.Cards[id].Text;
        // Strength text is filled only for type 0 cards.
        if(cardDataBase.Cards[id].Type == 0){
            CardStrength.text = cardDataBase.Cards[id].Strength.ToString();
            strength = cardDataBase.Cards[id].Strength;
        }
        CardImage.sprite = cardDataBase.Cards[id].Icon;
        OnField();

    }
}
