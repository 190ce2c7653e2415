/*
 * Holds the values set in the inspector for one item. On Awake it copies Price into SafePrice. It
 * also acts as a comparer that orders items by price, breaking ties by Id.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Skill.Framework;

public class ItemData : MonoBehaviour, IComparer<ItemData>
{
    public int Id;
    public int ScoreAdd = 0;

    public int Price = 100;
    public SafeInt SafePrice { get; private set; }

    public float UndoFactor = 1f;
    public float HintFactor = 1f;
    public float ScoreFactor = 1f;

    public bool Fa = true;
    public bool En = true;
    public bool Adv = true;

    void Awake()
    {
        SafePrice = Price;
    }


    #region IComparer<ItemData> Members

    /// <summary>
    /// The instance this is called on plays no part in the result. For example, two items that both
    /// cost 100 fall back to Id, so Id 2 sorts before Id 5.
    /// </summary>
    public int Compare(ItemData x, ItemData y)
    {
        if (x.Price != y.Price)
        {
            return x.Price.CompareTo(y.Price);
        }
        else
        {
            return x.Id.CompareTo(y.Id);
        }
    }

    #endregion
}
