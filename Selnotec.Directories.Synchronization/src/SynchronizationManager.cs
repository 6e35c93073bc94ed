/*
 * Synchronizes the users, groups, manager hierarchy and group memberships of one configured
 * directory, read from an ADS or LDAP directory or from text files, into the USERS, GROUPS and
 * USERS_GROUPS tables, and also provisions single users who sign in through OIDC. Synchronize
 * loads the directory row into instance fields and validates the mappings and required fields. It
 * then runs SynchronizeObjects for groups, then for users, then SynchronizeHierarchy, then
 * SynchronizeObjects for relationships, and finally UpdateVirtualGroups. All of these share the
 * DataSet held in the users field and one database transaction. Each SynchronizeObjects pass loads
 * local rows, loads remote rows into a clone of the local table, merges them with LoadDataRow
 * keyed on the sync field, turns unmatched rows into deletions, validates and logs them, and
 * writes the changes through DataAdapters. The license check runs after all writes and before the
 * commit, so a license violation rolls the whole run back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Resources;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using System.Web.UI;
using System.Xml;
using Selnotec.My;
using Selnotec.My.Collections;
using Selnotec.My.Data;
using Selnotec.My.DateTimes;
using Selnotec.My.Enums;
using Selnotec.My.Globalization;
using Selnotec.My.Security;
using Selnotec.Security;
using Selnotec.Workflow.Directories;
using DeployLX.Licensing.v5;

namespace Selnotec.Directories.Synchronization
{
	public class SynchronizationManager : System.Web.UI.Page
	{
		#region Constants

		/// <summary>
		/// Index into the three-element synchro mode arrays: slot 1 enables applying modifications
		/// to rows that already exist locally.
		/// </summary>
		private const int Update = 1;
		/// <summary>
		/// Index into the synchro mode arrays: slot 2 enables deleting, archiving or disabling
		/// local rows that are absent from the source. LoadDirectoryProperties only sets it in
		/// MIRROR mode.
		/// </summary>
		private const int Delete = 2;
		/// <summary>
		/// One progress character is written to the HTML output every this many rows. For example,
		/// 250 rows produce two characters.
		/// </summary>
		private const int ProgressBarSize = 100;
		/// <summary>
		/// License limits at or above this value are treated as unlimited, and no count check is
		/// made for them. IsUnlimitedUsersLicense treats negative values the same way.
		/// </summary>
		private const int LicenseUnlimitedUsersCount = 1000000;

		/// <summary>
		/// Name of the table of synchronized, non-archived users of the current directory. After
		/// the users pass it keeps the final IDs, which the hierarchy and relationship passes look
		/// up.
		/// </summary>
		private const string LocalUsersDataTableName = "LOCAL_USERS";
		/// <summary>
		/// Users of the current directory with SYNCHRO = N. A source user whose name is found here
		/// is refused, and the manager lookup also uses this table.
		/// </summary>
		private const string LocalNotSyncUsersDataTableName = "LOCAL_USERS_NOTSYNC";
		/// <summary>
		/// Non-archived users of other directories. They are used to refuse name collisions and to
		/// resolve managers by USERNAME or OBJECTSID.
		/// </summary>
		private const string LocalOtherUsersDataTableName = "LOCAL_USERS_OTHERS";
		private const string RemoteUsersDataTableName = "REMOTE_USERS";
		private const string RemoteHierarchyTableName = "REMOTE_HIERARCHY";

		private const string LocalGroupsDataTableName = "LOCAL_GROUPS";
		/// <summary>
		/// Groups of the directory that have a DATASOURCE_QUERY. A synchronized group may not reuse
		/// one of their names.
		/// </summary>
		private const string LocalVirtualGroupsDataTableName = "LOCAL_GROUPS_VIRTUAL";
		private const string LocalNotSyncGroupsDataTableName = "LOCAL_GROUPS_NOTSYNC";
		private const string RemoteGroupsDataTableName = "REMOTE_GROUPS";

		/// <summary>
		/// Memberships read from the source during the groups pass, keyed by the prefixed user and
		/// group sync values.
		/// </summary>
		private const string RemoteRelationsDataTableName = "REMOTE_USERS_GROUPS";
		private const string LocalRelationsDataTableName = "LOCAL_USERS_GROUPS";

		/// <summary>
		/// Names of users whose deletion, archive or disable succeeded, keyed by USERNAME. Used for
		/// logging, and to drop those rows from LOCAL_USERS after the database update.
		/// </summary>
		private const string LocalDeletedAndArchivedUsersTableName = "LOCAL_USERS_ARCHIVED";
		private const string LocalDeletedGroupsTableName = "LOCAL_GROUPS_DELETED";

		/// <summary>
		/// MODE_USER or MODE_GROUP value that enables updates but not deletions. It is also written
		/// as the log action for updates.
		/// </summary>
		private const string AddAndUpdateMode = "UPDATE";
		/// <summary>
		/// MODE_USER or MODE_GROUP value that enables both updates and deletions.
		/// </summary>
		private const string MirrorMode = "MIRROR";

		private const string ProgressBarChar = "|";
		/// <summary>
		/// Timestamp format of each log-file line. The log XSD date is reformatted with this
		/// pattern, for example 2000-01-01T00:00:00Z.
		/// </summary>
		private const string Iso8601Pattern = "yyyy-MM-dd'T'HH:mm:ss'Z'";

		#endregion

		#region Fields

		/// <summary>
		/// Set by LoadDirectoryProperties or SynchronizeOidcUser. Used in every filter and stamped
		/// on new users and groups.
		/// </summary>
		private int directoryId;
		private string directoryName;
		/// <summary>
		/// Local column that identifies a user on both sides, such as USERNAME or OBJECTSID.
		/// LOCAL_USERS is keyed on it, so the remote and local rows merge through it.
		/// </summary>
		private string usersSyncField;
		private string groupsSyncField;
		/// <summary>
		/// Username prefix handed to the connectors. SynchronizeHierarchy also prepends it to the
		/// manager name before looking the manager up in LOCAL_USERS and in the not-synced users.
		/// </summary>
		private string syncUsersPrefix;
		private string syncGroupsPrefix;
		private string baseRemoteAddress; //web path or full path
		private string csvSeparator;
		/// <summary>
		/// ACTIVE value for newly added users. It falls back to Y when the directory column is
		/// empty.
		/// </summary>
		private string newUserActive;
		/// <summary>
		/// USER_DELETION_MODE of the directory. Any value other than ARCHIVE is passed to
		/// TryToDeleteUser as true.
		/// </summary>
		private string userDeletionMode;

		private string remoteAccount;
		/// <summary>
		/// Clear text obtained in LoadDirectoryProperties by decrypting DIR_PASSWORD. It stays null
		/// when that column is empty.
		/// </summary>
		private string remotePassword;

		/// <summary>
		/// XML field mapping with line breaks and tabs stripped. It is parsed by LoadFieldsMapping
		/// for the LDAP and TEXT connectors; ADS uses the fixed tables instead.
		/// </summary>
		private string xmlGroupMapping;
		private string xmlUserMapping;
		private string ldapQueryUser;
		private string ldapQueryGroup;
		private string activeDirectoryPath;
		private string filepath;
		/// <summary>
		/// Directory TYPE. The code branches on ADS, LDAP and TEXT. Any other value goes through
		/// the text connector when loading remote data.
		/// </summary>
		private string directoryConnector;
		private bool synchronizeUsers;
		private bool synchronizeGroups;
		/// <summary>
		/// When set, ADS queries end with the subtree scope. Otherwise the scope part is left
		/// empty.
		/// </summary>
		private bool deepSearchMode;
		private bool useLdapConnector;

		// we must keep this variable after the class creation. Otherwise, causes
		// termination exception when running SynchronizationManager instance in another appdomain
		private readonly bool useGlobalResources; 
		private readonly DirectoriesManager myDirectoriesManager;
		private readonly SynchronizationDefaultProperties defaultProperties;
		/// <summary>
		/// Working DataSet shared by every pass. Tables added by one pass, such as the remote
		/// relations loaded with groups or the local users, are read by later passes. A new DataSet
		/// is created at the start of each Synchronize run.
		/// </summary>
		private DataSet users;
		private readonly TextWriter htmlOutput;
		/// <summary>
		/// Per-run semicolon-separated log. WriteCsvLog writes to it whenever no explicit path is
		/// given, so it must be open before any WriteLog call whose display[1] is true.
		/// </summary>
		private StreamWriter logFile;
		private readonly StreamWriter syncFile;
		/// <summary>
		/// Maps each local column name to the source attribute name. Its keys are also the columns
		/// compared for changes and the columns written by UpdateGroups.
		/// </summary>
		private Hashtable groupFieldsMap;
		/// <summary>
		/// Maps each local user column to its source attribute. Its keys decide which columns are
		/// compared, checked as required and written by UpdateUsers.
		/// </summary>
		private Hashtable userFieldsMap;
		private ArrayList userFieldsToCompare;
		private ArrayList relationshipFieldsToCompare;
		private ArrayList groupFieldsToCompare;
		/// <summary>
		/// Maps column names to DataRowRequiredField. A fatal entry makes a missing value reject
		/// the row; a non-fatal entry only warns.
		/// </summary>
		private Hashtable userRequiredFields;
		private Hashtable groupRequiredFields;
		private Hashtable relationshipRequiredFields;
		/// <summary>
		/// Three flags indexed by the Update and Delete constants. Slot 0 is always true, meaning
		/// additions are always applied.
		/// </summary>
		private bool[] usersSynchroMode;
		private bool[] groupsSynchroMode;
		/// <summary>
		/// Derived from the user and group modes: a slot is enabled when either side enables it.
		/// </summary>
		private bool[] relationshipsSynchroMode;
		/// <summary>
		/// Used only to convert log timestamps for the HTML output, so it must be set when the mode
		/// is Manual.
		/// </summary>
		private readonly TimeZoneInformation currentUserTimeZone;
		/// <summary>
		/// Manual selects HTML output and page global resources for labels. The other modes write
		/// only to the log file and use file or embedded resources.
		/// </summary>
		private readonly LaunchingMode outputType;
		/// <summary>
		/// Maps each timezone identifier to its display name. GetTimezoneProperty accepts a mapped
		/// ID_TIMEZONE only if it is a key here.
		/// </summary>
		private readonly Hashtable timezonesId;
		/// <summary>
		/// Refilled with a fixed column mapping before each pass. It is not read anywhere in this
		/// class.
		/// </summary>
		private readonly Hashtable selectedColumns;
		/// <summary>
		/// Rules object handed to TryToDeleteUser and TryToDeleteGroup to decide the deletion
		/// level.
		/// </summary>
		private readonly WorkflowDirectoryDeletionRules workflowDirectoryDeletionRules;
		/// <summary>
		/// Embedded resources. Used for labels outside Manual mode when no matching global .resx
		/// file was found.
		/// </summary>
		private readonly ResourceManager resourcesManager;
		/// <summary>
		/// Keep trace of groups whose deletions have been rejected because of dependencies
		/// </summary>
		private List<int> groupDeletionsRejectedList;
		/// <summary>
		/// Keep trace of users whose deletions have been rejected because of dependencies
		/// </summary>
		private List<int> userDeletionsRejectedList;

		#endregion

		#region Enumerations

		/// <summary>
		/// Chooses the output and label source. Manual writes HTML to htmlOutput and reads labels
		/// through the page's global resources. The other values use only the log file.
		/// </summary>
		public enum LaunchingMode
		{
			Manual,
			Automatic,
			External,
			Advanced,
		}

		/// <summary>
		/// The EnumLiteral values become the Type written to logs, and after GetLabel they become
		/// the upper-case type column of the log file.
		/// </summary>
		public enum ObjectTypes
		{
			[EnumLiteral("user")]
			Users,

			[EnumLiteral("group")]
			Groups,

			[EnumLiteral("relationship")]
			Relationships,

			[EnumLiteral("VirtualGroup")]
			VirtualGroup,

			[EnumLiteral("Hierarchy")]
			Hierarchy,

			[EnumLiteral("General")]
			None
		}

		#endregion

		#region Constructors

		/// <summary>
		/// Creates a manager with no HTML writer and no user timezone. It therefore needs a
		/// launching mode other than Manual, because WriteHtmlLog uses both in Manual mode.
		/// </summary>
		public SynchronizationManager(
			string providerName, 
			string connectionString, 
			SynchronizationDefaultProperties defaultProperties, 
			LaunchingMode outputType
			)
			: this(providerName, connectionString, null, null, defaultProperties, outputType)
		{
		}

		/// <summary>
		/// Builds the data-access helpers from the provider and connection string, decides the
		/// label source and caches the timezone list. No directory is read until Synchronize or
		/// SynchronizeOidcUser runs.
		/// </summary>
		public SynchronizationManager(
			string providerName,
			string connectionString,
			TextWriter htmlOutput,
			TimeZoneInformation currentUserTimeZone,
			SynchronizationDefaultProperties defaultProperties,
			LaunchingMode outputType
			)
		{
			this.htmlOutput = htmlOutput;
			this.outputType = outputType;
			this.currentUserTimeZone = currentUserTimeZone;
			this.defaultProperties = defaultProperties;

			this.timezonesId = new Hashtable();
			this.selectedColumns = new Hashtable();
			this.myDirectoriesManager = new DirectoriesManager(providerName, connectionString);
			this.workflowDirectoryDeletionRules = new WorkflowDirectoryDeletionRules(this.myDirectoriesManager);

			// s'il existe un répertoire pour les ressources globales alors
			// les instances de cette classe (qui est utilisée depuis un processus de scheduling en général) doivent utiliser
			// les messages du niveau global.
			resourcesManager = new ResourceManager(typeof(Resource));
			// For en-US, useGlobalResources stays false and the embedded resources are used. For
			// another culture, such as fr-FR, it becomes true only if
			// Selnotec.Directories.Synchronization.fr-FR.resx exists in the global resources
			// folder.
			if (Thread.CurrentThread.CurrentCulture.Name != "en-US")
			{
				string resourceFileName = string.Format("{0}.{1}.resx", "Selnotec.Directories.Synchronization", Thread.CurrentThread.CurrentCulture.Name);
				useGlobalResources = File.Exists(defaultProperties.ApplicationGlobalResourcesPath + "/" + resourceFileName);
			}

			// Hashtable.Add throws if two zones report the same identifier, which would fail the
			// constructor.
			foreach (TimeZoneInformation tzi in TimeZoneInformation.GetTimeZones(false))
			{
				this.timezonesId.Add(tzi.Identifier, tzi.DisplayName);
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// Synchronizes the directory whose DIRNAME equals the given name. testMode rolls back
		/// every change at the end, when this call owns the transaction.
		/// </summary>
		public string Synchronize(string name, bool testMode)
		{
			FilterCriteriaCollection filterCriteriaCollection = new FilterCriteriaCollection();
			filterCriteriaCollection.Add(new FilterCriteria("DIRNAME", name, ComparisonOperators.Equal));

			return this.Synchronize(filterCriteriaCollection, testMode);
		}

		/// <summary>
		/// Synchronizes the directory whose ID_DIRECTORY equals the given id. Otherwise it behaves
		/// like the name overload.
		/// </summary>
		public string Synchronize(int id, bool testMode)
		{
			FilterCriteriaCollection filterCriteriaCollection = new FilterCriteriaCollection();
			filterCriteriaCollection.Add(new FilterCriteria("ID_DIRECTORY", id, ComparisonOperators.Equal));

			return this.Synchronize(filterCriteriaCollection, testMode);
		}

		/// <summary>
		/// Runs one full synchronization and returns null on every path: outcomes are reported only
		/// through the HTML output and the log file. Failures before the log file is open roll back
		/// and rethrow. Later failures are logged, and then Dispose(true) closes the log, disposes
		/// the DataSet and rolls back.
		/// </summary>
		public string Synchronize(FilterCriteriaCollection filterCriteriaCollection, bool testMode)
		{
			// These are reused for the license check. The first three hold the NBADMINISTRATORS,
			// NBREQUESTERS and NBUSERS limits; the next three hold the active administrator,
			// requester and user counts. -1 means not set. The three flags record which limit was
			// exceeded.
			int usersToCreateCount = -1, usersToUpdateCount = -1, usersToDeleteCount = -1, usersToArchiveCount = -1, usersToDisableCount = -1, usersToIgnoreCount = -1;
			string remotePath;
			string localPath;
			bool sFatalError = false, uFatalError = false, oFatalError = false;

			//initializing of the dataset
			this.users = new DataSet();
			// When a transaction is already open, the final commit or rollback is left to whoever
			// opened it.
			bool ownTransaction = !this.myDirectoriesManager.InnerDataAccess.IsActiveTransaction;
			if (ownTransaction)
			{
				//if on ne possède pas de transaction active, on en démarre une nouvelle, sinon on est dans un scénario de test
				//on utilise une transaction qui va être rollbackée à la fin pour que les tests ne modifient pas jeu de données existant
				this.myDirectoriesManager.InnerDataAccess.BeginTransaction();
			}

			//loading directory properties

			try
			{
				// Fills all directory fields. It throws if no directory matches the filter.
				this.LoadDirectoryProperties(filterCriteriaCollection);
			}
			catch
			{
				if (ownTransaction) this.myDirectoriesManager.InnerDataAccess.RollbackTransaction();
				throw;
			}

			//beginning of synchronisation
			this.WriteHtmlLog(this.GetLabel("SynchronizationDirectoryTitle"), " : " + HttpUtility.HtmlEncode(this.directoryName) + "<br>", true);
			// HTML only: the log file is not open yet, and a file write would need it.
			this.WriteLog(new SynchronizationRowLog(this.GetLabel("Synchronization" + (testMode ? "Test" : "") + "BeginningTitle"), "black", false, true, ObjectTypes.None), 1, new[] { true, false });

			//checking files log
			try
			{


				// Creates the log folder if needed, then deletes .xml and .log files whose
				// creation time is older than DirectorySynchronizationHistoryLogs days. With a
				// setting of 30, a file created 31 days ago is removed.
				if (!Directory.Exists(this.defaultProperties.DirectorySynchronizationLogFilePath)) Directory.CreateDirectory(this.defaultProperties.DirectorySynchronizationLogFilePath);

				var xmlLogFolder = new DirectoryInfo(this.defaultProperties.DirectorySynchronizationLogFilePath);
				foreach (FileInfo file in xmlLogFolder.GetFiles("*.xml"))
					if (DateTime.Compare(file.CreationTimeUtc, DateTime.UtcNow.AddDays(-this.defaultProperties.DirectorySynchronizationHistoryLogs)) < 0)
						file.Delete();

				foreach (FileInfo file in xmlLogFolder.GetFiles("*.log"))
					if (DateTime.Compare(file.CreationTimeUtc, DateTime.UtcNow.AddDays(-this.defaultProperties.DirectorySynchronizationHistoryLogs)) < 0)
						file.Delete();
			}
			catch (Exception e)
			{
				if (ownTransaction) this.myDirectoriesManager.InnerDataAccess.RollbackTransaction();
				// Only the message of the original exception is kept in the rethrown exception.
				throw new Exception(e.Message);
			}
			try
			{
				// The folder setting is concatenated directly, so it needs a trailing separator
				// for the file to land inside the folder. The UTC "u" timestamp is stripped of
				// colons, dashes and Z, and the space becomes an underscore, giving
				// yyyyMMdd_HHmmss_<directory name>.log.
				string logFilepath = defaultProperties.DirectorySynchronizationLogFilePath +
							  DateTime.UtcNow.ToString("u").Replace(":", "").Replace(" ", "_").Replace("-", "").Replace("Z", "") + "_" +
							  this.directoryName + ".log";

				this.logFile = File.CreateText(logFilepath);
				// Each line reaches the file as it is written, so a crash keeps the log up to the
				// failure.
				this.logFile.AutoFlush = true;

				// File only, because the same title was already sent to the HTML output before the
				// file existed.
				this.WriteLog(this.GetLabel("Synchronization" + (testMode ? "Test" : "") + "BeginningTitle"), ObjectTypes.None, new[] { false, true });
				this.WriteLog(this.GetLabel("SynchronizationOpenLogFile"), ObjectTypes.None, new[] { true, false });
			}
			catch (Exception e)
			{
				this.logFile?.Close();
				if (ownTransaction) this.myDirectoriesManager.InnerDataAccess.RollbackTransaction();
				throw new Exception(e.Message);
			}

			// load and check required fields
			try
			{
				this.WriteLog(this.GetLabel("SynchronizationCheckRequiredFields"), ObjectTypes.None, new[] { true, false });
				// Required fields must be built before CheckRequirements, which reads them after
				// the mappings load.
				this.LoadRequiredFields();
				this.CheckSynchronizationProperties();
			}
			catch (Exception e)
			{
				// Exceptions thrown by these checks carry resource keys as messages, so the
				// message is translated here.
				this.WriteLog(new SynchronizationRowLog(this.GetLabel(e.Message), "red", true, false), 2);
				this.WriteLog(new SynchronizationRowLog(this.GetLabel("SynchronizationEndTitle"), "black", false, true), 2);

				this.Dispose(true);

				return null;
			}

			//loading mappings
			try
			{
				this.WriteLog(this.GetLabel("SynchronizationMappingLoading"), ObjectTypes.None, new[] { true, false });

				// ADS uses built-in mappings. Other connectors need a user mapping, and a group
				// mapping only when groups are synchronized.
				if (this.directoryConnector != "ADS")
				{
					if (string.IsNullOrEmpty(this.xmlUserMapping)) throw new Exception("ErrorSynchroUserMappingUndefined");
					if (string.IsNullOrEmpty(this.xmlGroupMapping) && this.synchronizeGroups) throw new Exception("ErrorSynchroGroupMappingUndefined");
				}

				this.groupFieldsMap = this.LoadFieldsMapping(ObjectTypes.Groups);
				this.userFieldsMap = this.LoadFieldsMapping(ObjectTypes.Users);
				this.userFieldsToCompare = new ArrayList(this.userFieldsMap.Keys);
				this.groupFieldsToCompare = new ArrayList(this.groupFieldsMap.Keys);
				// Relationship rows count as changed only when one of these two keys differs.
				this.relationshipFieldsToCompare = new ArrayList(new object[] { "ID_USER", "ID_GROUP" });
			}
			catch (Exception e)
			{
				this.WriteLog(new SynchronizationRowLog(this.GetLabel(e.Message), "red", true, false), 2);
				this.WriteLog(new SynchronizationRowLog(this.GetLabel("SynchronizationEndTitle"), "black", false, true), 2);

				this.Dispose(true);

				return null;
			}

			//checking requirements
			try
			{
				this.WriteLog(this.GetLabel("SynchronizationCheckRequirements"), ObjectTypes.None, new[] { true, false });

				// Throws a message that is already translated, which is why the catch below logs
				// e.Message without GetLabel.
				this.CheckRequirements(this.groupFieldsMap, this.groupRequiredFields, ObjectTypes.Groups);
				this.CheckRequirements(this.userFieldsMap, this.userRequiredFields, ObjectTypes.Users);
			}
			catch (Exception e)
			{
				this.WriteLog(new SynchronizationRowLog(e.Message, "red", true, false), 2);
				this.WriteLog(new SynchronizationRowLog(this.GetLabel("SynchronizationEndTitle"), "black", false, true), 2);

				this.Dispose(true);

				return null;
			}

			//building tables for hierarchy and users <=> groups relationships
			this.WriteLog(this.GetLabel("SynchronizationInitialization"), ObjectTypes.None, 2, new[] { true, false });

			//hierarchy table
			DataTable remoteHierarchyTable = new DataTable { TableName = RemoteHierarchyTableName };
			// Filled by the user connectors: one row per source user, with the manager's name and,
			// when known, the manager's object SID.
			remoteHierarchyTable.Columns.Add("USERNAME", typeof(string));
			remoteHierarchyTable.Columns.Add("MANAGER", typeof(string));
			remoteHierarchyTable.Columns.Add("MANAGER_OBJECTSID", typeof(string));

			this.users.Tables.Add(remoteHierarchyTable);

			//users/groups relashionships
			DataTable remoteRelationsDataTable = new DataTable { TableName = RemoteRelationsDataTableName };
			// Column names are the text prefix followed by the sync field. For example, prefix U_
			// and sync field USERNAME give U_USERNAME. The relationship pass relies on these exact
			// names.
			remoteRelationsDataTable.Columns.Add(this.defaultProperties.DirectorySynchronizationTextUserPrefix + this.usersSyncField, typeof(string));
			remoteRelationsDataTable.Columns.Add(this.defaultProperties.DirectorySynchronizationTextGroupPrefix + this.groupsSyncField, typeof(string));

			this.users.Tables.Add(remoteRelationsDataTable);

			//deleting users
			DataTable tempTable = new DataTable { TableName = LocalDeletedAndArchivedUsersTableName };
			tempTable.Columns.Add("USERNAME", typeof(string));
			tempTable.Columns.Add("DELETION_TYPE", typeof(string));
			tempTable.Columns.Add("SYNC_FIELD_NAME", typeof(string));
			// Keying by USERNAME makes a second Add for the same name throw a ConstraintException.
			tempTable.PrimaryKey = new[] { tempTable.Columns["USERNAME"] };

			this.users.Tables.Add(tempTable);

			//deleting groups
			tempTable = new DataTable { TableName = LocalDeletedGroupsTableName };
			tempTable.Columns.Add("GROUPNAME", typeof(string));
			tempTable.Columns.Add("DELETION_TYPE", typeof(string));
			tempTable.Columns.Add("SYNC_FIELD_NAME", typeof(string));
			tempTable.PrimaryKey = new[] { tempTable.Columns["GROUPNAME"] };

			this.users.Tables.Add(tempTable);

			// Groups run before users because the groups pass also fills REMOTE_USERS_GROUPS.
			// Users run before hierarchy and relationships because both read the final LOCAL_USERS
			// rows.
			this.WriteLog(new SynchronizationRowLog(this.GetLabel("SynchronizationTreatmentBeginning"), "black", false, true, ObjectTypes.None), 2, new[] { true, false });

			//synchronizing groups
			if (this.synchronizeGroups)
			{
				this.WriteLog(new SynchronizationRowLog(this.GetLabel("SynchronizationGroupSectionHeader"), "black", false, true, ObjectTypes.Groups));
				// Refills the shared selectedColumns table with the fixed group mapping.
				LoadGroupFieldsMapping(this.selectedColumns);

				try
				{
					// Any exception is logged and ends the run with a rollback. Later passes do
					// not run.
					this.SynchronizeObjects(ObjectTypes.Groups, LocalGroupsDataTableName, RemoteGroupsDataTableName);
				}
				catch (Exception e)
				{
					this.WriteLog(new SynchronizationRowLog(e.Message, "red", true, false, ObjectTypes.Groups), 2);
					this.WriteLog(new SynchronizationRowLog(this.GetLabel("SynchronizationEndTitle"), "black", false, true), 2);

					this.Dispose(true);

					return null;
				}
			}

			if (this.synchronizeUsers)
			{
				this.WriteLog(new SynchronizationRowLog(this.GetLabel("SynchronizationUsersSectionHeader"), "black", false, true, ObjectTypes.Users));
				LoadUserFieldsMapping(this.selectedColumns);

				try
				{
					this.SynchronizeObjects(ObjectTypes.Users, LocalUsersDataTableName, RemoteUsersDataTableName);
				}
				catch (Exception e)
				{
					this.WriteLog(new SynchronizationRowLog(e.Message, "red", true, false, ObjectTypes.Users), 2);
					this.WriteLog(new SynchronizationRowLog(this.GetLabel("SynchronizationEndTitle"), "black", false, true), 2);

					this.Dispose(true);

					return null;
				}
			}

			//synchronizing hierarchy
			if (this.synchronizeUsers)
			{
				this.WriteLog(new SynchronizationRowLog(this.GetLabel("SynchronizationHierarchySectionHeader"), "black", false, true, ObjectTypes.Hierarchy));
				LoadHierarchyFieldsMapping(this.selectedColumns);

				try
				{
					this.SynchronizeHierarchy();
				}
				catch (Exception e)
				{
					this.WriteLog(new SynchronizationRowLog(e.Message, "red", true, false, ObjectTypes.Hierarchy), 2);
					this.WriteLog(new SynchronizationRowLog(this.GetLabel("SynchronizationEndTitle"), "black", false, true), 2);

					this.Dispose(true);

					return null;
				}
			}

			//synchronizing users/groups relationships
			if (this.synchronizeUsers && this.synchronizeGroups)
			{
				this.WriteLog(new SynchronizationRowLog(this.GetLabel("SynchronizationRelationshipsSectionHeader"), "black", false, true, ObjectTypes.Relationships));
				this.LoadRelationshipFieldsMapping(this.selectedColumns);

				try
				{
					this.SynchronizeObjects(ObjectTypes.Relationships, LocalRelationsDataTableName, RemoteRelationsDataTableName);
				}
				catch (Exception e)
				{
					this.WriteLog(new SynchronizationRowLog(e.Message, "red", true, false, ObjectTypes.Relationships), 2);
					this.WriteLog(new SynchronizationRowLog(this.GetLabel("SynchronizationEndTitle"), "black", false, true), 2);

					this.Dispose(true);

					return null;
				}
			}

			//updating virtual groups
			if (this.synchronizeUsers && this.synchronizeGroups)
			{
				this.WriteLog(new SynchronizationRowLog(this.GetLabel("SynchronizationVirtualGroupSectionHeader"), "black", false, true, ObjectTypes.VirtualGroup));
				try
				{
					// Recomputes the membership of every query-based group of the directory after
					// the regular memberships are written.
					this.UpdateVirtualGroups();
				}
				catch (Exception e)
				{
					this.WriteLog(new SynchronizationRowLog(e.Message, "red", true, false, ObjectTypes.VirtualGroup), 2);
					this.WriteLog(new SynchronizationRowLog(this.GetLabel("SynchronizationEndTitle"), "black", false, true), 2);

					this.Dispose(true);

					return null;
				}
			}

			// If the license is in floating network mode, license release must be done on the shared path

			if (!string.IsNullOrEmpty(ConfigurationManager.AppSettings["WebConfigPath"]))
			{
				// With a WebConfigPath setting, the license is searched beside that file: a path
				// ending in web.config becomes the same folder ending in bin. Otherwise it uses
				// the web application's own bin folder, which needs an HTTP context.
				remotePath = ConfigurationManager.AppSettings["WebConfigPath"].ToLowerInvariant().Replace("web.config", "bin");
				localPath = this.defaultProperties.ApplicationSerialNumber;
			}
			else
			{
				remotePath = Page.Server.MapPath("~") + "/bin";
				localPath = ConfigurationManager.AppSettings["ApplicationSerialNumber"];
			}

			// Checking current license information
			try
			{
				//pour finir on doit relever la version et le type de licence pour ajouter les contraintes qui vont avec
				//et avant toute chose on entre en contact avec notre licence. Si la licence a expiré on arrête TOUT!

				DeployLX.Licensing.v5.LicenseValidationRequestInfo requestInfo = new DeployLX.Licensing.v5.LicenseValidationRequestInfo();
				requestInfo.AddSearchPath(remotePath);
				requestInfo.SerialNumbers = new string[] {localPath};
				requestInfo.DontShowForms = true;
				// Validate throws when no valid license is found. The catch below then ends the
				// run and rolls everything back.
				SecureLicense license = SecureLicenseManager.Validate(this, typeof(SynchronizationManager), requestInfo);

				string value = license.Values["NBADMINISTRATORS"];
				// A missing value leaves -1, and an unparsable value is reset to -1, so -1 always
				// means the license sets no limit.
				if (!string.IsNullOrEmpty(value) && !int.TryParse(value, out usersToCreateCount))
				{
					usersToCreateCount = -1;
				}

				value = license.Values["NBREQUESTERS"];
				if (!string.IsNullOrEmpty(value) && !int.TryParse(value, out usersToUpdateCount))
				{
					usersToUpdateCount = -1;
				}

				value = license.Values["NBUSERS"];
				if (!string.IsNullOrEmpty(value) && !int.TryParse(value, out usersToDeleteCount))
				{
					usersToDeleteCount = -1;
				}

				//count actual licensed resources only if not a free/trial... don't want to count all users before processing in that case!
				if (license.Edition != "Free" && license.Edition != "Trial")
				{
					// Administrator mode: only the number of active administrators is compared to
					// NBADMINISTRATORS.
					if (usersToCreateCount >= 0)
					{
						usersToArchiveCount = myDirectoriesManager.CountActiveAdministrators();
						if (usersToArchiveCount > usersToCreateCount) sFatalError = true;
					}
					else if (usersToUpdateCount >= 0)
					{
						// Here we are in requester mode. We have to check user and requester constraints

						// Check requesters count
						if (usersToUpdateCount < LicenseUnlimitedUsersCount)
						{
							usersToDisableCount = myDirectoriesManager.CountActiveRequesters();
							if (usersToDisableCount > usersToUpdateCount)
							{
								uFatalError = true;
							}
						}

						// Check users count
						if (usersToDeleteCount >= 0 && usersToDeleteCount < LicenseUnlimitedUsersCount)
						{
							// Reuses the requester count when the requester check already fetched
							// it.
							if (usersToDisableCount == -1)
							{
								usersToDisableCount = myDirectoriesManager.CountActiveRequesters();
							}

							// Only non-requesters count against NBUSERS. For example, 130 active
							// users with 25 requesters give 105, which exceeds an NBUSERS of 100
							// and fails the run.
							usersToIgnoreCount = myDirectoriesManager.CountActiveUsers() - usersToDisableCount;
							if (usersToIgnoreCount > usersToDeleteCount)
							{
								oFatalError = true;
							}
						}
					}
					else if (usersToDeleteCount >= 0 && usersToDeleteCount < LicenseUnlimitedUsersCount)
					{
						usersToIgnoreCount = myDirectoriesManager.CountActiveUsers();
						if (usersToIgnoreCount > usersToDeleteCount) oFatalError = true;
					}

					// The checks run after all passes have written to the database, so
					// Dispose(true) undoes the entire synchronization when a limit is exceeded.
					// Each message is formatted with the actual count and then the limit.
					if (sFatalError)
					{
						this.WriteLog(new SynchronizationRowLog(string.Format(this.GetLabel("LicenseUsr003"), usersToArchiveCount.ToString(), usersToCreateCount.ToString()), "red", true, false, ObjectTypes.Users), 2);
						this.WriteLog(new SynchronizationRowLog(this.GetLabel("SynchronizationEndTitle"), "black", false, true), 2);

						this.Dispose(true);

						return null;
					}
					if (uFatalError)
					{
						this.WriteLog(new SynchronizationRowLog(string.Format(this.GetLabel("LicenseUsr002"), usersToDisableCount.ToString(), usersToUpdateCount.ToString()), "red", true, false, ObjectTypes.Users), 2);
						this.WriteLog(new SynchronizationRowLog(this.GetLabel("SynchronizationEndTitle"), "black", false, true), 2);

						this.Dispose(true);

						return null;
					}
					if (oFatalError)
					{
						this.WriteLog(new SynchronizationRowLog(string.Format(this.GetLabel("LicenseUsr001"), usersToIgnoreCount.ToString(), usersToDeleteCount.ToString()), "red", true, false, ObjectTypes.Users), 2);
						this.WriteLog(new SynchronizationRowLog(this.GetLabel("SynchronizationEndTitle"), "black", false, true), 2);

						this.Dispose(true);

						return null;
					}
				}
			}
			catch
			{
				//unable to check because licence information cannot be loaded or because license has expired
				this.WriteLog(new SynchronizationRowLog("The license file is missing, invalid or your trial period has expired.", "red", true, false, ObjectTypes.Users), 2);
				this.WriteLog(new SynchronizationRowLog(this.GetLabel("SynchronizationEndTitle"), "black", false, true), 2);

				this.Dispose(true);

				return null;
			}

			// A test run discards its changes by rolling back. A normal run commits, but only when
			// this call opened the transaction.
			if (ownTransaction)
			{
				if (testMode)
				{
					this.myDirectoriesManager.InnerDataAccess.RollbackTransaction();
				}
				else
				{
					this.myDirectoriesManager.InnerDataAccess.CommitTransaction();
				}
			}

			this.WriteLog(new SynchronizationRowLog(this.GetLabel("SynchronizationEndTitle"), "black", false, true), 2);
			// Closes the log and disposes the DataSet without touching the transaction.
			this.Dispose(false);

			return null;
		}

		/// <summary>
		/// Replaces the contents of the given table with the fixed ADS group mapping: local column
		/// names as keys, directory attribute names as values.
		/// </summary>
		public static void LoadGroupFieldsMapping(Hashtable groupFields)
		{
			groupFields.Clear();
			groupFields.Add("OBJECTSID", "objectSid");
			groupFields.Add("GROUPNAME", "sAMAccountName");
			groupFields.Add("DESCRIPTION", "Description");
			groupFields.Add("EMAIL", "mail");
			groupFields.Add("GROUPNUMBER", "groupCode");
			groupFields.Add("ADS_PATH", "AdsPath");
			groupFields.Add("ADS_DN", "DistinguishedName");
			groupFields.Add("ADS_CN", "cn");
		}

		/// <summary>
		/// Replaces the contents of the given table with the fixed ADS user mapping. These keys
		/// decide which user columns are compared and written in an ADS synchronization.
		/// </summary>
		public static void LoadUserFieldsMapping(Hashtable userFields)
		{
			userFields.Clear();
			userFields.Add("OBJECTSID", "objectSid");
			userFields.Add("USERNAME", "sAMAccountName");
			userFields.Add("LASTNAME", "sn");
			userFields.Add("FIRSTNAME", "givenName");
			userFields.Add("PASSWORD", "userPassword");
			userFields.Add("EMAIL", "mail");
			userFields.Add("PHONE", "telephoneNumber");
			userFields.Add("MOBILE", "mobile");
			userFields.Add("PAGER", "pager");
			userFields.Add("FAX", "facSimileTelephoneNumber");
			userFields.Add("OFFICE", "physicalDeliveryOfficeName");
			userFields.Add("DEPARTMENT", "department");
			userFields.Add("COMPANY", "company");
			userFields.Add("JOBTITLE", "title");
			userFields.Add("INITIALS", "initials");
			userFields.Add("PERSONALTITLE", "personalTitle");
			userFields.Add("EMPLOYEENUMBER", "employeeID");
			userFields.Add("EMPLOYEETYPE", "employeeType");
			userFields.Add("POSTALADDRESS", "postalAddress");
			userFields.Add("POSTALCODE", "postalCode");
			userFields.Add("CITY", "l");
			userFields.Add("STATE", "st");
			userFields.Add("COUNTRY", "co");
			userFields.Add("ADS_PATH", "ADsPath");
			userFields.Add("ADS_CN", "cn");
			userFields.Add("ADS_DN", "distinguishedName");
			userFields.Add("EXTATT_1", "extensionAttribute1");
			userFields.Add("EXTATT_2", "extensionAttribute2");
			userFields.Add("EXTATT_3", "extensionAttribute3");
			userFields.Add("EXTATT_4", "extensionAttribute4");
			userFields.Add("EXTATT_5", "extensionAttribute5");
			userFields.Add("MANAGER", "manager");

		}

		/// <summary>
		/// Same keys as LoadUserFieldsMapping, each with an empty attribute name.
		/// </summary>
		public static void LoadEmptyUserFieldsMapping(Hashtable userFields)
		{
			userFields.Clear();
			userFields.Add("OBJECTSID", "");
			userFields.Add("USERNAME", "");
			userFields.Add("LASTNAME", "");
			userFields.Add("FIRSTNAME", "");
			userFields.Add("PASSWORD", "");
			userFields.Add("EMAIL", "");
			userFields.Add("PHONE", "");
			userFields.Add("MOBILE", "");
			userFields.Add("PAGER", "");
			userFields.Add("FAX", "");
			userFields.Add("OFFICE", "");
			userFields.Add("DEPARTMENT", "");
			userFields.Add("COMPANY", "");
			userFields.Add("JOBTITLE", "");
			userFields.Add("INITIALS", "");
			userFields.Add("PERSONALTITLE", "");
			userFields.Add("EMPLOYEENUMBER", "");
			userFields.Add("EMPLOYEETYPE", "");
			userFields.Add("POSTALADDRESS", "");
			userFields.Add("POSTALCODE", "");
			userFields.Add("CITY", "");
			userFields.Add("STATE", "");
			userFields.Add("COUNTRY", "");
			userFields.Add("ADS_PATH", "");
			userFields.Add("ADS_CN", "");
			userFields.Add("ADS_DN", "");
			userFields.Add("EXTATT_1", "");
			userFields.Add("EXTATT_2", "");
			userFields.Add("EXTATT_3", "");
			userFields.Add("EXTATT_4", "");
			userFields.Add("EXTATT_5", "");
			userFields.Add("MANAGER", "");

		}

		/// <summary>
		/// Returns the auto-synchronized, non-built-in directories whose frequency is due now. DAY
		/// is always due. WEEK and MONTH are due on the matching day, and any other frequency is
		/// dropped.
		/// </summary>
		public DataSet GetScheduledDirectoriesToSynchronize(int directorySyncDayOfWeek, int directorySyncDayOfMonth)
		{
			FilterCriteriaCollection filtres = new FilterCriteriaCollection();
			filtres.Add(new FilterCriteria("SYNC_AUTO", "Y", ComparisonOperators.Equal));
			filtres.Add(new FilterCriteria("BUILTIN", "Y", ComparisonOperators.NotEqual));
			// Directory types that are never synchronized by this class are excluded.
			filtres.Add(new FilterCriteria("TYPE", "'NONE', 'AZURE_SCIM_V2', 'SELF_PROVISIONING'", ComparisonOperators.NotInList));

			DataSet directoriesToSynchronize = this.myDirectoriesManager.GetDirectories(0, 0, new[] { "ID_DIRECTORY", "DIRNAME", "FREQUENCY" }, null, filtres);

			foreach (DataRow currentDirectory in directoriesToSynchronize.Tables["DIRECTORIES"].Rows)
			{
				string freq = DataAccess.GetStringFieldValue(currentDirectory, "FREQUENCY");
				switch (freq)
				{
					case "DAY":
						continue;
					case "WEEK":
						// Format "d" on DayOfWeek gives its number with Sunday as 0, so a
						// directorySyncDayOfWeek of 1 selects Monday in UTC.
						if (DateTime.UtcNow.DayOfWeek.ToString("d") == Convert.ToString(directorySyncDayOfWeek)) continue;
						break;
					case "MONTH":
						// Compares against the UTC day of the month. A value of 31 is therefore
						// never due in shorter months.
						if (DateTime.UtcNow.Day == directorySyncDayOfMonth) continue;
						break;
				}

				// Marks the row deleted. AcceptChanges below removes it, so the returned table
				// holds only due directories.
				currentDirectory.Delete();
			}

			directoriesToSynchronize.AcceptChanges();

			return directoriesToSynchronize;
		}

		/// <summary>
		/// Same directory filter as the scheduled variant, without the auto-sync and frequency
		/// conditions.
		/// </summary>
		public DataSet GetAllDirectoriesToSynchronize()
		{
			FilterCriteriaCollection filtres = new FilterCriteriaCollection();
			filtres.Add(new FilterCriteria("BUILTIN", "Y", ComparisonOperators.NotEqual));
			filtres.Add(new FilterCriteria("TYPE", "'NONE', 'AZURE_SCIM_V2', 'SELF_PROVISIONING'", ComparisonOperators.NotInList));

			return myDirectoriesManager.GetDirectories(0, 0, new[] { "ID_DIRECTORY", "DIRNAME", "FREQUENCY" }, null, filtres);
		}

		/// <summary>
		/// USERNAME and LASTNAME are always required, plus the sync field when it is neither of
		/// them. For example, EMAIL gives USERNAME, LASTNAME, EMAIL.
		/// </summary>
		public static string[] GetRequiredUserFields(string usersSyncField)
		{
			if (usersSyncField != "USERNAME" && usersSyncField != "LASTNAME")
			{
				return new[] {"USERNAME", "LASTNAME", usersSyncField};
			}
			return new[] {"USERNAME", "LASTNAME"};
		}

		/// <summary>
		/// GROUPNAME, plus the sync field when it differs. For example, OBJECTSID gives GROUPNAME,
		/// OBJECTSID.
		/// </summary>
		public static string[] GetRequiredGroupFields(string groupsSyncField)
		{
			if (groupsSyncField != "GROUPNAME")
			{
				return new[] {"GROUPNAME", groupsSyncField};
			}
			return new[] {"GROUPNAME"};
		}

		#endregion

		#region Methods - Private

		/// <summary>
		/// A row is fatal if any error sits on a column that is not a required field, or is not a
		/// serialized row log, or belongs to a required field flagged fatal. SYNCHRO is never a
		/// required field, so an error set there always rejects the row.
		/// </summary>
		private static bool HasDataRowFatalErrors(DataRow row, Hashtable requiredFields)
		{
			if (!row.HasErrors) return false;

			foreach (DataColumn dc in row.GetColumnsInError())
			{
				if (!requiredFields.Contains(dc.ColumnName) || !SynchronizationRowLog.IsSerializedRowLog(row.GetColumnError(dc))) return true;
				if (((DataRowRequiredField)requiredFields[dc.ColumnName]).FatalError) return true;
			}

			return false;
		}

		/// <summary>
		/// Returns the ID_TIMEZONE to store. When the column is not mapped, an existing row keeps
		/// its original value and a new row gets the default timezone. A mapped value is kept only
		/// if it is a known timezone. Otherwise a warning is attached to the column and the same
		/// fallback is used.
		/// </summary>
		private int GetTimezoneProperty(DataRow localRow, string type)
		{
			SynchronizationRowLog log;

			if (!this.userFieldsMap.ContainsKey("ID_TIMEZONE"))
			{
				return localRow.RowState != DataRowState.Added ? DataAccess.GetInt32FieldValue(localRow["ID_TIMEZONE", DataRowVersion.Original], this.defaultProperties.DirectoryNewUserDefaultTimezone) : this.defaultProperties.DirectoryNewUserDefaultTimezone;
			}

			// A null value becomes -1, which selects the BadFormatted message. For example, a new
			// row with 0 builds the key SynchronizationErrorBadFormattedAddedTimezone.
			int timezone = DataAccess.GetInt32FieldValue(localRow["ID_TIMEZONE"], -1);
			if (this.timezonesId.ContainsKey(timezone)) return timezone;

			log = new SynchronizationRowLog
			{
				XsdDate = DateTimesHelper.UniversalXsdNow,
				Message = this.GetLabel("SynchronizationError" + (timezone <= 0 ? "BadFormatted" : "Undefined") + (localRow.RowState == DataRowState.Added ? "Added" : "Modified") + "Timezone"),
				Color = "orange",
				Error = false,
				Warning = true,
				Type = type
			};

			// The serialized log is on a required column with a non-fatal flag (unless the sync
			// field is ID_TIMEZONE), so the row is kept and only warned about.
			localRow.SetColumnError("ID_TIMEZONE", log.ToString());

			return localRow.RowState != DataRowState.Added ? DataAccess.GetInt32FieldValue(localRow["ID_TIMEZONE", DataRowVersion.Original], this.defaultProperties.DirectoryNewUserDefaultTimezone) : this.defaultProperties.DirectoryNewUserDefaultTimezone;
		}

		/// <summary>
		/// The synchronization is really made in this method. First of all, the remote objects are loaded (the directory is browsed).
		/// In a second time, the directory and tables in memory are compared. This method contruct data charges to update database.
		/// </summary>
		/// <param name="objectType">The type of synchronization to launch : by user of by group</param>
		/// <param name="localTableName"></param>
		/// <param name="remoteTableName"></param> 
		private void SynchronizeObjects(ObjectTypes objectType, string localTableName, string remoteTableName)
		{
			// idObjToAdd is the next ID given to an added user or group. objectsCounter counts
			// user deletions, archives and disables against the maximum deletion count.
			int idObjToAdd = 0, objAdded = 0, objModified = 0, objDeleted = 0, disabled = 0, archived = 0, skipped = 0, errNbr = 0, warNbr = 0, objectsCounter = 0;
			int dataRowIndex;

			string usernameLogIdentifier = null; // This field is used for logs only

			string remoteLdapQuery = null;           // -- Idem --
			string remoteLdapQueryVirtualMemberOf = null;// -- Idem --

			string fullPath;
			string logPattern = null;
			bool[] synchroMode = null;
			// Column names whose values fill the placeholders of logPattern, in order. For users,
			// {0} is USERNAME, {1} is the sync value and {2} is ID_USER.
			object syncFields = null; // Fields which identify the sync field identifier and the localname identifier
			List<string> objectSIDList = null;
			DataTable localTable;
			DataTable remoteTable;
			Hashtable requiredFields = null;
			DataRow currentDataRow = null;
			DataRow tempDataRow;
			DataView tempDataView = null;
			ArrayList fieldsToCompare = null;

			SynchronizationRowLog log = new SynchronizationRowLog();
			FilterCriteriaCollection filtres = new FilterCriteriaCollection();

			string objectTypeLabel = this.GetLabel(EnumsHelper.GetEnumLiteral(objectType));
			// The raw literal goes into logs as Type. The translated form is not used further in
			// this method.
			string objectTypeString = EnumsHelper.GetEnumLiteral(objectType);

			this.WriteLog(this.GetLabel("SynchronizationLoadLocalData"), objectType);

			switch (objectType)
			{
				case ObjectTypes.Users:
					fieldsToCompare = this.userFieldsToCompare;
					requiredFields = this.userRequiredFields;
					synchroMode = this.usersSynchroMode;
					usernameLogIdentifier = "ID_USER";
					logPattern = this.GetLabel("SynchronizationUserLogPattern");
					syncFields = new[] { "USERNAME", this.usersSyncField, usernameLogIdentifier };
					this.userDeletionsRejectedList = new List<int>();

					// Synchronized, non-archived users of this directory, with all columns. These
					// are the rows the source can update or remove.
					filtres.Add(new FilterCriteria("ID_DIRECTORY", this.directoryId, ComparisonOperators.Equal));
					filtres.Add(new FilterCriteria("SYNCHRO", "Y", ComparisonOperators.Equal));
					filtres.Add(new FilterCriteria("ARCHIVE", "N", ComparisonOperators.Equal));
					this.myDirectoriesManager.FillUsers(this.users, localTableName, 0, 0, new[] { "*" }, null, filtres);

					filtres.Clear();
					filtres.Add(new FilterCriteria("ID_DIRECTORY", this.directoryId, ComparisonOperators.Equal));
					filtres.Add(new FilterCriteria("ARCHIVE", "N", ComparisonOperators.Equal));
					filtres.Add(new FilterCriteria("SYNCHRO", "N", ComparisonOperators.Equal));
					// Only the name, ID and sync value are needed to detect collisions with users
					// that are not synchronized.
					this.myDirectoriesManager.FillUsers(this.users, LocalNotSyncUsersDataTableName, 0, 0, this.usersSyncField == "USERNAME" ? new[] { "USERNAME", "ID_USER" } : new[] { "USERNAME", "ID_USER", this.usersSyncField }, null, filtres);

					filtres.Clear();
					filtres.Add(new FilterCriteria("ID_DIRECTORY", this.directoryId, ComparisonOperators.NotEqual));
					filtres.Add(new FilterCriteria("ARCHIVE", "N", ComparisonOperators.Equal));

					// OBJECTSID is always loaded from other directories so that
					// SynchronizeHierarchy can match a manager by SID. A sync field of OBJECTSID
					// already supplies it.
					switch (this.usersSyncField)
					{
						case "USERNAME":
							this.myDirectoriesManager.FillUsers(this.users, LocalOtherUsersDataTableName, 0, 0, new[] { "USERNAME", "ID_USER", "OBJECTSID" }, null, filtres);
							break;
						case "OBJECTSID":
							this.myDirectoriesManager.FillUsers(this.users, LocalOtherUsersDataTableName, 0, 0, new[] { "USERNAME", "ID_USER", this.usersSyncField }, null, filtres);
							break;
						default:
							this.myDirectoriesManager.FillUsers(this.users, LocalOtherUsersDataTableName, 0, 0, new[] { "USERNAME", "ID_USER", "OBJECTSID", this.usersSyncField }, null, filtres);
							break;
					}

					break;

				case ObjectTypes.Groups:
					fieldsToCompare = this.groupFieldsToCompare;
					requiredFields = this.groupRequiredFields;
					synchroMode = this.groupsSynchroMode;
					usernameLogIdentifier = "ID_GROUP";
					logPattern = this.GetLabel("SynchronizationGroupLogPattern");
					syncFields = new[] { "GROUPNAME", this.groupsSyncField };
					this.groupDeletionsRejectedList = new List<int>();

					filtres.Add(new FilterCriteria("ID_DIRECTORY", this.directoryId, ComparisonOperators.Equal));
					filtres.Add(new FilterCriteria("SYNCHRO", "Y", ComparisonOperators.Equal));
					// Only regular synchronized groups. Groups with a DATASOURCE_QUERY are
					// query-based and are handled by UpdateVirtualGroups.
					filtres.Add(new FilterCriteria("DATASOURCE_QUERY", null, ComparisonOperators.IsNull));
					this.myDirectoriesManager.FillGroups(this.users, localTableName, 0, 0, new[] { "*" }, null, filtres);

					filtres.Clear();
					filtres.Add(new FilterCriteria("ID_DIRECTORY", this.directoryId, ComparisonOperators.Equal));
					filtres.Add(new FilterCriteria("DATASOURCE_QUERY", null, ComparisonOperators.IsNotNull));
					this.myDirectoriesManager.FillGroups(this.users, LocalVirtualGroupsDataTableName, 0, 0, new[] { "GROUPNAME" }, null, filtres);

					filtres.Clear();
					filtres.Add(new FilterCriteria("ID_DIRECTORY", this.directoryId, ComparisonOperators.Equal));
					filtres.Add(new FilterCriteria("SYNCHRO", "Y", ComparisonOperators.NotEqual));
					this.myDirectoriesManager.FillGroups(this.users, LocalNotSyncGroupsDataTableName, 0, 0, new[] { "GROUPNAME" }, null, filtres);

					break;

				case ObjectTypes.Relationships:
					fieldsToCompare = this.relationshipFieldsToCompare;
					requiredFields = this.relationshipRequiredFields;
					synchroMode = this.relationshipsSynchroMode;
					logPattern = this.GetLabel("SynchronizationRelashionshipLogPattern");
					syncFields = new[] { "USERNAME", this.defaultProperties.DirectorySynchronizationTextUserPrefix + this.usersSyncField, "GROUPNAME", this.defaultProperties.DirectorySynchronizationTextGroupPrefix + this.groupsSyncField };

					// Only memberships where both the user and the group belong to this directory,
					// are synchronized, and the group is not query-based.
					filtres.Add(new FilterCriteria("USERS_DIRECTORY", this.directoryId, ComparisonOperators.Equal));
					filtres.Add(new FilterCriteria("GROUPS_DIRECTORY", this.directoryId, ComparisonOperators.Equal));
					filtres.Add(new FilterCriteria("GROUPS.DATASOURCE_QUERY", null, ComparisonOperators.IsNull));
					filtres.Add(new FilterCriteria("GROUPS_SYNCHRO", "Y", ComparisonOperators.Equal));
					filtres.Add(new FilterCriteria("USERS_SYNCHRO", "Y", ComparisonOperators.Equal));

					// Maps result columns to source expressions. A null value keeps the column as
					// it is, and the prefixed keys take the users' and groups' sync columns.
					Hashtable usersGroupsFields = new Hashtable();
					usersGroupsFields.Add("ID_USER", null);
					usersGroupsFields.Add("ID_GROUP", null);
					usersGroupsFields.Add("ID_DIRECTORY", null); //ce champ est justement créé...
					usersGroupsFields.Add(this.defaultProperties.DirectorySynchronizationTextUserPrefix + this.usersSyncField, "USERS." + this.usersSyncField);
					usersGroupsFields.Add(this.defaultProperties.DirectorySynchronizationTextGroupPrefix + this.groupsSyncField, "GROUPS." + this.groupsSyncField);
					usersGroupsFields.Add("USERNAME", null);
					usersGroupsFields.Add("GROUPNAME", null);

					this.myDirectoriesManager.FillUsersGroupsRelationships(this.users, LocalRelationsDataTableName, usersGroupsFields, filtres);

					break;
			}

			// Reading object list from the database
			localTable = this.users.Tables[localTableName];

			// We have to filter objects which are in another directory but considered as identical
			// (example : local username and remote objectSID equal)
			// We have to filter objects which are in another directory with an identical directory identifier

			try
			{
				switch (objectType)
				{
					case ObjectTypes.Users:
						// Keying by the sync field is what lets LoadDataRow match each remote row
						// to its local row.
						localTable.PrimaryKey = new[] { localTable.Columns[this.usersSyncField] };
						if (this.usersSyncField != "USERNAME")
						{
							// When another field is the key, USERNAME still has to be unique and
							// non-null, so a duplicate or missing name fails on load.
							UniqueConstraint uniqueConstraint = new UniqueConstraint("Username", localTable.Columns["USERNAME"], false);
							localTable.Constraints.Add(uniqueConstraint);
							this.users.Tables[LocalUsersDataTableName].Columns["USERNAME"].AllowDBNull = false;
						}
						else
						{
							this.users.Tables[LocalUsersDataTableName].Columns[this.usersSyncField].AllowDBNull = false;
						}

						// Collision lookups below use Find by USERNAME on these tables.
						this.users.Tables[LocalNotSyncUsersDataTableName].PrimaryKey = new[] { this.users.Tables[LocalNotSyncUsersDataTableName].Columns["USERNAME"] };
						this.users.Tables[LocalOtherUsersDataTableName].PrimaryKey = new[] { this.users.Tables[LocalOtherUsersDataTableName].Columns["USERNAME"] };
						break;

					case ObjectTypes.Groups:
						localTable.PrimaryKey = new[] { localTable.Columns[this.groupsSyncField] };
						if (this.groupsSyncField != "GROUPNAME")
						{
							UniqueConstraint uniqueConstraint = new UniqueConstraint("Groupname", localTable.Columns["GROUPNAME"], false);
							localTable.Constraints.Add(uniqueConstraint);
							this.users.Tables[LocalGroupsDataTableName].Columns["GROUPNAME"].AllowDBNull = false;
						}
						else
						{
							this.users.Tables[LocalGroupsDataTableName].Columns[this.groupsSyncField].AllowDBNull = false;
						}

						this.users.Tables[LocalVirtualGroupsDataTableName].PrimaryKey = new[] { this.users.Tables[LocalVirtualGroupsDataTableName].Columns["GROUPNAME"] };
						this.users.Tables[LocalNotSyncGroupsDataTableName].PrimaryKey = new[] { this.users.Tables[LocalNotSyncGroupsDataTableName].Columns["GROUPNAME"] };
						// REMOTE_USERS_GROUPS is keyed on the prefixed pair before the connector
						// fills it, so the same membership cannot be added twice.
						this.users.Tables[RemoteRelationsDataTableName].PrimaryKey = new[] { this.users.Tables[RemoteRelationsDataTableName].Columns[this.defaultProperties.DirectorySynchronizationTextUserPrefix + this.usersSyncField], this.users.Tables[RemoteRelationsDataTableName].Columns[this.defaultProperties.DirectorySynchronizationTextGroupPrefix + this.groupsSyncField] };
						this.users.Tables[RemoteRelationsDataTableName].Columns[this.defaultProperties.DirectorySynchronizationTextUserPrefix + this.usersSyncField].AllowDBNull = false;
						this.users.Tables[RemoteRelationsDataTableName].Columns[this.defaultProperties.DirectorySynchronizationTextGroupPrefix + this.groupsSyncField].AllowDBNull = false;

						break;

					case ObjectTypes.Relationships:
						// A membership is identified by its user and group IDs.
						localTable.PrimaryKey = new[] { localTable.Columns["ID_USER"], localTable.Columns["ID_GROUP"] };
						break;
				}
			}
			catch (Exception e)
			{
				this.WriteLog(new SynchronizationRowLog(e.Message, "red", true, false, objectType), 1);
				// The detail is logged first, and then a translated generic error stops the run.
				throw new Exception(this.GetLabel("SynchronizationErrorLoadLocalData"));
			}

			this.WriteLog(this.GetLabel("SynchronizationLoadLocalDataCompleted"), objectType);

			// Loading objets from disk (directory or text files).
			try
			{
				this.WriteLog(this.GetLabel("SynchronizationLoadRemoteData"), objectType);

				//we need to create the remote table
				if (objectType == ObjectTypes.Relationships)
				{
					// The memberships were already read by the groups pass, so nothing is loaded
					// here.
					remoteTable = this.users.Tables[RemoteRelationsDataTableName];
				}
				else
				{
					// The clone copies the local columns, key and constraints, so a remote row's
					// ItemArray lines up column by column with the local row it merges into.
					remoteTable = localTable.Clone();
					remoteTable.TableName = remoteTableName;
					this.users.Tables.Add(remoteTable);

					if (this.directoryConnector == "ADS" || this.directoryConnector == "LDAP")
					{
						switch (this.directoryConnector)
						{
							//ads
							case "ADS":

								if (this.baseRemoteAddress.ToUpper().Contains("<LDAP://"))
								{
									this.baseRemoteAddress = "<LDAP://" + this.baseRemoteAddress.Remove(0, 8);
								}

								switch (objectType)
								{
									case ObjectTypes.Users:
										// The query parts are the address, filter, attributes and
										// scope, separated by semicolons. The scope is subtree in
										// deep search mode and empty otherwise.
										remoteLdapQuery = baseRemoteAddress + ";(&(objectCategory=person)(objectClass=user)(sn=*)(sAMAccountName=*));*" + (deepSearchMode ? ";subtree" : ";");
										break;

									case ObjectTypes.Groups:
										remoteLdapQuery = baseRemoteAddress + ";(objectCategory=group);*" + (deepSearchMode ? ";subtree" : ";");
										// For groups, a second user query is passed along with the
										// group query for membership lookup.
										remoteLdapQueryVirtualMemberOf = baseRemoteAddress + ";(&(objectCategory=person)(objectClass=user));*" + (deepSearchMode ? ";subtree" : ";");
										break;
								}
								break;

							case "LDAP":

								if (objectType == ObjectTypes.Users)
								{
									remoteLdapQuery = Connectors.LdapConnector.FormatLdapQuery(ldapQueryUser);
								}
								else if (objectType == ObjectTypes.Groups)
								{
									remoteLdapQuery = Connectors.LdapConnector.FormatLdapQuery(ldapQueryGroup);
									remoteLdapQueryVirtualMemberOf = Connectors.LdapConnector.FormatLdapQuery(ldapQueryUser);
								}
								break;
						}

						Hashtable hashtableErrorsAndWarnings;

						switch (objectType)
						{
							case ObjectTypes.Users:
								Connectors.LdapConnector.LoadUsers(remoteLdapQuery, this.remoteAccount, this.remotePassword, this.usersSyncField, this.syncUsersPrefix, this.users, RemoteUsersDataTableName, RemoteHierarchyTableName, this.userFieldsMap, this.defaultProperties.DirectorySynchronizationQueryPageSize, out hashtableErrorsAndWarnings);

								// When any problem was reported, all three tables (errors,
								// warnings and manager errors) are read, so the connector must
								// supply every one of them. Each entry is only logged and does not
								// stop the pass.
								if (hashtableErrorsAndWarnings.Count > 0)
								{
									foreach (object key in ((Hashtable)hashtableErrorsAndWarnings["UserErrors"]).Keys)
									{
										this.WriteLog(new SynchronizationRowLog(this.GetLabel("SynchronizationLoadRemoteDataUserError") + " : " + ((Hashtable)hashtableErrorsAndWarnings["UserErrors"])[key], "black", false, false, objectType), 1);
									}

									foreach (object key in ((Hashtable)hashtableErrorsAndWarnings["UserWarnings"]).Keys)
									{
										this.WriteLog(new SynchronizationRowLog(this.GetLabel("SynchronizationLoadRemoteDataUserWarning") + " : " + ((Hashtable)hashtableErrorsAndWarnings["UserWarnings"])[key], "black", false, false, objectType), 1);
									}

									foreach (object key in ((Hashtable)hashtableErrorsAndWarnings["ManagerErrors"]).Keys)
									{
										this.WriteLog(new SynchronizationRowLog(this.GetLabel("SynchronizationLoadRemoteDataErrorUserManager") + " : " + ((Hashtable)hashtableErrorsAndWarnings["ManagerErrors"])[key], "black", false, false, objectType), 1);
									}
								}

								break;

							case ObjectTypes.Groups:
								// When this option is on, the sync values of groups used in
								// participants are collected (distinct and non-empty) and passed
								// to the connector along with the flag.
								if (this.defaultProperties.DirectorySynchronizationSyncGroupMembersUsedInParticipantOnly)
								{
									objectSIDList = new List<string>();
									DataSet groupsUsedInParticipants = this.myDirectoriesManager.GetGroupsUsedInParticipant(this.directoryId);

									// If the result lacks the sync column, the list stays empty.
									if (groupsUsedInParticipants.Tables["GROUPS"].Columns.Contains(this.groupsSyncField))
									{
										foreach (DataRow groupUsedInParticipant in groupsUsedInParticipants.Tables["GROUPS"].Rows)
										{
											if (!string.IsNullOrEmpty((string)groupUsedInParticipant[this.groupsSyncField]) && !objectSIDList.Contains((string)groupUsedInParticipant[this.groupsSyncField])) objectSIDList.Add((string)groupUsedInParticipant[this.groupsSyncField]);
										}
									}
									groupsUsedInParticipants?.Dispose();
								}

								Connectors.LdapConnector.LoadGroups(remoteLdapQuery, remoteLdapQueryVirtualMemberOf, this.remoteAccount, this.remotePassword, this.usersSyncField, this.groupsSyncField, this.defaultProperties.DirectorySynchronizationTextUserPrefix, this.defaultProperties.DirectorySynchronizationTextGroupPrefix, this.syncUsersPrefix, this.syncGroupsPrefix, this.users, RemoteGroupsDataTableName, RemoteRelationsDataTableName, this.groupFieldsMap, this.userFieldsMap, this.defaultProperties.DirectorySynchronizationQueryPageSize, this.defaultProperties.DirectorySynchronizationSyncGroupMembersUsedInParticipantOnly, objectSIDList, out hashtableErrorsAndWarnings);

								if (hashtableErrorsAndWarnings.Count > 0)
								{
									foreach (object key in ((Hashtable)hashtableErrorsAndWarnings["GroupErrors"]).Keys)
									{
										this.WriteLog(new SynchronizationRowLog(this.GetLabel("SynchronizationLoadRemoteDataUserError") + " : " + ((Hashtable)hashtableErrorsAndWarnings["GroupErrors"])[key], "black", false, false, objectType), 1);
									}

									foreach (object key in ((Hashtable)hashtableErrorsAndWarnings["GroupWarnings"]).Keys)
									{
										this.WriteLog(new SynchronizationRowLog(this.GetLabel("SynchronizationLoadRemoteDataGroupWarning") + " : " + ((Hashtable)hashtableErrorsAndWarnings["GroupWarnings"])[key], "black", false, false, objectType), 1);
									}

									foreach (object key in ((Hashtable)hashtableErrorsAndWarnings["MemberErrors"]).Keys)
									{
										this.WriteLog(new SynchronizationRowLog(this.GetLabel("SynchronizationLoadRemoteDataErrorGroupMember") + " : " + ((Hashtable)hashtableErrorsAndWarnings["MemberErrors"])[key], "black", false, false, objectType), 1);
									}
								}

								break;
						}
					}
					else
					{
						switch (objectType)
						{
							//we must generate the final full path + fileName
							case ObjectTypes.Users:
								// The text connector derives file names from FILE_PATH. For
								// example, a FILE_PATH of export reads export_USER.txt,
								// export_GROUP.txt and export_USERGROUP.txt.
								fullPath = baseRemoteAddress + "_USER.txt";
								Connectors.TextConnector.LoadUsers(this.csvSeparator, fullPath, RemoteUsersDataTableName, RemoteHierarchyTableName, this.syncUsersPrefix, this.usersSyncField, this.users, this.userFieldsMap);
								break;

							case ObjectTypes.Groups:
								string fileNameGroupContent = baseRemoteAddress + "_GROUP.txt";
								string fileNameGroupMemberContent = baseRemoteAddress + "_USERGROUP.txt";

								Connectors.TextConnector.LoadGroups(
									this.usersSyncField, 
									this.groupsSyncField, 
									this.csvSeparator, 
									fileNameGroupContent, 
									fileNameGroupMemberContent, 
									RemoteGroupsDataTableName, 
									RemoteRelationsDataTableName, 
									this.defaultProperties.DirectorySynchronizationTextUserPrefix, 
									this.defaultProperties.DirectorySynchronizationTextGroupPrefix, 
									this.syncUsersPrefix, 
									this.syncGroupsPrefix, 
									this.users, 
									this.groupFieldsMap, 
									this.userFieldsMap
									);
								break;
						}
					}

					// Marks every loaded remote row Unchanged before the merge.
					remoteTable.AcceptChanges();
				}
			}
			catch (Exception e)
			{
				this.WriteLog(new SynchronizationRowLog(e.Message, "red", true, false, objectType), 1);
				throw new Exception(this.GetLabel("SynchronizationErrorLoadRemoteData"));
			}

			if (objectType == ObjectTypes.Relationships)
			{
				//we need to add these fields to manage logs
				this.users.Tables[RemoteRelationsDataTableName].Columns.Add("USERNAME");
				this.users.Tables[RemoteRelationsDataTableName].Columns.Add("GROUPNAME");
			}

			this.WriteLog(this.GetLabel("SynchronizationLoadRemoteDataCompleted"), objectType);

			// We compare objects (users/group) in databases and objects in directory (or text files)
			this.WriteLog(this.GetLabel("SynchronizationMergeData"), objectType);

			// BeginLoadData suspends constraint checks and index upkeep during LoadDataRow.
			// EndLoadData below turns them back on.
			dataRowIndex = 0;

			switch (objectType)
			{
				case ObjectTypes.Users:
					localTable.BeginLoadData();
					// A USERNAME-sorted view lets the merge find the local row that already owns a
					// remote name when the key is another field.
					if (this.usersSyncField != "USERNAME") tempDataView = new DataView(localTable) { Sort = "USERNAME" };
					break;

				case ObjectTypes.Groups:
					localTable.BeginLoadData();
					if (this.groupsSyncField != "GROUPNAME") tempDataView = new DataView(localTable) { Sort = "GROUPNAME" };
					break;

				case ObjectTypes.Relationships:
					localTable.BeginLoadData();
					break;
			}

			// Merge loop. For a remote row whose key already exists locally, LoadDataRow copies
			// its values into that row and marks it Modified. Otherwise it adds a new row. Local
			// rows never matched stay Unchanged, and the apply step treats them as absent from the
			// source.
			foreach (DataRow remoteRow in remoteTable.Rows)
			{
				dataRowIndex++;
				if (dataRowIndex % ProgressBarSize == 0) this.WriteHtmlLog("", ProgressBarChar, false);

				object[] itemArray = null;
				if (objectType == ObjectTypes.Relationships)
				{
					// After reading the file/directory, we find the object in local datasource 
					// with username or groupname (this.usersSyncField and this.groupsSyncField)
					DataRow dr1 = this.users.Tables[LocalUsersDataTableName].Rows.Find(DataAccess.GetFieldValue(remoteRow[this.defaultProperties.DirectorySynchronizationTextUserPrefix + this.usersSyncField]));
					{
						if (dr1 != null) remoteRow["USERNAME"] = dr1["USERNAME"];
					}

					DataRow dr2 = this.users.Tables[LocalGroupsDataTableName].Rows.Find(DataAccess.GetFieldValue(remoteRow[this.defaultProperties.DirectorySynchronizationTextGroupPrefix + this.groupsSyncField]));
					{
						if (dr2 != null) remoteRow["GROUPNAME"] = dr2["GROUPNAME"];
					}

					// A local membership row is built only when both ends exist locally. Otherwise
					// one error is logged per missing end, so a row missing both counts two
					// errors.
					if (dr1 != null && dr2 != null)
					{
						// The row is built only to produce an ItemArray in local column order. It
						// is never added to the table itself.
						DataRow dr3 = localTable.NewRow();
						dr3["ID_USER"] = DataAccess.GetInt32FieldValue(dr1["ID_USER"], -1);
						dr3["ID_GROUP"] = DataAccess.GetInt32FieldValue(dr2["ID_GROUP"], -1);
						dr3["ID_DIRECTORY"] = this.directoryId;
						dr3[this.defaultProperties.DirectorySynchronizationTextUserPrefix + this.usersSyncField] = dr1[this.usersSyncField];
						dr3[this.defaultProperties.DirectorySynchronizationTextGroupPrefix + this.groupsSyncField] = dr2[this.groupsSyncField];
						dr3["USERNAME"] = dr1["USERNAME"];
						dr3["GROUPNAME"] = dr2["GROUPNAME"];

						itemArray = dr3.ItemArray;
					}
					else
					{
						log.XsdDate = DateTimesHelper.UniversalXsdNow;
						log.Color = "red";
						log.Type = objectTypeString;
						log.Error = true;
						log.Warning = false;
						if (dr1 == null)
						{
							errNbr++;
							log.Message = this.GetLabel("SynchronizationRelashionshipErrorUserParent");
							this.WriteLog(log, remoteRow, syncFields, logPattern, new[] { false, true });
						}

						if (dr2 == null)
						{
							errNbr++;
							log.Message = this.GetLabel("SynchronizationRelashionshipErrorGroupParent");
							this.WriteLog(log, remoteRow, syncFields, logPattern, new[] { false, true });
						}
					}
				}
				else
				{
					itemArray = remoteRow.ItemArray;
				}

				if (itemArray != null)
				{
					bool hasErrors = false;

					try
					{
						switch (objectType)
						{
							case ObjectTypes.Users:
								currentDataRow = null;

								// When USERNAME is not the key, a name already held locally may
								// only be reused by the row that has the same sync value.
								// Otherwise the remote row is refused as a duplicate name.
								if (this.usersSyncField != "USERNAME")
								{
									int indexValue = tempDataView.Find(remoteRow["USERNAME"]);

									if (indexValue == -1)
									{
										// The name is new locally, so the row is either added or
										// merged into the row holding the same sync value.
										currentDataRow = localTable.LoadDataRow(itemArray, false);
									}
									else
									{
										tempDataRow = localTable.Rows.Find(remoteRow[this.usersSyncField]);
										if (tempDataRow != null)
										{
											// The row found by sync key and the row found by
											// USERNAME are compared through their sync-field
											// values with ==. On a mismatch, the name belongs to a
											// different local object.
											if (tempDataRow[this.usersSyncField] == tempDataView[indexValue][this.usersSyncField])
												currentDataRow = localTable.LoadDataRow(itemArray, false);
											else hasErrors = true;
										}
										else hasErrors = true;

										if (hasErrors)
										{
											log.XsdDate = DateTimesHelper.UniversalXsdNow;
											log.Color = "red";
											log.Type = objectTypeString;
											log.Error = true;
											log.Warning = false;
											log.Message = string.Format(this.GetLabel("SynchronizationErrorUniqueIndex"), "'USERNAME'", "'" + remoteRow["USERNAME"] + "'");
											errNbr++;
											this.WriteLog(log, 1, new[] { false, true });
										}
									}
								}
								else
								{
									currentDataRow = localTable.LoadDataRow(itemArray, false);
								}

								break;

							case ObjectTypes.Groups:
								currentDataRow = null;
								if (this.groupsSyncField != "GROUPNAME")
								{
									int indexValue = tempDataView.Find(remoteRow["GROUPNAME"]);

									if (indexValue == -1)
									{
										currentDataRow = localTable.LoadDataRow(itemArray, false);
									}
									else
									{
										tempDataRow = localTable.Rows.Find(remoteRow[this.groupsSyncField]);
										if (tempDataRow != null)
										{
											if (tempDataRow[this.groupsSyncField] == tempDataView[indexValue][this.groupsSyncField])
												currentDataRow = localTable.LoadDataRow(itemArray, false);
											else hasErrors = true;
										}
										else hasErrors = true;

										if (hasErrors)
										{
											log.XsdDate = DateTimesHelper.UniversalXsdNow;
											log.Color = "red";
											log.Type = objectTypeString;
											log.Error = true;
											log.Warning = false;
											log.Message = string.Format(this.GetLabel("SynchronizationErrorUniqueIndex"), "'GROUPNAME'", "'" + remoteRow["GROUPNAME"] + "'");
											errNbr++;
											this.WriteLog(log, 1, new[] { false, true });
										}
									}
								}
								else
								{
									currentDataRow = localTable.LoadDataRow(itemArray, false);
								}

								break;

							default:
								currentDataRow = localTable.LoadDataRow(itemArray, false);
								break;
						}
					}
					catch (Exception e)
					{
						hasErrors = true;
						// Collects every single-quoted token in the exception message. For
						// example, a message containing 'x' and 'y' gives 'x','y', which then
						// fills the label placeholders in order.
						MatchCollection m = Regex.Matches(e.Message, @"'\S*'", RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture);
						string values = "";
						foreach (Match m1 in m)
						{
							values += (string.IsNullOrEmpty(values) ? "" : ",") + m1.Value;
						}

						log.XsdDate = DateTimesHelper.UniversalXsdNow;
						log.Color = "red";
						log.Type = objectTypeString;
						log.Error = true;
						log.Warning = false;
						//this is because we have to detect errors
						int eventId = e.TargetSite.MetadataToken;

						switch (eventId)
						{ 
							case 100666198:
								log.Message = string.Format(this.GetLabel("SynchronizationErrorUniqueIndex"), values.Split(','));
								break;
							case 100666558:
								log.Message = string.Format(this.GetLabel("SynchronizationErrorUniqueIndex"), values.Split(','));
								break;
							case 100664095:
								// The remote user or group name is put first, so it fills the
								// template's first placeholder.
								values = DataAccess.GetStringFieldValue(remoteRow[objectType == ObjectTypes.Users ? "USERNAME" : "GROUPNAME"]) + "," + values;
								log.Message = string.Format(this.GetLabel("SynchronizationErrorNullPrimaryKey"), values.Split(','));
								break;
							default:
								log.Message = e.Message;
								break;
						}

						errNbr++;
						this.WriteLog(log, 1, new[] { false, true });
					}

					// A new user, or a user whose USERNAME changed, may not take a name held by a
					// not-synchronized user of this directory or by a user of another directory.
					// The SYNCHRO error makes the row fatal and rejected.
					if (objectType == ObjectTypes.Users && !hasErrors)
					{
						//here we need to detect invalid username which already exists in XPR.Workflow even if it's not synchronized
						if (currentDataRow.RowState == DataRowState.Added || (currentDataRow.RowState == DataRowState.Modified && (string)currentDataRow["USERNAME", DataRowVersion.Original] != (string)currentDataRow["USERNAME", DataRowVersion.Current]))
						{
							if (this.users.Tables[LocalNotSyncUsersDataTableName].Rows.Find(DataAccess.GetFieldValue(remoteRow["USERNAME"])) != null)
							{
								currentDataRow.SetColumnError("SYNCHRO", string.Format(this.GetLabel("SynchronizationErrorUserNotSync"), DataAccess.GetStringFieldValue(remoteRow["USERNAME"])));
							}
							else if (this.users.Tables[LocalOtherUsersDataTableName].Rows.Find(DataAccess.GetFieldValue(remoteRow["USERNAME"])) != null)
							{
								currentDataRow.SetColumnError("SYNCHRO", string.Format(this.GetLabel("SynchronizationUserErrorAlreadyExist"), DataAccess.GetStringFieldValue(remoteRow["USERNAME"])));
							}
						}
					}

					// Both checks can set the same column, so a clash with a query-based group
					// replaces the not-synchronized message.
					if (objectType == ObjectTypes.Groups && !hasErrors)
					{
						//here we need to detect invalid groupname which already exists in XPR.Workflow even if it's not synchronized
						if (currentDataRow.RowState == DataRowState.Added || (currentDataRow.RowState == DataRowState.Modified && !((string)currentDataRow["GROUPNAME", DataRowVersion.Original] == (string)currentDataRow["GROUPNAME", DataRowVersion.Current])))
						{
							if (this.users.Tables[LocalNotSyncGroupsDataTableName].Rows.Find(DataAccess.GetFieldValue(remoteRow["GROUPNAME"])) != null)
							{
								currentDataRow.SetColumnError("SYNCHRO", string.Format(this.GetLabel("SynchronizationGroupErrorNotSynchronized"), DataAccess.GetStringFieldValue(remoteRow["GROUPNAME"])));
							}
							if (this.users.Tables[LocalVirtualGroupsDataTableName].Rows.Find(DataAccess.GetFieldValue(remoteRow["GROUPNAME"])) != null)
							{
								currentDataRow.SetColumnError("SYNCHRO", string.Format(this.GetLabel("SynchronizationGroupErrorVirtualAlreadyExist"), DataAccess.GetStringFieldValue(remoteRow["GROUPNAME"])));
							}
						}
					}
				}
			}

			switch (objectType)
			{
				case ObjectTypes.Users:
					// Constraints suspended during the load are checked again here.
					localTable.EndLoadData();
					if (this.usersSyncField != "USERNAME") tempDataView.Dispose();
					break;

				case ObjectTypes.Groups:
					localTable.EndLoadData();
					if (this.groupsSyncField != "GROUPNAME") tempDataView.Dispose();
					break;

				case ObjectTypes.Relationships:
					localTable.EndLoadData();
					break;
			}

			this.WriteHtmlLog("", "<br>", false);
			this.WriteLog(this.GetLabel("SynchronizationMergeDataCompleted"), objectType);

			// On fait l'ajout des nouvelles données et on met à jour les données tordues.
			// définition du premier jeu d'idenrtifiant pour les utilisateurs
			this.WriteLog(this.GetLabel("SynchronizationApplyChanges"), objectType);

			switch (objectType)
			{
				case ObjectTypes.Users:
					// The first free ID is read once. Added rows then receive consecutive values:
					// a start of 500 gives 500, 501 and 502 to three new users.
					idObjToAdd = this.myDirectoriesManager.GetNewUserIdentifier();
					break;
				case ObjectTypes.Groups:
					idObjToAdd = this.myDirectoriesManager.GetNewGroupIdentifier();
					break;
			}

			dataRowIndex = 0;
			// Apply step. It decides for each merged row whether it is deleted, kept, changed or
			// added, and fills system columns before the database update.
			foreach (DataRow localRow in localTable.Rows)
			{
				dataRowIndex++;
				if (dataRowIndex % ProgressBarSize == 0) this.WriteHtmlLog("", ProgressBarChar, false);

				// Rows that already carry errors from the merge skip this step entirely and are
				// handled when logs are generated.
				if (!localRow.HasErrors)
				{
					//cas des lignes non synchronisées
					if (localRow.RowState == DataRowState.Unchanged && synchroMode[Delete])
					{
						switch (objectType)
						{
							case ObjectTypes.Users:
								// A limit of 0 means no limit. With a limit of 10, the first ten
								// deletions, archives or disables go ahead and every later user is
								// only warned about.
								if (defaultProperties.DirectorySynchronizationMaxUserDeletionCount == 0 || objectsCounter < defaultProperties.DirectorySynchronizationMaxUserDeletionCount)
								{
									int delUserId = DataAccess.GetInt32FieldValue(localRow["ID_USER", DataRowVersion.Original], -1);
									string deleteUsername = DataAccess.GetStringFieldValue(localRow["USERNAME", DataRowVersion.Original]);


									// The returned level decides what happened to the user. The
									// row is recorded in LOCAL_USERS_ARCHIVED with its sync value
									// so that it can be logged and removed from LOCAL_USERS after
									// the update.
									switch (this.myDirectoriesManager.TryToDeleteUser(delUserId, this.workflowDirectoryDeletionRules, this.userDeletionMode != "ARCHIVE"))
									{
										case DirectoryDeletionLevels.Delete:
											localRow.RejectChanges();
											DataRow drUser1 = this.users.Tables[LocalDeletedAndArchivedUsersTableName].NewRow();
											drUser1["USERNAME"] = deleteUsername;
											drUser1["DELETION_TYPE"] = "DELETE";
											drUser1["SYNC_FIELD_NAME"] = DataAccess.GetStringFieldValue(localRow[this.usersSyncField]);
											this.users.Tables[LocalDeletedAndArchivedUsersTableName].Rows.Add(drUser1);
											objDeleted++;
											objectsCounter++;
											continue;

										case DirectoryDeletionLevels.Archive:
											DataRow drUser2 = this.users.Tables[LocalDeletedAndArchivedUsersTableName].NewRow();
											drUser2["USERNAME"] = deleteUsername;
											drUser2["DELETION_TYPE"] = "ARCHIVE";
											drUser2["SYNC_FIELD_NAME"] = DataAccess.GetStringFieldValue(localRow[this.usersSyncField]);
											this.users.Tables[LocalDeletedAndArchivedUsersTableName].Rows.Add(drUser2);
											archived++;
											objectsCounter++;
											continue;

										case DirectoryDeletionLevels.Disable:
											DataRow drUser3 = this.users.Tables[LocalDeletedAndArchivedUsersTableName].NewRow();
											drUser3["USERNAME"] = deleteUsername;
											drUser3["DELETION_TYPE"] = "DISABLE";
											drUser3["SYNC_FIELD_NAME"] = DataAccess.GetStringFieldValue(localRow[this.usersSyncField]);
											this.users.Tables[LocalDeletedAndArchivedUsersTableName].Rows.Add(drUser3);
											disabled++;
											objectsCounter++;
											continue;

										default:
											// compte administrateur ou utilisateurs avec des contraintes bloquantes
											this.userDeletionsRejectedList.Add(DataAccess.GetInt32FieldValue(localRow["ID_USER"], -1));
											log.XsdDate = DateTimesHelper.UniversalXsdNow;
											log.Message = this.GetLabel("SynchronizationUserErrorDeletion");
											log.Color = "red";
											log.Error = true;
											log.Warning = false;
											log.Type = objectTypeString;
											log.Action = DataRowState.Deleted.ToString();
											localRow.SetColumnError("SYNCHRO", log.ToString());
											skipped++;
											continue;
									}
								}

								// delete mode reached the max user deletion count
								this.userDeletionsRejectedList.Add(DataAccess.GetInt32FieldValue(localRow["ID_USER"], -1));
								log.XsdDate = DateTimesHelper.UniversalXsdNow;
								log.Message = this.GetLabel("SynchronizationUserWarningDeletionSkipped");
								log.Color = "orange";
								log.Error = false;
								log.Warning = true;
								log.Type = objectTypeString;
								log.Action = DataRowState.Deleted.ToString();
								localRow.SetColumnError("SYNCHRO", log.ToString());
								continue;

							case ObjectTypes.Groups:
								int delGroupId = DataAccess.GetInt32FieldValue(localRow["ID_GROUP", DataRowVersion.Original], -1);
								string deleteGroupName = DataAccess.GetStringFieldValue(localRow["GROUPNAME", DataRowVersion.Original]);

								// Any outcome other than Delete keeps the group, records its ID in
								// the rejected list and logs an error.
								if (myDirectoriesManager.TryToDeleteGroup(delGroupId, this.workflowDirectoryDeletionRules) == DirectoryDeletionLevels.Delete)
								{
									//On prépare la log qui notifie du cas
									localRow.RejectChanges();
									DataRow dr4 = this.users.Tables[LocalDeletedGroupsTableName].NewRow();
									dr4["GROUPNAME"] = deleteGroupName;
									dr4["DELETION_TYPE"] = "DELETE";
									dr4["SYNC_FIELD_NAME"] = DataAccess.GetStringFieldValue(localRow[this.groupsSyncField]);
									this.users.Tables[LocalDeletedGroupsTableName].Rows.Add(dr4);
									objDeleted++;
									continue;
								}
								else
								{
									this.groupDeletionsRejectedList.Add(DataAccess.GetInt32FieldValue(localRow["ID_GROUP"], -1));
									log.XsdDate = DateTimesHelper.UniversalXsdNow;
									log.Message = this.GetLabel("SynchronizationGroupErrorDeletion");
									log.Color = "red";
									log.Error = true;
									log.Warning = false;
									log.Type = objectTypeString;
									log.Action = DataRowState.Deleted.ToString();
									localRow.SetColumnError("SYNCHRO", log.ToString());
									skipped++;
									continue;
								}

							case ObjectTypes.Relationships:
								// A membership is kept only when both its group and its user had
								// their deletion refused. Every other missing membership is
								// deleted.
								if (this.groupDeletionsRejectedList.Contains(DataAccess.GetInt32FieldValue(localRow["ID_GROUP"], -1)) &&
									this.userDeletionsRejectedList.Contains(DataAccess.GetInt32FieldValue(localRow["ID_USER"], -1))) continue;
								localRow.Delete();
								objDeleted++;
								continue;

							default:
								continue;
						}
					}
					else
					{
						// In add-only mode, existing rows keep their database values.
						if (localRow.RowState == DataRowState.Modified && !synchroMode[1])
						{
							localRow.RejectChanges();
							continue;
						}
						else
						{
							// Rows deleted earlier would have to be read through their Original
							// version, and they are not checked against required values.
							if (localRow.RowState != DataRowState.Deleted) //because it has no sense to compare these rows
							{
								//on check les valeurs qui sont obligatoires selon l'annuaire. Seules les requêtes implique le passage par dessus les
								//contraintes applicatives (on doit pouvoir ajouter/supprimer des utilisateurs même si certaines informations n'ont pas pu être récupérées
								//depuis l'annuaire)
								foreach (string key in requiredFields.Keys)
								{
									bool dataModifyRequirement;

									// For users and groups, only mapped fields can be enforced,
									// because an unmapped column is never filled from the source.
									// Relationship fields are always checked.
									if (objectType == ObjectTypes.Users || objectType == ObjectTypes.Groups)
									{
										dataModifyRequirement = objectType == ObjectTypes.Users ? this.userFieldsMap.ContainsKey(key) : this.groupFieldsMap.ContainsKey(key);
									}
									else
									{
										dataModifyRequirement = true;
									}

									if (dataModifyRequirement &&
										(string.IsNullOrEmpty(Convert.ToString(DataAccess.GetFieldValue(localRow[key]))))
										)
									{
										DataRowRequiredField req = (DataRowRequiredField)requiredFields[key];
										log.XsdDate = DateTimesHelper.UniversalXsdNow;
										log.Message = req.ErrorMessage;
										log.Color = req.FatalError ? "red" : "orange";
										log.Error = req.FatalError;
										log.Warning = !req.FatalError;
										log.Type = objectTypeString;

										localRow.SetColumnError(key, log.ToString());
										// An Unchanged row is marked Modified so that the change
										// check below runs on it with its required-field error
										// attached.
										if (localRow.RowState == DataRowState.Unchanged) localRow.SetModified();
									}
								}

								// A fatal missing value stops processing of this row. It is
								// counted as an error later and rejected.
								if (localRow.HasErrors && HasDataRowFatalErrors(localRow, requiredFields)) continue;
							}

							//on teste ensuite qu'il y a des changements à priori
							if (localRow.RowState == DataRowState.Modified)
							{
								// LoadDataRow marks a matched row Modified even when nothing
								// differs, so only a real difference in the compared fields keeps
								// it as an update.
								if (!DataAccess.HasDataRowChanges(localRow, fieldsToCompare))
								{
									localRow.RejectChanges();
									continue;
								}
								else
								{
									// LoadDataRow copied the remote row's ID over the local one.
									// Restoring it keeps the UPDATE, which is keyed on ID_USER or
									// ID_GROUP, aimed at the right row.
									if (!string.IsNullOrEmpty(usernameLogIdentifier)) localRow[usernameLogIdentifier] = localRow[usernameLogIdentifier, DataRowVersion.Original];
								}
							}
						}
					}

					switch (localRow.RowState)
					{
						case DataRowState.Added:
							// New users and groups are owned by this directory, flagged as
							// synchronized and editable, and stamped with UTC creation and update
							// times.
							if (objectType == ObjectTypes.Users || objectType == ObjectTypes.Groups)
							{
								localRow[usernameLogIdentifier] = idObjToAdd;
								localRow["ID_DIRECTORY"] = this.directoryId;
								localRow["DATE_CREATION"] = DateTime.UtcNow;
								localRow["DATE_UPDATE"] = DateTime.UtcNow;
								localRow["SYNCHRO"] = "Y";
								localRow["READONLY"] = "N";
								localRow["BUILTIN"] = "N";

								if( objectType == ObjectTypes.Users)
								{
									localRow["ACTIVE"] = this.newUserActive;
									localRow["ARCHIVE"] = "N";
									localRow["LANGUAGE"] = this.defaultProperties.DirectoryNewUserDefaultLanguage;
									// Reads the mapped timezone, or falls back to the default
									// timezone when the value is invalid or unmapped.
									localRow["ID_TIMEZONE"] = this.GetTimezoneProperty(localRow, objectTypeString);
								}
							}

							// Advances for every added row, including relationships, which receive
							// no ID from it.
							idObjToAdd++;
							objAdded++;
							break;

						case DataRowState.Modified:

							if (objectType == ObjectTypes.Users || objectType == ObjectTypes.Groups)
							{
								localRow["DATE_UPDATE"] = DateTime.UtcNow;

								if (objectType == ObjectTypes.Users)
								{
									localRow["ID_TIMEZONE"] = this.GetTimezoneProperty(localRow, objectTypeString);

									// we must keep archive, active and manager columns unchanged
									localRow["ARCHIVE"] = DataAccess.GetStringFieldValue(localRow["ARCHIVE", DataRowVersion.Original]);
									localRow["ACTIVE"] = DataAccess.GetStringFieldValue(localRow["ACTIVE", DataRowVersion.Original]);

									int userManagerId = DataAccess.GetInt32FieldValue(localRow["ID_USER_MANAGER", DataRowVersion.Original], -1);
									if (userManagerId > 0)
									{
										localRow["ID_USER_MANAGER"] = userManagerId;
									}
									else
									{
										localRow["ID_USER_MANAGER"] = DBNull.Value;
									}
								}

								// we must keep DIRECTORY_ID, SYNCHRO columns unchanged
								localRow["ID_DIRECTORY"] = DataAccess.GetInt32FieldValue(localRow["ID_DIRECTORY", DataRowVersion.Original], -1);
								localRow["SYNCHRO"] = DataAccess.GetStringFieldValue(localRow["SYNCHRO", DataRowVersion.Original]);
							}

							objModified++;
							break;
					}
				}
			}

			this.WriteHtmlLog("", "<br>", false);
			this.WriteLog(this.GetLabel("SynchronizationApplyChangesCompleted"), objectType);

			// -- Logs generations
			this.WriteLog(this.GetLabel("SynchronizationGenerateLogs"), objectType);

			// Every column error is parsed back into a row log and counted. Warnings are written
			// only when warning logs are enabled, while errors and plain notices always are.
			foreach (DataRow dr5 in localTable.GetErrors())
			{
				foreach (DataColumn dc in dr5.GetColumnsInError())
				{
					log = new SynchronizationRowLog(dr5.GetColumnError(dc), objectType);
					errNbr += log.Error ? 1 : 0;
					warNbr += log.Warning ? 1 : 0;

					if (log.Warning && this.defaultProperties.DirectorySynchronizationWarningLogs) this.WriteLog(log, dr5, syncFields, logPattern, new[] { false, true });
					if (log.Error) this.WriteLog(log, dr5, syncFields, logPattern, new[] { false, true });
					if (!log.Error && !log.Warning) this.WriteLog(log, dr5, syncFields, logPattern, new[] { false, true });
				}

				// It's useless to keep modified or added data with fatal errors
				if (HasDataRowFatalErrors(dr5, requiredFields)) dr5.RejectChanges();
			}

			// Detailed logs list every row still added, modified or deleted after rejection, one
			// line each.
			if (this.defaultProperties.DirectorySynchronizationDetailedLogs && this.users.HasChanges())
			{
				foreach (DataRowState rowState in new[] { DataRowState.Added, DataRowState.Modified, DataRowState.Deleted })
				{
					DataTable rows = localTable.GetChanges(rowState);
					if (rows == null)
						continue;

					foreach (DataRow row in rows.Rows)
					{
						bool generateLog = true;

						if (objectType == ObjectTypes.Users && rowState == DataRowState.Unchanged)
						{
							// ce cas peut se produire lors de la suppression d'une valeur
							generateLog = this.users.Tables[LocalDeletedAndArchivedUsersTableName].Rows.Find(DataAccess.GetFieldValue(row["USERNAME"])) != null;
						}

						if (!generateLog)
						{
							continue;
						}

						log = new SynchronizationRowLog
						{
							XsdDate = DateTimesHelper.UniversalXsdNow,
							Type = objectTypeString
						};

						this.WriteLog(log, row, syncFields, logPattern, new[] { false, true });
					}
				}
			}

			//cas spécifique des logs supplémentaires qui consistent à ajouter dans les logs les utilisateurs qui vont être archivés
			//en toute logique, ce cas de figure ne peux se produire que pour les utilisateurs
			if (this.defaultProperties.DirectorySynchronizationDetailedLogs && objectType == ObjectTypes.Users)
			{
				foreach (DataRow row in this.users.Tables[LocalDeletedAndArchivedUsersTableName].Rows)
				{
					string deleteUsername = DataAccess.GetStringFieldValue(row["USERNAME"]);

					log.XsdDate = DateTimesHelper.UniversalXsdNow;
					log.Message = string.Format(this.GetLabel("SynchronizationUserLogPattern"), deleteUsername, DataAccess.GetStringFieldValue(row["SYNC_FIELD_NAME"]), localTable.Rows.Find(row["SYNC_FIELD_NAME"])["ID_USER"]);
					log.Color = "black";
					log.Error = false;
					log.Warning = false;
					log.Type = objectTypeString;
					log.Action = (string)row["DELETION_TYPE"];

					this.WriteLog(log, 1, new[] { false, true });
				}
			}

			if (objectType == ObjectTypes.Users && this.users.Tables[LocalDeletedGroupsTableName].Rows.Count > 0) this.WriteHtmlLog("", "<br>", false);

			//et à la fin les mêmes logs mais pour les groupes supprimés
			if (this.defaultProperties.DirectorySynchronizationDetailedLogs && objectType == ObjectTypes.Groups)
			{
				foreach (DataRow row in this.users.Tables[LocalDeletedGroupsTableName].Rows)
				{
					string deleteGroupName = DataAccess.GetStringFieldValue(row["GROUPNAME"]);

					log.XsdDate = DateTimesHelper.UniversalXsdNow;
					log.Message = string.Format(this.GetLabel("SynchronizationGroupLogPattern"), deleteGroupName, DataAccess.GetStringFieldValue(row["SYNC_FIELD_NAME"]));
					log.Color = "black";
					log.Error = false;
					log.Warning = false;
					log.Type = objectTypeString;
					log.Action = (string)row["DELETION_TYPE"];

					this.WriteLog(log, 1, new[] { false, true });
				}
			}

			if (objectType == ObjectTypes.Groups && this.users.Tables[LocalDeletedGroupsTableName].Rows.Count > 0) this.WriteHtmlLog("", "<br>", false);

			// Error summary appended to the count line. For example, 2 errors and 3 warnings give
			// " - 2 <error label> 3 <warning label>".
			string errors = (errNbr + warNbr) > 0 ? " - " : "";
			errors += errNbr > 0 ? errNbr + " " + this.GetLabel("SynchronizationErrorLabel") : "";
			if (warNbr > 0) errors += (errNbr > 0 ? " " : "") + warNbr + " " + this.GetLabel("SynchronizationWarningLabel");

			// Archived and disabled users are not counted here, so a run that only archives or
			// disables prints the no-change message.
			if (objAdded + objModified + objDeleted > 0)
			{
				switch (objectType)
				{
					case ObjectTypes.Users:
						this.WriteLog(new SynchronizationRowLog(string.Format(this.GetLabel("SynchronizationApplyingChangesUserCount"), objAdded, objModified, objDeleted, archived, disabled, skipped) + errors, "black", false, false, objectType), 1, new[] { true, false });
						break;
					case ObjectTypes.Groups:
						this.WriteLog(new SynchronizationRowLog(string.Format(this.GetLabel("SynchronizationApplyingChangesGroupCount"), objAdded, objModified, objDeleted, skipped) + errors, "black", false, false, objectType), 1, new[] { true, false });
						break;
					case ObjectTypes.Relationships:
						this.WriteLog(new SynchronizationRowLog(string.Format(this.GetLabel("SynchronizationApplyingChangesRelationshipCount"), objAdded, objDeleted) + errors, "black", false, false, objectType), 1, new[] { true, false });
						break;
				}
			}
			else
			{
				this.WriteLog(new SynchronizationRowLog(this.GetLabel("SynchronizationNoChangeFound") + errors, "black", false, false, objectType), 1, new[] { true, false });
			}

			this.WriteLog(this.GetLabel("SynchronizationGenerateLogsCompleted"), objectType);

			// The database is written only when a row was added, modified or deleted in this pass.
			if (objAdded + objModified + objDeleted > 0)
			{
				// On met à jour les données
				this.WriteLog(this.GetLabel("SynchronizationUpdatedatabase"), objectType);
				switch (objectType)
				{
					case ObjectTypes.Users:
						this.UpdateUsers();
						break;
					case ObjectTypes.Groups:
						this.UpdateGroups();
						break;
					case ObjectTypes.Relationships:
						this.UpdateRelationships();
						break;
				}

				this.WriteLog(this.GetLabel("SynchronizationUpdatedatabaseCompleted"), objectType);
			}

			switch (objectType)
			{
				case ObjectTypes.Users:
					// Users deleted, archived or disabled are removed from LOCAL_USERS so that the
					// hierarchy and relationship passes no longer see them. AcceptChanges then
					// makes LOCAL_USERS match the database.
					foreach (DataRow dr in this.users.Tables[LocalDeletedAndArchivedUsersTableName].Rows)
					{
						currentDataRow = localTable.Rows.Find(dr["SYNC_FIELD_NAME"]);
						currentDataRow.Delete();
					}

					localTable.AcceptChanges();
					break;

				case ObjectTypes.Groups:
					foreach (DataRow dr in this.users.Tables[LocalDeletedGroupsTableName].Rows)
					{
						currentDataRow = localTable.Rows.Find(dr["SYNC_FIELD_NAME"]);
						currentDataRow.Delete();
					}

					localTable.AcceptChanges();
					break;
			}

			this.WriteHtmlLog("", "<br>", false);
		}


		/// <summary>
		/// Cette méthode s'occupe de synchroniser la hiérarchie pré-existante dans l'application avec celle de l'annuaire. 
		/// </summary>
		private void SynchronizeHierarchy()
		{
			// Compares each remote user-to-manager link with the stored ID_USER_MANAGER. The
			// ID_USER_MANAGER column of LOCAL_USERS is updated so that UpdateHierarchy can write
			// it, and a separate table of existing links is used to count and log each change.
			SynchronizationRowLog log = new SynchronizationRowLog();
			int createdCount = 0, updatedCount = 0, deletedCount = 0, errNbr = 0, i = 0;
			bool sourceManagerFlag = false;
			bool targetManagerFlag = false;
			DataRow local;
			DataRow localManager = null;

			FilterCriteriaCollection filtres = new FilterCriteriaCollection();

			this.WriteLog(this.GetLabel("SynchronizationLoadLocalData"), ObjectTypes.Hierarchy);

			// we must load users columns id_user and id_user_manager of users in the directory (users identified with their sync field)
			filtres.Add(new FilterCriteria("ID_DIRECTORY", this.directoryId, ComparisonOperators.Equal));
			filtres.Add(new FilterCriteria("SYNCHRO", "Y", ComparisonOperators.Equal));
			filtres.Add(new FilterCriteria("ID_USER_MANAGER", ComparisonOperators.IsNotNull));

			// The local name hides the users field. This DataSet holds only users of this
			// directory that already have a manager, keyed by ID_USER.
			DataSet users = this.myDirectoriesManager.GetUsers(0, 0, new[] { "ID_USER", "ID_USER_MANAGER", "USERNAME", "MANAGER" }, null, filtres);

			//on génère les identifiants et on les lie
			DataTable userLocalSource = this.users.Tables[LocalUsersDataTableName];
			DataTable otherUsersLocalSource = this.users.Tables[LocalOtherUsersDataTableName];
			DataTable notSyncUsersLocalSource = this.users.Tables[LocalNotSyncUsersDataTableName];

			DataTable remoteTable = this.users.Tables[RemoteHierarchyTableName];
			DataTable localTable = users.Tables[0];

			// The three local user tables are keyed temporarily by USERNAME for name lookups. They
			// are keyed back at the end of the method.
			userLocalSource.PrimaryKey = new[] { userLocalSource.Columns["USERNAME"] };
			notSyncUsersLocalSource.PrimaryKey = new[] { notSyncUsersLocalSource.Columns["USERNAME"] };
			otherUsersLocalSource.PrimaryKey = new[] { otherUsersLocalSource.Columns["USERNAME"] };
			localTable.PrimaryKey = new[] { localTable.Columns["ID_USER"] };
			remoteTable.AcceptChanges();

			this.WriteLog(this.GetLabel("SynchronizationLoadLocalDataCompleted"), ObjectTypes.Hierarchy);

			// On associe les entrées de remoteTable avec des entrées de userLocalSource
			this.WriteLog(this.GetLabel("SynchronizationMergeData"), ObjectTypes.Hierarchy);

			i = 0;
			foreach (DataRow remoteRow in remoteTable.Rows)
			{
				i++;
				if (i % ProgressBarSize == 0) this.WriteHtmlLog("", ProgressBarChar, false);

				localManager = null;
				targetManagerFlag = false;
				sourceManagerFlag = false;

				// The first value is the user's own name and the second is the name of that user's
				// manager.
				string managerUsername = DataAccess.GetStringFieldValue(remoteRow["USERNAME"]);
				string managerManager = DataAccess.GetStringFieldValue(remoteRow["MANAGER"]);

				// A source user missing from LOCAL_USERS, for example one rejected by the users
				// pass, is logged as an error and skipped.
				local = userLocalSource.Rows.Find(managerUsername);
				if (local == null)
				{
					log.Message = string.Format(this.GetLabel("SynchronizationErrorUserNotFound"), managerUsername);
					log.XsdDate = DateTimesHelper.UniversalXsdNow;
					log.Type = EnumsHelper.GetEnumLiteral(ObjectTypes.Hierarchy);
					log.Color = "red";
					log.Error = true;
					log.Warning = false;

					errNbr++;
					this.WriteLog(log, 1, new[] { false, true });
					continue;
				}

				int userId = DataAccess.GetInt32FieldValue(local["ID_USER"], -1);
				int sourceManagerId = DataAccess.GetInt32FieldValue(local["ID_USER_MANAGER"], -1);
				bool hasTargetManager = !string.IsNullOrEmpty(managerManager);

				if (hasTargetManager)
				{
					// Manager lookup order: synchronized users of this directory with the username
					// prefix, then not-synchronized users with the prefix, then users of other
					// directories by raw name, then users of other directories by object SID.
					localManager = userLocalSource.Rows.Find(this.syncUsersPrefix + managerManager);
					if (localManager == null)
					{
						localManager = notSyncUsersLocalSource.Rows.Find(this.syncUsersPrefix + managerManager);
						if (localManager == null)
						{
							localManager = otherUsersLocalSource.Rows.Find(remoteRow["MANAGER"]);
							if (localManager == null && DataAccess.GetStringFieldValue(remoteRow["MANAGER_OBJECTSID"]) != null)
							{
								// Single quotes are doubled before the SID goes into the Select
								// expression, and the first matching row is used.
								DataRow[] foundRows = otherUsersLocalSource.Select("OBJECTSID='" + DataAccess.GetStringFieldValue(remoteRow["MANAGER_OBJECTSID"]).Replace("'", "''") + "'");
								if (foundRows.Length > 0)
								{
									localManager = foundRows[0];
								}
							}
						}
					}

					// A manager named in the source but found nowhere is an error.
					targetManagerFlag = (localManager == null);
				}

				object targetManagerId = localManager != null ? DataAccess.GetFieldValue(localManager["ID_USER"], DBNull.Value) : DBNull.Value;
				DataRow hierarchyRow = localTable.Rows.Find(userId);

				// A user whose resolved manager is the user itself is refused.
				if (targetManagerId != DBNull.Value) sourceManagerFlag = Convert.ToInt32(targetManagerId) == Convert.ToInt32(userId);

				// On either error, any stored link is deleted and the user's manager is cleared,
				// so the user ends with no manager.
				if (targetManagerFlag || sourceManagerFlag)
				{
					log.Message = targetManagerFlag ?
						string.Format(GetLabel("SynchronizationErrorManagerNotExist"), managerUsername, managerManager) :
						string.Format(GetLabel("SynchronizationUserErrorSelfManager"), managerUsername, managerManager);

					hierarchyRow?.Delete();
					local["ID_USER_MANAGER"] = DBNull.Value;

					log.XsdDate = DateTimesHelper.UniversalXsdNow;
					log.Type = EnumsHelper.GetEnumLiteral(ObjectTypes.Hierarchy);
					log.Color = "red";
					log.Error = true;
					log.Warning = false;
					errNbr++;
					WriteLog(log, 1, new[] { false, true });
					continue;
				}

				// A new link is added only when the source names a manager. With no stored link
				// and no manager, nothing changes.
				if (hierarchyRow == null)
				{
					if (hasTargetManager)
					{
						// On ajoute une ligne hiérarchique
						DataRow hierarchyRow2 = localTable.NewRow();
						hierarchyRow2["ID_USER"] = Convert.ToInt32(userId);
						hierarchyRow2["ID_USER_MANAGER"] = Convert.ToInt32(targetManagerId);
						hierarchyRow2["USERNAME"] = local["USERNAME"];
						hierarchyRow2["MANAGER"] = managerManager;
						localTable.Rows.Add(hierarchyRow2);
						local["ID_USER_MANAGER"] = targetManagerId;
					}
				}
				else
				{
					// A link that no longer exists in the source is deleted and the manager is
					// cleared. A link to a different manager is updated.
					if (!hasTargetManager)
					{
						//on passe à nul le manager
						hierarchyRow["ID_USER_MANAGER"] = DBNull.Value;
						hierarchyRow["MANAGER"] = DBNull.Value;
						hierarchyRow.Delete();
						local["ID_USER_MANAGER"] = DBNull.Value;
					}
					else if (Convert.ToInt32(targetManagerId) != sourceManagerId)
					{
						hierarchyRow["ID_USER_MANAGER"] = Convert.ToInt32(targetManagerId);
						hierarchyRow["MANAGER"] = managerManager;
						local["ID_USER_MANAGER"] = targetManagerId;
					}
				}
			}

			this.WriteHtmlLog("", "<br>", false);
			this.WriteLog(this.GetLabel("SynchronizationMergeDataCompleted"), ObjectTypes.Hierarchy);

			// Rekeyed by ID_USER so that the logging loop below can resolve user and manager IDs
			// to names.
			userLocalSource.PrimaryKey = new[] { userLocalSource.Columns["ID_USER"] };
			otherUsersLocalSource.PrimaryKey = new[] { otherUsersLocalSource.Columns["ID_USER"] };
			notSyncUsersLocalSource.PrimaryKey = new[] { notSyncUsersLocalSource.Columns["ID_USER"] };

			//on appelle la méthode pour apporter les changements
			this.WriteLog(this.GetLabel("SynchronizationApplyChanges"), ObjectTypes.Hierarchy);

			if (users.HasChanges())
			{
				foreach (DataRowState rowState in new[] { DataRowState.Added, DataRowState.Modified, DataRowState.Deleted })
				{
					DataTable modifications = localTable.GetChanges(rowState);

					i = 0;
					if (modifications != null)
					{

						foreach (DataRow row in modifications.Rows)
						{
							i++;
							if (i % ProgressBarSize == 0) this.WriteHtmlLog("", ProgressBarChar, false);

							log = new SynchronizationRowLog
							{
								XsdDate = DateTimesHelper.UniversalXsdNow,
								Type = EnumsHelper.GetEnumLiteral(ObjectTypes.Hierarchy)
							};

							// Deleted rows expose only their Original version, so the IDs are read
							// from it.
							local = userLocalSource.Rows.Find(row["ID_USER", rowState == DataRowState.Deleted ? DataRowVersion.Original : DataRowVersion.Current]);
							DataRow localManager2 = userLocalSource.Rows.Find(row["ID_USER_MANAGER", rowState == DataRowState.Deleted ? DataRowVersion.Original : DataRowVersion.Current]);

							// The manager may belong to another directory.
							if (localManager2 == null) localManager2 = otherUsersLocalSource.Rows.Find(row["ID_USER_MANAGER", rowState == DataRowState.Deleted ? DataRowVersion.Original : DataRowVersion.Current]);

							localManager = localManager2;

							// When a lookup found no row, building the message throws and is
							// ignored. That row is then neither counted nor given a message.
							try
							{
								switch (rowState)
								{
									case DataRowState.Added:
										log.Action = "ADD";
										log.Message = string.Format(this.GetLabel("SynchronizationHierarchyAdding"), local["USERNAME"], local[this.usersSyncField], localManager["USERNAME"], localManager[this.usersSyncField]);
										createdCount++;
										break;

									case DataRowState.Modified:
										log.Action = AddAndUpdateMode;
										log.Message = string.Format(this.GetLabel("SynchronizationHierarchyUpdate"), local["USERNAME"], local[this.usersSyncField], localManager["USERNAME"], localManager[this.usersSyncField]);
										updatedCount++;
										break;

									case DataRowState.Deleted:
										log.Action = "DELETE";
										log.Message = string.Format(this.GetLabel("SynchronizationHierarchyDeletion"), local["USERNAME"], local[this.usersSyncField], localManager["USERNAME"], localManager[this.usersSyncField]);
										deletedCount++;
										break;
								}
							}
							catch
							{
							}

							if (this.defaultProperties.DirectorySynchronizationDetailedLogs)
							{
								this.WriteLog(log, 1, new[] { false, true });
							}
						}
					}
				}
			}

			// Disposes the local DataSet of existing links. The changes that get written live in
			// LOCAL_USERS.
			users.Dispose();

			this.WriteHtmlLog("", "<br>", false);
			this.WriteLog(this.GetLabel("SynchronizationApplyChangesCompleted"), ObjectTypes.Hierarchy);

			string errors2 = errNbr > 0 ? " - " + errNbr + " " + this.GetLabel("SynchronizationErrorLabel") : "";

			if (createdCount + updatedCount + deletedCount > 0)
			{
				this.WriteLog(new SynchronizationRowLog(string.Format(this.GetLabel("SynchronizationApplyingChangesHierarchyCount"), createdCount, updatedCount, deletedCount) + errors2, "black", false, false, ObjectTypes.Hierarchy), 1, new[] { true, false });
			}
			else
			{
				this.WriteLog(new SynchronizationRowLog(this.GetLabel("SynchronizationNoChangeFound") + errors2, "black", false, false, ObjectTypes.Hierarchy), 1, new[] { true, false });
				this.WriteHtmlLog("", "<br>", false);
			}

			// UpdateHierarchy runs only when at least one link was counted.
			if (createdCount + updatedCount + deletedCount > 0)
			{
				this.WriteLog(this.GetLabel("SynchronizationUpdatedatabase"), ObjectTypes.Hierarchy);
				this.UpdateHierarchy();
				this.WriteLog(this.GetLabel("SynchronizationUpdatedatabaseCompleted"), ObjectTypes.Hierarchy);
				this.WriteHtmlLog("", "<br>", false);
			}

			// LOCAL_USERS is keyed by the sync field again, as the relationship pass expects. The
			// other-directory users go back to USERNAME, while the not-synchronized users stay
			// keyed by ID_USER.
			userLocalSource.PrimaryKey = new[] { userLocalSource.Columns[this.usersSyncField] };
			otherUsersLocalSource.PrimaryKey = new[] { otherUsersLocalSource.Columns["USERNAME"] };
		}

		/// <summary>
		/// Every required field flagged fatal must appear in the mapping. Otherwise the first such
		/// field throws a translated message naming it. For example, a sync field of EMAIL requires
		/// EMAIL to be mapped.
		/// </summary>
		private void CheckRequirements(Hashtable fieldsMap, Hashtable requiredFields, ObjectTypes objectType)
		{
			// Check for connector fatal error
			string type = "SynchronizationError" + (objectType == ObjectTypes.Groups ? "Group" : "User") + "Requirement";

			foreach (string key in requiredFields.Keys)
			{
				if (((DataRowRequiredField)requiredFields[key]).FatalError)
				{
					if (!fieldsMap.ContainsKey(key)) throw new Exception(string.Format(this.GetLabel(type), key));
				}
			}
		}

		/// <summary>
		/// Checks the settings each connector needs and throws resource keys. LDAP queries need at
		/// least four semicolon-separated parts, and LoadDirectoryProperties has already added a
		/// trailing semicolon. For example, a;b;c becomes a;b;c; which splits into four parts.
		/// </summary>
		private void CheckSynchronizationProperties()
		{
			switch (this.directoryConnector)
			{
				case "LDAP":

					if (string.IsNullOrEmpty(this.ldapQueryUser)) throw new Exception("ErrorSynchroLdapUserQueryUndefined");
					if (string.IsNullOrEmpty(this.ldapQueryGroup) && this.synchronizeGroups) throw new Exception("ErrorSynchroLdapGroupQueryUndefined");

					if (this.ldapQueryUser.Split(';').Length < 4) throw new Exception("ErrorSynchroLdapUserQueryBadFormatted");
					if (!string.IsNullOrEmpty(this.ldapQueryGroup) && this.synchronizeGroups && this.ldapQueryGroup.Split(';').Length < 4) throw new Exception("ErrorSynchroLdapGroupQueryBadFormatted");
					break;

				case "ADS":
					if (string.IsNullOrEmpty(this.activeDirectoryPath)) throw new Exception("ErrorSynchroAdsPathUndefined");
					break;

				case "TEXT":
					if (string.IsNullOrEmpty(this.filepath)) throw new Exception("ErrorSynchroFilePathUndefined");
					break;
			}
		}

		/// <summary>
		/// Ends a run: closes the log file, writes the closing tag to syncFile when it is set, and
		/// disposes the working DataSet. When error is true, it also rolls back the transaction.
		/// </summary>
		private void Dispose(bool error)
		{
			this.logFile.Close();

			if (this.syncFile != null)
			{
				this.syncFile.WriteLine("</logItems>");
				this.syncFile.Close();
			}

			this.users.Dispose();

			if (error) this.myDirectoriesManager.InnerDataAccess.RollbackTransaction();

		}

		/// <summary>
		/// Writes LOCAL_USERS back to USERS, then gives the default profile to users without one.
		/// </summary>
		private void UpdateUsers()
		{
			DataAccess myDb = this.myDirectoriesManager.InnerDataAccess;
			DataTable dt = this.users.Tables[LocalUsersDataTableName];

			string sqlInsert = "INSERT INTO USERS(";
			// The INSERT uses every column of LOCAL_USERS, with parameters named after the
			// columns. For example, ID_USER, USERNAME and EMAIL give INSERT INTO
			// USERS(ID_USER,USERNAME,EMAIL) VALUES (@ID_USER,@USERNAME,@EMAIL).
			foreach (DataColumn dc in dt.Columns)
			{
				sqlInsert += dc.ColumnName + ",";
			}

			sqlInsert = sqlInsert.TrimEnd(',');
			sqlInsert += ") VALUES (";
			foreach (DataColumn dc in dt.Columns)
			{
				sqlInsert += "@" + dc.ColumnName + ",";
			}

			sqlInsert = sqlInsert.TrimEnd(',');
			sqlInsert += ")";

			// The UPDATE sets only mapped columns and skips identity, ownership, creation and
			// language columns. For example, with USERNAME and EMAIL mapped it is UPDATE USERS SET
			// USERNAME=@USERNAME,EMAIL=@EMAIL WHERE ID_USER=@ID_USER.
			ArrayList unnecessaryFields = new ArrayList(new[]{ "ID_USER", "ID_DIRECTORY", "DATE_CREATION", "DATE_LAST_VISIT", "SYNCHRO", "READONLY", "BUILTIN", "LANGUAGE", "LANGUAGE_PREF" });
			string sqlUpdate = "UPDATE USERS SET ";
			foreach (DataColumn dc in dt.Columns)
			{
				if (!unnecessaryFields.Contains(dc.ColumnName) && this.userFieldsMap.ContainsKey(dc.ColumnName)) sqlUpdate += string.Format("{0}=@{1},", dc.ColumnName, dc.ColumnName);
			}

			sqlUpdate = sqlUpdate.TrimEnd(',');
			sqlUpdate += " WHERE ID_USER=@ID_USER";

			string sqlDelete = "DELETE FROM USERS WHERE ID_USER=@ID_USER";

			DbDataAdapter da = myDb.CreateAdapter(sqlInsert, sqlUpdate, sqlDelete);
			myDb.ExecuteUpdates(da, this.users, LocalUsersDataTableName);

			// Gives the default profile to every user in USERS that has no USERS_PROFILE row,
			// whatever the user's directory.
			string sqlInsertProfiles = "INSERT INTO USERS_PROFILE(ID_PROFILE,ID_USER) SELECT @DEFAULT_PROFILE,ID_USER FROM USERS WHERE ID_USER NOT IN (     SELECT ID_USER     FROM USERS_PROFILE     GROUP BY ID_USER )";
			Hashtable paramTable = new Hashtable { { "@DEFAULT_PROFILE", this.defaultProperties.DirectoryNewUserDefaultProfile } };

			myDb.ExecuteNonQuery(sqlInsertProfiles, paramTable);

			da.Dispose();
		}

		/// <summary>
		/// Writes only ID_USER_MANAGER, from the LOCAL_USERS rows that SynchronizeHierarchy edited.
		/// </summary>
		private void UpdateHierarchy()
		{
			DataAccess myDb = this.myDirectoriesManager.InnerDataAccess;
			string sqlUpdate = "UPDATE USERS SET ID_USER_MANAGER=@ID_USER_MANAGER WHERE ID_USER=@ID_USER";

			DbDataAdapter da = myDb.CreateUpdateAdapter(sqlUpdate);
			myDb.ExecuteUpdates(da, this.users, LocalUsersDataTableName);
			da.Dispose();
		}

		/// <summary>
		/// Memberships are inserted and deleted by their ID_USER and ID_GROUP pair.
		/// </summary>
		private void UpdateRelationships()
		{
			DataAccess myDb = this.myDirectoriesManager.InnerDataAccess;

			string sqlInsert = "INSERT INTO USERS_GROUPS (ID_USER,ID_GROUP) VALUES (@ID_USER,@ID_GROUP)";
			string sqlUpdate = "UPDATE USERS_GROUPS SET ID_USER=@ID_USER,ID_GROUP=@ID_GROUP WHERE ID_USER=@ID_USER AND ID_GROUP=@ID_GROUP";
			string sqlDelete = "DELETE FROM USERS_GROUPS WHERE ID_USER=@ID_USER AND ID_GROUP=@ID_GROUP";

			DbDataAdapter da = myDb.CreateAdapter(sqlInsert, sqlUpdate, sqlDelete);
			myDb.ExecuteUpdates(da, this.users, LocalRelationsDataTableName);
			da.Dispose();
		}

		/// <summary>
		/// Same statement building as UpdateUsers, for GROUPS. The UPDATE sets only mapped columns,
		/// excluding identity, ownership, query and creation columns.
		/// </summary>
		private void UpdateGroups()
		{
			DataAccess myDb = this.myDirectoriesManager.InnerDataAccess;
			DataTable dt = this.users.Tables[LocalGroupsDataTableName];

			string sqlInsert = "INSERT INTO GROUPS(";
			foreach (DataColumn dc in dt.Columns)
			{
				sqlInsert += dc.ColumnName + ",";
			}

			sqlInsert = sqlInsert.TrimEnd(',');
			sqlInsert += ") VALUES (";
			foreach (DataColumn dc in dt.Columns)
			{
				sqlInsert += "@" + dc.ColumnName + ",";
			}

			sqlInsert = sqlInsert.TrimEnd(',');
			sqlInsert += ")";

			ArrayList unnecessaryFields = new ArrayList(new[] { "ID_GROUP", "ID_DIRECTORY", "DATASOURCE_QUERY", "READONLY", "SYNCHRO", "BUILTIN", "DATE_CREATION" });
			string sqlUpdate = "UPDATE GROUPS SET ";
			foreach (DataColumn dc in dt.Columns)
			{
				if (!unnecessaryFields.Contains(dc.ColumnName) && this.groupFieldsMap.ContainsKey(dc.ColumnName)) sqlUpdate += string.Format("{0}=@{1},", dc.ColumnName, dc.ColumnName);
			}

			sqlUpdate = sqlUpdate.TrimEnd(',');
			sqlUpdate += " WHERE ID_GROUP=@ID_GROUP";

			string sqlDelete = "DELETE FROM GROUPS WHERE ID_GROUP=@ID_GROUP";
			DbDataAdapter da = myDb.CreateAdapter(sqlInsert, sqlUpdate, sqlDelete);
			myDb.ExecuteUpdates(da, this.users, LocalGroupsDataTableName);
			da.Dispose();
		}

		/// <summary>
		/// Recomputes every synchronized query-based group of this directory through
		/// UpdateVirtualGroup. A failing group is logged and skipped, and the final line reports
		/// how many groups succeeded.
		/// </summary>
		private void UpdateVirtualGroups()
		{
			int updatedVirtualGroups = 0;
			FilterCriteriaCollection filters = new FilterCriteriaCollection();
			SynchronizationRowLog log = new SynchronizationRowLog();

			filters.Add(new FilterCriteria("DATASOURCE_QUERY", ComparisonOperators.IsNotNull));
			filters.Add(new FilterCriteria("ID_DIRECTORY", this.directoryId, ComparisonOperators.Equal));
			filters.Add(new FilterCriteria("SYNCHRO", "Y", ComparisonOperators.Equal));

			DataSet virtualGroups = this.myDirectoriesManager.GetGroups(0, 0, new[] { "ID_GROUP", "GROUPNAME", "DATASOURCE_QUERY", "SYNCHRO" }, null, filters);

			foreach (DataRow groupRow in virtualGroups.Tables["GROUPS"].Rows)
			{
				string dataSourceQuery = DataAccess.GetStringFieldValue(groupRow["DATASOURCE_QUERY"]);
				int groupId = DataAccess.GetInt32FieldValue(groupRow["ID_GROUP"], -1);
				string groupName = DataAccess.GetStringFieldValue(groupRow["GROUPNAME"]);

				try
				{
					this.myDirectoriesManager.UpdateVirtualGroup(this.directoryId, groupId, dataSourceQuery);
					updatedVirtualGroups++;

					log.XsdDate = DateTimesHelper.UniversalXsdNow;
					log.Color = "black";
					log.Type = EnumsHelper.GetEnumLiteral(ObjectTypes.VirtualGroup);
					log.Error = false;
					log.Message = string.Format(this.GetLabel("SynchronizationVirtualGroupUpdate"), groupName);

					if (this.defaultProperties.DirectorySynchronizationDetailedLogs)
					{
						this.WriteLog(log, 1, new[] { true, true });
					}
				}
				catch (Exception e)
				{
					log.XsdDate = DateTimesHelper.UniversalXsdNow;
					log.Color = "red";
					log.Type = EnumsHelper.GetEnumLiteral(ObjectTypes.VirtualGroup);
					log.Error = true;
					log.Message = string.Format(this.GetLabel("SynchronizationVirtualGroupErrorUpdate"), groupName, e.Message);

					this.WriteLog(log, 1);
				}
			}

			this.WriteLog(new SynchronizationRowLog(
				(updatedVirtualGroups > 0 ? string.Format(this.GetLabel("SynchronizationVirtualGroupUpdateCount"), updatedVirtualGroups) : this.GetLabel("SynchronizationNoChangeFound")),
				"black", false, true, ObjectTypes.None), 2, new[] { true, false });

			virtualGroups.Dispose();
		}

		/// <summary>
		/// ADS always uses the fixed tables. Other connectors parse field elements from the XML
		/// mapping: for example, &lt;field key="EMAIL"&gt;mail&lt;/field&gt; maps the local EMAIL
		/// column to the source attribute mail.
		/// </summary>
		private Hashtable LoadFieldsMapping(ObjectTypes objectType)
		{
			string type = objectType == ObjectTypes.Users ? "User" : "Group";
			Hashtable htFieldsMap = new Hashtable();

			XmlDocument xmlDocument = new XmlDocument();
			if (this.directoryConnector == "ADS")
			{
				if (objectType == ObjectTypes.Groups)
				{
					LoadGroupFieldsMapping(htFieldsMap);
				}
				else
				{
					LoadUserFieldsMapping(htFieldsMap);
				}
			}
			else
			{
				try
				{
					xmlDocument.LoadXml(objectType == ObjectTypes.Users ? this.xmlUserMapping : this.xmlGroupMapping);
					XmlNodeList xmlNodeList = xmlDocument.GetElementsByTagName("field");

					for (int index = 0; index < xmlNodeList.Count; index++)
					{
						string key = xmlNodeList[index].Attributes?["key"] != null ? xmlNodeList[index].Attributes["key"].Value : "";
						string value = xmlNodeList[index].InnerText;

						// An empty key or value, malformed XML, or a duplicate key all end up as
						// the same loading error key, because the catch replaces the message.
						if (string.IsNullOrEmpty(key) || string.IsNullOrEmpty(value)) throw new Exception("SynchronizationError" + type + "FileBadFormatted");
						htFieldsMap.Add(key, value);
					}
				}
				catch
				{
					throw new Exception("ErrorSynchroLoading" + type + "Mapping");
				}
			}

			return htFieldsMap;
		}

		/// <summary>
		/// Replaces the contents of the given table with the prefixed group and user name columns.
		/// </summary>
		private void LoadRelationshipFieldsMapping(Hashtable relationshipFields)
		{
			relationshipFields.Clear();
			relationshipFields.Add(this.defaultProperties.DirectorySynchronizationTextGroupPrefix + "GROUPNAME", "GROUPNAME");
			relationshipFields.Add(this.defaultProperties.DirectorySynchronizationTextUserPrefix + "USERNAME", "USERNAME");
		}

		private static void LoadHierarchyFieldsMapping(Hashtable hierarchyFields)
		{
			hierarchyFields.Clear();
			hierarchyFields.Add("USERNAME", "USERNAME");
			hierarchyFields.Add("MANAGER", "MANAGER");
		}

		/// <summary>
		/// Reads the first directory matching the filter into instance fields and derives the
		/// connector address, the decrypted account password and the three synchro mode arrays. It
		/// throws a resource key when no directory matches.
		/// </summary>
		private void LoadDirectoryProperties(FilterCriteriaCollection filterCriteriaCollection)
		{
			if (myDirectoriesManager.CountDirectories(filterCriteriaCollection) == 0)
				throw new Exception("SynchronizationErrorNoDirectoryAvailable");

			DataSet directoriesNV = this.myDirectoriesManager.GetDirectories(0, 0, null, filterCriteriaCollection);
			DataRow directoryRow = directoriesNV.Tables["DIRECTORIES"].Rows[0];

			this.directoryId = DataAccess.GetInt32FieldValue(directoryRow["ID_DIRECTORY"], -1);
			this.directoryName = DataAccess.GetStringFieldValue(directoryRow["DIRNAME"]);
			this.usersSyncField = DataAccess.GetStringFieldValue(directoryRow["SYNC_FIELD_USER"]);
			this.groupsSyncField = DataAccess.GetStringFieldValue(directoryRow["SYNC_FIELD_GROUP"]);
			this.syncUsersPrefix = DataAccess.GetStringFieldValue(directoryRow["PREFIX_USERNAME"]);
			this.syncGroupsPrefix = DataAccess.GetStringFieldValue(directoryRow["PREFIX_GROUPNAME"]);
			this.directoryConnector = DataAccess.GetStringFieldValue(directoryRow["TYPE"]);
			this.baseRemoteAddress = DataAccess.GetStringFieldValue(directoryRow["LDAP_PATH"]);
			this.activeDirectoryPath = DataAccess.GetStringFieldValue(directoryRow["LDAP_PATH"]);
			this.filepath = DataAccess.GetStringFieldValue(directoryRow["FILE_PATH"]);

			this.useLdapConnector = !string.IsNullOrEmpty(this.baseRemoteAddress);
			this.baseRemoteAddress = this.useLdapConnector ? "<" + this.baseRemoteAddress + ">" : DataAccess.GetStringFieldValue(directoryRow["FILE_PATH"]);

			// we consider text separator
			this.csvSeparator = DataAccess.GetStringFieldValue(directoryRow["TEXT_SEPARATOR"]);

			// converts the TAB keyword into a tabulation
			if (this.csvSeparator == "TAB") this.csvSeparator = Convert.ToChar(9).ToString();

			if (this.directoryConnector == "LDAP")
			{
				this.ldapQueryUser = DataAccess.GetStringFieldValue(directoryRow["LDAP_QUERY_USERS"]);
				// A trailing semicolon is added when missing, which CheckSynchronizationProperties
				// counts as a query part.
				if (!string.IsNullOrEmpty(this.ldapQueryUser)) this.ldapQueryUser += (this.ldapQueryUser.EndsWith(";") ? "" : ";");

				this.ldapQueryGroup = DataAccess.GetStringFieldValue(directoryRow["LDAP_QUERY_GROUPS"]);
				if (!string.IsNullOrEmpty(this.ldapQueryGroup)) this.ldapQueryGroup += (this.ldapQueryGroup.EndsWith(";") ? "" : ";");
			}

			string synchroUserMode = DataAccess.GetStringFieldValue(directoryRow["MODE_USER"]);
			string synchroGroupMode = DataAccess.GetStringFieldValue(directoryRow["MODE_GROUP"]);
			this.newUserActive = DataAccess.GetStringFieldValue(directoryRow["NEW_USER_ACTIVE"], "Y");
			this.userDeletionMode = DataAccess.GetStringFieldValue(directoryRow["USER_DELETION_MODE"]);
			this.synchronizeUsers = DataAccess.GetStringFieldValue(directoryRow["SYNC_USERS"]) == "Y";
			this.synchronizeGroups = DataAccess.GetStringFieldValue(directoryRow["SYNC_GROUPS"]) == "Y";
			this.deepSearchMode = DataAccess.GetStringFieldValue(directoryRow["SYNC_SUBTREE"]) == "Y";

			this.remoteAccount = DataAccess.GetStringFieldValue(directoryRow["DIR_USERNAME"]);
			if (!string.IsNullOrEmpty(DataAccess.GetStringFieldValue(directoryRow["DIR_PASSWORD"])))
			{
				// AES decryption when the mode is AES. Otherwise MD5Decrypt is used, with the
				// configured key when one is set.
				this.remotePassword = this.defaultProperties.ApplicationSecurityPasswordSymmetricEncryptionMode == "AES" ? 
					CryptographyHelper.DecryptAes(DataAccess.GetStringFieldValue(directoryRow["DIR_PASSWORD"]), this.defaultProperties.ApplicationSecurityPasswordSymmetricEncryptionKey) : 
					(string.IsNullOrEmpty(this.defaultProperties.ApplicationSecurityPasswordSymmetricEncryptionKey) ? 
					CryptographyHelper.MD5Decrypt(DataAccess.GetStringFieldValue(directoryRow["DIR_PASSWORD"])) : 
					CryptographyHelper.MD5Decrypt(DataAccess.GetStringFieldValue(directoryRow["DIR_PASSWORD"]), this.defaultProperties.ApplicationSecurityPasswordSymmetricEncryptionKey));
			}

			this.xmlGroupMapping = DataAccess.GetStringFieldValue( directoryRow["FIELDS_MAPPING_GROUPS"]);
			this.xmlUserMapping = DataAccess.GetStringFieldValue(directoryRow["FIELDS_MAPPING_USERS"]);

			directoriesNV.Dispose();

			// removes tabulation and CR in the XML document
			this.xmlGroupMapping = !string.IsNullOrEmpty(this.xmlGroupMapping) ? this.xmlGroupMapping.Replace("\n", "").Replace("\t", "").Replace("\r", "") : this.xmlGroupMapping;
			this.xmlUserMapping = !string.IsNullOrEmpty(this.xmlUserMapping) ? this.xmlUserMapping.Replace("\n", "").Replace("\t", "").Replace("\r", "") : this.xmlUserMapping;

			// Slot 0 (add) is always on. Slot 1 (update) is on for UPDATE or MIRROR, and slot 2
			// (delete) only for MIRROR. Relationships enable a slot when users or groups do: users
			// in MIRROR and groups in UPDATE give relationships true, true, true.
			this.usersSynchroMode = new[] { true, synchroUserMode == AddAndUpdateMode || synchroUserMode == MirrorMode, synchroUserMode == MirrorMode };
			this.groupsSynchroMode = new[] { true, synchroGroupMode == AddAndUpdateMode || synchroGroupMode == MirrorMode, synchroGroupMode == MirrorMode };
			this.relationshipsSynchroMode = new[] { true, this.usersSynchroMode[1] || this.groupsSynchroMode[1], this.usersSynchroMode[2] || this.groupsSynchroMode[2] };
		}

		private void LoadRequiredFields()
		{
			// La valeur doit être spécifiée dans l'annuaire
			this.userRequiredFields = new Hashtable();
			// USERNAME and LASTNAME are always fatal. FIRSTNAME, EMAIL and ID_TIMEZONE are fatal
			// only when they are the sync field, and otherwise only warn.
			this.userRequiredFields.Add("USERNAME", new DataRowRequiredField("USERNAME", this.GetLabel("SynchronizationLogErrorUsernameMissing"), true));
			this.userRequiredFields.Add("LASTNAME", new DataRowRequiredField("LASTNAME", this.GetLabel("SynchronizationLogErrorLastnameMissing"), true));
			this.userRequiredFields.Add("FIRSTNAME", new DataRowRequiredField("FIRSTNAME", this.GetLabel("SynchronizationLogErrorFirstnameMissing"), this.usersSyncField == "FIRSTNAME"));
			this.userRequiredFields.Add("EMAIL", new DataRowRequiredField("EMAIL", this.GetLabel("SynchronizationLogErrorEmailMissing"), this.usersSyncField == "EMAIL"));
			this.userRequiredFields.Add("ID_TIMEZONE", new DataRowRequiredField("ID_TIMEZONE", this.GetLabel("SynchronizationLogErrorTimezoneMissing"), this.usersSyncField == "ID_TIMEZONE"));
			// A sync field not already listed is added as a fatal requirement.
			if (!this.userRequiredFields.ContainsKey(this.usersSyncField)) this.userRequiredFields.Add(this.usersSyncField, new DataRowRequiredField(this.usersSyncField, string.Format(this.GetLabel("SynchronizationLogErrorFieldMissing"), this.usersSyncField), true));

			this.groupRequiredFields = new Hashtable();
			this.groupRequiredFields.Add("GROUPNAME", new DataRowRequiredField("GROUPNAME", this.GetLabel("SynchronizationLogErrorGroupnameMissing"), true));
			if (this.groupsSyncField != "GROUPNAME") this.groupRequiredFields.Add(this.groupsSyncField, new DataRowRequiredField(this.groupsSyncField, string.Format(this.GetLabel("SynchronizationLogErrorFieldMissing"), this.groupsSyncField), true));

			this.relationshipRequiredFields = new Hashtable
			{
				{ "ID_USER", new DataRowRequiredField("ID_USER", this.GetLabel("SynchronizationLogErrorUserIdMissing"), true) },
				{ "ID_GROUP", new DataRowRequiredField("ID_GROUP", this.GetLabel("SynchronizationLogErrorGroupIdMissing"), true) }
			};
		}

		/// <summary>
		/// Returns the translated text for a key, or an empty string when none is found, so it
		/// never returns null. Manual mode reads the page's global resources. Other modes read
		/// either the global .resx file for the current culture or the embedded resources.
		/// </summary>
		private string GetLabel(string key)
		{
			object res;


			if (this.outputType == LaunchingMode.Manual)
			{
				res = this.GetGlobalResourceObject("Selnotec.Directories.Synchronization", key);
			}
			else
			{
				res = this.useGlobalResources ?
					GetLabel(Thread.CurrentThread.CurrentCulture.Name, key) :
					this.resourcesManager.GetString(key);
			}

			string str = res as string;

			if (str == null || string.IsNullOrEmpty(str)) return string.Empty;
			return str;
		}

		/// <summary>
		/// Returns an empty string when the culture file is missing or the key is absent.
		/// </summary>
		private string GetLabel(string culture, string key)
		{
			KeyedList kl = this.GetLabelDictionary(culture);
			string value = string.Empty;

			if (kl.Count > 0)
			{
				if (kl.Contains(key))
					value = Convert.ToString(kl[key]);
			}

			return value;
		}

		/// <summary>
		/// Parsed files are cached per culture in the static LabelList, shared by all instances. A
		/// missing file yields an empty list that is not cached, so the file is checked again on
		/// every call.
		/// </summary>
		private KeyedList GetLabelDictionary(string culture)
		{
			KeyedList kl;

			if (LabelList.Contains(culture))
			{
				kl = (KeyedList)LabelList[culture];
			}
			else
			{
				KeyedList temp = new KeyedList();
				if (File.Exists(GetResourceFilePath(culture)))
				{
					ResXResourceReader rr = new ResXResourceReader(GetResourceFilePath(culture));
					IDictionaryEnumerator res = rr.GetEnumerator();

					while (res.MoveNext())
						temp.Add(res.Key ?? throw new InvalidOperationException(), res.Value);

					LabelList.Add(culture, temp);
				}

				kl = temp;
			}

			return kl;
		}

		/// <summary>
		/// en-US reads the neutral file. Another culture, such as fr-FR, reads
		/// Selnotec.Directories.Synchronization.fr-FR.resx in the same folder.
		/// </summary>
		private string GetResourceFilePath(string culture)
		{
			//On vérifie que le dossier des ressources serveur est bien spécifié
			if (culture.Equals("en-US"))
				return this.defaultProperties.ApplicationGlobalResourcesPath + "/Selnotec.Directories.Synchronization.resx";

			return this.defaultProperties.ApplicationGlobalResourcesPath + "/Selnotec.Directories.Synchronization." + culture + ".resx";
		}

		/// <summary>
		/// Decides whether the license allows one more active standard user. Free and Trial
		/// editions and administrator licenses always allow it. Requester licenses compare
		/// non-requester users with NBUSERS, and user-only licenses compare all active users with
		/// NBUSERS. Any failure during the check answers false.
		/// </summary>
		private bool CanActivateStandardUser()
		{
			int usersToCreateCount = -1;
			int usersToUpdateCount = -1;
			int usersToDeleteCount = -1;
			string remotePath;

			// If the license is in floating network mode, license release must be done on the shared path
			if (!string.IsNullOrEmpty(ConfigurationManager.AppSettings["WebConfigPath"]))
			{
				remotePath = ConfigurationManager.AppSettings["WebConfigPath"].ToLowerInvariant().Replace("web.config", "bin");
			}
			else
			{
				remotePath = Page.Server.MapPath("~") + "/bin";
			}

			// Checking if the license allows the user activation
			try
			{
				LicenseValidationRequestInfo requestInfo = new LicenseValidationRequestInfo();
				requestInfo.AddSearchPath(remotePath);
				requestInfo.SerialNumbers = new[] { this.defaultProperties.ApplicationSerialNumber };
				requestInfo.DontShowForms = true;
				SecureLicense license = SecureLicenseManager.Validate(this, typeof(SynchronizationManager), requestInfo);

				if (license.Edition == "Free" || license.Edition == "Trial")
				{
					return true;
				}
				string value = license.Values["NBADMINISTRATORS"];

				if (!string.IsNullOrEmpty(value) && !int.TryParse(value, out usersToCreateCount))
				{
					usersToCreateCount = -1;
				}

				value = license.Values["NBREQUESTERS"];
				if (!string.IsNullOrEmpty(value) && !int.TryParse(value, out usersToUpdateCount))
				{
					usersToUpdateCount = -1;
				}

				value = license.Values["NBUSERS"];
				if (!string.IsNullOrEmpty(value) && !int.TryParse(value, out usersToDeleteCount))
				{
					usersToDeleteCount = -1;
				}

				if (usersToCreateCount >= 0)
				{
					// Admin mode
					return true;
				}
				if (usersToUpdateCount >= 0)
				{
					// Requester mode

					if (IsUnlimitedUsersLicense(usersToDeleteCount))
					{
						// Unlimited users license case : the user is directly activated
						return true;
					}

					// Check users count
					if (this.myDirectoriesManager.CountActiveUsers() - this.myDirectoriesManager.CountActiveRequesters() < usersToDeleteCount)
					{
						// License allows user activation because active users count is lower than license user count
						return true;
					}
				}
				else
				{
					// User mode only

					if (IsUnlimitedUsersLicense(usersToDeleteCount))
					{
						// Unlimited users license case : the user is directly activated
						return true;
					}

					if (this.myDirectoriesManager.CountActiveUsers() < usersToDeleteCount)
					{
						// License allows user activation because active users count is lower than license user count
						return true;
					}
				}
			}
			catch
			{
				//unable to check because licence information cannot be loaded or because license has expired
			}

			return false;
		}

		private static bool IsUnlimitedUsersLicense(int userCount)
		{
			// A limit that is absent (-1) or at least 1000000 is unlimited. 999999 is a real
			// limit.
			return userCount < 0 || !(userCount < LicenseUnlimitedUsersCount);
		}

		#region Logging functions

		/// <summary>
		/// Sends the message to both the HTML output and the log file with one line break and a
		/// date.
		/// </summary>
		private void WriteLog(string message, ObjectTypes type)
		{
			this.WriteLog(message, type, 1, new[] { true, true }, true);
		}

		private void WriteLog(string message, ObjectTypes type, bool[] display)
		{
			this.WriteLog(message, type, 1, display, true);
		}

		/// <summary>
		/// Wraps a plain message in a black, non-error row log timestamped now.
		/// </summary>
		private void WriteLog(string message, ObjectTypes type, int breakLineNb, bool[] display, bool displayDate = true)
		{
			SynchronizationRowLog log = new SynchronizationRowLog(DateTimesHelper.UniversalXsdNow, message, "black", false, type) { DisplayDate = displayDate };
			this.WriteLog(log, null, null, null, breakLineNb, display);
		}

		private void WriteLog(SynchronizationRowLog log)
		{
			this.WriteLog(log, null, null, null, 1, new[] { true, true });
		}

		private void WriteLog(SynchronizationRowLog log, int breakLineNb)
		{
			this.WriteLog(log, null, null, null, breakLineNb, new[] { true, true });
		}

		private void WriteLog(SynchronizationRowLog log, int breakLineNb, bool[] display)
		{
			this.WriteLog(log, null, null, null, breakLineNb, display);
		}

		private void WriteLog(SynchronizationRowLog log, DataRow row, object fields, string messagePattern, bool[] display)
		{
			this.WriteLog(log, row, fields, messagePattern, 1, display);
		}

		/// <summary>
		/// Builds one log line. With a row, the status is the translated row state (or Check for an
		/// error or warning), followed by messagePattern filled with the row's field values.
		/// Without a row, the log's Action becomes the status. display[0] sends the line to the
		/// HTML output in Manual mode, and display[1] sends it to the log file.
		/// </summary>
		private void WriteLog(SynchronizationRowLog log, DataRow row, object fields, string messagePattern, int breakLineNb, bool[] display)
		{
			string tempMessage = null;
			string rowStatus = null;

			// build log item if row was provided, otherwise fields and action are used
			if (row != null)
			{
				rowStatus = (this.GetLabel("SynchronizationObject" + (log.Error || log.Warning ? "Check" : row.RowState.ToString())) ?? "").ToUpper();

				tempMessage = "";
				object[] tempArray;

				// fields is either one column name or an array of names. Each value fills the
				// pattern placeholder at the same index.
				if (fields.GetType().IsArray)
				{
					//traitement spécial pour les valeurs à un tableau de valeurs
					object[] fieldArray = (object[])fields;

					tempArray = new object[fieldArray.Length];
					for (int i = 0; i < tempArray.Length; i++)
					{
						// Deleted rows can only be read through their Original version.
						if (row.RowState != DataRowState.Deleted)
							tempArray[i] = row[Convert.ToString(fieldArray[i])];
						else
							tempArray[i] = row[Convert.ToString(fieldArray[i]), DataRowVersion.Original];
					}
				}
				else
				{
					tempArray = row.RowState != DataRowState.Deleted ? new object[] { row[Convert.ToString(fields)] } : new object[] { row[Convert.ToString(fields), DataRowVersion.Original] };
				}

				tempMessage += string.Format(messagePattern, tempArray);
			}
			else if (!string.IsNullOrEmpty(log.Action))
			{
				rowStatus = log.Action.ToUpper();
				tempMessage = "";
			}

			if (!string.IsNullOrEmpty(log.Message)) tempMessage += (!string.IsNullOrEmpty(tempMessage) ? " " : "") + log.Message;

			if (this.outputType == LaunchingMode.Manual && display[0]) this.WriteHtmlLog(log, tempMessage, breakLineNb);
			if (display[1]) this.WriteCsvLog(log, tempMessage, rowStatus);

		}

		/// <summary>
		/// Writes one colored HTML entry. The date is converted to the user's timezone using the
		/// culture's short date and time patterns. The description is HTML-encoded and is written
		/// only when DisplayDate is set.
		/// </summary>
		private void WriteHtmlLog(SynchronizationRowLog log, string description, int breakLineNb)
		{
			if (this.outputType != LaunchingMode.Manual) return;

			this.htmlOutput.Write("<font color=\"" + (string.IsNullOrEmpty(log.Color) ? "black" : log.Color) + "\">");
			this.htmlOutput.Write("<nobr>");

			if (log.DisplayDate)
			{
				DateTime formattedDate = Convert.ToDateTime(log.XsdDate);
				htmlOutput.Write((log.Bold ? "<b>" : "") +
					currentUserTimeZone.ToLocalTime(formattedDate).ToString(Thread.CurrentThread.CurrentCulture.DateTimeFormat.ShortDatePattern + " " + Thread.CurrentThread.CurrentCulture.DateTimeFormat.ShortTimePattern) +
					(log.Bold ? "</b>" : ""));

				htmlOutput.Write(" - " + HttpUtility.HtmlEncode(description));
			}

			this.htmlOutput.Write("</font>");
			for (int i = 0; i < breakLineNb; i++) this.htmlOutput.Write("<br />");
		}

		/// <summary>
		/// Writes the bold title and the description without encoding. Callers encode any
		/// user-provided part themselves.
		/// </summary>
		private void WriteHtmlLog(string title, string description, bool addBreakLine)
		{
			if (this.outputType != LaunchingMode.Manual) return;

			htmlOutput.Write((!string.IsNullOrEmpty(title) ? "<b>" + title + "</b>" : "") + description);
			htmlOutput.Write(addBreakLine ? "<br />" : "");
		}

		private void WriteCsvLog(SynchronizationRowLog log, string description, string rowStatus)
		{
			WriteCsvLog(null, log, description, rowStatus);
		}

		/// <summary>
		/// Line format: UTC timestamp; directory name; translated type in upper case, followed by
		/// /status, /error and /warning as they apply; description. Without a path it goes to the
		/// open run log. With a path, the append is attempted up to ten times, and the line is
		/// dropped if all ten attempts fail.
		/// </summary>
		private void WriteCsvLog(string logFileFullPath, SynchronizationRowLog log, string description, string rowStatus)
		{
			string formattedContent = System.DateTime.Parse(log.XsdDate).ToString(Iso8601Pattern) + ";" + this.directoryName + ";";

			string type = this.GetLabel(log.Type).ToUpper();
			formattedContent += type;
			formattedContent += !string.IsNullOrEmpty(rowStatus) ? "/" + rowStatus : "";
			formattedContent += log.Error ? "/" + this.GetLabel("SynchronizationErrorTitle").ToUpper() : "";
			formattedContent += log.Warning ? "/" + this.GetLabel("SynchronizationWarningTitle").ToUpper() : "";
			formattedContent += ";";

			formattedContent += description;

			if (logFileFullPath != null)
			{
				// I/O retries loop. In case of IO lock on log file, retry to write 10 times before giving up
				for (int i = 0, maxRetryCount = 10; i < maxRetryCount; i++)
				{
					try
					{
						File.AppendAllText(logFileFullPath, formattedContent + Environment.NewLine);
						break;
					}
					catch
					{
						// retry ... 
					}
				}
			}
			else
			{
				// log file is closed in the Dispose method
				this.logFile.WriteLine(formattedContent);
			}
		}

		/// <summary>
		/// Appends to a per-day file named yyyyMMdd_000000_&lt;directory name&gt;.log in the log
		/// folder, creating the folder if needed. A non-null error message marks the line as an
		/// error and is appended after the name.
		/// </summary>
		private void WriteOidcLog(string name, ObjectTypes type, string errorMessage, string rowStatus)
		{
			DirectoryInfo synchDir = new DirectoryInfo(defaultProperties.DirectorySynchronizationLogFilePath);
			if (!synchDir.Exists) synchDir.Create();

			string logFileFullPath = this.defaultProperties.DirectorySynchronizationLogFilePath
				+ "/" + System.DateTime.UtcNow.ToString("yyyyMMdd")
				+ "_000000_" + this.directoryName + ".log";

			SynchronizationRowLog log = new SynchronizationRowLog
			{
				XsdDate = DateTimesHelper.UniversalXsdNow,
				Type = EnumsHelper.GetEnumLiteral(type),
				Error = errorMessage != null
			};

			WriteCsvLog(logFileFullPath, log, name + (!string.IsNullOrEmpty(name) && !string.IsNullOrEmpty(errorMessage) ? " : " : "") + errorMessage, rowStatus);
		}


		#endregion Logging functions

		#endregion

		#region Methods - Public

		/// <summary>
		/// Synchronize a directory users recorded in XPR.Workflow due to authentication to a user from an external provider (Azure AD, ...)
		/// </summary>
		/// <param name="userIdentity">The user identity</param>
		/// <param name="oidcUserIdentity">The OIDC user identity</param>
		/// <returns>
		/// The user id if the user was created or updated
		/// </returns>
		public int? SynchronizeOidcUser(UserIdentity userIdentity, OidcIdentity oidcUserIdentity)
		{
			// Works only when exactly one self-provisioning directory matches. An identified user
			// also restricts the match to that user's own directory.
			int? result = null;

			FilterCriteriaCollection filterCriteriaCollection = new FilterCriteriaCollection();
			filterCriteriaCollection.Add(new FilterCriteria("TYPE", "SELF_PROVISIONING", ComparisonOperators.Equal));
			if (userIdentity.IsIdentified)
				filterCriteriaCollection.Add(new FilterCriteria("ID_DIRECTORY", userIdentity.DirectoryId, ComparisonOperators.Equal));

			DataSet directories = this.myDirectoriesManager.GetDirectories(0, 0, null, filterCriteriaCollection);
			if (directories.Tables[0].Rows.Count != 1)
				return null;

			this.directoryId = DataAccess.GetInt32FieldValue(directories.Tables[0].Rows[0], "ID_DIRECTORY", 0);
			this.directoryName = DataAccess.GetStringFieldValue(directories.Tables[0].Rows[0], "DIRNAME");

			Hashtable fieldMapper = DirectoriesManager.ConvertUserFieldsMapping(DataAccess.GetStringFieldValue(directories.Tables[0].Rows[0], "FIELDS_MAPPING_USERS"));

			// Builds the user from the token claims through the directory's user mapping and
			// assigns it to this directory.
			DirectoriesManager.User modifiedUser = DirectoriesManager.CreateUserObjectWithTokenClaims(oidcUserIdentity.TokenClaims, fieldMapper);
			modifiedUser.DirectoryId = this.directoryId;

			if (!userIdentity.IsIdentified)
			{
				//L'utilisateur doit être rajouté dans XPR

				if (this.CanActivateStandardUser())
				{
					try
					{
						result = this.myDirectoriesManager.CreateUserWithBusinessLogic(modifiedUser, true, 2, this.defaultProperties.DirectoryNewUserDefaultLanguage, this.defaultProperties.DirectoryNewUserDefaultTimezone, -1, null);
						this.WriteOidcLog(modifiedUser.Username, ObjectTypes.Users, null, "ADD");
					}
					catch (Exception e)
					{
						this.WriteOidcLog(modifiedUser.Username, ObjectTypes.Users, e.Message, "ADD");
					}
				}
				else
				{
					this.WriteOidcLog(modifiedUser.Username, ObjectTypes.Users, this.GetLabel("LicenseUsr004"), "ADD");
				}

			}
			else if (this.myDirectoriesManager.HasUserProfileChanges(userIdentity, modifiedUser, fieldMapper))
			{
				//L'utilisateur doit être modifié

				try
				{
					this.myDirectoriesManager.UpdateUserWithBusinessLogic(userIdentity.Username, modifiedUser, true, -1, null);
					result = userIdentity.UserId;
					this.WriteOidcLog(userIdentity.Username, ObjectTypes.Users, null, AddAndUpdateMode);
				}
				catch (Exception e)
				{
					this.WriteOidcLog(userIdentity.Username, ObjectTypes.Users, e.Message, AddAndUpdateMode);
				}
			}

			// Query-based group membership is recomputed only for a user who was just created or
			// updated.
			if (result.HasValue)
			{
				this.SynchronizeOidcVirtualGroups(result.Value, userIdentity.IsIdentified ? userIdentity.Username : modifiedUser.Username);
			}

			return result;
		}

		/// <summary>
		/// Re-evaluates each synchronized query-based group of the directory for one user. A
		/// non-null result from UpdateVirtualGroupByUser is logged as the action taken, and a
		/// failure is logged without stopping the loop.
		/// </summary>
		private void SynchronizeOidcVirtualGroups(int userId, string username)
		{
			FilterCriteriaCollection filters = new FilterCriteriaCollection();

			filters.Add(new FilterCriteria("DATASOURCE_QUERY", ComparisonOperators.IsNotNull));
			filters.Add(new FilterCriteria("ID_DIRECTORY", this.directoryId, ComparisonOperators.Equal));
			filters.Add(new FilterCriteria("SYNCHRO", "Y", ComparisonOperators.Equal));

			DataSet virtualGroups = this.myDirectoriesManager.GetGroups(0, 0, new[] { "ID_GROUP", "GROUPNAME", "DATASOURCE_QUERY", "SYNCHRO" }, null, filters);

			foreach (DataRow groupRow in virtualGroups.Tables["GROUPS"].Rows)
			{
				string groupName = DataAccess.GetStringFieldValue(groupRow["GROUPNAME"]);

				try
				{
					string res = this.myDirectoriesManager.UpdateVirtualGroupByUser(this.directoryId, DataAccess.GetInt32FieldValue(groupRow["ID_GROUP"], -1), userId, DataAccess.GetStringFieldValue(groupRow["DATASOURCE_QUERY"]));

					if (res != null)
					{
						WriteOidcLog(groupName + " <=> " + username, ObjectTypes.Relationships, null, res);
					}
				}
				catch (Exception e)
				{
					WriteOidcLog(groupName + " <=> " + username, ObjectTypes.Relationships, string.Format(GetLabel("SynchronizationVirtualGroupErrorUpdate"), groupName, e.Message), AddAndUpdateMode);
				}
			}
		}

		#endregion

		#region Variables

		/// <summary>
		/// Cache of parsed global .resx label files keyed by culture name, shared by every instance
		/// in the process.
		/// </summary>
		private static readonly KeyedList LabelList = new KeyedList();

		#endregion
	}
}
