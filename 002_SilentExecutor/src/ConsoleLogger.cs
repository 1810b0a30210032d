/*
 * Writes each log message as one line to standard output; Dispose has nothing to release.
 */
using System;

namespace SilentExecutor
{
    internal class ConsoleLogger : ILogger
    {
        public void Dispose() { }

        public void Log(string message)
        {
            Console.WriteLine(message);
        }

        public void Log(string message, params object[] args)
        {
            Console.WriteLine(message, args);
        }
    }
}
