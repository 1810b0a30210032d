/*
 * Writes log lines through one StreamWriter opened in the constructor, which replaces any existing
 * file at that path. After Dispose, both Log overloads throw ObjectDisposedException.
 */
using System;
using System.IO;

namespace SilentExecutor
{
    internal class FileLogger : ILogger
    {
        private readonly StreamWriter sw;

        private bool isDisposed;

        public FileLogger(string path)
        {
            sw = new StreamWriter(path);
        }

        /// <summary>
        /// Program can dispose one instance twice; a second StreamWriter.Dispose has no effect.
        /// </summary>
        public void Dispose()
        {
            sw.Dispose();
            isDisposed = true;
        }

        public void Log(string message)
        {
            if(isDisposed) { throw new ObjectDisposedException("FileLogger"); }
            sw.WriteLine(message);
        }

        public void Log(string message, params object[] args)
        {
            if (isDisposed) { throw new ObjectDisposedException("FileLogger"); }
            sw.WriteLine(message, args);
        }
    }
}
