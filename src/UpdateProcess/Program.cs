/*
 * Starts the update process. It parses key:value command-line arguments into Settings, optionally
 * launches a debugger, then runs HiddenForm on the STA thread. Any unhandled exception, whether
 * from here or from the form's worker thread, is appended to a daily error log next to the
 * executable, and the form is then closed so the hidden process ends.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Reflection;
using System.Globalization;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Jaltavia.EditVoicepack.DomainModel.TroubleShoot;
using Jaltavia.EditVoicepack.DataModel;

namespace Jaltavia.EditVoicepack.UpdateProcess
{
	internal static class Program
	{
		private static Form mainForm;

		[STAThread]
		static void Main(string[] arguments)
		{
			// Hooked first, so that argument errors thrown by DecodeArguments are logged as well.
			AppDomain.CurrentDomain.UnhandledException += UnhandledExceptionLogger;

			DecodeArguments(arguments);
			
			if (Settings.IsDebug)
			{
				try
				{
					Debugger.Launch();
				}
				catch (NotImplementedException)
				{
					// Mono has no debugger to launch; the window still shows the run.
				}
			}
			
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			mainForm = new HiddenForm();
			if (!Settings.IsDebug)
			{
				mainForm.ShowInTaskbar = false;
				mainForm.WindowState = FormWindowState.Minimized;
			}
			Application.Run(mainForm);
		}

		/// <summary>
		/// Each argument is split at its first colon only, so "-fspath:C:\FS" gives key fspath and
		/// value C:\FS. The key is lowercased and stripped of leading dashes, and unknown keys are
		/// ignored. An argument with nothing after the colon, such as "debug:", yields one part and
		/// is skipped.
		/// </summary>
		private static void DecodeArguments(IEnumerable<String> arguments)
		{
			// Each key is removed as it is seen; any key still left at the end makes Main throw
			// before a form exists.
			List<String> mandatoryArgumentKeys = new List<String> {"namedpipe", "apiversion", "fspath"};

			foreach (String argument in arguments)
			{
				String[] pair = argument.Split(new[] {':'}, 2, StringSplitOptions.RemoveEmptyEntries);
				if (pair.Length == 2)
				{
					String key = pair[0].ToLowerInvariant().TrimStart('-');
					String value = pair[1];

					mandatoryArgumentKeys.Remove(key);

					switch (key)
					{
						case "namedpipe":
							Settings.PipeName = value;
							break;
						case "apiversion":
							SetApiVersion(value);
							break;
						case "fspath":
							Settings.FlightSimulatorPath = value;
							break;
						case "debug":
							// Any value other than true, in any letter case, means false.
							Settings.IsDebug = value.ToLowerInvariant() == "true";
							break;
						case "acceleration":
							Settings.Acceleration = int.Parse(value, CultureInfo.InvariantCulture);
							break;
						case "updateairlinescfg":
							Settings.UpdateAirlinesCfg = value.ToLowerInvariant() == "true";
							break;
						case "restore":
							Settings.IsRestore = value.ToLowerInvariant() == "true";
							break;
						case "linkedinstallations":
							Settings.LinkedFlightSimulators = new List<string>(value.Split(';'));
							break;
						case "iseditvoicepack":
							Settings.IsEditVoicepack = value.ToLowerInvariant() == "true";
							break;
						case "troubleshoot":
							SystemAccess.TroubleShootFolder = value;
							break;
						case "thirdpartymodificationspathfile":
							Settings.ThirdPartyModificationsPathFile = value;
							break;
						case "editvoicepackpath":
							Settings.EditVoicepackPath = value;
							break;
					}
				}

				// Checked after every argument, so an edit-voicepack run always ends with a
				// non-null list, while a later linkedinstallations argument still replaces it.
				if (Settings.IsEditVoicepack)
				{
					if (Settings.LinkedFlightSimulators == null)
					{
						Settings.LinkedFlightSimulators = new List<string>();
					}
				}
			}

			if (mandatoryArgumentKeys.Count > 0)
			{
				throw new ArgumentException("Mandatory arguments missing: " + String.Join(", ", mandatoryArgumentKeys.ToArray()));
			}
		}

		/// <summary>
		/// Version needs two to four numeric parts: "1.2" parses, while "1" throws
		/// ArgumentException and "1.x" throws FormatException. Both are rethrown as one
		/// ArgumentException that names the value.
		/// </summary>
		private static void SetApiVersion(String value)
		{
			Exception exception = null;
			try
			{
				Settings.ApiVersion = new Version(value);
			}
			catch (ArgumentException e)
			{
				exception = e;
			}
			catch (FormatException e)
			{
				exception = e;
			}

			if (exception != null)
			{
				throw new ArgumentException("Invalid API Version specified: " + value, exception);
			}
		}

		/// <summary>
		/// Logs, then closes the form on its own thread so the process does not stay alive hidden
		/// after a crash.
		/// </summary>
		private static void UnhandledExceptionLogger(object sender, UnhandledExceptionEventArgs e)
		{
			// ExceptionObject need not be an Exception; in that case the cast gives null and
			// nothing is logged.
			LogException(e.ExceptionObject as Exception);

			if (mainForm != null)
			{
				if (mainForm.InvokeRequired)
				{
					mainForm.Invoke(new MethodInvoker(mainForm.Close));
				}
				else
				{
					mainForm.Close();
				}
			}
		}

		internal static void LogException(Exception ex)
		{
			if (ex == null)
				return;

			try
			{
				// One UTC instant gives both the day in the file name and the time stamp, so a new
				// log file begins each UTC day.
				DateTime now = DateTime.UtcNow;
				String logFileName = String.Format(CultureInfo.InvariantCulture,
					"{0:yyyy-MM-dd} ErrorLog.txt", now);
				String logFullPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), logFileName);
				String realTime = now.ToString("HH:mm:ss", CultureInfo.InvariantCulture);
				bool firstLine = true;
				foreach (String text in ExceptionLines(ex))
				{
					// Each line is appended on its own; only the first carries the time, and later
					// lines get eight spaces so the text lines up.
					File.AppendAllText(logFullPath, realTime + "\t" + text + Environment.NewLine);
					if (firstLine)
					{
						realTime = new String(' ', realTime.Length);
						firstLine = false;
					}
				}
			}
			catch (IOException)
			{
				// Ignore in this place - there isn't anything to do now.
			}
			catch (UnauthorizedAccessException)
			{
				// The same when the log folder may not be written.
			}
		}

		/// <summary>
		/// Yields each line of the exception's type, message and stack trace, then each inner
		/// exception indented by four more spaces per level.
		/// </summary>
		private static IEnumerable<String> ExceptionLines(Exception ex)
		{
			// The CRLF alternative comes first, so a Windows line break splits once instead of
			// leaving an empty line; a null stack trace adds nothing.
			String[] lines = Regex.Split(ex.GetType().FullName + ": " + ex.Message + Environment.NewLine + ex.StackTrace, "(?:\\r\\n)|\\r|\\n");

			for (int i = 0; i < lines.Length; i++)
			{
				yield return lines[i];
			}
			
			if (ex.InnerException != null)
			{
				yield return "Inner exception:";
				String rightShift = new String(' ', 4);
				foreach (String line in ExceptionLines(ex.InnerException))
				{
					// Each level of recursion adds another four spaces, so a second-level inner
					// exception is indented by eight.
					yield return rightShift + line;
				}
			}
		}
	}
}
