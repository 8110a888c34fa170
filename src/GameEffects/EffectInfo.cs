/*
 * Defines the effect record keyed by id and a dictionary wrapper whose Clear empties it.
 */
using System.Collections.Generic;

namespace GameEffects
{
    public class EffectInfo
    {
        public int id;
    }

    public class EffectInfoDict
    {
        public Dictionary<int, EffectInfo> Data = new Dictionary<int, EffectInfo>();

        public void Clear()
        {
            Data.Clear();
        }
    }
}
