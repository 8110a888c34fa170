/*
 * Hides and restores effect entries in the shared GameEffectMgr's EffectInfoDict, either all at
 * once or by id. Hiding by id moves each entry into the local removedEffectInfo cache, and showing
 * by id puts cached entries back. Hiding all clears the live dictionary without caching anything,
 * and showing all reloads the configs instead. The static Instance is set in Awake, so it is null
 * until this component has awoken.
 */
using UnityEngine;
using System.Collections.Generic;
using ConfigData;
using UnityCommon;
using GameEffects;

public class ActorCloneEffectManager : MonoBehaviour
{
    private static ActorCloneEffectManager mInstance;
    public static ActorCloneEffectManager Instance
    {
        get
        {
            return mInstance;
        }
    }

    /// <summary>
    /// Keeps the last entry removed for each id. Entries are never deleted here, so an id hidden
    /// twice keeps the later value.
    /// </summary>
    Dictionary<int, EffectInfo> removedEffectInfo = new Dictionary<int, EffectInfo>();

    void Awake()
    {
        mInstance = this;
    }

    //显示/不显示全局唯一特效
    public void ShowOrHideAllEffect(bool isShow)
    {
        if (isShow)
        {
            SharedSingletonBehaviour<GameEffectMgr>.Instance.LoadConfigs();
        }
        else
        {
            // Nothing is saved to removedEffectInfo here, so an id-based show can only bring back
            // entries that were hidden by id.
            SharedSingletonBehaviour<GameEffectMgr>.Instance.EffectInfoDict.Clear();
        }
    }

    //按id选择显示/不显示特效
    public void ShowOrHideTargetEffect(bool isShow, int[] idList)
    {
        if (idList == null)
        {
            return;
        }

        if (isShow)
        {
            var dict = SharedSingletonBehaviour<GameEffectMgr>.Instance.EffectInfoDict;
            if (dict == null)
            {
                return;
            }
            for (int i = 0; i < idList.Length; i++)
            {
                // An id is restored only when it is missing from the live data and was cached
                // earlier. An entry that is already present, such as one reloaded by LoadConfigs,
                // is left as it is.
                if (!dict.Data.ContainsKey(idList[i]) && removedEffectInfo.ContainsKey(idList[i]))
                {
                    dict.Data[idList[i]] = removedEffectInfo[idList[i]];
                }
            }
        }
        else
        {
            var dict = SharedSingletonBehaviour<GameEffectMgr>.Instance.EffectInfoDict;
            if (dict == null)
            {
                return;
            }
            for (int i = 0; i < idList.Length; i++)
            {
                if (dict.Data.ContainsKey(idList[i]))
                {
                    EffectInfo ei = dict.Data[idList[i]];
                    // The entry is cached before it is removed, so the matching show call can put
                    // the same object back.
                    removedEffectInfo[idList[i]] = ei;
                    dict.Data.Remove(idList[i]);
                }
            }
        }
    }

   
}
