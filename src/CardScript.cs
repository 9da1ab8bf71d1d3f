/*
 * Drives one of the local player's cards, both in hand and on the field. GameManager instantiates
 * it and sets Hand and id, and CreateCard then fills its face from the shared CardDataBase and
 * places it in the hand row. Clicks run a small state machine: the first click selects, a second
 * click plays a hand card as a unit or a spell, and a selected field card becomes the attacker
 * through GameManager.CardSelected. Playing, casting and dying keep the hand slots (Hand) and
 * field slots (CardNum) packed by asking every Card-tagged object to shift down. Input is ignored
 * while GameManager.Iscoroutine is set during animations.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class CardScript : MonoBehaviour
{
   [SerializeField]
   private CardDataBase cardDataBase;
   /// <summary>
   /// -1 means no card is assigned; Start builds the display only when an id was set before the
   /// first frame.
   /// </summary>
   public  int id = -1;
   public  int cost;
   public  int strength;
   private int type = 0;

   /// <summary>
   /// Slot in the hand row; x is -135 + 60*Hand, so slot 0 sits at -135 and slot 3 at 45.
   /// </summary>
   public  int Hand = 0;
   public  bool IsField = false;
   /// <summary>
   /// Field slot, -1 until the card is played; x is -245 + 110*CardNum, from slot 0 at -245 to slot
   /// 5 at 305.
   /// </summary>
   public  int CardNum = -1;

   private bool Clicked = false;
   /// <summary>
   /// True while a field card may still act; Moved(true) clears it and Moved(false) restores it.
   /// </summary>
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

    /// <summary>
    /// Sibling order saved at Start so that ClickCancel can undo SetAsLastSibling.
    /// </summary>
    private int currentIndex;

    /// <summary>
    /// Set by a right-click press and cleared by a left one; while it is set, ClickFunc ignores
    /// clicks.
    /// </summary>
    private bool IsRight;
    void Start(){
        currentIndex=transform.GetSiblingIndex();
        canvas = GameObject.Find("Canvas").GetComponent<Canvas>();

        if(transform.parent== null){
            transform.SetParent(canvas.transform,false);
        }

        GameObject getObject = GameObject.Find("GameManager");
        gameManager = getObject.GetComponent<GameManager>();
        netManager = getObject.GetComponent<NetWork>();

        if(id !=  -1)CreateCard();
    }

    void Update()
    {   
        if(gameManager.Iscoroutine)return;
        if (Input.GetMouseButtonDown(0))
        {
            IsRight = false;
        }

        // A right-click clears the selection on every card, including GameManager.SelectCard.
        if(Input.GetMouseButtonDown(1)){
            GameObject[] Cards = GameObject.FindGameObjectsWithTag("Card");
            foreach (GameObject card in Cards) {
                card.GetComponent<CardScript>().ClickCancel();
            }
            IsRight = true;
        }
    }

    public void CreateCard(){
        CardCost.text = cardDataBase.Cards[id].Cost.ToString();
        cost = cardDataBase.Cards[id].Cost;
        CardName.text = cardDataBase.Cards[id].Name;
        CardText.text = cardDataBase.Cards[id].Text;
        type = cardDataBase.Cards[id].Type;
        // Only type 0 units get a strength; for other types the strength field is left as it was.
        if(cardDataBase.Cards[id].Type == 0){
            CardStrength.text = cardDataBase.Cards[id].Strength.ToString();
            strength = cardDataBase.Cards[id].Strength;
        }
        CardImage.sprite = cardDataBase.Cards[id].Icon;
        GetComponent<RectTransform>().anchoredPosition = new Vector3(-135 + 60*Hand,-150,0);
        GetComponent<RectTransform>().SetParent(GameObject.Find("Hand").transform,false);
    }

    public void OnField(){
        // Needs enough coins and a free slot: with FieldCard at 6 the field is full and nothing
        // happens.
        if(gameManager.coin >= cost && gameManager.FieldCard < 6 ){
            gameManager.CoinFunc(cost);
            gameManager.Hand--;
            // Marks the card as having acted, so it cannot be picked to attack until Moved(false).
            Moved(true);
            IsField = true;
            netManager.SendCardFunc(id);
            // Takes the next free field slot; deaths have already packed the slots below
            // FieldCard.
            CardNum = gameManager.FieldCard;
            gameManager.FieldCard++;
            GetComponent<RectTransform>().anchoredPosition = new Vector3(-245 + 110*CardNum,-3,0);
            // IsField was set above, so this card skips itself; hand cards in higher slots move
            // down one, e.g. playing slot 2 moves slot 3 to slot 2 at x -15.
            GameObject[] Cards = GameObject.FindGameObjectsWithTag("Card");
            foreach (GameObject card in Cards) {
                card.GetComponent<CardScript>().HandRePos(Hand);
            }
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

    /// <summary>
    /// Casts a spell: it pays, leaves the hand and is shown at the centre for one second with input
    /// blocked. It then sends the id to the opponent, runs the effects locally as caster (num 1)
    /// and destroys itself. Without enough coins the coroutine ends at once.
    /// </summary>
    public IEnumerator UseSpell(){
        if(gameManager.coin >= cost){
            IsField = true;
            gameManager.CoinFunc(cost);
            gameManager.Hand--;
            gameManager.Iscoroutine = true;
            GameObject[] Cards = GameObject.FindGameObjectsWithTag("Card");
            foreach (GameObject card in Cards) {
                card.GetComponent<CardScript>().HandRePos(Hand);
            }
            GetComponent<RectTransform>().anchoredPosition = new Vector3(0,50,0);
            transform.SetAsLastSibling();

            yield return new WaitForSeconds(1.0f);
            ClickCancel();
            gameManager.Iscoroutine = false;
            netManager.SendSpellFunc(id);

            StartCoroutine(gameManager.RecieveSpell(id,1));
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Called on every card when the field card in slot num dies; only later field slots shift
    /// left.
    /// </summary>
    public void RePos(int num){
        if(IsField && CardNum > num){
            CardNum--;
            GetComponent<RectTransform>().anchoredPosition = new Vector3(-245 + 110*CardNum,-3,0);
        }
    }

    public void HandRePos(int num){
        if(!IsField && Hand >= num){
            Hand--;
            GetComponent<RectTransform>().anchoredPosition = new Vector3(-135 + 60*Hand,-150,0);
        }
    }

    /// <summary>
    /// Also clears GameManager.SelectCard, whichever card that was.
    /// </summary>
    public void ClickCancel(){
        CardFrame.SetActive(false);
        Clicked = false;
        transform.SetSiblingIndex(currentIndex);
        gameManager.SelectCard = null;
    }

    public void ClickFunc(){
        if(IsRight || gameManager.Iscoroutine){
            
        }
        else if(!Clicked){
            // Field cards that have already acted cannot be selected.
            if(!IsMove  && IsField)return;
            GameObject[] Cards = GameObject.FindGameObjectsWithTag("Card");
            foreach (GameObject card in Cards) {
                card.GetComponent<CardScript>().ClickCancel();
            }
            CardFrame.SetActive(true);
            Clicked = true;
            transform.SetAsLastSibling();
            // Only field cards become attackers; a selected hand card waits for a second click to
            // be played.
            if(IsField){
                gameManager.CardSelected(gameObject); 
            }
        }else if(Clicked && !IsField){
            // Playing needs turn 1, the local player's turn. Type 0 becomes a unit and type 2 a
            // spell; other types do nothing.
            if(netManager.turn == 1){
                if(type == 0){
                    OnField();
                    ClickCancel();
                }else if(type == 2){
                   StartCoroutine(UseSpell());
                }
            }
        }else if(Clicked && IsField){
            ClickCancel();
        }
    }

    /// <summary>
    /// Subtracts the damage. At zero or less it frees the field slot, packs the later slots and
    /// destroys the card. Destroy takes effect at the end of the frame, so the text update below
    /// still runs.
    /// </summary>
    public void  Damage(int damage){
        strength -= damage;
        if(strength <= 0){
            gameManager.FieldCard--;
            GameObject[] Cards = GameObject.FindGameObjectsWithTag("Card");
            foreach (GameObject card in Cards) {
                card.GetComponent<CardScript>().RePos(CardNum);
            }
            Destroy(gameObject);
        }
        CardStrength.text = strength.ToString();

    }
}
