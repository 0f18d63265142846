/*
 * Checks the file logger against a throwaway folder: each test instance points Logger.AppDataPath
 * at a fresh temp folder, and Dispose switches logging off, restores the path and deletes the
 * folder. The tests cover writing nothing while logging is off, appending info and debug lines to
 * ADPhotoEditor.log, and logging an exception chain.
 */
using ADPhotoEditor.Utils;
using System;
using System.IO;
using Xunit;

namespace ADPhotoEditor.Tests
{
    public class LoggingTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Field initializers run before the constructor body, so this captures the path in use
        /// before the constructor replaces it.
        /// </summary>
        private readonly string savedPath = Logger.AppDataPath;

        public LoggingTests()
        {
            Logger.AppDataPath = folder;
        }

        public void Dispose()
        {
            Logger.LoggerEnabled = false;
            Logger.AppDataPath = savedPath;
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
        }

        private string LogFile
        {
            get { return Path.Combine(folder, "ADPhotoEditor.log"); }
        }

        [Fact]
        public void NothingIsWrittenWhileTheLogIsOff()
        {
            // Relies on logging being off when the test starts, which holds after any earlier test
            // because Dispose sets LoggerEnabled back to false.
            Logger.WriteInfoLog("Started");
            new Exception("boom").Log("Failed");

            Assert.False(Directory.Exists(folder));
        }

        [Fact]
        public void EnabledLogCreatesTheFolderAndAppendsLines()
        {
            Logger.LoggerEnabled = true;

            Logger.WriteInfoLog("Started");
            Logger.WriteDebugLog("Loading");

            string[] lines = File.ReadAllLines(LogFile);
            Assert.Equal(2, lines.Length);
            Assert.EndsWith(" - INFO: Started", lines[0]);
            Assert.EndsWith(" - DEBUG: Loading", lines[1]);
        }

        [Fact]
        public void ExceptionLogFlattensTheInnerChainAndReturnsTheException()
        {
            Logger.LoggerEnabled = true;
            var ex = new ApplicationException("outer", new InvalidOperationException("middle", new ArgumentException("inner")));

            // Log returns the exception it was called on, so a caller can write throw ex.Log(...).
            Assert.Same(ex, ex.Log("Cannot save"));

            string line = File.ReadAllText(LogFile);
            Assert.Contains("Cannot save;Message = outer;", line);
            Assert.Contains("; InnerException = middle;", line);
            Assert.Contains("; InnerException = inner;", line);
        }
    }
}
