using System;
using System.Collections;
using System.Threading;
using Tech.Flow;
using Tech.General;
using Tools.Common;
using Tools.CommonUniversal;

namespace Example
{
	/// <summary>
	/// Runs a command in a coroutine on this program's own frame loop, then posts how it went to a
	/// chat webhook. Usage: Example &lt;webhook-url&gt; &lt;command&gt; [arguments...]
	/// </summary>
	public static class Program
	{
		public static int Main(string[] args)
		{
			if (args.Length < 2)
			{
				Console.WriteLine("usage: Example <webhook-url> <command> [arguments...]");
				return 1;
			}

			Log.OnAnyMessage += Console.WriteLine;
			SlackHelper.WebhookUrl = args[0];

			var app = new Transient("example");
			var routine = app.NewCoroutine(() => RunAndReport(args[1], string.Join(" ", args, 2, args.Length - 2)));
			while (!routine.IsDeleted)
			{
				Transient.StepAll();
				Thread.Sleep((int)Transient.DeltaTimeMS);
			}
			app.Delete();
			return 0;
		}

		private static IEnumerator RunAndReport(string command, string arguments)
		{
			var lines = 0;
			var runner = ProcessRunner.Run(command, arguments, false);
			runner.OnLog += line => Interlocked.Increment(ref lines);
			runner.OnError += line => Interlocked.Increment(ref lines);
			runner.Start();

			// A ProcessRunner is a Transient, so the coroutine resumes once the command has ended.
			yield return runner;

			runner.Process.WaitForExit();
			SlackHelper.PostMessage(string.Format("`{0} {1}` exited with {2} after printing {3} lines", command, arguments, runner.ExitCode, lines), "#builds");
		}
	}
}
