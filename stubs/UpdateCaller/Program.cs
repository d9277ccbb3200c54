// Stand-in for the voicepack editor, the program that starts the update helper; the editor is
// not part of this project. It does the editor's part and no more: it calls ApiEntryPoint, opens
// the pipe, starts UpdateProcess.exe with its own arguments and prints the messages it receives.
using System;
using System.IO;
using System.IO.Pipes;
using System.Xml;
using System.Diagnostics;
using System.Collections.Generic;

using Jaltavia.EditVoicepack.UpdateProcess;
using Jaltavia.EditVoicepack.Utilities;

namespace Jaltavia.EditVoicepack.UpdateCaller
{
	internal static class Program
	{
		/// <summary>
		/// Takes the helper's key:value arguments, and --cancel to send Cancel once after the
		/// first ProgressText message; returns the helper's exit code.
		/// </summary>
		static Int32 Main(String[] arguments)
		{
			bool cancel = false;
			List<String> helperArguments = new List<String>();
			Dictionary<String, String> values = new Dictionary<String, String>();
			foreach (String argument in arguments)
			{
				if (argument == "--cancel")
				{
					cancel = true;
					continue;
				}

				helperArguments.Add("\"" + argument + "\"");
				String[] pair = argument.Split(new[] {':'}, 2);
				if (pair.Length == 2)
				{
					values[pair[0].ToLowerInvariant().TrimStart('-')] = pair[1];
				}
			}

			String value;
			if (values.TryGetValue("troubleshoot", out value))
			{
				ApiEntryPoint.SetTroubleshootFolder(value);
			}

			if (values.TryGetValue("fspath", out value))
			{
				String updateAirlinesCfg;
				values.TryGetValue("updateairlinescfg", out updateAirlinesCfg);
				Console.WriteLine("Elevation required: " + ApiEntryPoint.IsProcessElevationRequired(value,
					String.Equals(updateAirlinesCfg, "true", StringComparison.OrdinalIgnoreCase)));
			}

			values.TryGetValue("namedpipe", out value);
			using (NamedPipeServerStream pipe = new NamedPipeServerStream(value ?? "", PipeDirection.InOut, 1,
				PipeTransmissionMode.Byte, PipeOptions.Asynchronous))
			{
				ProcessStartInfo startInfo = new ProcessStartInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UpdateProcess.exe"),
					String.Join(" ", helperArguments.ToArray()));
				startInfo.UseShellExecute = false;
				using (Process helper = Process.Start(startInfo))
				{
					IAsyncResult connecting = pipe.BeginWaitForConnection(null, null);
					while (!connecting.AsyncWaitHandle.WaitOne(100))
					{
						if (helper.HasExited)
						{
							return helper.ExitCode;
						}
					}

					pipe.EndWaitForConnection(connecting);
					AsyncXmlExchange exchange = new AsyncXmlExchange(pipe);
					bool cancelSent = false;
					exchange.XmlReceived += delegate(XmlDocument document)
						{
							Console.WriteLine(document.OuterXml);
							if (cancel && !cancelSent && document.DocumentElement.GetAttribute("name") == "ProgressText")
							{
								cancelSent = true;
								XmlDocument cancelDocument = new XmlDocument();
								cancelDocument.AppendChild(cancelDocument.CreateElement("Cancel"));
								exchange.SendXmlDocument(cancelDocument);
							}
						};

					helper.WaitForExit();
					return helper.ExitCode;
				}
			}
		}
	}
}
