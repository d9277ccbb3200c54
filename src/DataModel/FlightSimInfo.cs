using System;
using System.IO;

using Jaltavia.EditVoicepack.DomainModel.TroubleShoot;

namespace Jaltavia.EditVoicepack.DataModel
{
	/// <summary>
	/// A flight simulator installation, known by its folder.
	/// </summary>
	public class FlightSimInfo
	{
		private readonly String flightSimulatorPath;

		public FlightSimInfo(String flightSimulatorPath)
		{
			this.flightSimulatorPath = flightSimulatorPath;
		}

		/// <summary>
		/// True when this process may not create a file in the installation folder or, with
		/// updateAirlinesCfg, may not write an existing airlines.cfg there; failures other than a
		/// denied access propagate.
		/// </summary>
		public bool IsProcessElevationRequired(bool updateAirlinesCfg)
		{
			if (!SystemAccess.CanCreateFile(flightSimulatorPath))
			{
				return true;
			}

			String airlinesCfgPath = Path.Combine(flightSimulatorPath, "airlines.cfg");
			return updateAirlinesCfg && File.Exists(airlinesCfgPath) && !SystemAccess.CanOpenForWriting(airlinesCfgPath);
		}
	}
}
