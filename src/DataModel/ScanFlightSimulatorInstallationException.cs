using System;

namespace Jaltavia.EditVoicepack.DataModel
{
	/// <summary>
	/// Thrown when a scan of the installation fails; Log holds what the scan had logged.
	/// </summary>
	public class ScanFlightSimulatorInstallationException : Exception
	{
		public ScanFlightSimulatorInstallationException(String message, String log)
			: base(message)
		{
			Log = log;
		}

		public String Log
		{
			get;
			private set;
		}
	}
}
