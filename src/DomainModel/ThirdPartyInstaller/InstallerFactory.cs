using System;
using System.IO;
using System.Text;
using System.ComponentModel;
using System.Collections.Generic;

using Jaltavia.EditVoicepack.DataModel;
using Jaltavia.EditVoicepack.DomainModel.TroubleShoot;

namespace Jaltavia.EditVoicepack.DomainModel.ThirdPartyInstaller
{
	/// <summary>
	/// Installs third-party modifications into the voicepack folder, keeping the files they
	/// replace in ThirdPartyBackup, or restores the voicepack from that backup.
	/// </summary>
	public class InstallerFactory : INotifyPropertyChanged
	{
		private const String BackupFolderName = "ThirdPartyBackup";

		private String progressText;
		private Int32 progressPercentage;
		private Boolean isCancelAllowed;
		private volatile bool isCanceled;

		public event PropertyChangedEventHandler PropertyChanged;

		public String ProgressText
		{
			get
			{
				return progressText;
			}
			private set
			{
				if (progressText != value)
				{
					progressText = value;
					OnPropertyChanged("ProgressText");
				}
			}
		}

		public Int32 ProgressPercentage
		{
			get
			{
				return progressPercentage;
			}
			private set
			{
				if (progressPercentage != value)
				{
					progressPercentage = value;
					OnPropertyChanged("ProgressPercentage");
				}
			}
		}

		public Boolean IsCancelAllowed
		{
			get
			{
				return isCancelAllowed;
			}
			private set
			{
				if (isCancelAllowed != value)
				{
					isCancelAllowed = value;
					OnPropertyChanged("IsCancelAllowed");
				}
			}
		}

		/// <summary>
		/// Called from another thread; Run stops with OperationCanceledException before its next
		/// file.
		/// </summary>
		public void Cancel()
		{
			isCanceled = true;
		}

		/// <summary>
		/// Each line of the modifications path file that is not blank names a modification
		/// folder, laid out as its files are to stand under editVoicepackPath. All folders are
		/// scanned before any file is touched.
		/// </summary>
		public void Run(String thirdPartyModificationsPathFile, String editVoicepackPath, Boolean isRestore)
		{
			StringBuilder log = new StringBuilder();
			List<String> missingFolders = new List<String>();
			// Each file as its full path and its path relative to its modification folder.
			List<KeyValuePair<String, String>> files = new List<KeyValuePair<String, String>>();

			foreach (String line in File.ReadAllLines(thirdPartyModificationsPathFile))
			{
				String folder = line.Trim();
				if (folder.Length == 0)
				{
					continue;
				}

				if (!Directory.Exists(folder))
				{
					log.AppendLine("Missing: " + folder);
					missingFolders.Add(folder);
					continue;
				}

				String[] folderFiles = Directory.GetFiles(folder, "*", SearchOption.AllDirectories);
				log.AppendLine("Found: " + folder + " (" + folderFiles.Length + " files)");
				Int32 prefixLength = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar).Length + 1;
				foreach (String file in folderFiles)
				{
					files.Add(new KeyValuePair<String, String>(file, Path.GetFullPath(file).Substring(prefixLength)));
				}
			}

			if (missingFolders.Count > 0)
			{
				throw new ScanFlightSimulatorInstallationException("Third-party modification folder not found: "
					+ String.Join(", ", missingFolders.ToArray()), log.ToString());
			}

			try
			{
				IsCancelAllowed = true;
				for (Int32 i = 0; i < files.Count; i++)
				{
					if (isCanceled)
					{
						throw new OperationCanceledException();
					}

					String relativePath = files[i].Value;
					String voicepackFile = Path.Combine(editVoicepackPath, relativePath);
					String backupFile = Path.Combine(Path.Combine(editVoicepackPath, BackupFolderName), relativePath);
					if (isRestore)
					{
						ProgressText = "Restoring " + relativePath;
						if (File.Exists(backupFile))
						{
							SystemAccess.CopyFile(backupFile, voicepackFile);
							SystemAccess.DeleteFile(backupFile);
						}
						else
						{
							// Without a backup the modification added the file, and it goes.
							SystemAccess.DeleteFile(voicepackFile);
						}
					}
					else
					{
						ProgressText = "Installing " + relativePath;
						// An existing backup holds the original from an earlier install and stays.
						if (File.Exists(voicepackFile) && !File.Exists(backupFile))
						{
							SystemAccess.CopyFile(voicepackFile, backupFile);
						}

						SystemAccess.CopyFile(files[i].Key, voicepackFile);
					}

					ProgressPercentage = (i + 1) * 100 / files.Count;
				}
			}
			finally
			{
				IsCancelAllowed = false;
			}
		}

		private void OnPropertyChanged(String propertyName)
		{
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null)
			{
				handler(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
}
