/*
 * These tests call the SilentExecutor assembly's entry point inside the test process with
 * Key=Value arguments. Each test then reads the log file named by the last argument and checks
 * Environment.ExitCode. Run resets ExitCode first because the value is shared by the whole process
 * and the entry point sets it. The commands run through /bin/sh.
 */
using System;
using System.IO;
using Xunit;

namespace SilentExecutor.Tests
{
	public class SilentExecutorTests
	{
		static string Run(params string[] args)
		{
			Environment.ExitCode = 0;
			typeof(SilentExecutor).Assembly.EntryPoint.Invoke(null, new object[] { args });
			// LogFile must be the last argument, because its path is taken by cutting the
			// "LogFile=" prefix off that argument.
			return File.ReadAllText(args[args.Length - 1].Substring("LogFile=".Length));
		}

		[Fact]
		public void RunsTheCommandLogsItsOutputAndReturnsItsExitCode()
		{
			string text = Run("Executable=/bin/sh", "Arguments=-c \"echo out-line; echo err-line >&2; exit 3\"", "LogFile=" + Path.GetTempFileName());
			Assert.Equal(3, Environment.ExitCode);
			Assert.Contains("Running Executable: /bin/sh", text);
			Assert.Contains("out-line", text);
			Assert.Contains("err-line", text);
		}

		[Fact]
		public void MuchOutputOnStandardErrorIsLoggedWithoutHanging()
		{
			// The run happens on a task with a 20 second limit, so if 100000 bytes on standard
			// error block the process, the test fails instead of hanging.
			var run = System.Threading.Tasks.Task.Run(() => Run("Executable=/bin/sh", "Arguments=-c \"yes err-line | head -c 100000 >&2; echo out-line\"", "LogFile=" + Path.GetTempFileName()));
			Assert.True(run.Wait(20000));
			Assert.Contains("out-line", run.Result);
			Assert.Equal(0, Environment.ExitCode);
		}

		[Fact]
		public void MissingOrEmptyExecutableTakesTheErrorPath()
		{
			string text = Run("Arguments=-x", "LogFile=" + Path.GetTempFileName());
			Assert.Equal(-1, Environment.ExitCode);
			Assert.Contains("ERROR: The argument \"Executable\" must be specified.", text);

			text = Run("Executable=", "LogFile=" + Path.GetTempFileName());
			Assert.Contains("Caught Exception:", text);
			Assert.Equal(-1, Environment.ExitCode);
			// Sets the exit code back to 0 so the test host does not exit with the -1 this test
			// left behind.
			Environment.ExitCode = 0;
		}
	}
}
