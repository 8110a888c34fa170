namespace Framework
{
    /// <summary>
    /// 交给 Lua 的 C# 对象（Lua 全局 ScriptEventInterface）。
    /// </summary>
    public class ScriptEventInterface
    {
    }
}
