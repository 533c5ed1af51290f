using System.IO;
using System.Linq.Expressions;

namespace DradeTec
{
    /// <summary>
    /// I/O-related extensions
    /// </summary>
    internal static class IOExtensions
    {
        /// <summary>
        /// Attempts to clear a file's read-only attribute. Fails silently on errors.
        /// </summary>
        /// <param name="fileName">File name.</param>
        /// <returns>The file's original attributes, or null if the file doesn't exist.</returns>
        public static FileAttributes? MakeFileWriteable(this string fileName)
        {
            FileAttributes? rv = null;
            try
            {
                // A missing file leaves rv null, which tells SetAttributes to do nothing later.
                if (File.Exists(fileName))
                {
                    FileAttributes fa = File.GetAttributes(fileName);
                    // The original attributes are returned before the change so a caller can pass
                    // them to SetAttributes afterwards.
                    rv = fa;

                    if ((fa & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                    {
                        // XOR removes ReadOnly here only because the check above shows the flag is
                        // set; the other flags are left unchanged.
                        fa = fa ^ FileAttributes.ReadOnly;
                        File.SetAttributes(fileName, fa);
                    }
                }
            }
            catch { }
            return (rv);
        }

        /// <summary>
        /// Attempts to set a file's attributes. Fails silently if the file doesn't exist.
        /// </summary>
        /// <param name="fileName">File name.</param>
        /// <param name="fa">FileAttributes.</param>
        public static void SetAttributes(this string fileName, FileAttributes? fa)
        {
            try
            {
                // A null value, as returned for a missing file, means there is nothing to restore.
                if (fa.HasValue)
                {
                    if (File.Exists(fileName))
                    {
                        FileAttributes newffa = fa.Value;
                        FileAttributes oldfa = File.GetAttributes(fileName);

                        // Writes only when the attributes differ, which avoids an extra file
                        // system call.
                        if (oldfa != newffa)
                        {
                            File.SetAttributes(fileName, fa.Value);
                        }
                    }
                }
            }
            catch { }
        }
    }
}
