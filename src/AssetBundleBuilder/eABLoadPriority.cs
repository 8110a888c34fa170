/*
 * Three load priority levels, ordered from low to high with values 0, 1 and 2.
 */
namespace AssetBundleBuilder
{
    public enum eABLoadPriority
    {
        eLow,
        eMid,
        eHigh,
    }
}
