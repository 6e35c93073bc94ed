/*
 * Builds date-based folder trees (year, zero-padded month, zero-padded day) under a root and
 * prunes such trees by date. Roots starting with "/" are treated as virtual and mapped through the
 * server before disk access; other roots are used as physical paths. The public DeleteOldFiles
 * overloads compute a cutoff and pass it to a private walker that descends one date level per
 * call.
 */
using System;
using System.IO;
using System.Web;
namespace Selnotec.Workflow.Applications.XmlTrans
{
	public class Helper
	{
		public static string CreateApplicationFilePath(string applicationDataPath, DateTime dateNow)
		{
			string text = null;
			// For month 4, day 3 this yields root\yyyy\04\03; the root is used as given, so a
			// trailing separator on it would be doubled.
			text = applicationDataPath + string.Format("\\{0}\\{1}\\{2}", dateNow.Year.ToString("0000"), dateNow.Month.ToString("00"), dateNow.Day.ToString("00"));
			if (!Directory.Exists(text))
			{
				Directory.CreateDirectory(text);
			}
			return text;
		}

		public static string BuildPathFromCurrentDate(HttpServerUtility server, string rootPath, string[] additionalSubFolders, bool returnRelativePath, bool createPath)
		{
			int num = 0;
			string text = null;
			string path = null;
			string separator = null;
			DateTime universalTime = DateTime.Now.ToUniversalTime();
			text = rootPath;
			// text keeps the caller's form with the matching separator and is returned when
			// returnRelativePath is set; path is the physical form that gets created.
			path = (rootPath.StartsWith("/") ? server.MapPath(rootPath) : rootPath);
			separator = (rootPath.StartsWith("/") ? "/" : "\\");
			text = text + separator + universalTime.Year;
			path = path + "\\" + universalTime.Year;
			text = text + separator + ((universalTime.Month < 10) ? "0" : "") + universalTime.Month;
			// Padding is done by hand: month 3 becomes \03, month 11 stays \11.
			path = path + ((universalTime.Month < 10) ? "\\0" : "\\") + universalTime.Month;
			text = text + separator + ((universalTime.Day < 10) ? "0" : "") + universalTime.Day;
			path = path + ((universalTime.Day < 10) ? "\\0" : "\\") + universalTime.Day;
			if (additionalSubFolders != null)
			{
				num = 0;
				while (num < additionalSubFolders.Length)
				{
					text = text + separator + additionalSubFolders[num];
					path = path + "\\" + additionalSubFolders[num];
					num++;
				}
			}
			if (createPath)
			{
				Directory.CreateDirectory(path);
			}
			if (returnRelativePath)
			{
				return text;
			}
			return path;
		}

		public static void DeleteFile(HttpServerUtility server, string filePath)
		{
			string path = null;
			path = (filePath.StartsWith("/") ? server.MapPath(filePath) : filePath);
			if (File.Exists(path))
			{
				try
				{
					File.Delete(path);
				}
				catch
				{
				}
			}
		}

		public static void DeleteOldFiles(HttpServerUtility server, string rootPath, DateTime date)
		{
			string path = (rootPath.StartsWith("/") ? server.MapPath(rootPath) : rootPath);
			// The cutoff is the day before date, so folders for that day and for date itself
			// survive.
			DateTime dateTime = date.AddDays(-1.0);
			DeleteOldFiles(path, new int[3]
			{
				dateTime.Year,
				dateTime.Month,
				dateTime.Day
			}, 3);
		}

		public static void DeleteOldFiles(string rootPath, DateTime date)
		{
			DateTime dateTime = date.AddDays(-1.0);
			DeleteOldFiles(rootPath, new int[3]
			{
				dateTime.Year,
				dateTime.Month,
				dateTime.Day
			}, 3);
		}

		private static void DeleteOldFiles(string rootPath, int[] toDateComponents, int dateComponentLevel)
		{
			int num = 0;
			int result = 0;
			int num2 = 0;
			DirectoryInfo[] array = null;
			// Level 3 compares year folders, 2 months, 1 days; at 0 the walk stops, so files
			// inside kept day folders are untouched.
			if (dateComponentLevel == 0 || !Directory.Exists(rootPath))
			{
				return;
			}
			num2 = toDateComponents[toDateComponents.Length - dateComponentLevel];
			DirectoryInfo directoryInfo = new DirectoryInfo(rootPath);
			array = directoryInfo.GetDirectories();
			for (num = 0; num < array.Length; num++)
			{
				// Names are compared as integers, so "03" matches month 3; non-numeric folders are
				// left alone.
				if (!int.TryParse(array[num].Name, out result))
				{
					continue;
				}
				// With a day cutoff of 14, day folders 1 to 13 are removed with their contents,
				// while 14 and later stay; deletion errors are ignored.
				if (result < num2)
				{
					try
					{
						array[num].Delete(recursive: true);
					}
					catch
					{
					}
				}
				else if (result == num2)
				{
					DeleteOldFiles(rootPath + "\\" + array[num].Name, toDateComponents, dateComponentLevel - 1);
				}
			}
		}
	}
}
