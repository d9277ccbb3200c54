/*
 * Runs a third-party installer job behind a hidden window and reports on it over a named pipe. On
 * load, a background thread opens the pipe, runs an InstallerFactory and turns its property
 * changes into PropertyChanged XML messages. A Cancel message arriving on the pipe's read thread
 * cancels the factory. When the job ends, the thread sends IsCompleted and Close, then sets a flag
 * that a UI timer polls to close the form.
 */
using System;
using System.Xml;
using System.ComponentModel;
using System.Windows.Forms;

using Jaltavia.EditVoicepack.Utilities;

namespace Jaltavia.EditVoicepack.UpdateProcess
{
	public partial class HiddenForm : Form
	{
		private readonly Object lockObject = new Object();

		private int msgIdx = 0;
		private AsyncXmlExchange xmlExchange;
		private volatile bool isCanceled;
		/// <summary>
		/// Written by the worker thread and read by the UI timer, hence volatile; the form closes
		/// only after it turns true.
		/// </summary>
		private volatile bool closeMainWindow = false;
		private DomainModel.ThirdPartyInstaller.InstallerFactory factory;

		public HiddenForm()
		{
			InitializeComponent();
			apiVersionLabel.Text = Settings.ApiVersion.ToString();
			pipeNameLabel.Text = Settings.PipeName;
			fsPathLabel.Text = Settings.FlightSimulatorPath;
		}

		private void HiddenForm_Load(object sender, EventArgs e)
		{
			// In debug mode the window stays visible, showing the pipe, version, path and the
			// message log.
			if (!Settings.IsDebug)
			{
				Visible = false;
				Opacity = 0;
				this.ShowInTaskbar = false;
				this.WindowState = FormWindowState.Minimized;
			}

			// The worker thread does not close the form itself; it sets closeMainWindow, and this
			// timer, ticking on the UI thread every 100 ms, does the close.
			System.Windows.Forms.Timer closeTimer = new System.Windows.Forms.Timer {Interval = 100};
			closeTimer.Tick += TimerTickHandler;
			closeTimer.Start();
			new System.Threading.Thread(OuterWorkerThread) { IsBackground = true, Name = "OuterWorkerThread" }.Start();
		}

		private void TimerTickHandler(Object sender, EventArgs e)
		{
			if (closeMainWindow)
			{
				this.Close();
			}
		}

		private void OuterWorkerThread()
		{
			// Becomes true once the job has finished normally or Close is about to be sent; after
			// that, a lost pipe is expected and not an error.
			bool closeCommandEnqueued = false;
			try
			{
				NamedPipe pipe = new NamedPipe(Settings.PipeName, System.IO.FileMode.Open, System.IO.FileAccess.ReadWrite);
				using (xmlExchange = new AsyncXmlExchange(pipe))
				{
					try
					{
						// Assigned before the handler is attached, so a Cancel that arrives at once
						// reaches the factory.
						factory = new DomainModel.ThirdPartyInstaller.InstallerFactory();

						xmlExchange.XmlReceived += XmlReceivedHandler;

						factory.PropertyChanged += delegate(Object s, PropertyChangedEventArgs e)
							{
								switch (e.PropertyName)
								{
									case "ProgressText":
										SendPropertyChangedXml("ProgressText", factory.ProgressText);
										break;
									case "ProgressPercentage":
										SendPropertyChangedXml("ProgressPercentage", factory.ProgressPercentage.ToString(System.Globalization.CultureInfo.InvariantCulture));
										break;
									case "IsCancelAllowed":
										SendPropertyChangedXml("IsCancelAllowed", factory.IsCancelAllowed ? "true" : "false");
										break;
								}
							};

						// Blocks this thread until the job ends. OperationCanceledException is
						// reported as canceled, and any other exception goes to the peer as an
						// Exception document.
						factory.Run(Settings.ThirdPartyModificationsPathFile, 
							Settings.EditVoicepackPath, Settings.IsRestore);
						closeCommandEnqueued = true;
						SendPropertyChangedXml("IsCanceled", "false");
						SendPropertyChangedXml("ProgressText", "Voicepack update completed.");
					}
					catch (OperationCanceledException)
					{
						SendPropertyChangedXml("IsCanceled", "true");
						SendPropertyChangedXml("ProgressText", "Voicepack update has been canceled");
					}
					catch (Exception exception)
					{
						xmlExchange.SendXmlDocument(BuildExceptionDocument(exception));
					}

					SendPropertyChangedXml("ProgressPercentage", "100");
					SendPropertyChangedXml("IsCompleted", "true");

					// The handler is detached before Close goes out, so a Cancel arriving from
					// here on is no longer acted on.
					xmlExchange.XmlReceived -= XmlReceivedHandler;
					closeCommandEnqueued = true;

					XmlDocument document = new XmlDocument();
					XmlNode node = document.CreateElement("Close");
					document.AppendChild(node);
					xmlExchange.SendXmlDocument(document);

					// Pauses half a second before the using block disposes the exchange, which
					// closes the pipe.
					System.Threading.Thread.Sleep(500);
				}
			}
			catch (System.IO.EndOfStreamException)
			{
				// A broken pipe is ignored only once closing has begun. Before that it is rethrown
				// and, on this background thread, reaches the AppDomain unhandled-exception logger
				// in Program.
				if (!closeCommandEnqueued)
					throw;
			}

			closeMainWindow = true;
		}

