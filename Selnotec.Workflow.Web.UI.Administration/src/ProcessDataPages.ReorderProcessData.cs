/*
 * Moves one process data row to a new place in its process's display order, from the old and new
 * row positions a grid reports. It checks access and the read-only state first. It then loads the
 * process's rows sorted as the grid shows them and moves that row's ID within the list by the
 * index difference. Finally it saves DISP_ORDER values renumbered from that list and marks the
 * process as updated.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Net.Mail;
using Selnotec.Workflow.Processes.Design;
using Selnotec.Workflow.Security;
using Selnotec.My;
using Selnotec.My.Collections;
using Selnotec.My.Data;
using Selnotec.Directories;
using Selnotec.Web.UI;
namespace Selnotec.Workflow.Web.UI.Administration
{
public partial class ProcessDataPages
{
public static void ReorderProcessData(PageController pageController)
{
int idProcess = pageController.GetInt32HttpParameter("ID_PROCESS", -1);
int idRelData = pageController.GetInt32HttpParameter("ID_RELDATA", -1);
int oldRowIndex = pageController.GetInt32HttpParameter("OLD_ROW_INDEX", -1);
int newRowIndex = pageController.GetInt32HttpParameter("NEW_ROW_INDEX", -1);
string sortBy = pageController.GetHttpParameter("SORTBY", "DISP_ORDER");
string order = pageController.GetHttpParameter("ORDER", "ASC");
// Any ORDER value other than DESC, in any letter case, becomes ASC, so only these two exact
// strings reach the sort and the renumbering branch below.
if (string.Equals(order, "DESC", StringComparison.OrdinalIgnoreCase))
{
order = "DESC";
}
else
{
order = "ASC";
}
ProcessDataManager processDataManager = new ProcessDataManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
if (!pageController.CurrentUserIdentity.IsAdministrator && !pageController.CurrentUserIdentity.IsMemberOfProcessFolderManager(processDataManager.GetProcessFolderIdentifier(idProcess)))
{
pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleSecurity"), pageController.GetLabel("ErrorDescriptionUnauthorizedAccess"));
return;
}
if (processDataManager.IsProcessReadOnly(idProcess))
{
// A read-only process is left unchanged and no message is written.
return;
}
FilterCriteriaCollection filterOutActivityDataProcessData = new FilterCriteriaCollection();
filterOutActivityDataProcessData.Add(new FilterCriteria("ID_PROCESS", idProcess, ComparisonOperators.EqualsTo));
KeyedList sortActivityData = new KeyedList { { "DISP_ORDER", order } };
DataSet dataSet = processDataManager.GetProcessData(-1, -1, null, sortActivityData, filterOutActivityDataProcessData, pageController.CurrentUserIdentity.LanguageCode);
// The rows are reloaded under another sort only when the requested column exists, and the table's
// own column name is used in the sort instead of the raw parameter.
if (sortBy != "DISP_ORDER" && dataSet.Tables["WFPROCESS_RELDATA"].Columns.Contains(sortBy))
{
string sortColumn = dataSet.Tables["WFPROCESS_RELDATA"].Columns[sortBy].ColumnName;
dataSet.Dispose();
sortActivityData = new KeyedList { { sortColumn, order } };
dataSet = processDataManager.GetProcessData(-1, -1, null, sortActivityData, filterOutActivityDataProcessData, pageController.CurrentUserIdentity.LanguageCode);
}
int processRowCount = dataSet.Tables["WFPROCESS_RELDATA"].Rows.Count;
if (processRowCount > 0)
{
List<String> idRelDataList = new List<String>();
for (int i = 0; i < processRowCount; i++)
{
idRelDataList.Add(dataSet.Tables["WFPROCESS_RELDATA"].Rows[i]["ID_RELDATA"].ToString());
}
int oldIdRalDataIndex = idRelDataList.IndexOf(idRelData.ToString());
// Only the difference between the grid indexes counts: old 2 and new 5 give a shift of 3, so an ID
// at list position 4 is reinserted at position 7.
int shift = newRowIndex - oldRowIndex;
int newIdRelDataIndex = oldIdRalDataIndex + shift;
idRelDataList.RemoveAt(oldIdRalDataIndex);
idRelDataList.Insert(newIdRelDataIndex, idRelData.ToString());
// In ASC, list position p gets DISP_ORDER p + 1. In DESC, with 4 rows, position 0 gets 4 and
// position 3 gets 1, so the descending view keeps the list's order.
if (order == "ASC")
{
for (int i = 0; i < processRowCount; i++)
dataSet.Tables["WFPROCESS_RELDATA"].Rows[i]["DISP_ORDER"] = idRelDataList.IndexOf(dataSet.Tables["WFPROCESS_RELDATA"].Rows[i]["ID_RELDATA"].ToString()) + 1;
}
else {
for (int i = 0; i < processRowCount; i++)
dataSet.Tables["WFPROCESS_RELDATA"].Rows[i]["DISP_ORDER"] = processRowCount - idRelDataList.IndexOf(dataSet.Tables["WFPROCESS_RELDATA"].Rows[i]["ID_RELDATA"].ToString());
}
processDataManager.UpdateProcessData(dataSet);
processDataManager.UpdateProcessDate(idProcess, pageController.CurrentUserIdentity);
}
dataSet.Dispose();
}
}
}
