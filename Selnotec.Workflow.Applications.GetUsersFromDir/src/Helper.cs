using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Text;
using System.Web;
using System.Text.RegularExpressions;

namespace Selnotec.Workflow.Applications.GetUsersFromDir
{
  /// <summary>
  /// A helper class.
  /// It includes general procedures, serialization, etc.
  /// </summary>
  public class Helper
  {
    #region " Public methods "

    /// <summary>
    /// Helper static function to help HttpSessionState.GetStringOrEmpty() function to convert a string xs:date into a double number.
    /// </summary>
    /// <param name="numericValue">The string xs:double to convert.</param>
    /// <returns>Returns the double value corresponding to the string xs:double inserted in the parameter.</returns>
    public static double HelperCXsNumeric(string numericValue)
    {
      if (string.IsNullOrEmpty(numericValue))
      {
        return 0;
      }
      return Convert.ToDouble(numericValue.Replace(".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator));
    }

    /// <summary>
    /// Helper static function to help HttpSessionState.GetStringOrEmpty() function to convert a date into a xs:date Z string.
    /// </summary>
    /// <param name="dateValue">The date to convert.</param>
    /// <param name="offset">The offset to add to the date to match the xs:dateZ format.</param>
    /// <returns>Returns the XsDate Z string value corresponding to the parameter date.</returns>
    public static string HelperFormatXsDateTimeZ(DateTime dateValue, string offset)
    {
      string s = null;

      s = dateValue.ToString("yyyy-MM-ddTHH:mm:ss" + offset);
      return s;
    }

    /// <summary>
    /// Builds the folder path if necessary.
    /// </summary>
    /// <param name="server">The HTTP server.</param>
    /// <param name="folderPath">The path (absolute or not) to build.</param>
    public static void BuildPath(HttpServerUtility server, string folderPath)
    {
      int i = 0;
      string s = null;
      string sPathBuilder = null;
      ArrayList arrSplitPath = null;

      if (folderPath.StartsWith("/"))
      {
        s = server.MapPath(folderPath);
      }
      else
      {
        s = folderPath;
      }

      s = s.Replace('/', '\\');

      if (new DirectoryInfo(s).Exists)
      {
        return;
      }

      arrSplitPath = new ArrayList(s.Split('\\'));
      if ((arrSplitPath.Count > 1) && Convert.ToString(arrSplitPath[0]) == "" && Convert.ToString(arrSplitPath[1]) == "")
      {
        sPathBuilder = @"\\";
      }

      if (arrSplitPath.Count > 3 && Convert.ToString(arrSplitPath[3]).EndsWith(":"))
      {
        sPathBuilder += arrSplitPath[2] + @"\" + arrSplitPath[3] + @"\";
        i = 4;
      }
      else if (arrSplitPath.Count > 2)
      {
        sPathBuilder += arrSplitPath[2] + @"\";
        i = 3;
      }

      if (arrSplitPath.Count > 0 && Convert.ToString(arrSplitPath[0]).Contains(":"))
      {
        sPathBuilder = arrSplitPath[0] + @"\";
        i = 1;
      }

      s = sPathBuilder;
      for (int j = i; j < arrSplitPath.Count; j++)
      {
        s += arrSplitPath[j] + @"\";
        if (!new DirectoryInfo(s).Exists)
        {
          Directory.CreateDirectory(s);
        }
      }
    }

    /// <summary>
    /// Builds the path from current date.
    /// </summary>
    /// <param name="server">The HTTP server.</param>
    /// <param name="rootPath">The root path (add "/" at the beginning of the path to use relative path).</param>
    /// <param name="additionalSubFolders">The sub folders below path based on current date.</param>
    /// <param name="returnRelativePath">Checks if the path to return is relative (add to rootPath).</param>
    /// <param name="createPath">Checks if the path to return is created if it does not exist.</param>
    /// <returns>The string representing the path.</returns>
    public static string BuildPathFromCurrentDate(HttpServerUtility server, string rootPath, string[] additionalSubFolders, bool returnRelativePath, bool createPath)
    {
      int iSubFolders = 0;
      string sRelativePath = null;
      string sAbsolutePath = null;
      string sDel = null;
      DateTime dtCurrentDate = DateTime.Now.ToUniversalTime();

      sRelativePath = rootPath;
      sAbsolutePath = rootPath.StartsWith("/") ? server.MapPath(rootPath) : rootPath;
      sDel = rootPath.StartsWith("/") ? "/" : @"\";

      sRelativePath += sDel + dtCurrentDate.Year;
      sAbsolutePath += @"\" + dtCurrentDate.Year;

      sRelativePath += sDel + (dtCurrentDate.Month < 10 ? "0" : "") + dtCurrentDate.Month;
      sAbsolutePath += (dtCurrentDate.Month < 10 ? @"\0" : @"\") + dtCurrentDate.Month;

      sRelativePath += sDel + (dtCurrentDate.Day < 10 ? "0" : "") + dtCurrentDate.Day;
      sAbsolutePath += (dtCurrentDate.Day < 10 ? @"\0" : @"\") + dtCurrentDate.Day;
      
      if (additionalSubFolders != null)
      {
        for (iSubFolders = 0; iSubFolders < additionalSubFolders.Length; iSubFolders++)
        {
          sRelativePath += sDel + additionalSubFolders[iSubFolders];
          sAbsolutePath += @"\" + additionalSubFolders[iSubFolders];
        }
      }

      if (createPath)
      {
        Directory.CreateDirectory(sAbsolutePath);
      }

      if (returnRelativePath)
      {
        return sRelativePath;
      }
      return sAbsolutePath;
    }

    /// <summary>
    /// Creates an empty file on path defined by parameters path and file name.
    /// </summary>
    /// <param name="server">The HTTP server.</param>
    /// <param name="rootPath">The root path of the destination file.</param>
    /// <param name="fileName">The name of the destination file.</param>
    /// <param name="overwrite">Checks if there is an existing file it should be overwritten.</param>
    public static void CreateEmptyFile(HttpServerUtility server, string rootPath, string fileName, bool overwrite)
    {
      string sFilePath = null;

      sFilePath = rootPath.StartsWith("/") ? server.MapPath(rootPath) : rootPath;
      sFilePath += sFilePath.EndsWith(@"\") ? "" : @"\";

      Helper.CreateEmptyFile(server, sFilePath + fileName, overwrite);
    }

    /// <summary>
    /// Creates an empty file on path defined by parameter filePath.
    /// </summary>
    /// <param name="server">The HTTP server.</param>
    /// <param name="filePath">The path of the destination file.</param>
    /// <param name="overwrite">Checks if there is an existing file it should be overwritten.</param>
    public static void CreateEmptyFile(HttpServerUtility server, string filePath, bool overwrite)
    {
      string path = null;

      path = filePath.StartsWith("/") ? server.MapPath(filePath) : filePath;

      if (overwrite)
      {
        DeleteFile(server, path);
      }

      if (!File.Exists(path))
      {
        try
        {
          File.CreateText(path).Close();
        }
        catch
        { }
      }

    }

    /// <summary>
    /// Deletes a file.
    /// </summary>
    /// <param name="server">The HTTP server.</param>
    /// <param name="filePath">The path of the file to delete.</param>
    public static void DeleteFile(HttpServerUtility server, string filePath)
    {
      string path = null;

      path = filePath.StartsWith("/") ? server.MapPath(filePath) : filePath;

      if (File.Exists(path))
      {
        try
        {
          File.Delete(path);
        }
        catch
        { }
      }

    }

    /// <summary>
    /// Deletes old files (two days ago before date parameter).
    /// Files are stored folders of like this : rootPath/year/month/day.
    /// </summary>
    /// <param name="server">The HTTP server.</param>
    /// <param name="rootPath">The root path (add "/" at the beginning of the path to use relative path).</param>
    /// <param name="date">The date of beginning.</param>
    public static void DeleteOldFiles(HttpServerUtility server, string rootPath, DateTime date)
    {
      string absoluteRootPath = rootPath.StartsWith("/") ? server.MapPath(rootPath) : rootPath;
      DateTime canceledDate = date.AddDays(-1);

      deleteOldFilesFolderNumeric(absoluteRootPath, new int[] { canceledDate.Year, canceledDate.Month, canceledDate.Day }, 3);
    }

    /// <summary>
    /// Deletes old files (in folders containing numeric only info - folder like 2007, 12 or 09).
    /// Warning: folders with numeric info less than path must not contains subfolders.
    /// </summary>
    /// <param name="sourcePath">The source path.</param>
    /// <param name="dates">The array containing the start with dates
    ///   (first item contains year, second item contains month, third item contains day).</param>
    /// <param name="depth">The number of levels to go down before deleting files.</param>
    private static void deleteOldFilesFolderNumeric(string sourcePath, int[] dates, int depth)
    {
      int i = 0;
      int iTimeFolderNameValue = 0;
      int iCanceledTimeFolderValue = 0;
      DirectoryInfo[] folders = null;

      if (depth == 0 || !Directory.Exists(sourcePath))
      {
        return;
      }

      iCanceledTimeFolderValue = dates[dates.Length - depth];

      DirectoryInfo di = new DirectoryInfo(sourcePath);
      folders = di.GetDirectories();
      for (i = 0; i < folders.Length; i++)
      {
        if (int.TryParse(folders[i].Name, out iTimeFolderNameValue))
        {
          if (iTimeFolderNameValue < iCanceledTimeFolderValue)
          {
            try
            {
              folders[i].Delete(true);
            }
            catch
            { }
          }
          else if (iTimeFolderNameValue == iCanceledTimeFolderValue)
          {
            deleteOldFilesFolderNumeric(sourcePath + @"\" + folders[i].Name, dates, depth - 1);
          }
        }

      }

    }

    /// <summary>
    /// Gets a file extension form a file path and file name.
    /// </summary>
    /// <param name="filePathName">The file path and file name.</param>
    /// <returns>The file extension.</returns>
    public static string GetFileExtension(string filePathName)
    {
      string extension = null;

      if (Path.HasExtension(filePathName))
      {
        extension = Path.GetExtension(filePathName);
        extension = extension.Substring(1, extension.Length - 1);
      }

      return extension;
    }

    /// <summary>
    /// Merges two files into a target file.
    /// </summary>
    /// <param name="server">The HTTP server.</param>
    /// <param name="baseFilePath">The base file path.</param>
    /// <param name="addedFilePath">The added file path.</param>
    /// <param name="destinationFilePath">The destination (result) file path.</param>
    public static void MergeFiles(HttpServerUtility server, string baseFilePath, string addedFilePath, string destinationFilePath)
    {
      int iCycle = 0;
      int iByteArraySize = 0;
      string sAddedFilePath = null;
      string sBaseFilePath = null;
      string sDestinationFilePath = null;
      long lAddedFileLength = 0;
      byte[] buffer = null;
      FileStream fsAddedFile = null;
      FileStream fsDestinationFile = null;

      sAddedFilePath = addedFilePath.StartsWith("/") ? server.MapPath(addedFilePath) : addedFilePath;
      sBaseFilePath = baseFilePath.StartsWith("/") ? server.MapPath(baseFilePath) : baseFilePath;
      sDestinationFilePath = destinationFilePath.StartsWith("/") ? server.MapPath(destinationFilePath) : destinationFilePath;

      if (File.Exists(sBaseFilePath))
      {
        File.Copy(sBaseFilePath, sDestinationFilePath, true);
        if (File.Exists(sAddedFilePath))
        {
          fsAddedFile = new FileStream(sAddedFilePath, FileMode.Open);
          lAddedFileLength = fsAddedFile.Length;
          if (lAddedFileLength > 0)
          {
            fsDestinationFile = new FileStream(sDestinationFilePath, FileMode.Append);

            iCycle = Convert.ToInt32((lAddedFileLength / STREAM_SIZE) + (((lAddedFileLength % STREAM_SIZE) > 0) ? 1 : 0));
            for (int j = 0; j < iCycle; j++)
            {
              iByteArraySize = (((j == iCycle - 1) && ((lAddedFileLength % STREAM_SIZE) > 0)) ? Convert.ToInt32(lAddedFileLength % STREAM_SIZE) : STREAM_SIZE);
              buffer = new byte[iByteArraySize];
              fsAddedFile.Read(buffer, 0, iByteArraySize);
              fsDestinationFile.Write(buffer, 0, iByteArraySize);
              fsDestinationFile.Flush();
            }
          }
          fsAddedFile.Close();
          if (fsDestinationFile != null)
          {
            fsDestinationFile.Close();
          }
        }
      }
      else if (File.Exists(sAddedFilePath))
      {
        File.Copy(sAddedFilePath, sDestinationFilePath, true);
      }
      else
      {
        Helper.CreateEmptyFile(server, sDestinationFilePath, true);
      }

    }

    #region " Debug "

    #region " Parameterless "

    /// <summary>
    /// DEBUG mode on : Writes different parameters
    /// </summary>
    public static void DEBUG()
    {
      alWrittenCode = new ArrayList();
      StreamWriter sw = new StreamWriter("C:\\Trace2.txt", false,Encoding.UTF8);
      sw.WriteLine("Current date = " + DateTime.Now.ToString(CultureInfo.CurrentCulture));
      sw.Flush();
      sw.Close();
    }

    #endregion

    #region " With writtenCode parameter only "

    /// <summary>
    /// DEBUGONCE mode ON : Writes different parameters only once
    /// </summary>
    /// <param name="flowName">The DEBUG writtenCode.</param>
    public static void DEBUGONCE(string flowName)
    {
      if (alWrittenCode == null)
      {
        alWrittenCode = new ArrayList();
      }

      if (!alWrittenCode.Contains(flowName))
      {
        alWrittenCode.Add(flowName);

        DEBUG(flowName);
      }
    }

    /// <summary>
    /// DEBUG mode ON : Writes different parameters each times it is dreclared
    /// </summary>
    /// <param name="strToWrite">The DEBUG code.</param>
    public static void DEBUG(string strToWrite)
    {
      StreamWriter sw = null;

      if (strToWrite == null)
      {
        sw = new StreamWriter("C:\\Trace2.txt", false, Encoding.UTF8);
        sw.WriteLine("Current date = " + DateTime.Now.ToString(CultureInfo.CurrentCulture));
      }
      else
      {
        sw = new StreamWriter("C:\\Trace2.txt", true, Encoding.UTF8);
        sw.WriteLine(DateTime.Now.ToString() + "     " + strToWrite);
      }

      sw.Flush();
      sw.Close();
      sw = null;
    }

    #endregion

    #region " Custom for DEBUG "

    /// <summary>
    /// Writes the values defined in an Hashtable
    /// </summary>
    /// <param name="hashtable">The hashtable to write</param>
    public static void DEBUG(Hashtable hashtable)
    {
      foreach (object key in hashtable.Keys)
      {
        DEBUG("key: " + key.ToString() + ",value: " + hashtable[key].ToString());
      }
    }

    /// <summary>
    /// DEBUG mode ON :Writes different parameters each times it is dreclared
    /// </summary>
    /// <param name="oRegExp">The regular expression.</param>
    /// <param name="expression">The expression to match.</param>
    public static void DEBUG(Regex oRegExp, string expression)
    {
      int i = 0;
      int rgxi = 0;

      StreamWriter sw = new StreamWriter("C:\\Trace2.txt", true, Encoding.UTF8);
      sw.WriteLine("");
      sw.WriteLine("RegExp:" + oRegExp.ToString());
      MatchCollection mc = oRegExp.Matches(expression);
      sw.WriteLine("Matches.Count: " + mc.Count);
      i = 0;
      foreach (Match rgx in mc)
      {
        sw.WriteLine("-> Match[" + (i++).ToString() + "]: " + rgx.Value);
        sw.WriteLine("->-> Groups.Count: " + rgx.Groups.Count);
        rgxi = 0;
        foreach (Group grp in rgx.Groups)
        {
          sw.WriteLine("->->-> Groups[" + (rgxi++).ToString() + "]: " + grp.Value);
        }
      }
      sw.WriteLine("");
      sw.Flush();
      sw.Close();
      sw = null;
    }

    /// <summary>
    /// DEBUG mode ON :Writes different parameters each times it is dreclared
    /// </summary>
    /// <param name="match">The match to write.</param>
    public static void DEBUG(Match match)
    {
      int i = 0;

      StreamWriter sw = new StreamWriter("C:\\Trace2.txt", true, Encoding.UTF8);
      sw.WriteLine("");
      sw.WriteLine(" -> Match: " + match.Value);
      sw.WriteLine(" -> Groups.Count: " + match.Groups.Count);
      i = 0;
      foreach (Group grp in match.Groups)
      {
        sw.WriteLine(" -> Groups[" + (i++).ToString() + "]: " + grp.Value);
      }
      sw.WriteLine("");
      sw.Flush();
      sw.Close();
      sw = null;
    }

    #endregion
    
    #endregion

    #endregion

    /// <summary>
    /// Checks if the debug code has been already written.
    /// </summary>
    private static ArrayList alWrittenCode = null;

    /// <summary>
    /// The size of the buffer for uploading files.
    /// </summary>
    private const int STREAM_SIZE = 65536;
  }
}
