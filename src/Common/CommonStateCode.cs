/*
 * Result codes for work such as decompression: success, a general failure, or a CRC mismatch.
 */
namespace Common
{
    public enum CommonStateCode
    {
        Success = 0,
        Failed = 1,
        CRCError = 2,
    }
}
