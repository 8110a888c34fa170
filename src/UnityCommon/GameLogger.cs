/*
 * Holds only a static flag for file logging, off by default.
 */
namespace UnityCommon
{
    public static class GameLogger
    {
        public static bool enableFileLog = false;
    }
}
