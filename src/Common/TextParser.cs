/*
 * Holds an Init method whose body is empty.
 */
namespace Common
{
    public static class TextParser
    {
        public static void Init()
        {
            // 没有需要预先准备的解析表
        }
    }
}
