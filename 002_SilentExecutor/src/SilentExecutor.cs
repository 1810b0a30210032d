using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;

namespace SilentExecutor
{
    public class SilentExecutor : IExecutor
    {
        private const string EXECUTABLE = "Executable";
        private const string ARGUMENTS = "Arguments";

        private readonly IDictionary<string, string> arguments;
        private readonly ILogger mainLogger;
        private readonly ILogger traceLogger;

        public SilentExecutor(IDictionary<string, string> arguments, ILogger mainLogger, ILogger traceLogger)
        {
            this.arguments = arguments;
            this.mainLogger = mainLogger;
            this.traceLogger = traceLogger;
        }

        public int Execute()
        {
            using Process process = new Process();

            // Check that the "Executable" argument was specified.
            if (!arguments.ContainsKey(EXECUTABLE))
            {
                traceLogger.Log("ERROR: The argument \"{0}\" must be specified.", EXECUTABLE);
                return -1;
            }

            process.StartInfo.FileName = arguments[EXECUTABLE];

            // Check whether the "Arguments" argument was specified.
            if(arguments.ContainsKey(ARGUMENTS))
            {
                process.StartInfo.Arguments = arguments[ARGUMENTS];
            }

            // Log the Executable name and Arguments.
            traceLogger.Log("Running Executable: {0}", process.StartInfo.FileName);
            traceLogger.Log("Arguments: {0}", process.StartInfo.Arguments);

            // Hide the console window that will pop up.
            process.StartInfo.CreateNoWindow = true;

            process.StartInfo.UseShellExecute = false;

            // For writing the standard output and standard error to the log file.
            process.StartInfo.RedirectStandardOutput = true;
            process.StartInfo.RedirectStandardError = true;

            Task<string> standardOutput, standardError;
            try
            {
                process.Start();
                // Both pipes are read at once, so that a full one doesn't stop the child.
                standardOutput = process.StandardOutput.ReadToEndAsync();
                standardError = process.StandardError.ReadToEndAsync();
                process.WaitForExit();
            }
            catch(Exception ex)
            {
                // Error messages are written to the trace log.
                traceLogger.Log("Caught Exception: {0}", ex.Message);
                return -1;
            }

            mainLogger.Log("Standard Out:");
            mainLogger.Log(standardOutput.Result);
            mainLogger.Log("Standard Error: ");
            mainLogger.Log(standardError.Result);
            
            return process.ExitCode;
        }
    }
}
