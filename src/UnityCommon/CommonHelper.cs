/*
 * RemoveNull drops real nulls and also destroyed Unity objects, which compare equal to null
 * through Unity's overloaded == operator.
 */
using System.Collections.Generic;

namespace UnityCommon
{
    public static class CommonHelper
    {
        public static void RemoveNull<T>(List<T> list)
        {
            list.RemoveAll(item => item == null || (item is UnityEngine.Object o && o == null));
        }
    }
}
