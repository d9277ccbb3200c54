using System;
using System.IO;
using System.Globalization;

namespace Jaltavia.EditVoicepack.DomainModel.TroubleShoot
{
	/// <summary>
	/// The file operations of the helper and its API; while TroubleShootFolder is set, each
	/// appends one line with the operation, its path(s) and its outcome to SystemAccess.log in
	/// that folder.
	/// </summary>
	public static class SystemAccess
	{
		public static String TroubleShootFolder
		{
			get;
			set;
		}

		/// <summary>
		/// Creates a file in the folder and removes it again; false when access is denied. Other
		/// failures, such as a folder that does not exist, propagate.
		/// </summary>
		public static bool CanCreateFile(String folderPath)
		{
			String path = Path.Combine(folderPath, "WriteCheck" + Guid.NewGuid().ToString("N") + ".tmp");
			return Check("CanCreateFile", path, delegate
				{
					File.Create(path).Dispose();
					File.Delete(path);
				});
		}

		/// <summary>
		/// Opens an existing file for writing and closes it unchanged; false when access is denied.
		/// </summary>
		public static bool CanOpenForWriting(String filePath)
		{
			return Check("CanOpenForWriting", filePath, delegate
				{
					new FileStream(filePath, FileMode.Open, FileAccess.Write).Dispose();
				});
		}

		/// <summary>
		/// Copies a file over any file at the destination, creating the destination's folders.
		/// </summary>
		public static void CopyFile(String sourcePath, String destinationPath)
		{
			Run("CopyFile", sourcePath + " -> " + destinationPath, delegate
				{
					Directory.CreateDirectory(Path.GetDirectoryName(destinationPath));
					File.Copy(sourcePath, destinationPath, true);
				});
		}

		public static void DeleteFile(String path)
		{
			Run("DeleteFile", path, delegate
				{
					File.Delete(path);
				});
		}

		private static bool Check(String operation, String paths, Action action)
		{
			try
			{
				Run(operation, paths, action);
				return true;
			}
			catch (UnauthorizedAccessException)
			{
				return false;
			}
		}

		/// <summary>
		/// Runs the operation and logs it as OK or with the exception it failed with, which is
		/// rethrown.
		/// </summary>
		private static void Run(String operation, String paths, Action action)
		{
			try
			{
				action();
				Log(operation, paths, "OK");
			}
			catch (Exception exception)
			{
				Log(operation, paths, exception.GetType().Name + ": " + exception.Message);
				throw;
			}
		}

		private static void Log(String operation, String paths, String outcome)
		{
			String folder = TroubleShootFolder;
			if (!String.IsNullOrEmpty(folder))
			{
				File.AppendAllText(Path.Combine(folder, "SystemAccess.log"), String.Format(CultureInfo.InvariantCulture,
					"{0:yyyy-MM-dd HH:mm:ss}\t{1}\t{2}\t{3}{4}", DateTime.UtcNow, operation, paths, outcome, Environment.NewLine));
			}
		}
	}
}
