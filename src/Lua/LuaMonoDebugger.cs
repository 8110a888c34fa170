/*
 * A MonoBehaviour that holds a Lua table reference set through SetTable.
 */
using UnityEngine;
using LuaInterface;

namespace Lua
{
    public class LuaMonoDebugger : MonoBehaviour
    {
        LuaTable _luaRefTable;

        #region Public Method

        public void SetTable(LuaTable t)
        {
            _luaRefTable = t;
        }
        #endregion
    }
}
