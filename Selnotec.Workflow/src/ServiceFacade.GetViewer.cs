/*
 * Reads a workflow user's profile and one saved view, shaping each into a response object.
 * GetViewer resolves which user the operation targets, refuses users that are inactive or
 * archived, loads that user's row from the read-only database using a fixed column list, and
 * passes it to GetUserResponse. GetUserResponse hides sensitive fields unless the viewer is an
 * administrator. GetView checks that the caller is the target user or an administrator, splits a
 * global view ID into a user number and a view number, and fetches the single matching view row.
 * Every query goes through the read-only provider name and connection string held by the partial
 * class.
 */
namespace Selnotec.Workflow
{
    using System;
    using System.Data;
    using System.Collections;
    using System.Globalization;

    using Selnotec.My;
    using Selnotec.My.Data;
    using Selnotec.Workflow.Processes.Design;
    using Selnotec.Workflow.Processes.Runtime;
    using Selnotec.Workflow.Security;
    using Selnotec.Workflow.Directories;
    using Selnotec.Security;
    using Selnotec.Web.UI.Views;

    public partial class ServiceFacade
    {
        private object GetViewer(WorkflowUserIdentity viewer, dynamic payload)
        {
            // The "is me" flag is discarded here; the active and archived check below applies to
            // the resolved user whoever is asking.
            WorkflowUserIdentity user = (WorkflowUserIdentity)GetCurrentOperationUserIdentity(viewer, payload, out bool _);

            // This check runs before any query, so no profile is loaded for a non-operational
            // user.
            if (!user.Active || user.Archived)
            {
                throw new UnauthorizedAccessException("The viewer is not operational.");
            }

            DataSet dsUser = new DirectoriesManager(readOnlyDataBaseProviderName, readOnlyDataBaseConnectionString).GetUser(user.UserId, GetUserTableColumns(), false);

            // Only the first row of the first table is used. If the user lookup returns no rows,
            // indexing the empty view throws instead of returning null.
            return GetUserResponse(dsUser.Tables[0].DefaultView[0], viewer);
        }

        private static string[] GetUserTableColumns()
        {
            // GetUserResponse reads its fields from this list. A column it reads must also appear
            // here, or the row will not contain it.
            return new string[] { "ID_USER", "USERNAME", "LASTNAME", "FIRSTNAME", "USERS.EMAIL", "ID_USER_MANAGER", "ID_DIRECTORY", "PHONE", "MOBILE", "INITIALS", "PAGER", "FAX", "CITY", "COUNTRY", "POSTALCODE", "POSTALADDRESS", "STATE", "DEPARTMENT", "OFFICE", "COMPANY", "JOBTITLE", "PERSONALTITLE", "EMPLOYEENUMBER", "EMPLOYEETYPE", "USERS.SYNCHRO", "LANGUAGE", "ID_TIMEZONE", "USERS.ADS_PATH", "USERS.ADS_CN", "USERS.ADS_DN", "USERS.OBJECTSID", "EXTATT_1", "EXTATT_2", "EXTATT_3", "EXTATT_4", "EXTATT_5" };
        }

        private object GetUserResponse(DataRowView row, WorkflowUserIdentity viewer)
        {
            // Builds a second identity for the row's user, which supplies its roles, active and
            // archived state, and preferences. The id falls back to -1 when ID_USER has no value.
            WorkflowUserIdentity user = new WorkflowUserIdentity(DataAccess.GetInt32FieldValue(row, "ID_USER", -1), readOnlyDataBaseProviderName, readOnlyDataBaseConnectionString);

