/*
 * Create makes a ManagerRoot object that survives scene loads. GetRoot returns null until Create
 * has run.
 */
using UnityEngine;

public static class ManagerRoot
{
    static GameObject s_Root;

    public static void Create()
    {
        s_Root = new GameObject("ManagerRoot");
        Object.DontDestroyOnLoad(s_Root);
    }

    public static GameObject GetRoot()
    {
        return s_Root;
    }
}
