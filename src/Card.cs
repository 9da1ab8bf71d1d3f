/*
 * Card definition asset: Type 0 units use Strength, and Skill entries hold name,value strings that
 * GameManager reads.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu]
[SerializeField]
public class Card : ScriptableObject
{
   public Sprite Icon;
   public int id;
   public int Cost;
   public int Type;
   public string Name = "Card";
   [Multiline]
   public string Text = " ";
   public int Strength = 500;
   public List<string> Skill = new List<string>();  
}
