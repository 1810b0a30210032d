/*
 * Parses the arguments, moves both logs into the file named by LogFile when it opens, then runs
 * the executor and sets the process exit code from its result. Failures at each stage go to the
 * trace log and are not rethrown.
 */
using System;
using System.Reflection;

namespace SilentExecutor
{
    internal class Program
    {
        private const string TRACE_LOG_PATH = "TraceLogFile";
        private const string LOG_PATH = "LogFile";

        private static void Main(string[] args)
        {
            ILogger logger = new ConsoleLogger();
            ILogger traceLogger = new ConsoleLogger();

            // Write the command-line arguments to the trace log.
            traceLogger.Log("Command-Line Arguments: {0}", string.Join(" || ", args));

            ArgumentsProcessor argumentsProcessor = null;
            try
            {
                argumentsProcessor = new ArgumentsProcessor(args);
            }
            catch (Exception ex)
            {
                // A duplicate key, as in "LogFile=a LogFile=b", ends the run here with exit code
                // zero.
                traceLogger.Log("Caught Exception in method {0}, trying to parse the input arguments {1}",
                    MethodBase.GetCurrentMethod().Name, string.Join(", ", args));
                traceLogger.Log(ex.Message);
                traceLogger.Dispose();
                logger.Dispose();
                return;
            }

            if(argumentsProcessor.ContainsKey(LOG_PATH))
            {
                try
                {
                    traceLogger.Log("Attempting to open the log file: {0}", argumentsProcessor[LOG_PATH]);
                    var fileLogger = new FileLogger(argumentsProcessor[LOG_PATH]);
                    // Both variables now point to the same FileLogger, so program output and trace
                    // messages share one file.
                    logger = fileLogger;
                    traceLogger = fileLogger;
                }
                catch (Exception ex)
                {
                    // traceLogger is still the console logger here, so the error goes to the
                    // console and the run continues.
                    traceLogger.Log("Caught Exception in method {0}", MethodBase.GetCurrentMethod().Name);
                    traceLogger.Log(ex.Message);
                }
            }

            IExecutor silentExecutor = new SilentExecutor(argumentsProcessor, logger, traceLogger);
            try
            {
                Environment.ExitCode = silentExecutor.Execute();
            }
            catch (Exception ex)
            {
                // If Execute throws, the exit code stays at its default of zero.
                traceLogger.Log("Caught Exception in method {0}", MethodBase.GetCurrentMethod().Name);
                traceLogger.Log(ex.Message);
            }

            traceLogger.Dispose();
            logger.Dispose();
        }
    }
}