            string globalUserId = ToGlobalId(WorkflowSchemaTypes.User, row["ID_USER"]);
            string userName = DataAccess.GetStringFieldValue(row, "USERNAME");
            string familyName = DataAccess.GetStringFieldValue(row, "LASTNAME");
            string firstName = DataAccess.GetStringFieldValue(row, "FIRSTNAME");
            string email = DataAccess.GetStringFieldValue(row, "EMAIL");
            string phone = DataAccess.GetStringFieldValue(row, "PHONE");
            string mobile = DataAccess.GetStringFieldValue(row, "MOBILE");
            string fax = DataAccess.GetStringFieldValue(row, "FAX");
            string pager = DataAccess.GetStringFieldValue(row, "PAGER");
            string department = DataAccess.GetStringFieldValue(row, "DEPARTMENT");
            string office = DataAccess.GetStringFieldValue(row, "OFFICE");
            string company = DataAccess.GetStringFieldValue(row, "COMPANY");
            string title = DataAccess.GetStringFieldValue(row, "JOBTITLE");
            string personalTitle = DataAccess.GetStringFieldValue(row, "PERSONALTITLE");
            string city = DataAccess.GetStringFieldValue(row, "CITY");
            string country = DataAccess.GetStringFieldValue(row, "COUNTRY");
            string state = DataAccess.GetStringFieldValue(row, "STATE");
            string postalCode = DataAccess.GetStringFieldValue(row, "POSTALCODE");
            string postalAddress = DataAccess.GetStringFieldValue(row, "POSTALADDRESS");
            string initials = DataAccess.GetStringFieldValue(row, "INITIALS");
            bool processSuper = user.IsProcessSupervisor;
            bool processFolderManager = user.IsProcessFolderManager;
            bool administrator = user.IsAdministrator;
            bool archived = user.Archived;
            bool active = user.Active;
            // This is true only when the caller is looking at their own profile.
            bool isMe = viewer.UserId == user.UserId;
            string language = DataAccess.GetStringFieldValue(row, "LANGUAGE");

            int timeZoneId = DataAccess.GetInt32FieldValue(row, "ID_TIMEZONE", 0);
            // A time-zone preference wins only if it is present and non-zero; otherwise the row's
            // ID_TIMEZONE is used. For example, a preference of 12 gives 12. A preference of 0
            // with a row value of 5 gives 5. With neither present the result is 0.
            int prefTimeZoneId = user.Preferences.Contains("ID_TIMEZONE_PREF") && DataAccess.GetInt32FieldValue((object)user.Preferences["ID_TIMEZONE_PREF"], 0) != 0 ? DataAccess.GetInt32FieldValue((object)user.Preferences["ID_TIMEZONE_PREF"], 0) : DataAccess.GetInt32FieldValue(row, "ID_TIMEZONE", 0);
            // The language preference wins only if the key exists and its value is not null or
            // empty; otherwise the row's LANGUAGE is used.
            string prefLanguage = user.Preferences.Contains("LANGUAGE_PREF") && !string.IsNullOrEmpty(user.Preferences["LANGUAGE_PREF"]) ? DataAccess.GetStringFieldValue((object)user.Preferences["LANGUAGE_PREF"]) : DataAccess.GetStringFieldValue(row, "LANGUAGE");

            // only visible by administrators
            string employeeNumber = viewer.IsAdministrator ? DataAccess.GetStringFieldValue(row, "EMPLOYEENUMBER") : null;
            string employeeType = viewer.IsAdministrator ? DataAccess.GetStringFieldValue(row, "EMPLOYEETYPE") : null;
            // Even for administrators, manager stays null when ID_USER_MANAGER is DBNull, so a
            // missing manager is not turned into a global id.
            string manager = viewer.IsAdministrator ? (row["ID_USER_MANAGER"] == DBNull.Value ? null : ToGlobalId(WorkflowSchemaTypes.User, row["ID_USER_MANAGER"])) : null;

            // visible by administrators and managers
            string directory = viewer.IsAdministrator || viewer.IsProcessFolderManager ? ToGlobalId(WorkflowSchemaTypes.Directory, row["ID_DIRECTORY"]) : null;

            // The type is nullable so that non-administrators get null rather than false, which
            // would read as a real setting.
            bool? synchro = viewer.IsAdministrator ? ConvertLiteralToBoolean(DataAccess.GetStringFieldValue(row, "SYNCHRO")) : (bool?)null;

