/*
 * Static logger that writes to a file in the user's local application-data folder, to the console,
 * or both, depending on two public switches that are off by default. The public entry points
 * return at once when both switches are off. The private WriteLog does all output under one lock,
 * so concurrent callers write one line at a time. It reopens the file in append mode for every
 * line.
 */
using System;
using System.IO;

namespace ADPhotoEditor.Utils
{
    public class Logger
    {
        public static string AppDataPath;
        public static bool LoggerEnabled = false;
        public static bool ConsoleMode = false;
        private static readonly object Locker = new object();

        public static string GetLocalAppDataFolder()
        {
            // A fixed vendor and product subfolder under LocalApplicationData. The static
            // constructor caches this path in AppDataPath, which stays public and writable.
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "SyveRio\\ADPhotoEditor");
        }

        static Logger()
        {
            AppDataPath = GetLocalAppDataFolder();
        }

        public static void WriteLog(string message, Exception ex)
        {
            if (!Logger.LoggerEnabled && !Logger.ConsoleMode)
                return;
            // Inner exceptions are flattened into one line: the outer message and stack first,
            // then each inner message and stack in turn. For example, A wrapping B wrapping C
            // gives "Message = A...; InnerException = B...; InnerException = C...". A null ex
            // throws here.
            if (ex.InnerException != null)
            {
                Exception inEx = ex.InnerException;
                string innerString = "Message = " + ex.Message + "; StackTrace = " + ex.StackTrace;
                while (inEx != null)
                {
                    innerString += "; InnerException = " + inEx.Message + "; StackTrace = " + inEx.StackTrace;
                    inEx = inEx.InnerException;
                }
                Logger.WriteLog(message + ";" + innerString);
            }
            else
            {
                Logger.WriteLog(message + "; Message = " + ex.Message + "; StackTrace = " + ex.StackTrace);
            }
        }

        public static void WriteInfoLog(string message)
        {
            if (!Logger.LoggerEnabled && !Logger.ConsoleMode)
                return;
            Logger.WriteLog("INFO: " + message);
        }

        public static void WriteDebugLog(string message)
        {
            if (!Logger.LoggerEnabled && !Logger.ConsoleMode)
                return;
            Logger.WriteLog("DEBUG: " + message);
        }

        private static void WriteLog(string message)
        {
            lock (Locker)
            {
                if (Logger.LoggerEnabled)
                {
                    // The folder is checked before every file write, so logging still works if the
                    // folder is removed while the program runs.
                    Logger.CreateAppDataFolder();
                    using (var sw = new StreamWriter(Path.Combine(Logger.AppDataPath, "ADPhotoEditor.log"), true))
                    {
                        // Only the file line gets a timestamp and a trimmed message. Console
                        // output is written untrimmed and without a time.
                        sw.WriteLine(DateTime.Now.ToString() + " - " + message.Trim());
                    }
                }
                if (Logger.ConsoleMode)
                    Console.WriteLine(message);
            }
        }

        private static void CreateAppDataFolder()
        {
            if (!Directory.Exists(AppDataPath))
            {
                Directory.CreateDirectory(AppDataPath);
            }
        }
    }
}
