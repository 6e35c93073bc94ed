/*
 * Serves a page of the directories linked to a participant, along with helpers that supply column
 * lists and turn participant and category rows into anonymous response objects. The page method
 * reads paging and sorting from the payload and converts the participant's global id to a numeric
 * id. It counts that participant's directories on the read-only database and fetches a page only
 * when the count and the paging values are all positive. Each fetched row is shaped by
 * GetDirectoryResponse for the viewer, and GetListPage wraps the rows with the total and start
 * index.
 */
using Selnotec.Security;
using Selnotec.Workflow.Processes.Design;
using Selnotec.Workflow.Security;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using Selnotec.My.Collections;
using Selnotec.My.Data;

namespace Selnotec.Workflow
{
    public partial class ServiceFacade
    {
        /// <summary>
        /// Reads one page of the associations between a participant and its directories,
        /// built from the paging and sorting arguments found in the payload.
        /// </summary>
        private object GetParticipantDirectoryAssociations(WorkflowUserIdentity viewer, dynamic payload)
        {
            int pageNumber, pageSize, startIndex;
            GetPageInfo(payload, out pageNumber, out pageSize, out startIndex);
            // Maps the sort keys accepted from the payload to database columns, so sorting by NAME
            // orders on DIRNAME; DISP_ORDER and ASC are passed as the defaults.
            var columns = new Hashtable
            {
                { "NAME", "DIRNAME" },
                { "DISP_ORDER", "DISP_ORDER" },
            };
            KeyedList sortColumns = GetSortColumns(payload, "DISP_ORDER", "ASC", columns);
            // The argument is a global id string and is cast before conversion; the cast fails at
            // run time if the dynamic value holds another type.
            var participantId = FromParticipantGlobalIdToNumericId((string)payload.args.participantId);
            var whereCriteria = new FilterCriteriaCollection
            {
                new FilterCriteria("ID_PARTICIPANT", participantId, ComparisonOperators.Equal)
            };
            // Instantiate the business logic class
            var providerName = this.readOnlyDataBaseProviderName;
            var connString = this.readOnlyDataBaseConnectionString;
            var participantsManager = new ParticipantsManager(providerName, connString);
            // Retrieve the items
            var totalItems = participantsManager.CountDirectoriesFromParticipant( participantId);
            var itemInfoList = new List<object>();
            var itemCount = 0;
            // A zero count, or a page size or page number of zero or less, skips the query; for
            // example, pageNumber 0 with 12 directories yields an empty list, itemCount 0 and
            // totalItems 12.
            if (totalItems > 0 &&
                pageSize > 0 &&
                pageNumber > 0)
            {
                var directories = participantsManager.GetDirectories(GetDirectoryParticipantTableColumns(), sortColumns,
                    whereCriteria, pageNumber, pageSize);
                // Only the first table of the returned DataSet is read, and itemCount counts the
                // rows actually returned, which can differ from pageSize.
                var rowEnumerator = directories.Tables[0].DefaultView.GetEnumerator();
                while (rowEnumerator.MoveNext())
                {
                    itemInfoList.Add(GetDirectoryResponse((DataRowView)rowEnumerator.Current, viewer));
                    itemCount++;
                }
            }

            // Create the page of items
            return GetListPage(totalItems, itemCount, startIndex, itemInfoList);
        }

        /// <summary>
        /// Participant columns, each qualified with WFPARTICIPANT; GetParticipantResponse reads
        /// these fields by their unqualified names.
        /// </summary>
        private static string[] GetParticipantTableColumns()
        {
            return new string[]
                {
                    "WFPARTICIPANT.ID_PARTICIPANT",
                    "WFPARTICIPANT.NAME",
                    "WFPARTICIPANT.DESCRIPTION",
                    "WFPARTICIPANT.ID_PARTICIPANT_TYPE",
                    "WFPARTICIPANT.ID_PROCESS",
                    "WFPARTICIPANT.GLOBAL_SCOPE"
                };
        }

