/*
 * On Awake this registers itself as the shared instance and gathers the ItemData components under
 * the marble and ground roots. It drops those not enabled for the default language and sorts each
 * set by price, then Id. Lookups find the item whose Id matches the saved selection and load the
 * Resources prefab with the same object name. When no item matches, they fall back to a fixed
 * prefab.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using Skill.Framework;

public class ItemDatabase : MonoBehaviour
{
    public static ItemDatabase Instance { get; private set; }

    public Transform MarbleRoot;
    public Transform GroundRoot;

    ItemData[] _Marbles;
    ItemData[] _Grounds;

    public IEnumerable GetMarbles()
    {
        return _Marbles;
    }
    public IEnumerable GetGrounds()
    {
        return _Grounds;
    }

    void Awake()
    {
        Instance = this;

        // Each root needs at least one item left after the language filter, because the sort below
        // reads element 0.
        _Marbles = ApplyLangFilter(MarbleRoot.GetComponentsInChildren<ItemData>());
        _Grounds = ApplyLangFilter(GroundRoot.GetComponentsInChildren<ItemData>());

        // Element 0 serves only as the IComparer, since Compare never reads its own fields.
        Utility.QuickSort(_Marbles, _Marbles[0]);
        Utility.QuickSort(_Grounds, _Grounds[0]);
    }

    static ItemData[] ApplyLangFilter(ItemData[] data)
    {
        var finalData = new List<ItemData>();

        finalData.AddRange(data);

        int i = 0;
        while (i < finalData.Count)
        {
            // A default language of 1 keeps only items with En set. Any other value keeps only
            // items with Fa set.
            if (Localization.Instance.DefaultLanguage == 1)
            {
                if (!finalData[i].En)
                {
                    // i is not advanced here because the next item shifts down into slot i.
                    finalData.RemoveAt(i);
                    continue;
                }
            }
            else
            {
                if (!finalData[i].Fa)
                {
                    finalData.RemoveAt(i);
                    continue;
                }
            }

            i++;
        }

        return finalData.ToArray();
    }

    ItemData GetMarble(int id)
    {
        ItemData md = null;

        // This returns the first match in sorted order. It returns null when the saved Id is
        // absent or was filtered out, which triggers the fallback prefab.
        foreach (var m in _Marbles)
        {
            if (m.Id == id)
            {
                md = m;
                break;
            }
        }

        return md;
    }

    internal ItemData GetSelectedMarbleData()
    {
        return GetMarble(SaveGameManager.SaveData.SelectedMarble);
    }

    internal GameObject GetSelectedMarbleObject()
    {
        var data = GetSelectedMarbleData();

        if (data != null)
        {
            return Resources.Load<GameObject>(string.Format("Marbles/{0}", data.name));
        }
        else
        {
            return Resources.Load<GameObject>("Marbles/Marble0");
        }
    }

    ItemData GetGround(int id)
    {
        ItemData md = null;

        foreach (var m in _Grounds)
        {
            if (m.Id == id)
            {
                md = m;
                break;
            }
        }

        return md;
    }

    internal ItemData GetSelectedGroundData()
    {
        return GetGround(SaveGameManager.SaveData.SelectedGround);
    }

    internal GameObject GetSelectedGroundObject()
    {
        var data = GetSelectedGroundData();

        if (data != null)
        {
            return Resources.Load<GameObject>(string.Format("Grounds/{0}", data.name));
        }
        else
        {
            return Resources.Load<GameObject>("Grounds/Ground0");
        }
    }
}
