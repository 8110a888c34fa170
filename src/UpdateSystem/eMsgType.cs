/*
 * Two enums: request kind ordered by priority, and a file's storage location.
 */
namespace UpdateSystem
{
    // 下载优先级：数值小的先下载
    public enum eMsgType
    {
        Download = 0,
        Cache = 1,
    }

    public enum eFileLocation
    {
        None,
        StreamingAssets,
        WritablePath,
    }
}
