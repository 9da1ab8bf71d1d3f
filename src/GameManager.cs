/*
 * Holds the local match state: deck, hand and field counts, coins, both HQ HP values, the chosen
 * attacker and target, and the Iscoroutine flag that blocks input during animations. Cards report
 * clicks through CardSelected and EnemySelected; once both are set on the local turn, Update
 * starts Battle. CreateEnemyCard, ReceiveBattle, RecieveSpell with num 0 and HQDamageCall replay
 * the opponent's actions on this board. Local actions go out through NetWork. TurnEnd refills
 * coins and draws, and GameSet ends the match.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class GameManager : MonoBehaviour
{
   [SerializeField]
   private CardDataBase cardDataBase;
   [SerializeField]
   private List<int>Deck = new List<int>();

   public TextMeshProUGUI Decknum;
   public TextMeshProUGUI Coinnum;
   public TextMeshProUGUI TurnText;

   public TextMeshProUGUI HP;
   public TextMeshProUGUI EnemyHP;

   public GameObject endButton;

   private int HPvalue = 10000;
   private int EnemyHPvalue = 10000;
   /// <summary>
   /// While true, card clicks, turn end and HQ attacks are ignored.
   /// </summary>
   public bool Iscoroutine = false;

   public GameObject CardPrefab;
   public GameObject EnemyCardPrefab;
   public GameObject EnemySpellCardPrefab;

   /// <summary>
   /// Own field card chosen to attack; any card's ClickCancel clears it.
   /// </summary>
   public GameObject SelectCard;
   private GameObject SelectEnemy;

   /// <summary>
   /// Number of occupied field slots, which is also the next CardNum to hand out.
   /// </summary>
   public int FieldCard = 0;
   public int EnemyFieldCard = 0;
   public int Hand = 0;

   /// <summary>
   /// Spendable coins this turn; Maxcoin grows by one per TurnEnd, up to 9.
   /// </summary>
   public int coin = 1;
   public int Maxcoin = 1;

   private NetWork netManager;

   private bool IsRight = false;

   public Animator TurnStart;
    void Start()
    {
        netManager = GetComponent<NetWork>();
    }

    public void CreateCardBase(){
        // Draws nothing when the deck is empty or nine cards are held, so hand slots run from 0 to
        // 8.
        if(Deck.Count <= 0 || Hand >= 9)return;
        CardScript insCard = Instantiate(CardPrefab).GetComponent<CardScript>();
        // Hand is read before the increment, so the new card takes the first free slot.
        insCard.Hand = Hand;
        Hand++;
        insCard.id = Draw();
        insCard.CreateCard();

    }

    public void CreateEnemyCard(int id){
        EnemyCard insCard = Instantiate(EnemyCardPrefab).GetComponent<EnemyCard>();
        insCard.CardNum = EnemyFieldCard;
        EnemyFieldCard++;
        insCard.id = id;
        insCard.CreateCard();
        // A newly placed enemy unit starts as having acted.
        insCard.Moved(true);

    }

    public void CardSelected(GameObject card){
        // Clicking the same attacker again deselects it.
        if(card == SelectCard){
            SelectCard = null;
        }else
        SelectCard = card;
    }

    public void EnemySelected(GameObject card){
        // A target is kept only while an attacker is selected.
        if(SelectCard == null){
            SelectEnemy = null;
        }else
        SelectEnemy = card;
    }

    private int Draw(){
        // Integer Random.Range excludes the maximum, so num is always a valid index; e.g. 5 cards
        // give 0 to 4.
        int num = Random.Range(0,Deck.Count);
        int id = Deck[num];
        Deck.RemoveAt(num);
        ShowDeckNum();
        return id;
    }

    private void ShowDeckNum(){
        Decknum.text = Deck.Count.ToString();
    }

    public void TurnEnd(){
        // Only on turn 1, and only with no animation running.
        if(netManager.turn == 1 && !Iscoroutine){
            // E.g. Maxcoin 3 becomes 4 and coins refill to 4; CoinFunc(0) only refreshes the "4/4"
            // text.
            if(Maxcoin < 9)Maxcoin++;
            coin = Maxcoin;
            CoinFunc(0);
            CreateCardBase();
            TurnAnim(0);
            // Own cards become able to act again.
            GameObject[] cards = GameObject.FindGameObjectsWithTag("Card");
            foreach(GameObject card in cards){
                card.GetComponent<CardScript>().Moved(false);
            }
        }
    }

    public void CoinFunc(int use){
        coin -= use;
        Coinnum.text = coin.ToString() +"/"+ Maxcoin.ToString();
    }

    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            IsRight = false;
        }

        if(Input.GetMouseButtonDown(1)){
            IsRight = true;
        }

        // When both picks exist on the local turn, one battle starts; clearing them right after
        // stops it from starting again next frame.
        if(SelectEnemy != null && SelectCard != null && netManager.turn == 1){
            CardScript card = SelectCard.GetComponent<CardScript>();
            card.ClickCancel();
            StartCoroutine(Battle(card,SelectEnemy));
            SelectEnemy = null;
            SelectCard = null;
        }
    }

    /// <summary>
    /// Resolves a fight between an own field card and an enemy unit. IsReceive false means the
    /// local player attacked, so the fight is sent over NetWork and the own card is marked as
    /// moved. True replays the opponent's attack and marks the enemy card instead. Skills adjust
    /// strengths first; both cards step toward each other for a second, step back, then exchange
    /// damage.
    /// </summary>
    private IEnumerator Battle(CardScript MyCard,GameObject Enemy,bool IsReceive = false){
        if(!IsReceive)netManager.SendBattleData(MyCard.CardNum,Enemy.GetComponent<EnemyCard>().CardNum);
        Skills(MyCard,Enemy.GetComponent<EnemyCard>());
        MyCard.GetComponent<RectTransform>().anchoredPosition = new Vector3(-245 + 110*MyCard.CardNum,20,0);
        Enemy.GetComponent<RectTransform>().anchoredPosition = new Vector3(-245 + 110*Enemy.GetComponent<EnemyCard>().CardNum,130,0);
        Iscoroutine = true;

        yield return new WaitForSeconds(1.0f);
        MyCard.GetComponent<RectTransform>().anchoredPosition = new Vector3(-245 + 110*MyCard.CardNum,-3,0);
        Enemy.GetComponent<RectTransform>().anchoredPosition = new Vector3(-245 + 110*Enemy.GetComponent<EnemyCard>().CardNum,150,0);

        yield return new WaitForSeconds(0.5f);
        Iscoroutine = false;
        if(!IsReceive)MyCard.Moved(true);
        else Enemy.GetComponent<EnemyCard>().Moved(true);
        // Saved first because MyCard.Damage may lower it before the enemy takes its hit.
        int MyStrength = MyCard.strength;
        // DontCounter on the defender cancels the return blow. On turn 1, an enemy with it deals
        // no damage back; on turn 0, an own card with it deals none.
        if(!(IsSkill(Enemy.GetComponent<EnemyCard>(),"DontCounter") && netManager.turn == 1))MyCard.Damage(Enemy.GetComponent<EnemyCard>().strength);
        if(!(IsSkill(MyCard,"DontCounter") && netManager.turn == 0))Enemy.GetComponent<EnemyCard>().Damage(MyStrength);
    }

    /// <summary>
    /// Finds the own card in slot num and the enemy card in slot Enemynum; if either is missing,
    /// nothing happens.
    /// </summary>
    public void ReceiveBattle(int Enemynum,int num){
        GameObject[] Cards = GameObject.FindGameObjectsWithTag("Card");
        foreach(GameObject card in Cards){
            if(card.GetComponent<CardScript>().CardNum ==  num){
                GameObject[] EnemyCards = GameObject.FindGameObjectsWithTag("EnemyCard");
                foreach(GameObject enemyCard in EnemyCards){
                    if(enemyCard.GetComponent<EnemyCard>().CardNum ==  Enemynum){
                        StartCoroutine(Battle(card.GetComponent<CardScript>(),enemyCard,true));
                        break;
                    }
                }
                break;
            }
        }
    }

    public void ClickEnemyHQCall(){
        if(Iscoroutine)return;
        StartCoroutine(ClickEmenyHQ());
    }
    private IEnumerator ClickEmenyHQ(){

        if(IsRight || SelectCard == null){
            yield break;
        }

        CardScript card = SelectCard.GetComponent<CardScript>();

        // A direct hit needs the local turn and either an empty enemy field or the ignoreBlock
        // skill.
        if(netManager.turn == 1 && SelectCard != null &&(EnemyFieldCard==0 ||IsSkill(card,"ignoreBlock"))){
            SelectCard.GetComponent<RectTransform>().anchoredPosition = new Vector3(-245 + 110*card.CardNum,20,0);
            Iscoroutine = true;
            Skills(card,null);
            yield return new WaitForSeconds(0.5f);
            Iscoroutine = false;
            SelectCard.GetComponent<RectTransform>().anchoredPosition = new Vector3(-245 + 110*card.CardNum,-3,0);
            card.ClickCancel();
            card.Moved(true);
            // HQ damage equals the attacker's strength after skills, e.g. 500 plus Attack,300
            // takes 800 off 10000.
            EnemyHPvalue -= card.strength;
            EnemyHP.text = EnemyHPvalue.ToString();
            netManager.HQAttackFunc(card);
            SelectCard = null;
        }
    }

    /// <summary>
    /// Applies skill entries of the form name,value: Counter adds the value to a defender and
    /// Attack adds it to an attacker. netManager.turn decides which card counts as which. The added
    /// strength stays on the card after the fight.
    /// </summary>
    private void Skills(CardScript MyCard,EnemyCard Enemy){
        if(MyCard != null){
            foreach(string str in cardDataBase.Cards[MyCard.id].Skill){
                string[] skill = str.Split(",");
                if(skill[0] == "Counter" && netManager.turn == 0){
                    MyCard.strength += int.Parse(skill[1]);
                    MyCard.CardStrength.text = MyCard.strength.ToString();
                }else if(skill[0] == "Attack" && netManager.turn == 1){
                    MyCard.strength += int.Parse(skill[1]);
                    MyCard.CardStrength.text = MyCard.strength.ToString();
                }
            }
        }

        if(Enemy != null){
            foreach(string str in cardDataBase.Cards[Enemy.id].Skill){
                string[] skill = str.Split(",");
                if(skill[0] == "Counter" && netManager.turn == 1){
                    Enemy.strength += int.Parse(skill[1]);
                    Enemy.CardStrength.text = Enemy.strength.ToString();
                }else if(skill[0] == "Attack" && netManager.turn == 0){
                    Enemy.strength += int.Parse(skill[1]);
                    Enemy.CardStrength.text = Enemy.strength.ToString();
                }
            }
        }
    }
    /// <summary>
    /// Matches whole entries, so a flag skill such as DontCounter must be stored without a value.
    /// </summary>
    private bool IsSkill(CardScript Card,string skill){
        foreach(string str in cardDataBase.Cards[Card.id].Skill){
            if(str == skill)return true;
        }
        return false;
    }

    private bool IsSkill(EnemyCard Card,string skill){
        foreach(string str in cardDataBase.Cards[Card.id].Skill){
            if(str == skill)return true;
        }
        return false;
    }

    /// <summary>
    /// num 0 shows the opponent's spell for one second before its effects; num 1 means the local
    /// player cast it.
    /// </summary>
    public IEnumerator RecieveSpell(int id,int num){
        if(num == 0){
            GameObject Card = Instantiate(EnemySpellCardPrefab);
            EnemySpellCard card = Card.GetComponent<EnemySpellCard>();
            card.id = id;
            card.CreateCard();
            Iscoroutine = true;
            yield return new WaitForSeconds(1.0f);
            Iscoroutine = false;
            Destroy(Card);
        }
        foreach(string str in cardDataBase.Cards[id].Skill){
            string[] skill = str.Split(",");
            // APOCALYPSE clears both fields and resets the slot counts and selections; hand cards
            // stay.
            if(skill[0] == "APOCALYPSE"){
                GameObject[] EnemyCards = GameObject.FindGameObjectsWithTag("EnemyCard");
                foreach(GameObject enemyCard in EnemyCards){
                    Destroy(enemyCard);
                }
                GameObject[] Cards = GameObject.FindGameObjectsWithTag("Card");
                foreach(GameObject card in Cards){
                    if(card.GetComponent<CardScript>().IsField)Destroy(card);
                }
                SelectCard = null;
                SelectEnemy = null;
                FieldCard = 0;
                EnemyFieldCard = 0;
            }else if(skill[0] == "Draw" && num == 1){
                    for(int i = 0;i < int.Parse(skill[1]);i++){
                        CreateCardBase();
                    }
            }
        }
    }

    public void HQDamageCall(int Damage,int num){
        StartCoroutine(HQDamage(Damage,num));
    }

     /// <summary>
     /// Shows the opponent's attacker in slot num stepping forward with its skills applied, then
     /// subtracts Damage from local HP. At zero or less, the loss is sent and the game ends.
     /// </summary>
     private IEnumerator HQDamage(int Damage,int num){
        GameObject[] EnemyCards = GameObject.FindGameObjectsWithTag("EnemyCard");
        foreach(GameObject enemyCard in EnemyCards){
            if(enemyCard.GetComponent<EnemyCard>().CardNum ==  num){
                enemyCard.GetComponent<RectTransform>().anchoredPosition = new Vector3(-245 + 110*enemyCard.GetComponent<EnemyCard>().CardNum,130,0);
                Iscoroutine = true;
                Skills(null,enemyCard.GetComponent<EnemyCard>());
                yield return new WaitForSeconds(0.5f);
                Iscoroutine = false;
                enemyCard.GetComponent<EnemyCard>().Moved(true);
                enemyCard.GetComponent<RectTransform>().anchoredPosition = new Vector3(-245 + 110*enemyCard.GetComponent<EnemyCard>().CardNum,150,0);
            }
        }
        HPvalue -= Damage;
        HP.text = HPvalue.ToString();
        if(HPvalue <= 0){
            netManager.LoseFunc();
            GameSet(0);
        }
    }

    /// <summary>
    /// 1 shows Victory and any other value shows Lose; setting turn to 0 stops local actions before
    /// disconnecting.
    /// </summary>
    public void GameSet(int i){
        TurnText.gameObject.transform.SetAsLastSibling();
        netManager.turn = 0;
        if(i == 1){
            TurnText.text = "Victory";
            TurnStart.SetTrigger("End");
        }else{
            TurnText.text = "Lose";
            TurnStart.SetTrigger("End");
        }
        netManager.DisConnect();
        endButton.SetActive(true);
    }

    public void TurnAnim(int i){
        // 1 starts the local turn and lets enemy units act again; any other value shows Wait.
        if(i == 1){
            TurnText.text = "YourTurn";
            TurnStart.SetTrigger("Play");
            GameObject[] enemys = GameObject.FindGameObjectsWithTag("EnemyCard");
            foreach(GameObject enemy in enemys){
                enemy.GetComponent<EnemyCard>().Moved(false);
            }
        }else{
            TurnText.text = "Wait";
        }
    }
}
