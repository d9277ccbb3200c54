using System;
using System.IO;
using System.Diagnostics;
using System.Globalization;
using Xunit;

namespace Jaltavia.EditVoicepack.UpdateProcess.Tests
{
	/// <summary>
	/// Runs the helper as the editor does, through the stand-in UpdateCaller.exe with an open
	/// pipe, on folders made for each test.
	/// </summary>
	public class HelperTests
	{
		private static readonly String binFolder = AppDomain.CurrentDomain.BaseDirectory;
		/// <summary>
		/// xUnit creates one instance per test, so no two tests share this folder.
		/// </summary>
		private readonly String folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "evptest" + Guid.NewGuid().ToString("N"))).FullName;

		private String RunCaller(String program, params String[] arguments)
		{
			// A new pipe name for each run keeps runs apart; every given argument is quoted, and
			// the caller quotes it again for the helper.
			ProcessStartInfo startInfo = new ProcessStartInfo(Path.Combine(binFolder, program),
				"namedpipe:evptest" + Guid.NewGuid().ToString("N") + " apiversion:1.0 \"" + String.Join("\" \"", arguments) + "\"");
			startInfo.UseShellExecute = false;
			startInfo.RedirectStandardOutput = true;
			using (Process process = Process.Start(startInfo))
			{
				// Reading the whole output before WaitForExit keeps a full output buffer from
				// stalling the child.
				String output = process.StandardOutput.ReadToEnd();
				process.WaitForExit();
				return output;
			}
		}

		/// <summary>
		/// Writes a voicepack with sounds/a.wav and a modification that replaces it and adds
		/// extra/b.wav.
		/// </summary>
		public HelperTests()
		{
			Write("vp/sounds/a.wav", "original");
			Write("mod/sounds/a.wav", "modified");
			Write("mod/extra/b.wav", "added");
			// One folder per line, as InstallerFactory.Run reads it.
			Write("mods.txt", Path.Combine(folder, "mod") + Environment.NewLine);
		}

		/// <summary>
		/// The arguments of a run over the test's folders, followed by the given ones.
		/// </summary>
		private String[] Update(params String[] arguments)
		{
			String[] update = {"fspath:" + folder, "thirdpartymodificationspathfile:" + Path.Combine(folder, "mods.txt"), "editvoicepackpath:" + Path.Combine(folder, "vp")};
			// The three fixed arguments come first; for example, Update("restore:true") gives
			// four.
			Array.Resize(ref update, 3 + arguments.Length);
			arguments.CopyTo(update, 3);
			return update;
		}

		private void Write(String relativePath, String text)
		{
			String path = Path.Combine(folder, relativePath);
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllText(path, text);
		}

		private String Read(String relativePath)
		{
			String path = Path.Combine(folder, relativePath);
			return File.Exists(path) ? File.ReadAllText(path) : null;
		}

		private static void AssertInOrder(String output, params String[] parts)
		{
			Int32 index = 0;
			foreach (String part in parts)
			{
				// Each search starts at the previous match, so the parts must appear in the given
				// order.
				index = output.IndexOf(part, index, StringComparison.Ordinal);
				Assert.True(index >= 0, "Missing in order: " + part + Environment.NewLine + output);
			}
		}

		[Fact]
		public void InstallReplacesFilesKeepsOriginalsAndLogsToTroubleshootFolder()
		{
			String output = RunCaller("UpdateCaller.exe", Update("troubleshoot:" + folder));

			// The cancel flag reports false before completion, and 100 percent is reached before
			// IsCompleted.
			AssertInOrder(output, "Elevation required: False", ">Installing ", "name=\"IsCanceled\">false<", ">Voicepack update completed.<",
				"name=\"ProgressPercentage\">100<", "name=\"IsCompleted\">true<");
			Assert.Equal("modified", Read("vp/sounds/a.wav"));
			Assert.Equal("added", Read("vp/extra/b.wav"));
			// The replaced file is kept under ThirdPartyBackup with the same relative path.
			Assert.Equal("original", Read("vp/ThirdPartyBackup/sounds/a.wav"));
			Assert.Contains("CopyFile\t" + Path.Combine(folder, "mod/extra/b.wav"), Read("SystemAccess.log"));
		}

		[Fact]
		public void RestoreBringsOriginalsBackAndRemovesAddedFiles()
		{
			// Restore needs a prior install so that a backup exists and b.wav was added.
			RunCaller("UpdateCaller.exe", Update());

			String output = RunCaller("UpdateCaller.exe", Update("restore:true"));

			AssertInOrder(output, ">Restoring ", ">Voicepack update completed.<", "name=\"IsCompleted\">true<");
			Assert.Equal("original", Read("vp/sounds/a.wav"));
			Assert.Null(Read("vp/extra/b.wav"));
			Assert.Null(Read("vp/ThirdPartyBackup/sounds/a.wav"));
		}

		[Fact]
		public void SecondInstallKeepsTheFirstBackup()
		{
			RunCaller("UpdateCaller.exe", Update());
			// The second install finds a backup already present and leaves it, so the original
			// survives.
			RunCaller("UpdateCaller.exe", Update());

			Assert.Equal("modified", Read("vp/sounds/a.wav"));
			Assert.Equal("original", Read("vp/ThirdPartyBackup/sounds/a.wav"));
		}

		[Fact]
		public void CancelStopsTheRunBeforeAllFilesAreCopied()
		{
			// Built before the extra files are written; the 500 files make the run long enough for
			// the Cancel, sent after the first ProgressText, to arrive before the last copy.
			String[] update = Update("--cancel");
			for (Int32 i = 0; i < 500; i++)
			{
				Write("mod/many/" + i.ToString(CultureInfo.InvariantCulture) + ".wav", "");
			}

			String output = RunCaller("UpdateCaller.exe", update);

			AssertInOrder(output, "name=\"IsCanceled\">true<", ">Voicepack update has been canceled<", "name=\"IsCompleted\">true<");
			Assert.True(Directory.GetFiles(Path.Combine(folder, "vp"), "*", SearchOption.AllDirectories).Length < 500);
		}

		[Fact]
		public void MissingModificationFolderIsReportedBeforeAnyFileIsTouched()
		{
			String[] update = Update();
			String missing = Path.Combine(folder, "missing");
			// Appended after the existing line, so one folder is found and one is missing.
			File.AppendAllText(Path.Combine(folder, "mods.txt"), missing + Environment.NewLine);

			String output = RunCaller("UpdateCaller.exe", update);

			// The message names the folder, and the scan log with its Missing line follows the
			// stack trace.
			AssertInOrder(output, "<Exception><Message>", missing, "<Stacktrace>", "Missing: " + missing, "</Exception>", "name=\"IsCompleted\">true<");
			// Run scans every folder before copying, so the voicepack is untouched.
			Assert.Equal("original", Read("vp/sounds/a.wav"));
		}

		[Fact]
		public void DebugModeRunsTheUpdate()
		{
			AssertInOrder(RunCaller("UpdateCaller.exe", Update("debug:true")), ">Voicepack update completed.<", "name=\"IsCompleted\">true<");
		}

		[Fact]
		public void BadStartIsWrittenToTheErrorLog()
		{
			String log = Path.Combine(binFolder, String.Format(CultureInfo.InvariantCulture, "{0:yyyy-MM-dd} ErrorLog.txt", DateTime.UtcNow));
			// Only text written after this offset is checked, since the log is shared by the day's
			// runs.
			Int32 start = File.Exists(log) ? File.ReadAllText(log).Length : 0;

			// Lacks fspath; the next run has a version that cannot be parsed, reported with its
			// FormatException.
			RunCaller("UpdateCaller.exe", "thirdpartymodificationspathfile:x");
			RunCaller("UpdateCaller.exe", "fspath:" + folder, "apiversion:x.y");
			// No pipe is open for the helper when it is started on its own.
			RunCaller("UpdateProcess.exe", "fspath:" + folder);

			String written = File.ReadAllText(log).Substring(start);
			AssertInOrder(written, "Mandatory arguments missing: fspath", "Invalid API Version specified: x.y", "Inner exception:",
				"\t    System.FormatException", "TimeoutException");
		}
	}
}
