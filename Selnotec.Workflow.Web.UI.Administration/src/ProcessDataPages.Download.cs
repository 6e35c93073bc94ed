/*
 * Sends the default dataset file of a process data to the browser as an attachment. The caller is
 * checked first, then the file is confirmed to exist, either on disk or in the database. The file
 * name, content type and size are read from the dataset's value row. The response headers are then
 * written, and the file is streamed from disk or written as bytes. Each failed check writes an
 * error page or an alert script and returns before the response is reset.
 */
using System;
using Selnotec.My.Data;
using Selnotec.My.Text;
using Selnotec.Web.UI;
using System.Data;
using Selnotec.Workflow.Processes.Design;
using Selnotec.Directories.Synchronization;
using Selnotec.Workflow.Engine;
using Selnotec.Security;
using System.Globalization;
using Selnotec.Workflow;

namespace Selnotec.Workflow.Web.UI.Administration
{
	#region "ProcessDataPages (class)"

	/// <summary>
	/// This class is in charge of displaying the datasets.
	/// </summary>
	public partial class ProcessDataPages
	{
		#region "Download (method)"

		/// <summary>
		/// This method is used to download the datasets, the user access management is also performed.
		/// </summary>
		public static void Download(PageController pageController)
		{
			string sFilePath = null;
			// Both ids default to -1 when not posted.
			int iRecordIdentifier = pageController.GetInt32HttpParameter("ID_DATASET", -1);
			int iProcessIdentifier = pageController.GetInt32HttpParameter("ID_PROCESS", -1);
			ProcessDataManager processDataManager = new ProcessDataManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
			WorkflowDataManager workflowDataManager = new WorkflowDataManager(pageController.Settings, null);
			string sOriginalFileName;
			string sFileExtension;
			
			double dFileSize;
			string sFileContentType;
			byte[] byaFileData = null;

			// Check the user access rights: the process lies in a folder the user manages, and the dataset is the default one of a data of that process
			if (!pageController.CurrentUserIdentity.IsAdministrator && (!pageController.CurrentUserIdentity.IsMemberOfProcessFolderManager(processDataManager.GetProcessFolderIdentifier(iProcessIdentifier))
				|| processDataManager.GetDataSetDefaultId(pageController.GetInt32HttpParameter("ID_RELDATA", -1), iProcessIdentifier) != iRecordIdentifier))
			{
				pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleSecurity"), pageController.GetLabel("ErrorDescriptionUnauthorizedAccess"));
				return;
			}

			// Check where the dataset file is stored
			bool bFileContentIsInDatabase = processDataManager.IsDataSetFileStoreInDatabase(iRecordIdentifier);
			// This flag is read once and decides three things: the existence check, which columns
			// are read, and how the body is written.
			if (!bFileContentIsInDatabase)
			{
				sFilePath = workflowDataManager.GetWorkflowDataFilePath(iRecordIdentifier,true);
				if(!System.IO.File.Exists(sFilePath))
				{
					pageController.BuildHtmlHeader(pageController.GetLabel("ProcessDataUserSelectWindowTitle"), true, false, true, "HTML 5", false, true, true, "");
					// The dialog title is passed through FormatUnicodeStringToHexa, while the
					// message label is written as it is.
					pageController.Write("<body><script type=\"text/javascript\">alert(\"" + pageController.GetLabel("ErrorFileNotFound") + "\", \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignTitleDialogError")) + "\");</script></body></html>");
					return;
				}
			}
			else
			{
				//check if the file is present in database
				if(!processDataManager.IsDataSetFileInDatabaseExists(iRecordIdentifier))
				{
					pageController.BuildHtmlHeader(pageController.GetLabel("ProcessDataUserSelectWindowTitle"), true, false, true, "HTML 5", false, true, true, "");
					pageController.Write("<body><script type=\"text/javascript\">alert(\"" + pageController.GetLabel("ErrorFileNotFound") + "\", \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignTitleDialogError")) + "\");</script></body></html>");
					return;
				}
			}

			// Start a new response to send the requested file
			pageController.Response.ClearHeaders();
			// The response is reset only after both existence checks, so the alert pages above go
			// out as normal HTML.
			pageController.Response.ClearContent();
			pageController.Response.Expires = 0;
			// With buffering off, the file is sent to the client as it is written instead of being
			// held in memory first.
			pageController.Response.BufferOutput = false;

			try
			{
				DataRow dataRow; 
				if (!bFileContentIsInDatabase)
				{
					// The disk case leaves out VALUE_FILE_CONTENT, so the file bytes are not
					// loaded from the row.
					dataRow = workflowDataManager.GetWorkflowDataValue(iRecordIdentifier,new[]{"VALUE_FILE_NAME","VALUE_FILE_CONTENTTYPE","VALUE_FILE_SIZE"});
				}
				else
				{
					dataRow = workflowDataManager.GetWorkflowDataValue(iRecordIdentifier,new[]{"VALUE_FILE_NAME","VALUE_FILE_CONTENTTYPE","VALUE_FILE_SIZE","VALUE_FILE_CONTENT"});
					// A NULL content column leaves byaFileData null.
					if(dataRow["VALUE_FILE_CONTENT"] != System.DBNull.Value)
					{
						byaFileData = (byte[])dataRow["VALUE_FILE_CONTENT"];
					}
				}

				string sFileName = DataAccess.GetStringFieldValue(dataRow, "VALUE_FILE_NAME", string.Empty);
				// For example, "report.final.pdf" gives "report.final" here and ".pdf" on the next
				// line.
				sOriginalFileName = System.IO.Path.GetFileNameWithoutExtension(sFileName);
				sFileExtension = System.IO.Path.GetExtension(sFileName);
				// A missing size reads as 0, and the Content-Length header is then left out.
				dFileSize = DataAccess.GetDoubleFieldValue(dataRow, "VALUE_FILE_SIZE", 0);
				sFileContentType = DataAccess.GetStringFieldValue(dataRow, "VALUE_FILE_CONTENTTYPE");
				// Only the generic binary type is refined from the file extension. Any other
				// stored type is sent unchanged.
				if (sFileContentType == "application/octet-stream")
				{
					sFileContentType = Helper.GetFileContentType(sFileExtension, sFileContentType);
				}
			}
			catch (Exception e)
			{
				pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), e);
				return;
			}

			// UrlEncode turns spaces into "+", which is rewritten as %20, and the extension is
			// appended without encoding. For example, "my file" and ".pdf" give "my%20file.pdf".
			pageController.Response.AddHeader("Content-Disposition", "attachment; filename=\"" + pageController.Server.UrlEncode(sOriginalFileName).Replace("+", "%20") + sFileExtension + "\"");
			if (dFileSize > 0)
			{
				// InvariantCulture keeps locale separators out of the number, so a size of 2048 is
				// written as "2048".
				pageController.Response.AddHeader("Content-Length", dFileSize.ToString(CultureInfo.InvariantCulture));
			}

			pageController.Response.ContentType = sFileContentType;
			
			if(!bFileContentIsInDatabase)
			{
				pageController.Response.WriteFile(sFilePath);
			}
			else
			{
				pageController.Response.BinaryWrite(byaFileData);
			}
		
		}
		#endregion
			
	}
	#endregion
}
