/*
 * Appends text to a trace log in the temp folder, but only when an enable marker file exists under
 * the local application data folder. The marker is checked once, on the first call, and cached for
 * the process, so creating or deleting it later has no effect until restart. A lock serializes
 * calls, and write errors are swallowed.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Security.Cryptography;

namespace DradeTec
{
    static class TraceLog
    {
        static object _writeLock = new object();
        static bool? _logEnabled = null;
        static internal void WriteLog(string logText)
        {
            lock (_writeLock)
            {
                if (_logEnabled == null)
                {
                    string logFolderPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "garbelio");
                    string enableLogFile = Path.Combine(logFolderPath, "GarbelioDBMLEDMXTools2008.enableLog");
                    if (File.Exists(enableLogFile))
                    {
                        _logEnabled = true;
                    }
                    else
                    {
                        _logEnabled = false;
                    }
                }

                if (_logEnabled ?? false)
                {
                    FileStream fs = null;
                    try
                    {
                        // Each entry is followed by a blank line.
                        byte[] txtBytes = System.Text.UTF8Encoding.UTF8.GetBytes(logText + "\r\n\r\n");
                        string logFile = Path.Combine(Path.GetTempPath(), "GarbelioDBMLTools_trace.log");
                        // Append mode creates the file if it is missing, and sharing ReadWrite
                        // lets other readers keep it open.
                        fs = new FileStream(logFile, FileMode.Append, FileAccess.Write, FileShare.ReadWrite);
                        fs.Write(txtBytes, 0, txtBytes.Length);
                    }
                    catch
                    {
                    }
                    finally
                    {
                        // Flushing and closing in finally releases the handle even when the write
                        // throws.
                        if (fs != null)
                            try
                            {
                                fs.Flush();
                                fs.Close();
                            }
                            catch
                            {
                            }
                    }
                }
            }
        }
    }
}
