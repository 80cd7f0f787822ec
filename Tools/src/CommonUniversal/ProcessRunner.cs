using System;
using System.Diagnostics;
using System.IO;
using Tech.Flow;
using Tech.General;

namespace Tools.CommonUniversal
{
	/// <summary>
	/// Runs an external process, sends its output to the log and events, and deletes itself once
	/// both streams end, or once it exits without any output when they are not both redirected.
	/// </summary>
	public class ProcessRunner : Transient
	{
		#region Members

		private bool _receivedSomeOutput;
		private bool _outputDataCompleted;
		private bool _errorDataCompleted;
		private object _lock = new object();
		private Process process;
		private bool _canceled;

		public Process Process
		{
			get { return process; }
		}

		public String Tag { get; set; }

		public bool PrintLogs { get; set; }

		public event Action<String> OnLog;
		public event Action<String> OnError;

		/// <summary>
		/// Returns -1 after a kill on deletion. Reading it before the process has exited throws.
		/// </summary>
		public int ExitCode
		{
			get
			{
				if (_canceled)
				{
					return -1;
				}

				if (process != null && process.HasExited)
				{
					return process.ExitCode;
				}

				throw new InvalidOperationException();
			}
		}

		#endregion Members

		#region Constructors

		public static ProcessRunner Run(string executable, string additionalArgs, bool startAutomatically = true,
			string workingDirectory = "")
		{
			return new ProcessRunner(executable, additionalArgs, startAutomatically, workingDirectory);
		}

		public static ProcessRunner Run(ProcessStartInfo startInfo, bool startAutomatically = true)
		{
			return new ProcessRunner(startInfo, startAutomatically);
		}

		/// <summary>
		/// Output is only captured if startInfo redirects both streams, because Start always begins
		/// asynchronous reads on both.
		/// </summary>
		protected ProcessRunner(ProcessStartInfo startInfo, bool startAutomatically) : base("transient")
		{
			PrintLogs = true;
			Tag = Path.GetFileName(startInfo.FileName);
			CreateFromStartInfo(startInfo, startAutomatically);
		}

		protected ProcessRunner(string executable, string additionalArgs, bool startAutomatically, string workingDirectory)
			: base("process: " + executable)
		{
			PrintLogs = true;

			ProcessStartInfo startInfo =
				new ProcessStartInfo(executable, additionalArgs)
				{
					CreateNoWindow = true,
					UseShellExecute = false,
					RedirectStandardError = true,
					RedirectStandardOutput = true,
					WorkingDirectory = workingDirectory
				};

			Tag = Path.GetFileName(executable);

			CreateFromStartInfo(startInfo, startAutomatically);
		}

		private void CreateFromStartInfo(ProcessStartInfo startInfo, bool startAutomatically)
		{
			process = new Process()
			{
				EnableRaisingEvents = true
			};

			//set arguments
			process.StartInfo = startInfo;

			process.OutputDataReceived +=
				(s, e) =>
				{
					// The handlers run on thread-pool threads; the lock serialises the flag
					// updates and the completion check.
					lock (_lock)
					{
						ProcessOnOutputDataReceived(e);
					}
				};

			process.ErrorDataReceived +=
				(s, e) =>
				{
					lock (_lock)
					{
						ProcessOnErrorDataReceived(e);
					}
				};

			// Deleting the runner kills the process if it is still running, and marks it as
			// canceled. A runner that deleted itself because both streams ended is not killed,
			// since its process is exiting on its own and its exit code is wanted.
			Deleted +=
				t =>
				{
					lock (_lock)
					{
						if (!(_outputDataCompleted && _errorDataCompleted) && !process.HasExited)
						{
							process.Kill();
							_canceled = true;
						}
					}
				};

			process.Exited +=
				(sender, args) =>
				{
					lock (_lock)
					{
						//force deletion of this in case we get no events because the streams are not both read;
						//Exited can come before their lines, and their ends delete a runner that reads them
						if (!_receivedSomeOutput && !(process.StartInfo.RedirectStandardOutput && process.StartInfo.RedirectStandardError))
						{
							Delete();
						}
					}
				};

			if (startAutomatically)
			{
				Start();
			}
		}

		public void Start()
		{
			try
			{
				Log.Info("Run Process from working directory: " + process.StartInfo.WorkingDirectory + " - " + process.StartInfo.FileName + " " + process.StartInfo.Arguments);
				process.Start();

				// These calls must come after Start, and they need the streams redirected.
				process.BeginOutputReadLine();
				process.BeginErrorReadLine();
			}
			catch (Exception e)
			{
				Log.Error("Error running process: " + process.StartInfo.FileName + " with args: " + process.StartInfo.Arguments);
				Log.Error(e.ToString ());
				if (e.InnerException != null) {
					Log.Error(e.InnerException.ToString());
				}
				throw;
			}
		}

		#endregion Constructors

		private void ProcessOnOutputDataReceived(DataReceivedEventArgs dataReceivedEventArgs)
		{
			_receivedSomeOutput = true;

			// A null Data marks the end of the stream.
			if (dataReceivedEventArgs.Data == null)
				OutputDataCompleted();
			else
				LogDebug(dataReceivedEventArgs);
		}

		private void LogDebug(DataReceivedEventArgs dataReceivedEventArgs)
		{
			if (!string.IsNullOrEmpty(dataReceivedEventArgs.Data) && PrintLogs)
			{
				Log.Debug(Tag + ": " + dataReceivedEventArgs.Data);
			}

			if (OnLog != null)
				OnLog(dataReceivedEventArgs.Data);
		}

		private void ProcessOnErrorDataReceived(DataReceivedEventArgs dataReceivedEventArgs)
		{
			_receivedSomeOutput = true;

			if (dataReceivedEventArgs.Data == null)
				ErrorDataCompleted();
			else if (!string.IsNullOrEmpty(dataReceivedEventArgs.Data) &&
			         dataReceivedEventArgs.Data.Contains("warning", StringComparison.CurrentCultureIgnoreCase))
				LogDebug(dataReceivedEventArgs);
			else
				LogError(dataReceivedEventArgs);
		}

		private void LogError(DataReceivedEventArgs dataReceivedEventArgs)
		{
			if (!string.IsNullOrEmpty(dataReceivedEventArgs.Data) && PrintLogs)
			{
				Log.Error(Tag + ": " + dataReceivedEventArgs.Data);
			}

			if (OnError != null)
				OnError(dataReceivedEventArgs.Data);
		}

		#region callbacks

		public void OutputDataCompleted()
		{
			_outputDataCompleted = true;

			DeleteIfFinished();
		}

		public void ErrorDataCompleted()
		{
			_errorDataCompleted = true;

			DeleteIfFinished();
		}

		private void DeleteIfFinished()
		{
			// Deletion waits until both stdout and stderr have ended, so no trailing lines are
			// lost.
			if (_outputDataCompleted && _errorDataCompleted)
			{
				Delete();
			}
		}

		#endregion callbacks
	}
}
