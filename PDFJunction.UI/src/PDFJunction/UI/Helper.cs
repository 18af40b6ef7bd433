/*
 * Resolves the install folder from a registry value under HKEY_LOCAL_MACHINE and builds fixed
 * subfolder and executable paths from it, creating the live folders when they are missing. Each
 * path getter calls GetInstallationPath again, so the registry is read on every call, and a
 * missing key or value makes the getters throw inside Path.Combine. The remaining members are
 * standalone file utilities: lenient parsing, backing up and deleting files with retries, renaming
 * from a template, and mapping drive-letter paths to UNC roots through WMI Win32_LogicalDisk
 * queries.
 */
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.IO;
using System.Management;
using System.Threading;

namespace PDFJunction.UI
{
	public static class Helper
	{
		public static string GetInstallationPath()
		{
			const string instPathRegField = "SOFTWARE\\Welsavex\\Searchlight";
			// The key is opened with write access; if it does not exist the method returns null
			// without logging anything.
			RegistryKey key = Registry.LocalMachine.OpenSubKey(instPathRegField, true);
			if (key == null) return null;
			string strTest;
			try
			{
				// If the Path value is absent, GetValue returns null and ToString throws, so the
				// failure is written to the Windows event log and the method falls through to
				// return null.
				strTest = key.GetValue("Path").ToString();
				return strTest;
			}
			catch (Exception x)
			{
				EventLog.WriteEntry("Welsavex Searchlight",
						"Could not get installation path: " +
						x.Message + " " + x.StackTrace);
			}
			finally
			{
				key.Close();
			}
			return null;
		}
		// This method is to read the audit path from the registry
		public static string GetAuditPath()
		{
			string instPath = GetInstallationPath();
			// When GetInstallationPath returns null, Path.Combine throws ArgumentNullException
			// here; the same holds for every path getter below.
			string auditPath = Path.Combine(instPath, @"live\audit");
			CheckDirectoryExists(auditPath);
			return auditPath;
		}
		// This method is to read the run path from the registry
		public static string GetRunPath()
		{
			string instPath = GetInstallationPath();
			string runPath = Path.Combine(instPath, @"live\ocr");
			CheckDirectoryExists(runPath);
			return runPath;
		}
		public static string PDFJunction
		{
			get
			{
				string instPath = GetInstallationPath();
				return Path.Combine(instPath, @"tj\bin\PDFJunction.exe");
			}
		}
		public static string ExtendedOCR
		{
			get
			{
				string instPath = GetInstallationPath();
				return Path.Combine(instPath, @"extendedocr\extendedocr.exe");
			}
		}

		public static string TempPath
		{
			get
			{
				string instPath = GetInstallationPath();
				return Path.Combine(instPath, @"temp\ocr");
			}
		}

		// This method is to read the stats folder path from the registry
		public static string GetStatsPath()
		{
			string instPath = GetInstallationPath();
			string statsPath = Path.Combine(instPath, @"live\stats");
			CheckDirectoryExists(statsPath);
			return statsPath;
		}
		// This method is to read the log folder path from the registry
		public static string GetLogPath()
		{
			string instPath = GetInstallationPath();
			string statsPath = Path.Combine(instPath, @"live\log");
			CheckDirectoryExists(statsPath);
			return statsPath;
		}

		/// <summary>
		/// Returns 0 for null, empty or unparsable input, because TryParse leaves result at 0 on
		/// failure.
		/// </summary>
		public static int ToInt(string value)
		{
			int result = 0;
			if (!String.IsNullOrEmpty(value)) int.TryParse(value, out result);
			return result;
		}

		/// <summary>
		/// Returns default(DateTime), i.e. DateTime.MinValue, for null, empty or unparsable input.
		/// </summary>
		public static DateTime ToDateTime(string value)
		{
			DateTime result = new DateTime();
			if (!String.IsNullOrEmpty(value)) DateTime.TryParse(value, out result);
			return result;
		}

		/// <summary>
		/// If the file exists, copy it to a timestamped name and delete the original
		/// </summary>
		public static void CheckFile(string filepath)
		{
			string directory = Path.GetDirectoryName(filepath);
			CheckDirectoryExists(directory);
			if (File.Exists(filepath))
			{
				string filename = Path.GetFileNameWithoutExtension(filepath);
				string extension = Path.GetExtension(filepath);
				// For C:\logs\run.txt the copy is C:\logs\run_<yyyy-MM-dd HH-mm-ss>.txt; two calls
				// in the same second produce the same name, and File.Copy without overwrite then
				// throws IOException.
				string filepathnew = Path.Combine(directory, String.Format("{0}_{1}{2}", filename, DateTime.Now.ToString("yyyy-MM-dd HH-mm-ss"), extension));

				File.Copy(filepath, filepathnew);
				// The message from TryDelete is discarded, so a failed delete leaves both the
				// original and the copy in place.
				TryDelete(filepath);
			}
		}
		/// <summary>
		/// Check if directory exists otherwise create new folder
		/// </summary>
		public static void CheckDirectoryExists(string directory)
		{
			if (!Directory.Exists(directory))
			{
				Directory.CreateDirectory(directory);
			}
		}
		/// <summary>
		/// Prevent multiple access error when deleting file or directory
		/// </summary>
		public static string TryDelete(string path)
		{
			string sMessage = "";
			// There are up to six attempts, and each of the first five failures waits 2000 ms
			// before retrying. A locked path can therefore block for about ten seconds before the
			// error text is returned.
			for (int i = 0; i < 6; i++)
			{
				try
				{
					if (File.Exists(path))
						File.Delete(path);
					else
						if (Directory.Exists(path))
							Directory.Delete(path, true);
					sMessage = path + " deleted successfully";
				}
				catch (Exception x)
				{
					if (i < 5)
					{
						Thread.Sleep(2000);
						continue;
					}
					sMessage = string.Format("Could not delete {0} because of the following error:{1}{2}{3}{4}"
						, path, Environment.NewLine, x.Message, Environment.NewLine, x.StackTrace);
					break;
				}
				break;
			}
			return sMessage;
		}

