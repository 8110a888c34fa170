/*
 * Loads the EffectInfo config table into an id-keyed dictionary held by a shared singleton.
 */
using System.Collections.Generic;
using ConfigData;
using UnityCommon;

namespace GameEffects
{
    public class GameEffectMgr : SharedSingletonBehaviour<GameEffectMgr>
    {
        public EffectInfoDict EffectInfoDict = new EffectInfoDict();

        // 特效表 EffectInfo：[{ "id": ... }, ...]
        public void LoadConfigs()
        {
            // Clearing first means a missing table leaves the dictionary empty rather than keeping
            // old rows.
            EffectInfoDict.Clear();
            List<EffectInfo> list = RawDataConfig.Read<List<EffectInfo>>("EffectInfo");
            if (list == null)
            {
                return;
            }
            foreach (EffectInfo info in list)
            {
                // The indexer lets a later row with a duplicate id replace the earlier one instead
                // of throwing.
                EffectInfoDict.Data[info.id] = info;
            }
        }
    }
}
