/*
 * Exposes two static calls to outside callers: one asks a FlightSimInfo built from the simulator
 * path whether process elevation is needed, and the other sets the shared troubleshooting folder.
 */
using System;

using Jaltavia.EditVoicepack.DomainModel.ThirdPartyInstaller;
using Jaltavia.EditVoicepack.DomainModel.TroubleShoot;
using Jaltavia.EditVoicepack.DataModel;

namespace Jaltavia.EditVoicepack.UpdateProcess
{
	public static class ApiEntryPoint
	{
		public static bool IsProcessElevationRequired(String flightSimulatorPath, bool updateAirlinesCfg)
		{
			return new FlightSimInfo(flightSimulatorPath).IsProcessElevationRequired(updateAirlinesCfg);
		}

		public static void SetTroubleshootFolder(String path)
		{
			SystemAccess.TroubleShootFolder = path;
		}
	}
}
