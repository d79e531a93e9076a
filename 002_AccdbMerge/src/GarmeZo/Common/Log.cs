using System;
using System.IO;
using System.Security;
using System.Text;

namespace GarmeZo.Common
{
    /// <summary>
    /// Appends lines to the error log file.
    /// </summary>
    public static class Log
    {
        private static readonly object lockObj = new object();

        /// <summary>
        /// V verbose, I information, E error.
        /// </summary>
        public enum Level
        {
            V,
            I,
            E,
        }

        public static readonly Writer Write = new Writer();

        public static string FileName => Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
            ProductInfo.ProductFolderName,
            ProductInfo.ErrorLogFileName);

        public static string XmlEscape(string s) => SecurityElement.Escape(s);

        public class Writer
        {
            public void Line(string message) => this.Line(Level.I, message);

            public void Line(Exception exc) => this.Line(Level.E, exc?.ToString());

            /// <summary>
            /// Writes the parts separated by single spaces.
            /// </summary>
            public void Line(Level level, params string[] parts)
            {
                var text = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + level + " "
                    + string.Join(" ", parts) + Environment.NewLine;
                var file = FileName;
                lock (lockObj)
                {
                    try
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(file));
                        System.IO.File.AppendAllText(file, text, Encoding.UTF8);
                    }
                    catch (IOException)
                    {
                        // The log is best effort: a locked or unwritable file must not stop the caller.
                    }
                    catch (UnauthorizedAccessException)
                    {
                    }
                }
            }
        }
    }
}
