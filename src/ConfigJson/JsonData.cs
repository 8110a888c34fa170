/*
 * Provides an Init entry point that has nothing to prepare.
 */
namespace ConfigJson
{
    public static class JsonData
    {
        public static void Init()
        {
            // 配置表由 ConfigData.DataLoader 读取，这里没有要准备的内容
        }
    }
}
