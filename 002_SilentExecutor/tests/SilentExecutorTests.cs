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
		public void MissingOrEmptyExecutableTakesTheErrorPath()
		{
			string text = Run("Arguments=-x", "LogFile=" + Path.GetTempFileName());
			Assert.Equal(-1, Environment.ExitCode);
			Assert.Contains("ERROR: The argument \"Executable\" must be specified.", text);

			text = Run("Executable=", "LogFile=" + Path.GetTempFileName());
			Assert.Contains("Caught Exception:", text);
			Assert.Contains("Caught Exception in method Main", text);
			Environment.ExitCode = 0;
		}
	}
}
