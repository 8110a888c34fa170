/*
 * Shared tuning values, both starting at zero.
 */
namespace Framework
{
    public static class OptionInterface
    {
        // 飘字的高度偏移
        public static float FloatTextYOffset = 0f;
        public static int GameLogic_ServerID_DisplayOffset = 0;
    }
}
