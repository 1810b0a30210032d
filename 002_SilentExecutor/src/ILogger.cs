/*
 * Logger contract with plain and composite-format messages; loggers are disposable.
 */
using System;

namespace SilentExecutor
{
    public interface ILogger : IDisposable
    {
        void Log(string message);
        void Log(string message, params object[] args);
    }
}
