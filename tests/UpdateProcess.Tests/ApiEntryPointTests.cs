/*
 * Checks the elevation query on a temporary installation folder, with SystemAccess logging into
 * that same folder.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace Jaltavia.EditVoicepack.UpdateProcess.Tests
{
	public class ApiEntryPointTests
	{
		[Fact]
		public void WritableInstallationNeedsNoElevationAndTheChecksAreLogged()
		{
			String folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "evptest" + Guid.NewGuid().ToString("N"))).FullName;
			String airlinesCfg = Path.Combine(folder, "airlines.cfg");
			File.WriteAllText(airlinesCfg, "");
			ApiEntryPoint.SetTroubleshootFolder(folder);

			Assert.False(ApiEntryPoint.IsProcessElevationRequired(folder, false));
			Assert.False(ApiEntryPoint.IsProcessElevationRequired(folder, true));

			String[] log = File.ReadAllLines(Path.Combine(folder, "SystemAccess.log"));
			// Each call logs one write check whose temporary file lies in the folder; the single
			// CanOpenForWriting line shows only the updateAirlinesCfg call tests airlines.cfg.
			Assert.Equal(2, log.Count(line => line.Contains("\tCanCreateFile\t" + folder) && line.EndsWith("\tOK")));
			Assert.Single(log, line => line.EndsWith("\tCanOpenForWriting\t" + airlinesCfg + "\tOK"));
			// Nothing else is left, so each write-check file was deleted again.
			Assert.Equal(new[] {"airlines.cfg", "SystemAccess.log"}, Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(name => name));
		}

		[Fact]
		public void MissingInstallationFolderPropagates()
		{
			// CanCreateFile catches only denied access, so the missing folder's exception reaches
			// the caller.
			Assert.Throws<DirectoryNotFoundException>(() => ApiEntryPoint.IsProcessElevationRequired(Path.Combine(Path.GetTempPath(), "evptest" + Guid.NewGuid().ToString("N")), false));
		}
	}
}
