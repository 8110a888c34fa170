/*
 * Forces every direct child of a root GameObject active or inactive, then puts each back as it
 * was. ActiveChild stores each child's activeSelf before overwriting it, and RestoreChild replays
 * that snapshot.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameObjectChildActiveController
{
    private GameObject root;

    private Dictionary<Transform, bool> childActive = new Dictionary<Transform, bool>();

    public GameObjectChildActiveController(GameObject go)
    {
        root = go;
    }

    public void ActiveChild(bool active)
    {
        int cnt = root.transform.childCount;
        // The snapshot is dropped here, so a second ActiveChild before RestoreChild loses the
        // states saved by the first.
        childActive.Clear();
        if (cnt > 0)
        {
            for (int i = 0;i < cnt;i ++)
            {
                var child = root.transform.GetChild(i);
                childActive.Add(child, child.gameObject.activeSelf);
                child.gameObject.SetActive(active);
            }
        }
    }

    private struct GameObjectActive
    {
        public string name;

        public bool active;
    }

    public void RestoreChild()
    {
        foreach(var pair in childActive)
        {
            pair.Key.gameObject.SetActive(pair.Value);
        } 
    }
}
