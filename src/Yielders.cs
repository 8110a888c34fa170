/*
 * Caches coroutine yield objects: one shared WaitForEndOfFrame, and one WaitForSeconds per exact
 * float duration, created on first request and kept for the life of the process.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 协程等待对象的缓存，避免每次 new。
/// </summary>
public static class Yielders
{
    static Dictionary<float, WaitForSeconds> s_WaitForSeconds = new Dictionary<float, WaitForSeconds>();

    public static readonly WaitForEndOfFrame EndOfFrame = new WaitForEndOfFrame();

    public static WaitForSeconds GetWaitForSeconds(float seconds)
    {
        WaitForSeconds wait;
        if (!s_WaitForSeconds.TryGetValue(seconds, out wait))
        {
            wait = new WaitForSeconds(seconds);
            s_WaitForSeconds.Add(seconds, wait);
        }
        return wait;
    }
}
