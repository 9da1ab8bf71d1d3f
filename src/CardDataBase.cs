/*
 * Asset listing Card definitions; scripts look cards up by their index here.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu]
[SerializeField]
public class CardDataBase : ScriptableObject
{
    public List<Card>Cards = new List<Card> ();
}
