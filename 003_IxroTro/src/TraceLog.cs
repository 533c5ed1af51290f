/*
 * Appends trace text to a UTF-8 log file in the temp folder, but only when an enable-marker file
 * exists under the local application data folder. The marker is checked on the first call and
 * cached for the life of the process. Creating or deleting it later has no effect until restart. A
 * static lock serializes all writes, and I/O failures while writing are swallowed.
 */
using System;
using System.Text;
using System.IO;
using System.Windows;
using System.Windows.Forms;
using EnvDTE;
using EnvDTE80;

namespace IxroTro
{
    internal static class TraceLog
    {
        private static object _writeLock = new object();
        /// <summary>
        /// Null means the marker has not been checked yet; after the first call it holds the cached
        /// answer.
        /// </summary>
        private static bool? _logEnabled;

        internal static void WriteLog(string logText)
        {
            lock (_writeLock)
            {
                if (!_logEnabled.HasValue)
                {
                    string directory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "garbelio");
                    string enableFile = Path.Combine(directory, "GarbelioDBMLEDMXTools2010.enableLog");
                    if (File.Exists(enableFile))
                    {
                        _logEnabled = true;
                    }
                    else
                    {
                        _logEnabled = false;
                    }
                }

                if (_logEnabled == true)
                {
                    FileStream s = null;
                    try
                    {
                        // Each entry is followed by a blank line, which separates entries in the
                        // file.
                        byte[] buffer = System.Text.Encoding.UTF8.GetBytes(logText + "\r\n\r\n");

                        string filename = Path.Combine(Path.GetTempPath(), "GarbelioDBMLTools_trace.log");

                        // Append creates the file if it is missing. FileShare.ReadWrite lets other
                        // handles read or write the log while it is open.
                        s = new FileStream(filename, FileMode.Append, FileAccess.Write, FileShare.ReadWrite);
                        s.Write(buffer, 0, buffer.Length);
                    }
                    catch
                    {
                    }
                    finally
                    {
                        if (s != null)
                        {
                            try
                            {
                                // Flushing and closing in finally releases the handle even when
                                // Write throws, and the inner catch keeps close errors from
                                // reaching the caller.
                                s.Flush();
                                s.Close();
                            }
                            catch { }
                        }
                    }
                }
            }
        }
    }
}
