/*
 * Static registry of GameObjects by name, filled as each holder wakes; for duplicate names the
 * first object registered is kept. Entries remain, across scene loads as well, until Clear is
 * called.
 */
using System.Collections.Generic;
using UnityEngine;


public class NameTableHelper : MonoBehaviour {
    [HideInInspector]
    public static Dictionary<string, GameObject> RawDict = new Dictionary<string, GameObject>();

    private void Awake()
    {
        if (!RawDict.ContainsKey(this.gameObject.name))
        {
            RawDict.Add(this.gameObject.name, this.gameObject);
        }
    }

    public static void Clear()
    {
        RawDict.Clear();
    }
}
