using System;
using System.Globalization;
using System.IO;

namespace Selnotec.My.IO {
	/// <summary>
	/// Dated temporary folders (root\yyyy\MM\dd) and file clean-up.
	/// </summary>
	public static class IOHelper {
		#region Methodes
		/// <summary>
		/// Creates, if needed, the folder of the date under the root (root\yyyy\MM\dd) and returns its path.
		/// </summary>
		public static string CreateTemporalFolders(string rootPath, DateTime date) {
			string path = Path.Combine(rootPath, date.Year.ToString("D4", CultureInfo.InvariantCulture), date.Month.ToString("D2", CultureInfo.InvariantCulture), date.Day.ToString("D2", CultureInfo.InvariantCulture));
			Directory.CreateDirectory(path);
			return path;
		}

		/// <summary>
		/// Deletes the dated folders under the root that are older than the day before the date; the folders of
		/// that day and later stay. Folders whose name is not a number, and folders that cannot be deleted, stay.
		/// </summary>
		public static void DeleteTemporalFolders(string rootPath, DateTime date) {
			DateTime cutoff = date.AddDays(-1);
			DeleteOlderFolders(rootPath, new int[] { cutoff.Year, cutoff.Month, cutoff.Day }, 0);
		}

		/// <summary>
		/// Deletes the files of the folder last written more than lifeSpan days before the date (UTC). Files that
		/// cannot be deleted stay.
		/// </summary>
		public static void DeleteFiles(string folderPath, DateTime date, int lifeSpan) {
			if (!Directory.Exists(folderPath)) {
				return;
			}
			DateTime limit = date.AddDays(-lifeSpan);
			foreach (FileInfo file in new DirectoryInfo(folderPath).GetFiles()) {
				if (file.LastWriteTimeUtc < limit) {
					try {
						file.Delete();
					} catch (IOException) {
					} catch (UnauthorizedAccessException) {
					}
				}
			}
		}

		/// <summary>
		/// Expresses a number of bytes in the largest unit (bytes, KB, MB, GB; 1 KB = 1024 bytes) in which it is
		/// at least 1.
		/// </summary>
		public static FileSizeInfo FormatFileSize(double sizeInBytes) {
			string[] units = { "Bytes", "KB", "MB", "GB" };
			int unit = 0;
			double size = sizeInBytes;
			while (Math.Abs(size) >= 1024 && unit < units.Length - 1) {
				size /= 1024;
				unit++;
			}
			return new FileSizeInfo(Math.Round(size, 2), units[unit]);
		}

		private static void DeleteOlderFolders(string folderPath, int[] cutoff, int level) {
			if (level >= cutoff.Length || !Directory.Exists(folderPath)) {
				return;
			}
			foreach (DirectoryInfo folder in new DirectoryInfo(folderPath).GetDirectories()) {
				int value;
				if (!int.TryParse(folder.Name, out value)) {
					continue;
				}
				if (value < cutoff[level]) {
					try {
						folder.Delete(true);
					} catch (IOException) {
					} catch (UnauthorizedAccessException) {
					}
				} else if (value == cutoff[level]) {
					DeleteOlderFolders(folder.FullName, cutoff, level + 1);
				}
			}
		}
		#endregion
	}
}
