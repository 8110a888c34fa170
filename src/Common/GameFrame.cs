namespace Common
{
    /// <summary>
    /// Holds process-wide static state; nothing in this class resets it.
    /// </summary>
    public static class GameFrame
    {
        // Application.Quit 之后为 true，异步回调不再回到游戏
        public static bool IsQuitted = false;
    }
}
