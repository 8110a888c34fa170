/*
 * One unpack job: names, CRC, zip flag, data stream and a status-code completion callback.
 */
using System.IO;
using Common;

namespace CompressHelper
{
    public interface IUnCompressTask
    {
        string getZipFileName();
        string getDestFoldName();
        string getFileCRC();
        bool IsZip();
        MemoryStream getMemoryStream();
        void OnFinishUnCompress(CommonStateCode eCode);
    }
}
