/*
 * Exposes LoadingScript's Type as a static field, so other code can attach it by type.
 */
using System;

namespace GameDLLBridge
{
    public static class GameDLLLoader
    {
        public static Type LoadScriptType = typeof(GameDLL.LoadingScript);
    }
}
