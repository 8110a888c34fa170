/*
 * Runs CRC checks and zip extraction for tasks on thread-pool threads, and hands each task its
 * result code on whichever thread calls Update. Workers only add results to a concurrent queue;
 * the task callbacks run solely inside Update. Update must therefore be called regularly, such as
 * once per frame, for any callback to happen.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using Common;
using ICSharpCode.SharpZipLib.Checksum;
using ICSharpCode.SharpZipLib.Zip;

namespace CompressHelper
{
    /// <summary>
    /// 在工作线程校验 CRC、解压 zip；结果由 Update 在主线程回调。
    /// </summary>
    public class UnCompressManager
    {
        ConcurrentQueue<Tuple<IUnCompressTask, CommonStateCode>> m_Finished = new ConcurrentQueue<Tuple<IUnCompressTask, CommonStateCode>>();

        public void SendTask(IUnCompressTask task)
        {
            // The result is computed on the worker and queued together with its task; nothing
            // calls back from the pool thread.
            ThreadPool.QueueUserWorkItem(_ => m_Finished.Enqueue(Tuple.Create(task, Run(task))));
        }

        static CommonStateCode Run(IUnCompressTask task)
        {
            try
            {
                MemoryStream stream = task.getMemoryStream();
                string crc = task.getFileCRC();
                if (!string.IsNullOrEmpty(crc))
                {
                    // Checksums the in-memory data when it is present; otherwise it reads the
                    // whole zip file from disk.
                    byte[] bytes = stream != null ? stream.ToArray() : File.ReadAllBytes(task.getZipFileName());
                    Crc32 crc32 = new Crc32();
                    crc32.Update(bytes);
                    // The CRC is compared as a decimal string, so the expected value must be
                    // written in decimal, such as 305419896 rather than hex.
                    if (crc32.Value.ToString() != crc)
                    {
                        return CommonStateCode.CRCError;
                    }
                }
                if (task.IsZip())
                {
                    FastZip zip = new FastZip();
                    if (stream != null)
                    {
                        // Rewinds so extraction reads from the start, whatever position the stream
                        // was left at.
                        stream.Position = 0;
                        zip.ExtractZip(stream, task.getDestFoldName(), FastZip.Overwrite.Always, null, null, null, true, true);
                    }
                    else
                    {
                        zip.ExtractZip(task.getZipFileName(), task.getDestFoldName(), null);
                    }
                }
                else if (stream == null && !File.Exists(task.getZipFileName()))
                {
                    // A non-zip task with neither a stream nor an existing file fails; otherwise
                    // such a task succeeds with no extraction.
                    return CommonStateCode.Failed;
                }
                return CommonStateCode.Success;
            }
            catch (Exception)
            {
                // Any exception from reading, checksumming or extracting becomes Failed instead of
                // escaping on the pool thread.
                return CommonStateCode.Failed;
            }
        }

        public void Update()
        {
            Tuple<IUnCompressTask, CommonStateCode> done;
            // Drains every result queued so far, in the order the workers finished.
            while (m_Finished.TryDequeue(out done))
            {
                done.Item1.OnFinishUnCompress(done.Item2);
            }
        }
    }
}
