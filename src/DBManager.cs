/*
 * Appends a Card asset to the shared CardDataBase list; nothing else.
 */
using UnityEngine;

public class DBManager : MonoBehaviour
{
   [SerializeField]
   private CardDataBase cardDataBase;

   public void AddCardData(Card card){
        cardDataBase.Cards.Add(card);
   }


    void Start()
    {
    }

    void Update()
    {
        
    }
}
