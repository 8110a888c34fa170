/*
 * Interface for native queries of storage and memory sizes as longs, plus GetIMEI returning a
 * string.
 */
namespace Helpers
{
    public interface IPhoneNative
    {
        long GetROMTotalSpace();
        long GetROMFreeSpace();
        long GetRAMTotalSpace();
        long GetRAMFreeSpace();
        string GetIMEI();
    }
}