		private XmlDocument BuildExceptionDocument(Exception exception)
		{
			XmlDocument document = new XmlDocument();
			XmlNode node = document;

			// Each inner exception is nested inside the element of the one that wrapped it: for A
			// wrapping B, the root Exception holds A's Message and Stacktrace, followed by B's own
			// Exception element.
			for (Exception e = exception; e != null; e = e.InnerException)
			{
				XmlElement exceptionNode = document.CreateElement("Exception");
				node.AppendChild(exceptionNode);
				node = exceptionNode;

				node.AppendChild(document.CreateElement("Message")).InnerText = e.Message;
				XmlNode stacktraceNode = node.AppendChild(document.CreateElement("Stacktrace"));
				stacktraceNode.InnerText = e.StackTrace;

				if (e is DataModel.ScanFlightSimulatorInstallationException)
				{
					stacktraceNode.InnerText += Environment.NewLine + ((DataModel.ScanFlightSimulatorInstallationException)e).Log;
				}
			}

			return document;
		}

		/// <summary>
		/// Runs on the exchange's read callback thread, not the UI thread; any root element other
		/// than Cancel is ignored.
		/// </summary>
		private void XmlReceivedHandler(XmlDocument document)
		{
			if (document.DocumentElement.LocalName == "Cancel")
			{
				bool wasCanceled = false;
				// Testing and setting isCanceled under the lock turns a repeated Cancel into a
				// no-op.
				lock (lockObject)
				{
					if (!isCanceled)
					{
						isCanceled = true;
						wasCanceled = true;
						if (factory != null)
						{
							factory.Cancel();
						}
					}
				}

				if (wasCanceled)
				{
					SendPropertyChangedXml("IsCanceled", "true");
				}
			}
		}

		private delegate void SendPropertyChangedXmlDelegate(String propertyName, String propertyValue);

		private void SendPropertyChangedXml(String propertyName, String propertyValue)
		{
			// Invoke blocks until the UI thread has run the call, so the controls below are
			// touched only on their own thread.
			if (InvokeRequired)
			{
				Invoke(new SendPropertyChangedXmlDelegate(SendPropertyChangedXml), propertyName, propertyValue);
				return;
			}

			if (propertyName == "ProgressPercentage")
			{
				progressBar.Value = int.Parse(propertyValue, System.Globalization.CultureInfo.InvariantCulture);
			}
			else
			{
				msgTextBox.Text = propertyName + ": " + propertyValue + Environment.NewLine + msgTextBox.Text;
			}

			// Numbers the messages 1, 2, 3 and so on across all calling threads.
			int idx = System.Threading.Interlocked.Increment(ref msgIdx);

			XmlDocument document = new XmlDocument();
			XmlElement node = document.CreateElement("PropertyChanged");
			document.AppendChild(node);

			node.SetAttribute("msgidx", idx.ToString(System.Globalization.CultureInfo.InvariantCulture));
			node.SetAttribute("name", propertyName);
			node.InnerText = propertyValue;
			xmlExchange.SendXmlDocument(document);
		}
	}
}
