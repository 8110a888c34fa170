/*
 * Reads or writes one file with an optional CRC32 check. The work runs either on a thread-pool
 * thread or as a coroutine on WWWLoader, chosen by the static s_UseThread. WriteFile returns a
 * FileWriteRequest that a caller can yield on, because its MoveNext stays true until Done is
 * called. A request with bytes writes them to filename after the checksum matches. A request with
 * null bytes reads the file and checks it instead. A crc of 0 skips the check, and errors come
 * back as text prefixed [r] for read or [w] for write.
 */
using System;
using System.IO;
using System.Collections;
using System.Threading;
using ICSharpCode.SharpZipLib.Checksum;

namespace UpdateSystem
{
    public class FileWriteThread
    {
        public class FileWriteRequest : IEnumerator
        {
            public bool IsDone { get; private set; }
            public string error { get; private set; }
            public string filename;
            public byte[] bytes;
            public long crc;
            /// <summary>
            /// Each thread-pool request gets its own checker, so those threads never use the shared
            /// static one.
            /// </summary>
            public Crc32 crcChecker;

            public object Current
            {
                get
                {
                    return null;
                }
            }

            public bool MoveNext()
            {
                return !IsDone;
            }

            public void Reset()
            {
            }

            /// <summary>
            /// Done drops filename and bytes. The bytes read on the read path are never stored on
            /// the request, so a read request only reports whether the file was readable and
            /// matched its crc.
            /// </summary>
            public void Done(string err)
            {
                filename = null;
                bytes = null;
                error = err;
                IsDone = true;
            }

            public long GenCrc32(byte[] buffer)
            {
                crcChecker.Reset();
                crcChecker.Update(buffer);
                return crcChecker.Value;
            }
        }

        static public bool s_UseThread = false;
        /// <summary>
        /// Shared checker used only by the coroutine path, which runs on Unity's main thread.
        /// </summary>
        static private Crc32 s_crc32 = new Crc32();

        public static long GenCrc32_Coroutine(byte[] buffer)
        {
            s_crc32.Reset();
            s_crc32.Update(buffer);
            return s_crc32.Value;
        }

        public FileWriteRequest WriteFile(string filename, byte[] bytes, long crc)
        {
            var fwr = new FileWriteRequest { filename = filename, bytes = bytes, crc = crc };
            if (s_UseThread)
            {
                // A checker is created only for a nonzero crc, which matches the checks below that
                // skip GenCrc32 when crc is 0.
                if(crc != 0)
                    fwr.crcChecker = new Crc32();
                ThreadPool.QueueUserWorkItem(FileWritterThread, fwr);
            }
            else
            {
                WWWLoader.Instance.StartCoroutine(FileWritterCoroutine(fwr));
            }
            return fwr;
        }

        private IEnumerator FileWritterCoroutine(FileWriteRequest writeFile)
        {
            string error = null;
            var bytes = writeFile.bytes;
            if (bytes == null)
            {
                try
                {
                    bytes = File.ReadAllBytes(writeFile.filename);
                }
                catch (Exception err)
                {
                    error = "[r]" + err.Message;
                }
                // A frame passes between reading and checksumming, so the two steps fall on
                // different frames.
                yield return Yielders.EndOfFrame;
                // The checksum runs only when the read succeeded, so a missing file reports its
                // exception message and no crc error.
                if (string.IsNullOrEmpty(error) && writeFile.crc != 0)
                {
                    var crc32 = GenCrc32_Coroutine(bytes);
                    if (crc32 != writeFile.crc)
                    {
                        error = string.Format("[r] crc error {0} != {1}", writeFile.crc, crc32);
                    }
                }
            }
            else
            {
                // The checksum is compared before writing, so a mismatch leaves the target file
                // untouched.
                if (writeFile.crc != 0)
                {
                    var crc32 = GenCrc32_Coroutine(bytes);
                    if (crc32 != writeFile.crc)
                    {
                        error = string.Format("[w] crc error {0} != {1}", writeFile.crc, crc32);
                    }
                }
                if (string.IsNullOrEmpty(error))
                {
                    try
                    {
                        File.WriteAllBytes(writeFile.filename, bytes);
                    }
                    catch (Exception err)
                    {
                        error = "[w]" + err.Message;
                    }
                }
            }
            // Done is called a frame after the work, so a yielding caller resumes no earlier than
            // the following frame.
            yield return Yielders.EndOfFrame;
            writeFile.Done(error);
        }

        private void FileWritterThread(object param)
        {
            FileWriteRequest writeFile = (FileWriteRequest)param;

            string error = null;
            // Tracks which step was running, so a caught exception gets the [r] or [w] prefix. It
            // turns false only once the write path is taken.
            bool read = true;
            try
            {
                var bytes = writeFile.bytes;
                if (bytes == null)
                {
                    bytes = File.ReadAllBytes(writeFile.filename);
                    if (writeFile.crc != 0)
                    {
                        var crc32 = writeFile.GenCrc32(bytes);
                        if (crc32 != writeFile.crc)
                        {
                            error = string.Format("[r] crc error {0} != {1}", writeFile.crc, crc32);
                        }
                    }
                }
                else
                {
                    read = false;
                    if (writeFile.crc != 0)
                    {
                        var crc32 = writeFile.GenCrc32(bytes);
                        if (crc32 != writeFile.crc)
                        {
                            error = string.Format("[w] crc error {0} != {1}", writeFile.crc, crc32);
                        }
                    }
                    if (string.IsNullOrEmpty(error))
                    {
                        File.WriteAllBytes(writeFile.filename, bytes);
                    }
                }
            }
            catch (Exception err)
            {
                error = (read ? "[r]" : "[w]") + err.Message;
            }
            finally
            {
                // In a finally block, so the request is completed even after an exception and a
                // yielding caller is released.
                writeFile.Done(error);
            }
        }
    }
}
