/*
 * Static page handlers take a PageController, read request parameters, query a DirectoriesManager
 * and write the HTML response through the controller piece by piece. GroupSelect has two modes. On
 * submit it replaces a user's group memberships with the posted ids. Otherwise it renders a
 * selection form with two lists: groups searchable in the directory, and groups filtered by id
 * text or belonging to the user. ReplaceUsers hands a user replacement to a directory application
 * only when both users share a directory and the group query returns nothing; otherwise it reports
 * why. BuildFilteredFields fills a caller's list with key/label pairs, and the static constructor
 * runs five initializers before any member is used.
 */
#define TRACE
using System;
using System.Data;
using System.Collections;
using Selnotec.My.Collections;
using Selnotec.My.Convertion;
using Selnotec.My.Data;
using Selnotec.Web.UI;
namespace Selnotec.Directories.Web.UI.Administration
{
	public partial class UserPages
	{
		/// <summary>
		/// Returns an empty string for null input; otherwise applies nine Replace calls in
		/// sequence, each removing every occurrence of one looked-up substring. Removal is
		/// single-pass per pattern, so text joined by a later removal is not checked again by an
		/// earlier pattern: with hypothetical patterns "ab" then "x", the input "axb" ends as "ab".
		/// </summary>
		private static string StripUnsafeText(string text)
		{
			// The empty default means a null input yields an empty string, never null.
			string result = string.Empty;
			if (text != null)
			{
				result = text.Replace(StringLookup.Get(1184), string.Empty);
				result = result.Replace(StringLookup.Get(36), string.Empty);
				result = result.Replace(StringLookup.Get(2082), string.Empty);
				result = result.Replace(StringLookup.Get(114), string.Empty);
				result = result.Replace(StringLookup.Get(110), string.Empty);
				result = result.Replace(StringLookup.Get(1319), string.Empty);
				result = result.Replace(StringLookup.Get(492), string.Empty);
				result = result.Replace(StringLookup.Get(95), string.Empty);
				result = result.Replace(StringLookup.Get(2083), string.Empty);
			}
			return result;
		}
		/// <summary>
		/// Handles one request in one of two modes, chosen by whether the submit parameter is
		/// present. Every early exit writes either an error message or a complete response, then
		/// returns.
		/// </summary>
		public static void GroupSelect(PageController pageController)
		{
			int userId = 0;
			int directoryId = 0;
			string groupFilter = null;
			string searchText = null;
			string lastName = null;
			string firstName = null;
			bool isSubmitted = false;
			bool canSearchGroups = false;
			DirectoriesManager manager = null;
			DataSet searchGroups = null;
			DataSet user = null;
			DataRow newRow = null;
			DataSet userGroups = null;
			FilterCriteriaCollection filters = null;
			KeyedList sortFields = null;
			IEnumerator groupIds = null;
			// Missing or unparsable ids fall back to -1, which is passed on as is to the queries
			// and hidden fields below.
			userId = pageController.GetInt32HttpParameter(StringLookup.Get(978), -1);
			directoryId = pageController.GetInt32HttpParameter(StringLookup.Get(29), -1);
			// Submission is detected by presence alone, so any value, including an empty one,
			// selects the save branch.
			isSubmitted = (pageController.GetHttpParameter(StringLookup.Get(995)) != null);
			groupFilter = pageController.GetHttpParameter(StringLookup.Get(997));
			searchText = pageController.GetHttpParameter(StringLookup.Get(27));
			// The default of an empty string keeps Split from running on null; an empty parameter
			// yields a single empty entry, and IsInt32 below screens every entry. For example,
			// "3,x,7" gives three entries, of which "3" and "7" become rows.
			groupIds = pageController.GetHttpParameter(StringLookup.Get(997), string.Empty).Split(',').GetEnumerator();
			// The manager and the group count below are created outside the try blocks, so a
			// failure here is not turned into the page's error message.
			manager = new DirectoriesManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
			filters = new FilterCriteriaCollection();
			filters.Add(new FilterCriteria(StringLookup.Get(29), directoryId, ComparisonOperators.Equal));
			// The comparison is strict: with a limit of 500, a directory holding exactly 500
			// groups disables the search list.
			canSearchGroups = (manager.CountGroups(filters) < pageController.DirectoryMaxMapToUsers);
			try
			{
				if (isSubmitted)
				{
					// Loads the user with a related table whose rows are the memberships edited
					// below.
					user = manager.GetUser(userId, new string[] { StringLookup.Get(404) }, true);
					// Existing membership rows are marked deleted rather than dropped, so saving
					// the dataset removes them and the rows added next become the whole membership
					// set.
					foreach (DataRow row in user.Tables[StringLookup.Get(998)].Rows)
					{
						row.Delete();
					}
					// Each integer entry adds one row, so an id that appears twice in the list
					// adds two rows.
					while (groupIds.MoveNext())
					{
						if (ConvertHelper.IsInt32(groupIds.Current))
						{
							newRow = user.Tables[StringLookup.Get(998)].NewRow();
							newRow[StringLookup.Get(978)] = userId;
							// The id column written here is the same column later used as the
							// option value when the select lists are built.
							newRow[StringLookup.Get(766)] = Convert.ToInt32(groupIds.Current);
							user.Tables[StringLookup.Get(998)].Rows.Add(newRow);
						}
					}
					// A negative administrator count takes the plain update path; zero or more
					// goes through the license-checked update, which receives that count.
					if (pageController.LicenseProperties.NbAdministrators >= 0)
					{
						if (!manager.UpdateUserWithAdminLicenseCheck(user, true, pageController.LicenseProperties.NbAdministrators))
						{
							// A failed license check writes an error and returns before any
							// success output.
							pageController.WriteErrorMessage(pageController.GetLabel(StringLookup.Get(992)), pageController.GetLabel(StringLookup.Get(818)));
							return;
						}
					}
					else
					{
						manager.UpdateUser(user);
					}
					// The success response is a header plus fixed fragments, and it returns here,
					// so the form below is rendered only for requests that are not submissions.
					pageController.BuildHtmlHeader(pageController.GetLabel(StringLookup.Get(1394)), false, false, false, StringLookup.Get(99), true);
					pageController.Write(StringLookup.Get(108));
					pageController.Write(StringLookup.Get(2084));
					pageController.Write(StringLookup.Get(136));
					pageController.Write(StringLookup.Get(137));
					pageController.Write(StringLookup.Get(237));
					user.Dispose();
					return;
				}
				// The non-submit path loads the same user data for display only.
				user = manager.GetUser(userId, new string[] { StringLookup.Get(404) }, false);
			}
			catch
			{
				// Any exception from loading or saving, including a failed conversion in the
				// submit loop, ends with the same generic error.
				pageController.WriteErrorMessage(pageController.GetLabel(StringLookup.Get(706)), pageController.GetLabel(StringLookup.Get(707)));
				return;
			}
			// An empty user table means the id matched no user; the dataset is disposed on both
			// branches before the code goes on or returns.
			if (user.Tables[StringLookup.Get(977)].Rows.Count > 0)
			{
				lastName = DataAccess.GetStringFieldValue(user.Tables[StringLookup.Get(977)].Rows[0], StringLookup.Get(538));
				firstName = DataAccess.GetStringFieldValue(user.Tables[StringLookup.Get(977)].Rows[0], StringLookup.Get(540));
				// Formats a label with the first name and the upper-cased last name.
				pageController.GetLabel(StringLookup.Get(982), (object)new string[] { firstName, lastName.ToUpper() });
				user.Dispose();
			}
			else
			{
				user.Dispose();
				pageController.WriteErrorMessage(pageController.GetLabel(StringLookup.Get(710)), pageController.GetLabel(StringLookup.Get(42)));
				return;
			}
			// One sort field is shared by both group queries below.
			sortFields = new KeyedList();
			sortFields.Add(StringLookup.Get(599), StringLookup.Get(24));
			try
			{
				// The filter collection is reused, so it is cleared before each query; otherwise
				// criteria from the count above or the previous query would stack up.
				filters.Clear();
				filters.Add(new FilterCriteria(StringLookup.Get(29), directoryId, ComparisonOperators.Equal));
				// When the directory is over the limit, searchGroups stays null, the search list
				// is left empty and extra notices are written at the form's top.
				if (canSearchGroups)
				{
					searchGroups = manager.GetGroupsSearch(filters, sortFields);
				}
				filters.Clear();
				// If the group-filter parameter is present, the list shows groups whose id column
				// contains that text; otherwise it shows groups matched to the user id.
				if (groupFilter != null)
				{
					filters.Add(new FilterCriteria(StringLookup.Get(766), groupFilter, ComparisonOperators.Contain));
					userGroups = manager.GetGroups(0, 0, new string[] { StringLookup.Get(766), StringLookup.Get(599) }, sortFields, filters);
				}
				else
				{
					filters.Add(new FilterCriteria(StringLookup.Get(978), userId, ComparisonOperators.Equal));
					userGroups = manager.GetGroups(0, 0, new string[] { StringLookup.Get(766), StringLookup.Get(599) }, sortFields, filters);
				}
			}
			catch
			{
				pageController.WriteErrorMessage(pageController.GetLabel(StringLookup.Get(706)), pageController.GetLabel(StringLookup.Get(707)));
				return;
			}
			// The form is written as an ordered stream of looked-up fragments and labels, so
			// reordering or removing a write changes the markup structure.
			pageController.BuildHtmlHeader(pageController.GetLabel(StringLookup.Get(1394)), false, false, false, StringLookup.Get(99), true);
			pageController.Write(StringLookup.Get(100) + pageController.JsCommonFolderPath + StringLookup.Get(2085));
			pageController.Write(StringLookup.Get(102) + pageController.CssCommonFolderPath + StringLookup.Get(103));
			pageController.Write(StringLookup.Get(108));
			pageController.Write(StringLookup.Get(1966) + pageController.GetLabel(StringLookup.Get(1394)) + StringLookup.Get(1967));
			pageController.Write(StringLookup.Get(1003));
			if (!canSearchGroups)
			{
				pageController.Write(StringLookup.Get(1004));
				pageController.Write(StringLookup.Get(1005));
			}
			pageController.Write(StringLookup.Get(114));
			pageController.Write(StringLookup.Get(2086));
			pageController.Write(StringLookup.Get(2087));
			pageController.Write(StringLookup.Get(2088));
			pageController.Write(StringLookup.Get(258));
			pageController.Write(StringLookup.Get(2089));
			pageController.Write(StringLookup.Get(135));
			pageController.Write(StringLookup.Get(2090));
			pageController.Write(StringLookup.Get(114));
			pageController.Write(StringLookup.Get(136));
			pageController.Write(StringLookup.Get(137));
			pageController.Write(StringLookup.Get(1009));
			pageController.Write(StringLookup.Get(2091) + pageController.ScriptPath + StringLookup.Get(1011), false);
			// Hidden fields carry the ids back on post, so the next request reaches the same user
			// and directory.
			pageController.RegisterHiddenField(StringLookup.Get(30), pageController.GetHttpParameter(StringLookup.Get(30)));
			pageController.RegisterHiddenField(StringLookup.Get(978), userId);
			pageController.RegisterHiddenField(StringLookup.Get(29), directoryId);
			pageController.RegisterHiddenField(StringLookup.Get(996), StringLookup.Get(105));
			// The submit marker is registered without a value; the submit check only tests whether
			// the parameter is present.
			pageController.RegisterHiddenField(StringLookup.Get(995));
			pageController.Write(StringLookup.Get(2092));
			pageController.Write(StringLookup.Get(51));
			pageController.Write(StringLookup.Get(2093), false);
			pageController.Write(StringLookup.Get(2094) + pageController.ImagesFolderPath + StringLookup.Get(2095), false);
			pageController.Write(StringLookup.Get(56));
			pageController.Write(StringLookup.Get(852), false);
			pageController.Write(StringLookup.Get(74) + pageController.GetLabel(StringLookup.Get(1389)), false);
			pageController.Write(StringLookup.Get(76), false);
			pageController.Write(StringLookup.Get(56));
			pageController.Write(StringLookup.Get(57));
			pageController.Write(StringLookup.Get(65));
			pageController.Write(StringLookup.Get(1012));
			pageController.Write(StringLookup.Get(1013));
			pageController.Write(StringLookup.Get(108));
			pageController.Write(StringLookup.Get(2096));
			pageController.Write(StringLookup.Get(1015));
			pageController.Write(StringLookup.Get(1016));
			pageController.Write(StringLookup.Get(1017));
			pageController.Write(StringLookup.Get(1018));
			pageController.Write(StringLookup.Get(1019));
			pageController.Write(StringLookup.Get(1020) + pageController.ScriptPath + StringLookup.Get(1021));
			pageController.Write(StringLookup.Get(1022));
			pageController.Write(StringLookup.Get(1023));
			pageController.Write(StringLookup.Get(2097));
			pageController.Write(StringLookup.Get(2098));
			pageController.Write(StringLookup.Get(1027));
			pageController.Write(StringLookup.Get(1028));
			pageController.Write(StringLookup.Get(1029));
			pageController.Write(StringLookup.Get(1030));
			pageController.Write(StringLookup.Get(1031));
			pageController.Write(StringLookup.Get(2099));
			pageController.Write(StringLookup.Get(1046));
			pageController.Write(StringLookup.Get(2100));
			pageController.Write(StringLookup.Get(2101));
			pageController.Write(StringLookup.Get(1049));
			pageController.Write(StringLookup.Get(1050));
			pageController.Write(StringLookup.Get(1051));
			pageController.Write(StringLookup.Get(1052));
			pageController.Write(StringLookup.Get(114));
			pageController.Write(StringLookup.Get(136));
			pageController.Write(StringLookup.Get(1053));
			pageController.Write(StringLookup.Get(51));
			pageController.Write(StringLookup.Get(852), false);
			// The search text is HTML-encoded before it is echoed back into the page.
			pageController.Write(StringLookup.Get(1054) + pageController.Server.HtmlEncode(searchText) + StringLookup.Get(1055), false);
			pageController.Write(StringLookup.Get(84) + pageController.GetLabel(StringLookup.Get(1056)) + StringLookup.Get(2102), false);
			pageController.Write(StringLookup.Get(56));
			pageController.Write(StringLookup.Get(852), false);
			pageController.Write(StringLookup.Get(1058) + pageController.ImagesFolderPath + StringLookup.Get(1059), false);
			pageController.Write(StringLookup.Get(56));
			pageController.Write(StringLookup.Get(57));
			pageController.Write(StringLookup.Get(65));
			pageController.Write(StringLookup.Get(2066));
			pageController.Write(StringLookup.Get(1061));
			pageController.Write(StringLookup.Get(2103));
			pageController.Write(StringLookup.Get(2067), false);
			pageController.Write(StringLookup.Get(74), false);
			pageController.Write(pageController.GetLabel(StringLookup.Get(1390)), false);
			pageController.Write(StringLookup.Get(76), false);
			pageController.Write(StringLookup.Get(56));
			pageController.Write(StringLookup.Get(1064));
			pageController.Write(StringLookup.Get(2067), false);
			pageController.Write(StringLookup.Get(74), false);
			pageController.Write(pageController.GetLabel(StringLookup.Get(1392)), false);
			pageController.Write(StringLookup.Get(76), false);
			pageController.Write(StringLookup.Get(56));
			pageController.Write(StringLookup.Get(57));
			pageController.Write(StringLookup.Get(51));
			pageController.Write(StringLookup.Get(1066), false);
			pageController.Write(StringLookup.Get(2104));
			// The left list gets options only when the group search was allowed and run.
			if (searchGroups != null)
			{
				pageController.BuildSelectOptions(searchGroups.Tables[StringLookup.Get(699)], StringLookup.Get(766), StringLookup.Get(599), pageController.GetLabel(StringLookup.Get(982)));
			}
			pageController.Write(StringLookup.Get(81));
			pageController.Write(StringLookup.Get(56));
			pageController.Write(StringLookup.Get(1074), false);
			pageController.Write(StringLookup.Get(1075), false);
			pageController.Write(StringLookup.Get(1076), false);
			pageController.Write(StringLookup.Get(1077), false);
			pageController.Write(StringLookup.Get(195));
			pageController.Write(StringLookup.Get(56));
			pageController.Write(StringLookup.Get(1066), false);
			pageController.Write(StringLookup.Get(2105));
			// userGroups is always set here, because both filter branches assign it and the catch
			// above returns on failure.
			pageController.BuildSelectOptions(userGroups.Tables[StringLookup.Get(699)], StringLookup.Get(766), StringLookup.Get(599), pageController.GetLabel(StringLookup.Get(982)));
			pageController.Write(StringLookup.Get(81));
			pageController.Write(StringLookup.Get(56));
			pageController.Write(StringLookup.Get(57));
			pageController.Write(StringLookup.Get(56));
			pageController.Write(StringLookup.Get(57));
			pageController.Write(StringLookup.Get(65));
			pageController.Write(StringLookup.Get(195));
			pageController.Write(StringLookup.Get(195));
			pageController.Write(StringLookup.Get(195));
			// Datasets are disposed only after both select lists have been built from them.
			if (searchGroups != null)
			{
				searchGroups.Dispose();
			}
			userGroups.Dispose();
			pageController.Write(StringLookup.Get(1079));
			pageController.Write(StringLookup.Get(51));
			pageController.Write(StringLookup.Get(852), false);
			pageController.Write(StringLookup.Get(1080) + pageController.GetLabel(StringLookup.Get(1387)) + StringLookup.Get(2077));
			pageController.Write(StringLookup.Get(84) + pageController.GetLabel(StringLookup.Get(1388)) + StringLookup.Get(2106), false);
			pageController.Write(StringLookup.Get(56));
			pageController.Write(StringLookup.Get(57));
			pageController.Write(StringLookup.Get(65));
			pageController.Write(StringLookup.Get(46));
			pageController.Write(StringLookup.Get(237));
			pageController.Write(StringLookup.Get(238));
		}
		/// <summary>
		/// Clears the caller's list and then adds 29 pairs, each a field key with its localized
		/// label, in a fixed order; calling it twice leaves the same contents.
		/// </summary>
		public static void BuildFilteredFields(PageController pageController, KeyedList filterFields)
		{
			filterFields.Clear();
			filterFields.Add(StringLookup.Get(538), pageController.GetLabel(StringLookup.Get(1523)));
			filterFields.Add(StringLookup.Get(536), pageController.GetLabel(StringLookup.Get(1533)));
			filterFields.Add(StringLookup.Get(542), pageController.GetLabel(StringLookup.Get(1511)));
			filterFields.Add(StringLookup.Get(554), pageController.GetLabel(StringLookup.Get(1508)));
			filterFields.Add(StringLookup.Get(556), pageController.GetLabel(StringLookup.Get(1506)));
			filterFields.Add(StringLookup.Get(566), pageController.GetLabel(StringLookup.Get(1512)));
			filterFields.Add(StringLookup.Get(544), pageController.GetLabel(StringLookup.Get(1529)));
			filterFields.Add(StringLookup.Get(546), pageController.GetLabel(StringLookup.Get(1524)));
			filterFields.Add(StringLookup.Get(548), pageController.GetLabel(StringLookup.Get(1519)));
			filterFields.Add(StringLookup.Get(550), pageController.GetLabel(StringLookup.Get(1527)));
			filterFields.Add(StringLookup.Get(552), pageController.GetLabel(StringLookup.Get(1526)));
			filterFields.Add(StringLookup.Get(558), pageController.GetLabel(StringLookup.Get(1522)));
			filterFields.Add(StringLookup.Get(560), pageController.GetLabel(StringLookup.Get(1513)));
			filterFields.Add(StringLookup.Get(562), pageController.GetLabel(StringLookup.Get(1521)));
			filterFields.Add(StringLookup.Get(564), pageController.GetLabel(StringLookup.Get(1528)));
			filterFields.Add(StringLookup.Get(568), pageController.GetLabel(StringLookup.Get(1530)));
			filterFields.Add(StringLookup.Get(570), pageController.GetLabel(StringLookup.Get(1531)));
			filterFields.Add(StringLookup.Get(572), pageController.GetLabel(StringLookup.Get(1505)));
			filterFields.Add(StringLookup.Get(574), pageController.GetLabel(StringLookup.Get(1532)));
			filterFields.Add(StringLookup.Get(576), pageController.GetLabel(StringLookup.Get(1507)));
			filterFields.Add(StringLookup.Get(578), pageController.GetLabel(StringLookup.Get(1504)));
			filterFields.Add(StringLookup.Get(584), pageController.GetLabel(StringLookup.Get(1514)));
			filterFields.Add(StringLookup.Get(586), pageController.GetLabel(StringLookup.Get(1515)));
			filterFields.Add(StringLookup.Get(588), pageController.GetLabel(StringLookup.Get(1516)));
			filterFields.Add(StringLookup.Get(590), pageController.GetLabel(StringLookup.Get(1517)));
			filterFields.Add(StringLookup.Get(592), pageController.GetLabel(StringLookup.Get(1518)));
			filterFields.Add(StringLookup.Get(582), pageController.GetLabel(StringLookup.Get(1510)));
			filterFields.Add(StringLookup.Get(580), pageController.GetLabel(StringLookup.Get(1509)));
			filterFields.Add(StringLookup.Get(594), pageController.GetLabel(StringLookup.Get(1525)));
		}
		/// <summary>
		/// Replaces the source user with the target user only when both belong to the same
		/// directory and the group query below returns no rows; otherwise it writes one error that
		/// combines every reason that applies.
		/// </summary>
		public static void ReplaceUsers(PageController pageController)
		{
			int sourceUserId = 0;
			int targetUserId = 0;
			int groupCount = 0;
			int sourceDirectoryId = 0;
			int targetDirectoryId = 0;
			string sourceDirectoryName = null;
			string errorMessage = null;
			bool directoriesDiffer = false;
			bool hasGroups = false;
			DirectoriesManager manager = null;
			manager = new DirectoriesManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
			DataSet groups, sourceDirectory;
			FilterCriteriaCollection filters = new FilterCriteriaCollection();
			// Both ids fall back to -1 when the parameter is missing or not an integer.
			sourceUserId = pageController.GetInt32HttpParameter(StringLookup.Get(978), -1);
			targetUserId = pageController.GetInt32HttpParameter(StringLookup.Get(1839), -1);
			filters.Add(new FilterCriteria(StringLookup.Get(978), sourceUserId, ComparisonOperators.Equal));
			filters.Add(new FilterCriteria(StringLookup.Get(2107), targetUserId, ComparisonOperators.NotEqual));
			// Selects group names linked to the source user, with a second criterion that excludes
			// rows equal to the target id.
			groups = manager.GetGroups(0, 0, new string[] { StringLookup.Get(599) }, null, filters);
			sourceDirectory = manager.GetDirectoryFromUser(sourceUserId);
			DataSet targetDirectory = manager.GetDirectoryFromUser(targetUserId);
			// Row 0 of each directory result is read without a count check; null field values
			// become -1, so two null directory ids compare as equal.
			sourceDirectoryId = DataAccess.GetInt32FieldValue(sourceDirectory.Tables[StringLookup.Get(768)].Rows[0][StringLookup.Get(29)], -1);
			targetDirectoryId = DataAccess.GetInt32FieldValue(targetDirectory.Tables[StringLookup.Get(768)].Rows[0][StringLookup.Get(29)], -1);
			sourceDirectoryName = DataAccess.GetStringFieldValue(sourceDirectory.Tables[StringLookup.Get(768)].Rows[0][StringLookup.Get(26)]);
			// The directory datasets are disposed as soon as the ids and the name have been copied
			// out.
			targetDirectory.Dispose();
			sourceDirectory.Dispose();
			groupCount = groups.Tables[StringLookup.Get(699)].Rows.Count;
			directoriesDiffer = (sourceDirectoryId != targetDirectoryId);
			hasGroups = (groupCount != 0);
			// Both conditions must hold. For example, same directory and zero groups runs the
			// replacement, while same directory with two groups writes an error listing both group
			// names.
			if (!directoriesDiffer && !hasGroups)
			{
				// The replacement is delegated to an application built by a factory from the
				// configured type name, and the acting user's id is passed along.
				DirectoryApplicationFactory.Create(pageController.DatabaseProviderName, pageController.DatabaseConnectionString, pageController.DirectoryApplicationAssemblyQualifiedName).Replace(sourceUserId, targetUserId, pageController.CurrentUserIdentity.UserId);
				pageController.GetLabel(StringLookup.Get(1458));
				pageController.Write(StringLookup.Get(2108));
			}
			else
			{
				if (directoriesDiffer)
				{
					// errorMessage starts as null; C# string concatenation treats null as empty,
					// so the first append yields just the label.
					errorMessage += pageController.GetLabel(StringLookup.Get(1352));
					errorMessage = errorMessage + StringLookup.Get(2109) + sourceDirectoryName + StringLookup.Get(76);
				}
				if (hasGroups)
				{
					// The separator fragment is added only when the directory message came first.
					errorMessage = errorMessage + (directoriesDiffer ? StringLookup.Get(2110) : string.Empty) + pageController.GetLabel(StringLookup.Get(1354));
					for (int index = 0; index < groupCount; index++)
					{
						// Each group name is appended in its own pair of wrapping fragments, in
						// query order.
						errorMessage += StringLookup.Get(2111) + DataAccess.GetFieldValue(groups.Tables[StringLookup.Get(699)].Rows[index][StringLookup.Get(599)]) + StringLookup.Get(76);
					}
				}
				// The assembled message goes out as one error; groups is disposed after either
				// branch.
				pageController.WriteErrorMessage(pageController.GetLabel(StringLookup.Get(1355)), errorMessage, null, false);
			}
			groups.Dispose();
		}
		/// <summary>
		/// The runtime runs this once, before the first use of any static member, so the
		/// initializers finish, in this order, before any page handler above runs.
		/// </summary>
		static UserPages()
		{
			NavigationInitializer.Initialize();
			SecurityInitializer.Initialize();
			ReportInitializer.Initialize();
			EventInitializer.Initialize();
			DefaultsInitializer.Initialize();
		}
	}
}