		public static string Rename(string oldName, string template)
		{
			string[] nameParts = oldName.Split('.');
			string fname = string.Empty;
			string ext = string.Empty;
			DateTime t = DateTime.Now;
			// The timestamp is 14 date-time digits plus three millisecond digits; for example, 47
			// ms yields 0, 4 and 7, which appends "047".
			string timestamp = string.Format("{0}{1}{2}{3}"
				, t.ToString("yyyyMMddHHmmss")
				, t.Millisecond / 100
				, (t.Millisecond % 100) / 10
				, (t.Millisecond % 100) % 10
			  );

			// The last dot-separated part becomes the extension and the rest is rejoined with
			// dots: report.v2.pdf gives fname report.v2 and ext pdf, while a name with no dot
			// keeps the whole name and an empty ext.
			if (nameParts.Length > 1)
			{
				fname = "";
				for (int i = 0; i < nameParts.Length; i++)
				{
					if (i < (nameParts.Length - 1))
					{
						if (i > 0)
							fname += "." + nameParts[i];
						else
							fname += nameParts[i];
					}
				}
				ext = nameParts[nameParts.Length - 1];
			}
			else
			{
				fname = oldName;
				ext = "";
			}
			// With the template %FILENAME%_%TIMESTAMP%.%EXT%, report.v2.pdf becomes report.v2_<17
			// digits>.pdf; any text outside the placeholders is kept as written.
			string newName = template;
			if (template.IndexOf("%FILENAME%") > -1)
			{
				newName = newName.Replace("%FILENAME%", fname);
			}
			if (template.IndexOf("%TIMESTAMP%") > -1)
			{
				newName = newName.Replace("%TIMESTAMP%", timestamp);
			}
			if (template.IndexOf("%EXT%") > -1)
			{
				newName = newName.Replace("%EXT%", ext);
			}
			return newName;
		}

		public static string ResolveToUNC(string path)
		{
			// If null or empty, return the original string.
			if (string.IsNullOrEmpty(path))
				return path;
			if (path.StartsWith(@"\\"))
				return path;
			// A local drive yields a root such as C:\, so the path comes back unchanged. For Z:
			// mapped to \\srv\share, Z:\docs\a.pdf becomes \\srv\share\docs\a.pdf, and Replace
			// acts on every occurrence of Z: in the path.
			var pathRoot = ResolveToRootUNC(path);
			if (path.StartsWith(pathRoot))
				return path;
			else
				return path.Replace(GetDriveLetter(path), pathRoot);
		}
		public static string ResolveToRootUNC(string path)
		{
			ManagementObject driveInfo = new ManagementObject();

			if (path.StartsWith(@"\\"))
			{
				// Given path is a UNC path already
				return Directory.GetDirectoryRoot(path);
			}

			string driveLetter = GetDriveLetter(path);

			driveInfo.Path = new ManagementPath(
							 string.Format("Win32_LogicalDisk='{0}'", driveLetter));

			// The object is bound to the Win32_LogicalDisk instance keyed by the drive letter such
			// as C:; for a mapped drive, ProviderName holds the share's UNC path.
			uint driveType = Convert.ToUInt32(driveInfo["DriveType"]);
			string networkRoot = Convert.ToString(driveInfo["ProviderName"]);

			driveInfo = null;

			// If DriveType isn't 4 (DRIVE_REMOTE),
			// then this drive isn't a network mapping.
			if (driveType == 4)
			{
				return networkRoot;
			}
			else
			{
				return driveLetter + System.IO.Path.DirectorySeparatorChar;
			}
		}
		/// <summary>
		/// Uses the same WMI lookup as ResolveToRootUNC but only reports whether the drive type is
		/// 4; a UNC path counts as network without any query.
		/// </summary>
		public static bool isNetworkDrive(string path)
		{
			ManagementObject driveInfo = new ManagementObject();

			if (path.StartsWith(@"\\"))
			{
				return true;
			}
			string driveLetter = GetDriveLetter(path);

			driveInfo.Path = new ManagementPath(string.Format("Win32_LogicalDisk='{0}'", driveLetter));

			uint driveType = Convert.ToUInt32(driveInfo["DriveType"]);

			driveInfo = null;

			return (driveType == 4);
		}
		public static string GetDriveLetter(string path)
		{
			if (path.StartsWith(@"\\"))
			{
				throw new System.ArgumentException("A UNC path was passed to GetDriveLetter()");
			}

			// GetDirectoryRoot of C:\data\x.pdf is C:\, and removing the separator leaves C:, the
			// key form that Win32_LogicalDisk expects.
			return System.IO.Directory.GetDirectoryRoot(path).Replace(System.IO.Path.DirectorySeparatorChar.ToString(), "");
		}
	}
}
