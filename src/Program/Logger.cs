/*
 * Appends timestamped messages to a log file at a static path and also keeps them in memory as one
 * semicolon-joined string with an entry count, so callers can later test whether a message was
 * logged. filePath must be set before flush or log, and flush empties the file and resets both.
 */
using System;
using System.IO;
using System.Diagnostics;

namespace ParadoxTest
{
    public class Logger
    {
        private static bool bDisableMessages = false; // Make true to suppress all logging 
        private static bool bDisableMessagesIsSet = false; // prevent override for debugger


        public static string strLogCollection = "";
        private static string __log_file_path;
        public static int iEntries { get; set; }

        public static string filePath
        {
            get { return __log_file_path; }

            set
            {
                // Empty strings are ignored, keeping the previous path.
                if (value.Length > 0)
                    __log_file_path = value;
            }
        }

        public static void flush()
        {
            File.WriteAllText(filePath, string.Empty);
            strLogCollection = "";
            iEntries = 0;
        }

        public static void log(string msg)
        {
            if (bDisableMessages)
                return;

            if (msg.Length > 0)
            {
                using (var writer = File.AppendText(filePath))
                {
                    writer.WriteLine("{0} {1}: {2}", DateTime.Now.ToShortDateString(), DateTime.Now.ToShortTimeString(), msg);
                    writer.Flush();
                }

                // Logging "a" then "b" leaves the collection as ";a;b".
                strLogCollection += ";" + msg;
                iEntries++;
            }
        }

        public static void ShowLogfileWithNotePad()
        {
            Process.Start(filePath);
        }

        /// <summary>
        /// Substring test, so a fragment of any logged message also counts.
        /// </summary>
        public static bool bLogCollectionContains(string strMessageToCheck)
        {
            bool rVal = false;
            if (strLogCollection.Contains(strMessageToCheck)) { rVal = true; };
            return rVal;
        }
    }
}