            // The anonymous type's property names become the response field names, so renaming one
            // changes the output. The directory value and the ADS and extended attribute fields
            // keep the same viewer-based gating as above.
            return new
            {
                globalUserId = globalUserId,
                username = userName,
                familyName = familyName,
                firstName = firstName,
                email = email,
                phone = phone,
                mobile = mobile,
                fax = fax,
                pager = pager,
                department = department,
                office = office,
                company = company,
                title = title,
                personalTitle = personalTitle,
                city = city,
                country = country,
                state = state,
                postalCode = postalCode,
                postalAddress = postalAddress,
                initials = initials,
                processSuper = processSuper,
                processFolderManager = processFolderManager,
                administrator = administrator,
                archived = archived,
                active = active,
                isMe = isMe,
                language = language,
                timeZoneId = timeZoneId,
                prefTimeZoneId = prefTimeZoneId,
                prefLanguage = prefLanguage,
                employeeNumber = employeeNumber,
                employeeType = employeeType,
                manager = manager,
                directory = directory,
                synchro = synchro,
                adsPath = viewer.IsAdministrator ? DataAccess.GetStringFieldValue(row, "ADS_PATH") : null,
                adsCN = viewer.IsAdministrator ? DataAccess.GetStringFieldValue(row, "ADS_CN") : null,
                adsDN = viewer.IsAdministrator ? DataAccess.GetStringFieldValue(row, "ADS_DN") : null,
                objectSid = viewer.IsAdministrator ? DataAccess.GetStringFieldValue(row, "OBJECTSID") : null,
                attribute1 = viewer.IsAdministrator ? DataAccess.GetStringFieldValue(row, "EXTATT_1") : null,
                attribute2 = viewer.IsAdministrator ? DataAccess.GetStringFieldValue(row, "EXTATT_2") : null,
                attribute3 = viewer.IsAdministrator ? DataAccess.GetStringFieldValue(row, "EXTATT_3") : null,
                attribute4 = viewer.IsAdministrator ? DataAccess.GetStringFieldValue(row, "EXTATT_4") : null,
                attribute5 = viewer.IsAdministrator ? DataAccess.GetStringFieldValue(row, "EXTATT_5") : null
            };
        }

        /// <summary>
        /// The payload must carry args.id. It is decoded as a User global id, and a missing id
        /// throws ArgumentException.
        /// </summary>
        private static void GetUserNumbersFromPayload(dynamic payload, out int userId)
        {
            userId = -1;

            if (!HasProperty(payload.args, "id"))
            {
                throw new ArgumentException("A user ID is required.");
            }

            string globalUserId = (string)payload.args.id;
            userId = FromGlobalIdToNumericId(WorkflowSchemaTypes.User, globalUserId);
        }

        private object GetView(WorkflowUserIdentity viewer, dynamic payload)
        {
            // Only the out flag is used here; the returned identity is discarded.
            GetCurrentOperationUserIdentity(viewer, payload, out bool isMe);

            // An unauthorised request returns null rather than throwing, unlike the missing-id and
            // missing-view cases below.
            if (!isMe && !viewer.IsAdministrator)
            {
                return null;
            }

            int userId;
            int viewId;

            if (HasProperty(payload.args, "id"))
            {
                string globalViewId = (string)payload.args.id;
                // The decoded id must have at least two parts, user number first and view number
                // second. For example, parts "7" and "3" give userId 7 and viewId 3. Non-numeric
                // parts make int.Parse throw.
                string[] numbers = FromGlobalIdToRelativeId(WorkflowSchemaTypes.View, globalViewId);
                userId = int.Parse(numbers[0], CultureInfo.InvariantCulture);
                viewId = int.Parse(numbers[1], CultureInfo.InvariantCulture);
            }
            else
            {
                throw new ArgumentException("A view ID is required.");
            }

            // This is a second gate on the decoded owner. A caller allowed through the first check
            // still gets null for a view belonging to another user unless they are an
            // administrator.
            if (!viewer.IsAdministrator && userId != viewer.UserId)
            {
                return null;
            }

            // build the filter parameters
            FilterCriteriaCollection myFilter = new FilterCriteriaCollection();
            // Filtering on both the owner and the view number picks out one specific view.
            myFilter.Add(new FilterCriteria("ID_USER", userId, ComparisonOperators.Equal));
            myFilter.Add(new FilterCriteria("NUM_VIEW", viewId, ComparisonOperators.Equal));

            // retrieve the view
            DataSet dsView = new ViewManager(readOnlyDataBaseProviderName, readOnlyDataBaseConnectionString).GetViews(1, 1, GetViewTableColumns(), null, myFilter);
            // The enumerator is used only to tell whether a row came back and to take the first
            // one.
            IEnumerator view = dsView.Tables[0].DefaultView.GetEnumerator();

            // An empty result means no view matches that owner and number, and this throws
            // InvalidOperationException.
            if (!view.MoveNext())
            {
                throw new InvalidOperationException("The view does not exist.");
            }

            return GetViewResponse((DataRowView)view.Current);
        }
    }
}
