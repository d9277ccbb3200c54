/*
 * Holds process-wide values that DecodeArguments fills from the command line and HiddenForm and
 * Program read.
 */
using System;
using System.Collections.Generic;

namespace Jaltavia.EditVoicepack.UpdateProcess
{
	internal static class Settings
	{
		/// <summary>
		/// Sets the starting values. IsRestore and IsEditVoicepack, which are not set here, start
		/// as false; LinkedFlightSimulators and the two path strings start as null.
		/// </summary>
		static Settings()
		{
			IsDebug = false;
			FlightSimulatorPath = "";
			ApiVersion = new Version();
			PipeName = "";
			// Stays -1 unless an acceleration argument is given.
			Acceleration = -1;
			UpdateAirlinesCfg = false;
		}

		public static bool IsDebug
		{
			get;
			set;
		}

		public static String FlightSimulatorPath
		{
			get;
			set;
		}

		public static Version ApiVersion
		{
			get;
			set;
		}

		public static String PipeName
		{
			get;
			set;
		}
		
		public static Int32 Acceleration
		{
			get;
			set;
		}

		public static Boolean UpdateAirlinesCfg
		{
			get;
			set;
		}

		public static Boolean IsRestore
		{
			get;
			set;
		}

		public static List<String> LinkedFlightSimulators
		{
			get;
			set;
		}

		public static Boolean IsEditVoicepack
		{
			get;
			set;
		}

		public static String ThirdPartyModificationsPathFile
		{
			get;
			set;
		}

		public static String EditVoicepackPath
		{
			get;
			set;
		}
	}
}
