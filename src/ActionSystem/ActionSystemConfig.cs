/*
 * Checks that an action id appears in the ActionSystem config table, and only then writes it to
 * the given ActionManager, returning whether it did. The table is read and deserialized again on
 * each call.
 */
using System.Collections.Generic;
using ConfigData;

namespace ActionSystem
{
    /// <summary>
    /// 行为表 ActionSystem：[{ "id": ... }, ...]
    /// </summary>
    public class ActionSystemConfig
    {
        public class ActionRow
        {
            public int id;
        }

        public bool SetupCommon(ActionManager mgr, int actionId, object extra)
        {
            List<ActionRow> rows = RawDataConfig.Read<List<ActionRow>>("ActionSystem");
            if (rows == null || !rows.Exists(r => r.id == actionId))
            {
                return false;
            }
            mgr.ActionId = actionId;
            return true;
        }
    }
}