        /// <summary>
        /// User columns; some are qualified with USERS and the rest are unqualified.
        /// </summary>
        private static string[] GetUserParticipantTableColumns()
        {
            return new string[]
                {
                    "ID_USER",
                    "USERNAME",
                    "LASTNAME",
                    "FIRSTNAME",
                    "USERS.EMAIL",
                    "ID_USER_MANAGER",
                    "USERS.ID_DIRECTORY",
                    "PHONE",
                    "MOBILE",
                    "INITIALS",
                    "PAGER",
                    "FAX",
                    "CITY",
                    "COUNTRY",
                    "POSTALCODE",
                    "POSTALADDRESS",
                    "STATE",
                    "DEPARTMENT",
                    "OFFICE",
                    "COMPANY",
                    "JOBTITLE",
                    "PERSONALTITLE",
                    "EMPLOYEENUMBER",
                    "EMPLOYEETYPE",
                    "USERS.SYNCHRO",
                    "LANGUAGE",
                    "ID_TIMEZONE",
                    "USERS.ADS_PATH",
                    "USERS.ADS_CN",
                    "USERS.ADS_DN",
                    "USERS.OBJECTSID",
                    "EXTATT_1",
                    "EXTATT_2",
                    "EXTATT_3",
                    "EXTATT_4",
                    "EXTATT_5",
                    "ID_PARTICIPANT"
                };
        }

        /// <summary>
        /// Group columns, mostly qualified with GROUPS.
        /// </summary>
        private static string[] GetGroupParticipantTableColumns()
        {
            return new string[]
                {
                    "ID_GROUP",
                    "GROUPS.GROUPNAME",
                    "GROUPS.DESCRIPTION",
                    "GROUPS.GROUPNUMBER",
                    "GROUPS.ADS_PATH",
                    "GROUPS.ADS_CN",
                    "GROUPS.ADS_DN",
                    "GROUPS.OBJECTSID",
                    "GROUPS.SYNCHRO",
                    "GROUPS.ID_DIRECTORY",
                    "GROUPS.EMAIL",
                    "DATASOURCE_QUERY",
                    "ID_PARTICIPANT"
                };
        }

        /// <summary>
        /// Directory columns passed to GetDirectories for the page query; DIRNAME is the column
        /// that the NAME sort key maps to.
        /// </summary>
        private static string[] GetDirectoryParticipantTableColumns()
        {
            return new string[]
                {
                    "ID_DIRECTORY",
                    "DIRNAME",
                    "DESCRIPTION",
                    "DEFAULTDIR",
                    "AUTH",
                    "ID_PARTICIPANT",
                    "TYPE"
                };
        }

        /// <summary>
        /// Builds a participant object whose id and process id depend on the GLOBAL_SCOPE flag, and
        /// whose type is shown only to privileged viewers.
        /// </summary>
        private static object GetParticipantResponse(DataRowView row, WorkflowUserIdentity viewer)
        {
            // A missing ID_PROCESS becomes 0, and that value is then used for both the permission
            // check and the process id.
            var processNumber = DataAccess.GetInt32FieldValue(row, "ID_PROCESS", 0);
            var participantTypeId = DataAccess.GetStringFieldValue(row["ID_PARTICIPANT_TYPE"]);
            // The participant type is returned as null unless the viewer is an administrator or
            // belongs to the process managers of the row's process.
            if (!((UserIdentity)viewer).IsAdministrator && !viewer.IsMemberOfProcessManager(processNumber))
                participantTypeId = null;
            var participantGlobalScope = ConvertLiteralToBoolean(DataAccess.GetStringFieldValue(row["GLOBAL_SCOPE"]));
            string processId;
            // Only a flag that converts to true counts as global, so a null conversion is handled
            // like a process-scoped participant: it gets a process id and a Process-typed
            // participant id.
            if (participantGlobalScope == true)
                processId = null;
            else
                processId = ToGlobalId(WorkflowSchemaTypes.Process, processNumber);
            var participantId = ToGlobalId(participantGlobalScope == true ? WorkflowSchemaTypes.GlobalParticipant : WorkflowSchemaTypes.Process, row["ID_PARTICIPANT"]);
            var participantName = DataAccess.GetStringFieldValue(row["NAME"]);
            var participantDescription = DataAccess.GetStringFieldValue(row["DESCRIPTION"]);
            return new
            {
                id = participantId,
                name = participantName,
                description = participantDescription,
                participantTypeId = participantTypeId,
                processId = processId
            };
        }

        /// <summary>
        /// Looks up one category by the number taken from payload.args and shapes the first row of
        /// the first table; an empty result raises ArgumentException instead of returning null.
        /// </summary>
        private object GetCategory(dynamic payload)
        {
            int categoryNumber = GetCategoryNumber(payload.args);
            var categoriesManager = new CategoriesManager(readOnlyDataBaseProviderName, readOnlyDataBaseConnectionString);
            var categories = categoriesManager.GetCategory(categoryNumber);
            var e = categories.Tables[0].DefaultView.GetEnumerator();
            if (!e.MoveNext())
                throw new ArgumentException("The category does not exist.");
            return GetCategoryResponse((DataRowView)e.Current, payload);
        }
    }
}
