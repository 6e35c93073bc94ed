using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.ComponentModel;
using System.Data;
using DeployLX.Licensing.v5;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Globalization;
using System.Reflection;
using System.Resources;
using System.Security;
using System.Security.Authentication;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using System.Web.Configuration;
using System.Web.Security;
using System.Web.SessionState;
using System.Web.UI;
using Selnotec.My.Collections;
using Selnotec.My.Data;
using Selnotec.My.Globalization;
using Selnotec.My.Text;
using Selnotec.Security;

using Infra = Selnotec.Directories.Synchronization;

namespace Selnotec.Web.UI
{
	/// <summary>
	/// Base of every page code-behind
	/// </summary>
	[LicenseProvider(typeof(SecureLicenseManager))]
	public abstract class AbstractPageController : Page
	{
		/// <summary>
		/// Each member is a distinct power of two, so several areas combine in one int. For
		/// example, Home | Views | Search = 1 + 4 + 256 = 261. A new member must take the next free
		/// bit, 8192.
		/// </summary>
		protected enum DistributedDatabaseSourceModeList : int
		{
			Home        =   1,
			NewRequest  =   2,
			Views       =   4,
			Requests    =   8,
			Actions     =  16,
			Assignments =  32,
			Team        =  64,
			Delegations = 128,
			Search      = 256,
			FollowUp    = 512,
			Statistics  =1024,
			RssPortlet  =2048,
			WebServiceApi = 4096
		}

		/// <summary>
		/// ApplicationServerResponseDownloadFiles always returns this constant; no setting changes
		/// it.
		/// </summary>
		private const bool ApplicationDownloadFilesSecurity = true;

		private const string DirectoryLogFilesPath = @"\LogFiles\Dir\Synchro";
		private const string EmailTemplatePath = @"\Templates\Emails\";
		private const string EngineDatasetPath = @"\Files\DataSet\";
		private const string PortalScriptName = "show.aspx";
		private const string ForgotPasswordScriptName = "forgotpassword.aspx";
		private const string WsProxiesPath = @"\Ws\Proxies";
		private const string AuthProviderAzure = "azure-v1";
		private const string AuthSessionStateCookie = "wfgen_auth_session_state";

		/// <summary>
		/// These provider names must match ApplicationSecurityAuthProvider exactly, case included.
		/// Any other value, or null, skips BuildAuthRefreshSessionScripts.
		/// </summary>
		private readonly IList<string> oidcProviders = new List<string>
		{
			"azure-v1",
			"auth0",
			"adfs",
			"okta",
			"ms-identity-v2",
		};

		private string applicationDataPath;
		private int applicationSessionTimeOut;
		private int applicationSmtpServerTimeout;
		private int applicationDistributedDatabaseSourceMode;
		private int applicationSmtpPort;
		private int applicationSecurityMinimumPasswordLength;
		private int applicationSecurityMaxLoginAttempts;
		private int engineDataProtectionLockTimeout;
		private int engineServiceSystemActivitiesTimeOut;
		private int engineNotificationLogLevel;
		private string applicationSecurityAuthSessionRefreshEnableIFrame;

		/// <summary>
		/// This is a static label cache shared by every page in the application domain, keyed
		/// culture name, then assembly simple name, then resource key. Entries are never removed,
		/// so a label first read as empty stays empty until the application restarts.
		/// </summary>
		private static readonly
			Dictionary<string, Dictionary<string, Dictionary<string, string>>>
			Resources
				= new Dictionary<string, Dictionary<string, Dictionary<string, string>>>();

		/// <summary>
		/// Gets the value of the property DatabaseConnectionString
		/// </summary>
		/// <value>
		/// The DatabaseConnectionString
		/// </value>
		/// <remarks>
		/// Supported formats:
		///		(file:///data.fdb, userId=sa, password=sa)		Firebird
		///		(Data Source=127.0.0.1, Database=db, userId=sa, password=sa)		SQLServer
		///		(Data Source=127.0.0.1:5281/db, userId=sa, password=sa)		Oracle
		///		UID=sa;PWD=sa;DBQ=[DRIVE]:\[PATH]\[FILENAME];DRIVER={Microsoft Access Driver (*.mdb)}		MSAccess
		/// </remarks>
		public string DatabaseConnectionString { get; private set; }

		/// <summary>
		/// Gets the value of the property DatabaseProviderName
		/// </summary>
		/// <value>
		/// The DatabaseProviderName
		/// </value>
		/// <remarks>
		/// Supported values:
		///		Firebord.NETProvider_1.7		Firebird
		///		System.Data.SqlClient		SQLServer
		///		System.Data.Oracle		Oracle
		///		System.Data.OleDb		MSAccess
		/// </remarks>
		public string DatabaseProviderName { get; private set; }

		/// <summary>
		/// Gets the value of the property DatabaseConnectionStrings
		/// </summary>
		/// <value>
		/// A KeyedList of DatabaseConnectionString
		/// </value>
		public KeyedList DatabaseConnectionStrings { get; private set; }

		/// <summary>
		/// Gets the value of the property DatabaseProviderNames
		/// </summary>
		/// <value>
		/// A KeyedList of DatabaseProviderName
		/// </value>
		public KeyedList DatabaseProviderNames { get; private set; }

		/// <summary>
		/// Gets the value of the property ApplicationEnableDistributedDatabaseSource
		/// </summary>
		/// <value>
		/// Is true if distributed database sources are enabled
		/// </value>
		public bool ApplicationEnableDistributedDatabaseSource { get; private set; }
		/// <summary>
		/// This is a bit mask over DistributedDatabaseSourceModeList. Test an area with (mode &amp;
		/// (int)area) != 0.
		/// </summary>
		public int ApplicationDistributedDatabaseSourceMode => applicationDistributedDatabaseSourceMode;
		/// <summary>
		/// Defaults to true; LoadSettings changes it only when the setting is non-empty.
		/// </summary>
		public bool ApplicationShowAssociatedDataWithEmptyValue { get; private set; } = true;

		/// <summary>
		/// Gets the value of the property ApplicationAllowedUsers
		/// </summary>
		/// <value>
		/// The ApplicationAllowedUsers. A string array of all users that are allowed to login and use Wf-Gen
		/// </value>
		public ArrayList ApplicationConfigAllowedUsersLogin { get; private set; }

		/// <summary>
		/// Gets the value of the property ApplicationDataPath
		/// </summary>
		/// <value>
		/// The ApplicationDataPath
		/// </value>
		public string ApplicationDataPath => GetApplicationDataPath(applicationDataPath);
		public string ApplicationHostUrl { get; private set; }
		public string ApplicationSerialNumber { get; private set; }
		public int ApplicationSessionTimeOut => applicationSessionTimeOut;
		public string ApplicationSkinName { get; private set; }

		/// <summary>
		/// Gets the value of the property ApplicationSkinPath
		/// </summary>
		/// <value>
		/// The ApplicationSkinPath
		/// </value>
		public string ApplicationSkinPath
		{
			get
			{
				// currentUserIdentity is always set once the constructor has finished, so this is
				// only read after construction.
				string ulang = currentUserIdentity.LanguageCode;
				string path = Page.ResolveUrl("~/App_Themes/");
				// A language-specific skin folder wins when it exists on disk. For example, skin
				// "Default" with language "fr" uses "~/App_Themes/Default-fr". The disk check runs
				// on every read of this property and of the CSS and image paths built from it.
				if (ulang != null &&
					Directory.Exists(Server.MapPath("~/App_Themes/") + ApplicationSkinName + "-" + ulang))
				{
					return path + ApplicationSkinName + "-" + ulang;
				}

				return path + ApplicationSkinName;
			}
		}

		/// <summary>
		/// Gets the value of the property ApplicationSmtpDeliveryMethod
		/// </summary>
		/// <value>
		/// The ApplicationSmtpDeliveryMethod
		/// </value>
		public string ApplicationSmtpDeliveryMethod { get; private set; }

		/// <summary>
		/// Gets the value of the property ApplicationSmtpServer
		/// </summary>
		/// <value>
		/// The ApplicationSmtpServer
		/// </value>
		public string ApplicationSmtpServer { get; private set; }

		/// <summary>
		/// Gets the value of the property ApplicationSmtpServerTimeout
		/// </summary>
		/// <value>
		/// The ApplicationSmtpServerTimeout
		/// </value>
		public int ApplicationSmtpServerTimeout => applicationSmtpServerTimeout;

		/// <summary>
		/// Gets the value of the property ApplicationSmtpPort
		/// </summary>
		/// <value>
		/// The ApplicationSmtpPort
		/// </value>
		public int ApplicationSmtpPort => applicationSmtpPort;

		/// <summary>
		/// Gets the value of the property ApplicationSmtpUsername
		/// </summary>
		/// <value>
		/// The ApplicationSmtpUsername
		/// </value>
		public string ApplicationSmtpUsername { get; private set; }

		/// <summary>
		/// Gets the value of the property ApplicationSmtpPassword
		/// </summary>
		/// <value>
		/// The ApplicationSmtpPassword
		/// </value>
		public string ApplicationSmtpPassword { get; private set; }

		/// <summary>
		/// Gets the value of the property ApplicationSmtpEnableSsl
		/// </summary>
		/// <value>
		/// The ApplicationSmtpEnableSsl
		/// </value>
		public bool ApplicationSmtpEnableSsl { get; private set; }

		/// <summary>
		/// Gets the value of the property ApplicationSmtpPickupDirectory
		/// </summary>
		/// <value>
		/// The ApplicationSmtpPickupDirectory
		/// </value>
		public string ApplicationSmtpPickupDirectory { get; private set; }
		public string ApplicationUrl { get; private set; }

		/// <summary>
		/// Gets the value of the property ApplicationWebServicesProxiesPath
		/// </summary>
		/// <value>
		/// The ApplicationWebServicesProxiesPath
		/// </value>
		public string ApplicationWebServicesProxiesPath
			=> GetApplicationDataPath(applicationDataPath) + WsProxiesPath;

		/// <summary>
		/// Gets the value of the property ApplicationDefaultProcessDataFileStorageMethod
		/// </summary>
		/// <value>
		/// The default process data file storage method, File by default
		/// </value>
		public string ApplicationDefaultProcessDataFileStorageMethod { get; private set; }

		/// <summary>
		/// Gets the value of the property ApplicationArchiveSiteUrl
		/// </summary>
		/// <value>
		/// The ApplicationArchiveSiteUrl
		/// </value>
		public string ApplicationArchiveSiteUrl { get; private set; }

		/// <summary>
		/// Gets the value of the property ApplicationEnableArchiveSiteRedirectConfirmation
		/// </summary>
		/// <value>
		/// The ApplicationEnableArchiveSiteRedirectConfirmation
		/// </value>
		public bool ApplicationEnableArchiveSiteRedirectConfirmation { get; private set; }

		/// <summary>
		/// Gets the value of the property ApplicationSecurityAuthenticationRealm
		/// </summary>
		/// <value>
		/// The ApplicationSecurityAuthenticationRealm
		/// </value>
		public string ApplicationSecurityAuthenticationRealm { get; private set; }

		/// <summary>
		/// Gets the value of the property ApplicationServerResponseDownloadFiles
		/// </summary>
		/// <value>
		/// Indicates wether the web server must respond to download files requests
		/// </value>
		public bool ApplicationServerResponseDownloadFiles => ApplicationDownloadFilesSecurity;

		/// <summary>
		/// Gets the value of the property ApplicationSecurityEnableLogs
		/// </summary>
		/// <value>
		/// Is true if security logs are enabled
		/// </value>
		public bool ApplicationSecurityEnableLogs { get; private set; }

		/// <summary>
		/// Gets the value of the property ApplicationSecurityRemoveDomainPrefix
		/// </summary>
		/// <value>
		/// The ApplicationSecurityRemoveDomainPrefix
		/// </value>
		public IEnumerator ApplicationSecurityRemoveDomainPrefix { get; private set; }

		/// <summary>
		/// Gets the value of the property ApplicationSecurityEnableWebAppsSecureMode
		/// </summary>
		/// <value>
		/// The ApplicationSecurityEnableWebAppsSecureMode
		/// </value>
		public bool ApplicationSecurityEnableWebAppsSecureMode { get; private set; }

		/// <summary>
		/// Gets the value of the property ApplicationSecurityEncryptionKey
		/// </summary>
		/// <value>
		/// The ApplicationSecurityEncryptionKey
		/// </value>
		public string ApplicationSecurityEncryptionKey { get; private set; }

		/// <summary>
		/// Gets the value of the property ApplicationSecurityMinimumPasswordLength
		/// </summary>
		/// <value>
		/// The ApplicationSecurityMinimumPasswordLength
		/// </value>
		public int ApplicationSecurityMinimumPasswordLength => applicationSecurityMinimumPasswordLength;

		/// <summary>
		/// Gets the value of the property ApplicationSecurityPasswordManagementMode
		/// </summary>
		/// <value>
		/// The ApplicationSecurityPasswordManagementMode
		/// </value>
		public string ApplicationSecurityPasswordManagementMode { get; private set; }

		/// <summary>
		/// Gets the value of the property ApplicationSecurityMaxLoginAttempts
		/// </summary>
		/// <value>
		/// The ApplicationSecurityMaxLoginAttempts
		/// </value>
		public int ApplicationSecurityMaxLoginAttempts => applicationSecurityMaxLoginAttempts;

		/// <summary>
		/// Gets the value of the property ApplicationSecurityAuthProvider
		/// </summary>
		/// <value>
		/// The ApplicationAuthProvider
		/// </value>
		public string ApplicationSecurityAuthProvider { get; private set; }

		/// <summary>
		/// Gets the value of the property ApplicationSecurityPasswordSymmetricEncryptionMode
		/// </summary>
		/// <value>
		/// The Engine Modes for password management
		/// </value>
		public string ApplicationSecurityPasswordSymmetricEncryptionMode { get; private set; }

		/// <summary>
		/// Gets the value of the property ApplicationSecurityPasswordSymmetricEncryptionKey
		/// </summary>
		/// <value>
		/// The key used to encrypt and decrypt passwords
		/// </value>
		public string ApplicationSecurityPasswordSymmetricEncryptionKey { get; private set; }

		/// <summary>
		/// Gets the value of the property EngineAllowManagerToDeleteRealProcessInstances
		/// </summary>
		/// <value>
		/// Is true if the Engine will allow WfGen Manager to delete real process instances
		/// </value>
		public bool EngineAllowManagerToDeleteRealProcessInstances { get; private set; }

		/// <summary>
		/// Gets the value of the property EngineCountryDaysOff
		/// </summary>
		/// <value>
		/// The EngineCountryDaysOff
		/// </value>
		public string EngineCountryDaysOff { get; private set; }

		/// <summary>
		/// Gets the value of the property EngineDataProtectionLockTimeout
		/// </summary>
		/// <value>
		/// The EngineDataProtectionLockTimeout
		/// </value>
		public int EngineDataProtectionLockTimeout => engineDataProtectionLockTimeout;

		/// <summary>
		/// Gets the value of the property EngineDataSetPath
		/// </summary>
		/// <value>
		/// The EngineDataSetPath
		/// </value>
		public string EngineDataSetPath => GetApplicationDataPath(applicationDataPath) + EngineDatasetPath;

		/// <summary>
		/// Gets the value of the property EngineNotificationTemplatePath
		/// </summary>
		/// <value>
		/// The EngineNotificationTemplatePath
		/// </value>
		public string EngineNotificationTemplatePath => GetApplicationDataPath(applicationDataPath) + EmailTemplatePath;

		/// <summary>
		/// Gets the value of the property EngineSpecialDaysOff
		/// </summary>
		/// <value>
		/// The EngineSpecialDaysOff
		/// </value>
		public string EngineSpecialDaysOff { get; private set; }

		/// <summary>
		/// Gets the value of the property EngineWeekDaysOff
		/// </summary>
		/// <value>
		/// The EngineWeekDaysOff
		/// </value>
		public string EngineWeekDaysOff { get; private set; }

		/// <summary>
		/// Gets the value of the property EngineXpdlSchemaUrl
		/// </summary>
		/// <value>
		/// The EngineXpdlSchemaUrl
		/// </value>
		public string EngineXpdlSchemaUrl { get; private set; }

		/// <summary>
		/// Gets the value of the property EngineSelfServiceDataAssignExceptionEnabled
		/// </summary>
		/// <value>
		/// Is true if assignment exception in self service mode is enabled
		/// </value>
		public bool EngineSelfServiceDataAssignExceptionEnabled { get; private set; }

		/// <summary>
		/// Gets the value of the property EngineNotificationAllowSelfNotify
		/// </summary>
		/// <value>
		/// Is true if notification to self accounts is enabled
		/// </value>
		public bool EngineNotificationAllowSelfNotify { get; private set; }

		/// <summary>
		/// Gets the value of the property EngineNotificationNotifyDelegator
		/// </summary>
		/// <value>
		/// Is true if notification to delegators is enabled
		/// </value>
		public bool EngineNotificationNotifyDelegator { get; private set; }

		/// <summary>
		/// Gets the value of the property EngineNotificationLogLevel
		/// </summary>
		/// <value>
		/// The EngineNotificationLogLevel
		/// </value>
		public int EngineNotificationLogLevel => engineNotificationLogLevel;

		/// <summary>
		/// Gets the value of the property EngineNotificationDefaultLanguage
		/// </summary>
		/// <value>
		/// The EngineNotificationDefaultLanguage
		/// </value>
		public string EngineNotificationDefaultLanguage { get; private set; }
		/// <summary>
		/// Defaults to true; only a non-empty setting other than "Y" turns it off.
		/// </summary>
		public bool EngineNotificationTextDetection { get; private set; } = true;

		/// <summary>
		/// Gets the value of the property EngineNotificationDefaultSender
		/// </summary>
		/// <value>
		/// The EngineNotificationDefaultSender
		/// </value>
		public string EngineNotificationDefaultSender { get; private set; }

		/// <summary>
		/// Gets the value of the property EngineNotificationDefaultSenderName
		/// </summary>
		/// <value>
		/// The EngineNotificationDefaultSenderName
		/// </value>
		public string EngineNotificationDefaultSenderName { get; private set; }

		/// <summary>
		/// Gets the value of the property EngineNotificationDefaultReplyTo
		/// </summary>
		/// <value>
		/// The EngineNotificationDefaultReplyTo
		/// </value>
		public string EngineNotificationDefaultReplyTo { get; private set; }

		/// <summary>
		/// Gets the value of the property EngineNotificationEnabled
		/// </summary>
		/// <value>
		/// Is true if the notification is enabled
		/// </value>
		public bool EngineNotificationEnabled { get; private set; }

		/// <summary>
		/// Gets the value of the property EngineServiceInactiveRequestLifespanUnit
		/// </summary>
		/// <value>
		/// The EngineServiceInactiveRequestLifespanUnit
		/// </value>
		public string EngineServiceInactiveRequestLifespanUnit { get; private set; }

		/// <summary>
		/// Gets the value of the property EngineServiceImpersonificationUsername
		/// </summary>
		/// <value>
		/// The EngineServiceImpersonificationUsername
		/// </value>
		public string EngineServiceImpersonificationUsername { get; private set; }

		/// <summary>
		/// Gets the value of the property EngineServiceSystemActivitiesTimeOut
		/// </summary>
		/// <value>
		/// The EngineServiceSystemActivitiesTimeOut
		/// </value>
		public int EngineServiceSystemActivitiesTimeOut => engineServiceSystemActivitiesTimeOut;

		/// <summary>
		/// Gets the value of the property PortalUrl
		/// </summary>
		/// <value>
		/// The PortalUrl
		/// </value>
		public string PortalUrl
			=> ApplicationUrl + (ApplicationUrl.EndsWith("/") ? PortalScriptName : "/" + PortalScriptName);
		/// <summary>
		/// A "/" is added only when ApplicationUrl lacks one, so ".../app" and ".../app/" both give
		/// ".../app/forgotpassword.aspx". ApplicationUrl must be configured, or this throws
		/// NullReferenceException.
		/// </summary>
		public string ForgotPasswordUrl
			=> ApplicationUrl + (ApplicationUrl.EndsWith("/") ? ForgotPasswordScriptName : "/" + ForgotPasswordScriptName);

		/// <summary>
		/// Gets the value of the property CssCommonFolderPath
		/// </summary>
		/// <value>
		/// The CssCommonFolderPath
		/// </value>
		public string CssCommonFolderPath => ApplicationSkinPath + "/common/css/";

		/// <summary>
		/// Gets the value of the property CssFolderPath
		/// </summary>
		/// <value>
		/// The CssFolderPath
		/// </value>
		public string CssFolderPath
			=> ApplicationSkinPath + (ScriptPath.ToLower().Contains("/admin") ? "/admin/css/" : "/portal/css/");

		/// <summary>
		/// Gets the value of the property ImagesFolderPath
		/// </summary>
		/// <value>
		/// The ImagesFolderPath
		/// </value>
		public string ImagesFolderPath =>
			ApplicationSkinPath + (ScriptPath.ToLower().Contains("/admin") ? "/admin/images/" : "/portal/images/");

		/// <summary>
		/// Gets the value of the property JsFolderPath
		/// </summary>
		/// <value>
		/// The JsFolderPath
		/// </value>
		public string JsFolderPath
			=> Page.ResolveUrl(ScriptPath.ToLower().Contains("/admin") ? "~/js/admin/" : "~/js/portal/");

		/// <summary>
		/// Gets the value of the property JsCommonFolderPath
		/// </summary>
		/// <value>
		/// The JsCommonFolderPath
		/// </value>
		public string JsCommonFolderPath
		{
			get
			{
				string ulang = currentUserIdentity.LanguageCode;
				string path = "~/js/common/";
				// The same rule as ApplicationSkinPath: language "fr" uses "~/js-fr/common/" when
				// that folder exists, else "~/js/common/".
				if (ulang != null && Directory.Exists(Server.MapPath("~/js-" + ulang + "/common/")))
				{
					return Page.ResolveUrl("~/js-" + ulang + "/common/");
				}

				return Page.ResolveUrl(path);
			}
		}

		/// <summary>
		/// Gets the value of the property ScriptPath
		/// </summary>
		/// <value>
		/// The ScriptPath
		/// </value>
		public string ScriptPath => Request.ServerVariables["SCRIPT_NAME"];

		/// <summary>
		/// Gets the value of the property CurrentUserIdentity
		/// </summary>
		/// <value>
		/// The CurrentUserIdentity
		/// </value>
		public UserIdentity CurrentUserIdentity => currentUserIdentity;

		/// <summary>
		/// Gets the value of the property CurrentUserTimeZone
		/// </summary>
		/// <value>
		/// The CurrentUserTimeZone
		/// </value>
		public TimeZoneInformation CurrentUserTimeZone { get; }

		/// <summary>
		/// Gets the value of the property DateTimeFormat
		/// </summary>
		/// <value>
		/// The DateTimeFormat
		/// </value>
		public DateTimeFormatInfo DateTimeFormat => Thread.CurrentThread.CurrentCulture.DateTimeFormat;

		/// <summary>
		/// Gets the value of the property NumberFormat
		/// </summary>
		/// <value>
		/// The NumberFormat
		/// </value>
		public NumberFormatInfo NumberFormat => Thread.CurrentThread.CurrentCulture.NumberFormat;

		/// <summary>
		/// Gets or sets the value of the property LicenseProperties
		/// </summary>
		/// <value>
		/// The LicenseProperties
		/// </value>
		public LicenseProperties LicenseProperties { get; set; }

		/// <summary>
		/// Gets the value of the property IsLicenseValid
		/// </summary>
		/// <value>
		/// True if your DeployLX license is valid
		/// </value>
		public bool IsLicenseValid { get; }

		/// <summary>
		/// Gets the value of the property License
		/// </summary>
		/// <value>
		/// The SecureLicense from DeployLX
		/// </value>
		public SecureLicense License { get; private set; }
		/// <summary>
		/// These read the file version of the page controller assembly, which is loaded at the end
		/// of the constructor.
		/// </summary>
		public int VersionMajor => versionInfos.FileMajorPart;
		public int VersionMinor => versionInfos.FileMinorPart;
		public int VersionBuild => versionInfos.FileBuildPart;
		public int VersionRelease => versionInfos.FilePrivatePart;
		public string Version => $"{VersionMajor}.{VersionMinor}.{VersionBuild}";

		/// <summary>
		/// Gets or sets the value of the property ResourcesManager
		/// </summary>
		/// <value>
		/// The ResourcesManager
		/// </value>
		protected ResourceManager ResourcesManager { get; set; }

		/// <summary>
		/// This holds the simple name, not the full assembly name, so the resource file name and
		/// the cache key do not depend on version or public key token.
		/// </summary>
		private readonly string pageControllerAssemblyName;
		private int calendarIndex;
		/// <summary>
		/// Set only by the seven-parameter BuildHtmlHeader when includeCalendar is true.
		/// WriteCalendar throws while it is false.
		/// </summary>
		private bool calendarInitialized;
		private readonly FileVersionInfo versionInfos;
		protected UserIdentity currentUserIdentity;
		/// <summary>
		/// True when a matching file exists in App_GlobalResources for the current culture;
		/// SwitchUiCulture sets it.
		/// </summary>
		protected bool UseGlobalResources;

		#region Code initialize and Dispose

		/// <summary>
		/// Initialize the page controller
		/// </summary>
		/// <param name="resourceSourceType">Type of the resource Source</param>
		/// <param name="pageControllerAssembly">
		/// Assembly containing the derived page controller class
		/// </param>
		/// <param name="checkLicense">Indicates if the license must be validated</param>
		protected AbstractPageController( Type resourceSourceType, Assembly pageControllerAssembly,
			bool checkLicense)
			: this(resourceSourceType, pageControllerAssembly,
				   typeof(UserIdentity), checkLicense) { }

		/// <summary>
		/// Initialize the page controller
		/// </summary>
		/// <param name="resourceSourceType">Type of the resource Source</param>
		/// <param name="pageControllerAssembly">
		/// Assembly containing the derived page controller class
		/// </param>
		/// <param name="currentUserIdentityType">Type of the user identity to create</param>
		/// <param name="checkLicense">Indicates if the license must be validated</param>
		protected AbstractPageController( Type resourceSourceType, Assembly pageControllerAssembly,
			Type currentUserIdentityType, bool checkLicense )
		{
			// LoadSettings has to run first. Everything after it reads what it fills in: the
			// license request, the database provider and connection string handed to the user
			// identity, and the domain-prefix enumerator. An exception thrown here aborts
			// construction of the page.
			LoadSettings();

			// Licence check
			if (checkLicense)
			{
				try
				{
					// Only LicenseException is caught. Any other exception from validation
					// propagates out of the constructor. The serial number is read straight from
					// AppSettings, which is the same key LoadSettings stored in
					// ApplicationSerialNumber.
					License = SecureLicenseManager.Validate(this, typeof(AbstractPageController),
						new LicenseValidationRequestInfo() {
							SerialNumbers = new string[] {
								ConfigurationManager.AppSettings["ApplicationSerialNumber"] } });

					IsLicenseValid = true;

					// LicenseProperties is set only after validation succeeds. It stays null when
					// validation fails or when checkLicense is false. Every quota check below
					// treats a null LicenseProperties as "no license": the *LicenseFailed methods
					// return false and CanActivateUser refuses.
					LicenseProperties = new LicenseProperties( this );
				}
				catch (LicenseException)
				{
					IsLicenseValid = false;
				}
			}
			else
			{
				// Skipping the check counts as a valid license, so Render never replaces the page
				// with the unlock form.
				IsLicenseValid = true;
			}

			// Get current user identity & time zone
			// Use to start user session
			pageControllerAssemblyName = pageControllerAssembly.FullName.Split(',')[0];
			ResourcesManager = new ResourceManager( resourceSourceType );
			// The identity type must be UserIdentity or derive from it. Any other type throws
			// before an identity exists. This is needed because every later step dereferences
			// currentUserIdentity.
			if ((currentUserIdentityType == typeof(UserIdentity) || currentUserIdentityType.IsSubclassOf( typeof(UserIdentity) )))
			{
				// Activator needs a public constructor taking (string name, string providerName,
				// string connectionString, IEnumerator domainPrefixes). A derived identity type
				// without that signature fails here with MissingMethodException.
				currentUserIdentity = (UserIdentity) Activator.CreateInstance(currentUserIdentityType,
					new object[] { HttpContext.Current.User.Identity.Name, DatabaseProviderName,
						DatabaseConnectionString, ApplicationSecurityRemoveDomainPrefix } );
			}
			else
			{
				// This is thrown from the constructor, so the page never reaches rendering or
				// error-page output.
				throw new TypeLoadException( "The given type does not inherits from Selnotec.Security.UserIdentity\n" +
											 "Parameter: currentUserIdentityType" );
			}

			// if it was required, synchronize user immediatly after authentification successfull
			var oidcIdentity = HttpContext.Current.User.Identity as OidcIdentity;
			// The directory sync below runs only when the authenticated identity is an
			// OidcIdentity. Forms or Windows identities skip it and keep whatever the database
			// lookup produced.
			if (oidcIdentity != null)
			{
				var needSync = false;
				var appliNeedSync = false;
				// if user is not yet identified, set need synchro to true and need synchro appli to true
				if (!currentUserIdentity.IsIdentified)
				{
					// The user is unknown to the database, so the OIDC claims must create or link
					// an account before the page can use a user id.
					needSync = true;
					appliNeedSync = true;
				}
				// else : if user is identified, we need to know if it is the first connexion
				// in the current browser tab, in wfgen_new_session cookie, if cookie value is "true"
				// we need to know if it has its property Synchronized set to true or not
				else if (HttpContext.Current.Request.Cookies["wfgen_new_session"] != null
					&& HttpContext.Current.Request.Cookies["wfgen_new_session"].Value == "true")
				{
					// For a known user, the sync runs only on the first request of a new browser
					// session (cookie value exactly "true"), and then only if the identity's
					// Synchronized flag is set.
					needSync = currentUserIdentity.Synchronized;
					appliNeedSync = true;
				}

				if (needSync)
				{
					// SynchronizeOidcUser returns the user id to reload, or null. When it returns
					// null, the identity built from the login name is kept as is.
					int? id = new Infra.SynchronizationManager(DatabaseProviderName,
						DatabaseConnectionString, GetSynchronizationDefaultProperties(),
						Infra.SynchronizationManager.LaunchingMode.Advanced)
					.SynchronizeOidcUser(currentUserIdentity, oidcIdentity);
					if (id != null)
					{
						// This reload uses a second constructor, (int userId, string providerName,
						// string connectionString). The boxed int? arrives as a plain boxed int,
						// so derived identity types must also offer that signature.
						currentUserIdentity = (UserIdentity) Activator.CreateInstance(currentUserIdentityType, id,
							DatabaseProviderName, DatabaseConnectionString);
					}
				}

				// The cookie is rewritten to "false" only when the browser sent it. So the
				// per-session sync for identified users happens once. Without this step it would
				// run again on every request of the session. When no cookie is present, nothing is
				// set here.
				if (appliNeedSync && HttpContext.Current.Request.Cookies["wfgen_new_session"] != null)
				{
					// The cookie is HttpOnly with SameSite Lax, matching the other cookies this
					// class writes, so scripts cannot read or reset it.
					HttpContext.Current.Response.Cookies.Set(new HttpCookie("wfgen_new_session", "false")
					{
						HttpOnly = true,
					}.WithSameSite("Lax"));
				}
			}

			// Get the User Time Zone or set Default Time Zone
			if (currentUserIdentity.IsIdentified)
			{
				// Zero or a negative TimeZoneId means the user has no zone stored, and the
				// fallbacks below apply.
				if (currentUserIdentity.TimeZoneId > 0)
				{
					CurrentUserTimeZone = TimeZoneInformation.GetTimeZone(currentUserIdentity.TimeZoneId);
				}

				// Fallback order: the user's own zone, then DirectoryNewUserDefaultTimezone when
				// it is a positive number, then the default zone. When present, the setting must
				// be numeric, because Convert.ToInt32 throws FormatException on any other text and
				// that aborts construction.
				if (CurrentUserTimeZone == null &&
					!string.IsNullOrEmpty(ConfigurationManager.AppSettings["DirectoryNewUserDefaultTimezone"]) &&
					Convert.ToInt32(ConfigurationManager.AppSettings["DirectoryNewUserDefaultTimezone"]) > 0)
				{
					CurrentUserTimeZone = TimeZoneInformation.GetTimeZone(Convert.ToInt32(ConfigurationManager.AppSettings["DirectoryNewUserDefaultTimezone"]));
				}

				//if TimeZone not found in DB use Default Time zone
				if (CurrentUserTimeZone == null)
				{
					// This also covers a stored id that GetTimeZone could not resolve, so
					// CurrentUserTimeZone is never null after the constructor.
					CurrentUserTimeZone = TimeZoneInformation.GetDefaultTimeZone();
				}

				// This sets both CurrentCulture and CurrentUICulture for the request thread. From
				// here on, date parsing, number formats and label lookup follow the user's
				// language; "en-US" is used when none is stored.
				UseGlobalResources = SwitchUiCulture( !string.IsNullOrEmpty(currentUserIdentity.Language) ?
					currentUserIdentity.Language : "en-US" );
			}
			else
			{
				// Anonymous or unknown users always get the default zone and en-US, whatever the
				// request or browser asks for.
				CurrentUserTimeZone = TimeZoneInformation.GetDefaultTimeZone();
				UseGlobalResources = SwitchUiCulture( "en-US" );
			}

			// versionInfos is readonly and assigned last. Nothing above may read Version or the
			// Version* properties, because they would dereference a null FileVersionInfo.
			versionInfos = FileVersionInfo.GetVersionInfo(pageControllerAssembly.Location);
		}

		/// <summary>
		/// Builds the defaults used when OIDC sync creates or updates a directory user. An
		/// unparsable timezone falls back to 9. Unlike the constructor's check, zero or negative
		/// values pass through unchanged here. An empty language becomes "en-US".
		/// </summary>
		private Infra.SynchronizationDefaultProperties GetSynchronizationDefaultProperties()
		{
			Infra.SynchronizationDefaultProperties properties = new Infra.SynchronizationDefaultProperties();

			if (!int.TryParse(ConfigurationManager.AppSettings["DirectoryNewUserDefaultTimezone"], out int timezone))
			{
				timezone = 9;
			}

			properties.DirectoryNewUserDefaultTimezone = timezone;
			properties.DirectoryNewUserDefaultLanguage =
				ConfigurationManager.AppSettings["DirectoryNewUserDefaultLanguage"];
			if (string.IsNullOrEmpty(properties.DirectoryNewUserDefaultLanguage))
			{
				properties.DirectoryNewUserDefaultLanguage = "en-US";
			}

			// With applicationDataPath "C:\Data", the log folder is
			// "C:\Data\LogFiles\Dir\Synchro". A trailing backslash in the setting would produce a
			// doubled separator.
			properties.DirectorySynchronizationLogFilePath
									  = GetApplicationDataPath( this.applicationDataPath ) + DirectoryLogFilesPath;

			properties.ApplicationSerialNumber = ConfigurationManager.AppSettings["ApplicationSerialNumber"];

			return properties;
		}


		protected override void Render(HtmlTextWriter writer)
		{
			// With a valid license, the page renders normally.
			if (IsLicenseValid)
			{
				base.Render (writer);
			}
			else
			{
				// Render the unlock page
				base.Render (writer);
				// WriteUnLockBySerialForm clears the content buffered so far and ends the
				// response. The client therefore receives only the license error page, not the
				// output of base.Render.
				WriteUnLockBySerialForm();
			}
		}

		public override void Dispose()
		{
			base.Dispose();
			// base.Dispose runs first. Then the license is released, and the finalizer is
			// suppressed because the license is the only resource this class releases itself.
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			if(!disposing) return;
			// Setting License to null after disposing makes a second Dispose call a no-op. When
			// disposing is false, the method returns without touching the license.
			if(License == null) return;
			this.License.Dispose();
			this.License = null;
		}

		#endregion

		protected void Page_Load(object sender, EventArgs e) { }

		#region Protected procedures and functions

		/// <summary>
		/// Changes the culture
		/// </summary>
		/// <param name="cultureCode">identifie the culture ISO 639-1. exemple: en-US, fr-FR</param>
		/// <returns>True if a global resources file exists for the culture</returns>
		protected bool SwitchUiCulture(string cultureCode)
		{
			// CreateSpecificCulture turns a neutral code such as "fr" into a specific culture such
			// as "fr-FR". An unknown code throws CultureNotFoundException. The UI culture is set
			// to the same object, so labels and formats always agree.
			Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture( cultureCode );
			Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture;

			// Assembly "Portal" under culture "fr-FR" gives "Portal.fr-FR.resx". Only an exact
			// match counts; a neutral "Portal.fr.resx" is not looked for.
			string resourcesFile = string.Format("{0}.{1}.resx", pageControllerAssemblyName,
				Thread.CurrentThread.CurrentCulture.Name);
			// True selects App_GlobalResources in GetLabel; false falls back to the embedded
			// ResourceManager.
			return File.Exists(Server.MapPath("~/App_GlobalResources/" + resourcesFile));
		}

		/// <summary>
		/// Loads the application settings
		/// </summary>
		protected void LoadSettings()
		{
			// Both lists are recreated on every load, so a page instance never mixes entries from
			// two configuration reads.
			DatabaseConnectionStrings = new KeyedList();
			DatabaseProviderNames = new KeyedList();

			// Without web.config at the application root, the page stops here with a plain
			// Exception, before any connection string is read.
			if (!WebConfigurationManager.OpenWebConfiguration("~").HasFile)
			{
				throw new Exception("The web.config file of the application was not found.");
			}

			// Get Main Database connection string and provider name
			DatabaseConnectionString = ConfigurationManager.ConnectionStrings["MainDbSource"].ConnectionString;
			// A "MainDbSource" connection string is required. If it is missing, the indexer
			// returns null and the lines above throw NullReferenceException.
			DatabaseProviderName = ConfigurationManager.ConnectionStrings["MainDbSource"].ProviderName;
			// A value starting with "/" is taken as an application-relative path to a Jet database
			// file. For example, "/App_Data/db.mdb" becomes "Provider=Microsoft.Jet.OLEDB.4.0;Data
			// Source=" followed by the mapped physical path.
			if (DatabaseConnectionString.StartsWith("/"))
				DatabaseConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + Server.MapPath(DatabaseConnectionString);
			// MainDbSource is always the first key in both lists, and the loop below skips it so
			// it is not added twice.
			DatabaseConnectionStrings.Add("MainDbSource", DatabaseConnectionString);
			DatabaseProviderNames.Add("MainDbSource", DatabaseProviderName);

			// Get read only db connection string and provider name
			foreach (ConnectionStringSettings connSetting in ConfigurationManager.ConnectionStrings)
			{
				// Only names starting with "ReadonlyDbSource", compared case-insensitively, are
				// picked up, e.g. "ReadonlyDbSource1". Entries inherited from machine.config fail
				// the prefix test and are ignored.
				if (connSetting.Name == null || connSetting.Name.Equals("MainDbSource", StringComparison.OrdinalIgnoreCase) ||
					false == connSetting.Name.StartsWith("ReadonlyDbSource", StringComparison.OrdinalIgnoreCase))
				{
					continue;
				}

				// Provider and connection string are added under the same name, so the two
				// KeyedLists stay aligned key for key.
				DatabaseProviderNames.Add(connSetting.Name, connSetting.ProviderName);

				// Read-only sources follow the same "/" rule as MainDbSource.
				if (connSetting.ConnectionString.StartsWith("/"))
					DatabaseConnectionStrings.Add(connSetting.Name, "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + Server.MapPath(connSetting.ConnectionString));
				else
					DatabaseConnectionStrings.Add(connSetting.Name, connSetting.ConnectionString);
			}

			// Get Wf-Gen application global settings
			ApplicationConfigAllowedUsersLogin = new ArrayList(ConfigurationManager.AppSettings["ApplicationConfigAllowedUsersLogin"].Split(Convert.ToChar(",")));
			// Lower casing of each login in the list
			for (int i=0; i<ApplicationConfigAllowedUsersLogin.Count; i++)
			{
				// The ApplicationConfigAllowedUsersLogin setting is required; a missing key throws
				// on Split. Entries are trimmed and lower-cased, so " UserA,userB " gives "usera"
				// and "userb". An empty segment, as in "a,,b", stays as an empty entry.
				ApplicationConfigAllowedUsersLogin[i] = ApplicationConfigAllowedUsersLogin[i].ToString().Trim().ToLower();
			}

			// This value is kept raw. GetApplicationDataPath resolves it each time a path property
			// is read.
			applicationDataPath = ConfigurationManager.AppSettings["ApplicationDataPath"];
			ApplicationHostUrl = ConfigurationManager.AppSettings["ApplicationHostUrl"];
			ApplicationSerialNumber = ConfigurationManager.AppSettings["ApplicationSerialNumber"];
			// A missing or non-numeric session timeout becomes 0.
			if (!int.TryParse(ConfigurationManager.AppSettings["ApplicationSessionTimeOut"], out applicationSessionTimeOut))
			{
				applicationSessionTimeOut = 0;
			}

			ApplicationSkinName = ConfigurationManager.AppSettings["ApplicationSkinName"];

			ApplicationSecurityAuthenticationRealm = ConfigurationManager.AppSettings["ApplicationSecurityAuthenticationRealm"];
			// "Y" flags compare exactly and case-sensitively: "y", "yes" or a missing key all give
			// false.
			ApplicationSecurityEnableLogs = (ConfigurationManager.AppSettings["ApplicationSecurityEnableLogs"] == "Y");
			// This setting is required; a missing key throws on Split. It is stored as an
			// enumerator, not a list, and the same instance goes to the user identity. Anyone
			// walking it again must call Reset first.
			ApplicationSecurityRemoveDomainPrefix = ConfigurationManager.AppSettings["ApplicationSecurityRemoveDomainPrefix"].Split(Convert.ToChar(",")).GetEnumerator();
			ApplicationSecurityEnableWebAppsSecureMode = (ConfigurationManager.AppSettings["ApplicationSecurityEnableWebAppsSecureMode"] == "Y");

			ApplicationSecurityEncryptionKey = ConfigurationManager.AppSettings["ApplicationSecurityEncryptionKey"];
			// A missing key becomes an empty string here, not null.
			ApplicationSecurityPasswordSymmetricEncryptionKey = ConfigurationManager.AppSettings["ApplicationSecurityPasswordSymmetricEncryptionKey"] ?? string.Empty;

			if (!int.TryParse(ConfigurationManager.AppSettings["ApplicationSecurityMinimumPasswordLength"],
				out applicationSecurityMinimumPasswordLength))
			{
				applicationSecurityMinimumPasswordLength = 8;
			}

			ApplicationSecurityPasswordManagementMode = !string.IsNullOrEmpty(ConfigurationManager.AppSettings["ApplicationSecurityPasswordManagementMode"])
				? ConfigurationManager.AppSettings["ApplicationSecurityPasswordManagementMode"]
				: "V5";
			ApplicationSecurityPasswordSymmetricEncryptionMode = !string.IsNullOrEmpty(ConfigurationManager.AppSettings["ApplicationSecurityPasswordSymmetricEncryptionMode"])
				? ConfigurationManager.AppSettings["ApplicationSecurityPasswordSymmetricEncryptionMode"]
				: "V5";

			if (!int.TryParse(ConfigurationManager.AppSettings["ApplicationSecurityMaxLoginAttempts"],
				out applicationSecurityMaxLoginAttempts))
			{
				applicationSecurityMaxLoginAttempts = 5;
			}

			ApplicationSecurityAuthProvider = ConfigurationManager.AppSettings["ApplicationSecurityAuthProvider"];

			ApplicationSmtpDeliveryMethod = ConfigurationManager.AppSettings["ApplicationSmtpDeliveryMethod"];
			// && binds tighter than ||. So any value other than exactly "SmtpServer" or
			// "PickupDirectory", including null or empty, becomes "SmtpServer".
			if (string.IsNullOrEmpty(ApplicationSmtpDeliveryMethod) || ApplicationSmtpDeliveryMethod != "SmtpServer"
					&& ApplicationSmtpDeliveryMethod != "PickupDirectory")
			{
				ApplicationSmtpDeliveryMethod = "SmtpServer";
			}

			ApplicationSmtpServer = ConfigurationManager.AppSettings["ApplicationSmtpServer"];

			if (!int.TryParse(ConfigurationManager.AppSettings["ApplicationSmtpServerTimeout"], out applicationSmtpServerTimeout))
			{
				applicationSmtpServerTimeout = 3000;
			}

			// An empty or unparsable port leaves 0. TryParse already writes 0 on failure, and the
			// assignment inside the block keeps that.
			if (!string.IsNullOrEmpty(ConfigurationManager.AppSettings["ApplicationSmtpPort"]) &&
				!int.TryParse(ConfigurationManager.AppSettings["ApplicationSmtpPort"], out applicationSmtpPort))
			{
				applicationSmtpPort = 0;
			}

			ApplicationSmtpUsername = ConfigurationManager.AppSettings["ApplicationSmtpUsername"];

			// When the setting is empty, ApplicationSmtpPassword stays null rather than becoming
			// an empty string.
			if (!string.IsNullOrEmpty(ConfigurationManager.AppSettings["ApplicationSmtpPassword"]))
			{
				ApplicationSmtpPassword = ConfigurationManager.AppSettings["ApplicationSmtpPassword"];
			}

			ApplicationSmtpEnableSsl = (ConfigurationManager.AppSettings["applicationSmtpEnableSsl"] == "Y");

			// An empty setting falls back to the local pickup directory shown.
			ApplicationSmtpPickupDirectory = String.IsNullOrEmpty(ConfigurationManager.AppSettings["ApplicationSmtpPickupDirectory"])
				? "C:\\inetpub\\mailroot\\Pickup"
				: ConfigurationManager.AppSettings["ApplicationSmtpPickupDirectory"];
			ApplicationUrl = ConfigurationManager.AppSettings["ApplicationUrl"];

			ApplicationDefaultProcessDataFileStorageMethod = ConfigurationManager.AppSettings["ApplicationDefaultProcessDataFileStorageMethod"];
			if (string.IsNullOrEmpty(ApplicationDefaultProcessDataFileStorageMethod))
			{
				ApplicationDefaultProcessDataFileStorageMethod = "File";
			}

			// ApplicationDistributedDatabaseSourceMode is a bit mask of
			// DistributedDatabaseSourceModeList values. A missing or invalid value gives 0,
			// meaning no area selected.
			ApplicationEnableDistributedDatabaseSource = ConfigurationManager.AppSettings["ApplicationEnableDistributedDatabaseSource"] == "Y";
			if (!int.TryParse(ConfigurationManager.AppSettings["ApplicationDistributedDatabaseSourceMode"], out applicationDistributedDatabaseSourceMode))
			{
				applicationDistributedDatabaseSourceMode = 0;
			}

			ApplicationArchiveSiteUrl = ConfigurationManager.AppSettings["ApplicationArchiveSiteUrl"];
			ApplicationEnableArchiveSiteRedirectConfirmation = ConfigurationManager.AppSettings["ApplicationEnableArchiveSiteRedirectConfirmation"] == "Y";
			// This property defaults to true, and only a non-empty setting can turn it off. A
			// missing key keeps true, while "N" or any value other than "Y" sets false.
			if (!string.IsNullOrEmpty(ConfigurationManager.AppSettings["ApplicationShowAssociatedDataWithEmptyValue"]))
			{
				ApplicationShowAssociatedDataWithEmptyValue = ConfigurationManager.AppSettings["ApplicationShowAssociatedDataWithEmptyValue"] == "Y";
			}

			// Get Wf-Gen engine global settings
			EngineAllowManagerToDeleteRealProcessInstances = ConfigurationManager.AppSettings["EngineAllowManagerToDeleteRealProcessInstances"] == "Y";
			EngineCountryDaysOff = ConfigurationManager.AppSettings["EngineCountryDaysOff"];

			if (!int.TryParse(ConfigurationManager.AppSettings["EngineDataProtectionLockTimeout"],
				out engineDataProtectionLockTimeout))
			{
				engineDataProtectionLockTimeout = 0;
			}

			EngineSpecialDaysOff = ConfigurationManager.AppSettings["EngineSpecialDaysOff"];
			EngineWeekDaysOff = ConfigurationManager.AppSettings["EngineWeekDaysOff"];
			EngineXpdlSchemaUrl = ConfigurationManager.AppSettings["EngineXpdlSchemaUrl"];
			EngineSelfServiceDataAssignExceptionEnabled = ConfigurationManager.AppSettings["EngineEnableSelfServiceDataAssignException"] == "Y";
			EngineNotificationAllowSelfNotify = ConfigurationManager.AppSettings["EngineNotificationAllowSelfNotify"] == "Y";
			EngineNotificationNotifyDelegator = ConfigurationManager.AppSettings["EngineNotificationNotifyDelegator"] == "Y";

			EngineNotificationDefaultLanguage = ConfigurationManager.AppSettings["EngineNotificationDefaultLanguage"];
			EngineNotificationDefaultSender = ConfigurationManager.AppSettings["EngineNotificationDefaultSender"];
			EngineNotificationDefaultSenderName = ConfigurationManager.AppSettings["engineNotificationDefaultSenderName"];
			EngineNotificationDefaultReplyTo = ConfigurationManager.AppSettings["EngineNotificationDefaultReplyTo"];
			if (!int.TryParse(ConfigurationManager.AppSettings["EngineNotificationLogLevel"],
				out engineNotificationLogLevel))
			{
				engineNotificationLogLevel = 1;
			}

			EngineNotificationEnabled = ConfigurationManager.AppSettings["EngineNotificationEnabled"] == "Y";
			if (!string.IsNullOrEmpty(ConfigurationManager.AppSettings["EngineNotificationTextDetection"]))
			{
				EngineNotificationTextDetection = ConfigurationManager.AppSettings["EngineNotificationTextDetection"] == "Y";
			}

			EngineServiceImpersonificationUsername = ConfigurationManager.AppSettings["EngineServiceImpersonificationUsername"];

			// The lifespan unit is kept only when it is exactly "d", "h" or "m", lower case.
			// Otherwise the property stays null.
			var lifeSpanUnits = new List<string> { "d", "h", "m" };
			if (lifeSpanUnits.Contains(ConfigurationManager.AppSettings["EngineServiceInactiveRequestLifespanUnit"]))
			{
				EngineServiceInactiveRequestLifespanUnit = ConfigurationManager.AppSettings["EngineServiceInactiveRequestLifespanUnit"];
			}

			if (!int.TryParse(ConfigurationManager.AppSettings["EngineServiceSystemActivitiesTimeOut"],
				out engineServiceSystemActivitiesTimeOut))
			{
				engineServiceSystemActivitiesTimeOut = 600;
			}

			// Only the value "N" disables the iframe in BuildAuthRefreshSessionScripts; a missing
			// key leaves it enabled.
			this.applicationSecurityAuthSessionRefreshEnableIFrame =
				ConfigurationManager.AppSettings["ApplicationSecurityAuthSessionRefreshEnableIFrame"];
		}

		/// <summary>
		/// Converts the local time to UTC time using
		/// the user timezone and culture
		/// </summary>
		/// <param name="input">input that should be parsable as a DateTime (according to culture settings)</param>
		/// <exception cref="ArgumentNullException">The <paramref name="input"/> parameter is null reference.</exception>
		/// <exception cref="FormatException">
		/// <para>The <paramref name="input"/> parameter is not a valid representation of
		/// a date and time according to the culture settings.</para>
		///	<para>-or- </para>
		///	<para> String — A valid date and time string. If value is null, the return value is MinValue.</para>
		/// </exception>
		/// <exception cref="ArgumentOutOfRangeException">
		/// The current date and time is outside the range of dates supported by the target time zone.
		///     </exception>
		public DateTime GetUtcFromLocal( string input )
		{
			// Parsing uses the thread culture set by SwitchUiCulture, so the same text can be
			// day-first under fr-FR and month-first under en-US. A null input gives
			// DateTime.MinValue, which is then converted. Text that does not parse throws
			// FormatException.
			return this.CurrentUserTimeZone.ToUtcTime( Convert.ToDateTime(input,
				Thread.CurrentThread.CurrentCulture) );
		}

		/// <summary>
		/// Converts the local time to UTC time using
		/// the user timezone and culture
		/// </summary>
		/// <param name="localDateTime">The local date and time</param>
		/// <exception cref="ArgumentOutOfRangeException">
		/// <para>The <paramref name="localDateTime"/> parameter and the
		/// <see cref="P:source.Kind"/> property are both <see cref="F:System.DateTimeKind.Utc"/>.</para>
		/// <para>-or- </para>
		/// The <paramref name="localDateTime"/> parameter is outside the valid dates for the
		/// source time zone
		/// <para>-or- </para>
		/// <paramref name="localDateTime"/> is not valid in the source time zone
		///     </exception>
		public DateTime GetUtcFromLocal(DateTime localDateTime)
		{
			return this.CurrentUserTimeZone.ToUtcTime(localDateTime);
		}

		/// <summary>
		/// Converts the utc time to local time using user timezone
		/// and apply the culture formating
		/// </summary>
		/// <param name="utcTime">input that should be convertable as DateTime</param>
		/// <param name="formatPattern">the format pattern</param>
		/// <exception cref="TimeZoneNotFoundException">
		/// Registry settings for the time zone information were corrupted or missing.
		///     </exception>
		/// <exception cref="NullReferenceException">
		/// source is null.
		///     </exception>
		/// <exception cref="ArgumentOutOfRangeException">
		/// <para>source has a Kind value of <see cref="F:System.DateTimeKind.Local"/>, but the current system time zone is not source. </para>
		/// <para>-or- </para>
		/// source.Kind is not equal to the <see cref="F:System.DateTimeKind.Utc"/> property value of the specified time zone.
		///     </exception>
		public string FormatUtcToLocal(DateTime utcTime, string formatPattern)
		{
			// DateTime.MinValue marks an unset date. It is printed unconverted rather than shifted
			// by the user's offset.
			if ( utcTime != DateTime.MinValue )
				return CurrentUserTimeZone.ToLocalTime( utcTime ).ToString( formatPattern );
			return utcTime.ToString( formatPattern );
		}

		/// <summary>
		/// Builds the select options list
		/// </summary>
		/// <param name="options">The select options</param>
		/// <param name="selectedOption">
		/// The value of the selected option
		/// </param>
		public void BuildSelectOptions(IDictionary options, object selectedOption)
		{
			// A null dictionary writes nothing. A null selection becomes "", so an option whose
			// key is "" is the one marked selected.
			if (options == null) return;
			if (selectedOption == null) selectedOption = "";

			foreach(object op in options.Keys)
			{
				// Keys and selection are compared as strings, so key 5 matches selection "5". The
				// value attribute is HTML-encoded, and the text goes through WriteEncoded.
				Write("<option value=\"" + Server.HtmlEncode(op.ToString()) + "\"" +
					((op.ToString() == selectedOption.ToString()) ? " selected=\"selected\"" : "") + ">", false);
				WriteEncoded(Convert.ToString(options[op]));
				Write("</option>", false);
			}
		}

		/// <summary>
		/// Builds the select options list
		/// </summary>
		/// <param name="options">The select options</param>
		/// <param name="selectedOption">
		///     The value of the selected option
		/// </param>
		/// <param name="truncate">Truncate text</param>
		public void BuildSelectOptions(IDictionary options, object selectedOption, int truncate)

		{
			if (options == null) return;
			if (selectedOption == null) selectedOption = "";

			foreach(object op in options.Keys)
			{
				Write("<option value=\"" + Server.HtmlEncode(op.ToString()) + "\"" +
					((op.ToString() == selectedOption.ToString()) ? " selected=\"selected\"" : "") + ">",false);

				// With truncate 5, "Marketing" is shown as "Marke..." and "Sales" stays whole.
				// Only text longer than truncate is cut.
				if (options[op].ToString().Length > truncate)
				{
					WriteEncoded(Convert.ToString(options[op]).Substring(0, truncate)+"...");
				}
				else
				{
					WriteEncoded(Convert.ToString(options[op]));
				}
				Write("</option>",false);
			}
		}

		/// <summary>
		/// Builds the select options list
		/// </summary>
		/// <param name="options">The select options</param>
		/// <param name="exportedFieldName">The name of database field
		/// containing exported values
		/// </param>
		/// <param name="displayedFieldName">The name of database field
		/// containing displayed values
		/// </param>
		/// <param name="selectedOption">The value of the selected option</param>
		public void BuildSelectOptions(DataTable options, string exportedFieldName,
			string displayedFieldName, object selectedOption)
		{
			if (options == null) return;
			if (selectedOption == null) selectedOption = string.Empty;

			foreach (DataRow op in options.Rows)
			{
				// The value comes from GetFieldValue with an empty default, while the selection
				// test reads the raw cell. A DBNull cell gives "" in both, so it matches an empty
				// selection.
				Write("<option value=\"" + Server.HtmlEncode(DataAccess.GetFieldValue(op, exportedFieldName,
					string.Empty).ToString()) + "\"" + ((op[exportedFieldName].ToString() ==
						selectedOption.ToString()) ? " selected=\"selected\"" : string.Empty) + ">", false);
				WriteEncoded(DataAccess.GetFieldValue(op, displayedFieldName, string.Empty).ToString());
				Write("</option>", false);
			}
		}
		/// <summary>
		/// Builds the select options list
		/// </summary>
		/// <param name="options">The select options</param>
		/// <param name="exportedFieldName">The name of database field
		/// containing exported values
		/// </param>
		/// <param name="displayedFieldName">The name of database field
		/// containing displayed values
		/// </param>
		/// <param name="selectedOption">
		///     The value of the selected option
		/// </param>
		/// <param name="truncate">Truncate text</param>
		public void BuildSelectOptions(DataTable options, string exportedFieldName, string displayedFieldName,
			object selectedOption, int truncate)
		{
			if (options == null) return;
			if (selectedOption == null) selectedOption = string.Empty;

			foreach (DataRow op in options.Rows)
			{
				// The full display text goes into the title attribute, so the tooltip shows what
				// truncation cuts off.
				Write(string.Format("<option value=\"{0}\"{1} title=\"{2}\" >",
					Server.HtmlEncode(DataAccess.GetFieldValue(op, exportedFieldName, string.Empty).ToString()),
					(op[exportedFieldName].ToString() == selectedOption.ToString()) ?
						" selected=\"selected\"" : string.Empty,
					Server.HtmlEncode(DataAccess.GetFieldValue(op, displayedFieldName, string.Empty).ToString())),
					false);
				if (DataAccess.GetFieldValue(op, displayedFieldName, string.Empty).ToString().Length > truncate)
				{
					WriteEncoded(DataAccess.GetFieldValue(op, displayedFieldName, string.Empty).ToString().Substring(0, truncate)+"...");
				}
				else
				{
					WriteEncoded(DataAccess.GetFieldValue(op, displayedFieldName, string.Empty).ToString());
				}
				Write("</option>", false);
			}
		}
		/// <summary>
		/// Builds the select options list
		/// </summary>
		/// <param name="options">The select options</param>
		/// <param name="exportedFieldName">The name of database field
		/// containing exported values
		/// </param>
		/// <param name="displayedFieldsName">The names of database fields
		/// containing displayed values
		/// </param>
		/// <param name="displayedFieldsPattern">The format pattern of the displayed value</param>
		/// <param name="selectedOption">
		///     The value of the selected option
		/// </param>
		public void BuildSelectOptions(DataTable options, string exportedFieldName,
			string[] displayedFieldsName, string displayedFieldsPattern, object selectedOption)
		{
			if (options == null) return;
			if (selectedOption == null) selectedOption = string.Empty;

            foreach (DataRow op in options.Rows)
            {
                // One slot per displayed field, in the order given. Pattern "{0} ({1})" over
                // fields NAME and CODE shows "Sales (S12)". A placeholder index at or beyond the
                // number of fields throws FormatException.
                object[] displayedValues = new object[displayedFieldsName.Length];

                for (int i = 0; i < displayedFieldsName.Length; i++)
                {
                    displayedValues[i] = DataAccess.GetFieldValue(op, displayedFieldsName[i], "").ToString();
                }

                string displayedValue = String.Format(displayedFieldsPattern, displayedValues);

                Write("<option value=\"" + Server.HtmlEncode(DataAccess.GetFieldValue(op, exportedFieldName, string.Empty).ToString()) + "\"" +
                    ((DataAccess.GetFieldValue(op, exportedFieldName, "").ToString() ==
                    selectedOption.ToString()) ? " selected=\"selected\"" : string.Empty) + ">", false);

                WriteEncoded(displayedValue);
                Write("</option>", false);
            }
        }

        /// <summary>
        /// <para>Builds the html header</para>
        /// <para>Display the title in the page</para>
        /// <para>Include the javascript elements</para>
        /// <para>Include the css</para>
        /// </summary>
        /// <param name="pageTitle">The page title</param>
        public void BuildHtmlHeader( string pageTitle )
        {
            // The defaults used by the shorter overloads are: close the head, no calendar, include
            // local JS settings, no doctype URI, HTML 5 doctype, and include jQuery.
            BuildHtmlHeader(pageTitle, true, false, true, false);
        }

		/// <summary>
		/// <para>Builds the html header</para>
		/// <para>Display the title in the page</para>
		/// <para>Include the javascript elements</para>
		/// <para>Include the css</para>
		/// </summary>
		/// <param name="pageTitle">The page title</param>
		/// <param name="endHeadHtmlTag">Indicates if we need to end
		/// the }head} html tag</param>
		public void BuildHtmlHeader(string pageTitle, bool endHeadHtmlTag)
		{
			BuildHtmlHeader(pageTitle, endHeadHtmlTag, false, true, false);
		}

		/// <summary>
		/// <para>Builds the html header</para>
		/// <para>Display the title in the page</para>
		/// <para>Include the javascript elements</para>
		/// <para>Include the css</para>
		/// </summary>
		/// <param name="pageTitle">The page title</param>
		/// <param name="endHeadHtmlTag">Indicates if we need to end
		/// the }head} html tag</param>
		/// <param name="includeCalendar">Indicates if we need to include
		/// javascript and css calendar required files</param>
		public void BuildHtmlHeader(string pageTitle, bool endHeadHtmlTag, bool includeCalendar)
		{
			BuildHtmlHeader(pageTitle, endHeadHtmlTag, includeCalendar, true, false);
		}

		/// <summary>
		/// <para>Builds the html header</para>
		/// <para>Display the title in the page</para>
		/// <para>Include the javascript elements</para>
		/// <para>Include the css</para>
		/// </summary>
		/// <param name="pageTitle">The page title</param>
		/// <param name="endHeadHtmlTag">Indicates if we need to end
		/// the }head} html tag</param>
		/// <param name="includeCalendar">Indicates if we need to include
		/// javascript and css calendar required files</param>
		/// <param name="includeJsLocalSettings">Indicates if we need to include
		/// Local javascript settings (to reformat dates and decimal numbers client-side)</param>
		public void BuildHtmlHeader(string pageTitle, bool endHeadHtmlTag,
			bool includeCalendar, bool includeJsLocalSettings)
		{
			BuildHtmlHeader(pageTitle, endHeadHtmlTag, includeCalendar, includeJsLocalSettings, false);
		}

        /// <summary>
        /// <para>Builds the html header</para>
        /// <para>Display the title in the page</para>
        /// <para>Include the javascript elements</para>
        /// <para>Include the css</para>
        /// </summary>
        /// <param name="pageTitle">The page title</param>
        /// <param name="endHeadHtmlTag">Indicates if we need to end
        /// the }head} html tag</param>
        /// <param name="includeCalendar">Indicates if we need to include
        /// javascript and css calendar required files</param>
        /// <param name="includeJsLocalSettings">Indicates if we need to include
        /// Local javascript settings (to reformat dates and decimal numbers client-side)</param>
        /// <param name="includeDocTypeUri">Indicates if we want to generate the classic 4.01 doctype with uri or the modern 5.0 doctype</param>
        public void BuildHtmlHeader(string pageTitle, bool endHeadHtmlTag,
			bool includeCalendar, bool includeJsLocalSettings, bool includeDocTypeUri)
		{
			// A null docType makes WriteDocTypeDirective emit the HTML 5 doctype, whatever
			// includeDocTypeUri says.
			BuildHtmlHeader(pageTitle, endHeadHtmlTag, includeCalendar, includeJsLocalSettings, null, includeDocTypeUri);
		}

        /// <summary>
        /// <para>Builds the html header</para>
        /// <para>Display the title in the page</para>
        /// <para>Include the javascript elements</para>
        /// <para>Include the css</para>
        /// </summary>
        /// <param name="pageTitle">The page title</param>
        /// <param name="endHeadHtmlTag">Indicates if we need to end
        /// the }head} html tag</param>
        /// <param name="includeCalendar">Indicates if we need to include
        /// javascript and css calendar required files</param>
        /// <param name="includeJsLocalSettings">Indicates if we need to include
        /// Local javascript settings (to reformat dates and decimal numbers client-side)</param>
        /// <param name="docType">Define the RFC4.01X doctype to generate</param>
        /// <param name="includeDocTypeUri">Indicates if we want to generate the classic 4.01 doctype with uri or the modern 5.0 doctype</param>
        public void BuildHtmlHeader(string pageTitle, bool endHeadHtmlTag,
			bool includeCalendar, bool includeJsLocalSettings, String docType, bool includeDocTypeUri)
		{
			// jQuery and the truncate plugin are on by default for every page using the shorter
			// overloads.
			BuildHtmlHeader(pageTitle, endHeadHtmlTag, includeCalendar, includeJsLocalSettings, docType, includeDocTypeUri, true);
		}

        /// <summary>
        /// <para>Builds the html header</para>
        /// <para>Display the title in the page</para>
        /// <para>Include the javascript elements</para>
        /// <para>Include the css</para>
        /// </summary>
        /// <param name="pageTitle">The page title</param>
        /// <param name="endHeadHtmlTag">Indicates if we need to end the }head} html tag</param>
        /// <param name="includeCalendar">Indicates if we need to include javascript and css calendar required files</param>
        /// <param name="includeJsLocalSettings">Indicates if we need to include Local javascript settings 
        /// (to reformat dates and decimal numbers client-side)</param>
        /// <param name="docType">Define the RFC4.01X doctype to generate</param>
        /// <param name="includeDocTypeUri">Indicates if we want to generate the classic 4.01 doctype with uri or 
        /// the modern 5.0 doctype</param>
        /// <param name="includeJQuery">Indicates if we need to include jquery in page</param>
        public void BuildHtmlHeader(string pageTitle, bool endHeadHtmlTag, bool includeCalendar, bool includeJsLocalSettings, 
            String docType, bool includeDocTypeUri, bool includeJQuery)
        {
            bool includeJQueryTruncate = false;

            // The doctype must be the first output of the page, so this method assumes nothing has
            // been written to the response yet.
            this.WriteDocTypeDirective(docType, includeDocTypeUri);

            Write("<html>");

            //HEAD BALISE
            Write("<head>");

            Write("<meta http-equiv=\"X-UA-Compatible\" content=\"IE=edge\">");
            Write("<meta http-equiv=\"Content-Type\" content=\"text/html;charset=UTF-8\" />");
            Write("<link rel=\"icon\" type=\"image/png\" href=\"./favicon.png\">");
            Write("<title>" + HttpUtility.HtmlEncode(pageTitle) + "</title>");
            /* Links CSS Default, UserSettings */
            Write("<link href=\"" + CssFolderPath + "Default.css?v=" + Version + "\" rel=\"stylesheet\" type=\"text/css\"></link>");
            Write("<link href=\"" + CssCommonFolderPath + "usersettings.css?v=" + Version + "\" rel=\"stylesheet\" type=\"text/css\"></link>");

            /* Scripts app.js, usersettings.js */
            Write("<script src=\"" + JsFolderPath + "app.js?v="+Version+"\" type=\"text/javascript\"></script>");
            Write("<script src=\"" + JsCommonFolderPath + "usersettings.js?v="+Version+"\" type=\"text/javascript\"></script>");
            // This is written inside the head and before jQuery. For OIDC providers, a missing
            // token expiry ends the response here with an error page.
            this.BuildAuthRefreshSessionScripts();
            if (includeJQuery)
            {
                includeJQueryTruncate = true;
                Write("<script src=\"" + JsCommonFolderPath + "jquery.min.js?v="+Version+"\" type=\"text/javascript\"></script>");
            }

            // The truncate plugin needs jQuery, so it is tied to includeJQuery. The inline ready
            // handler further down uses the same flag.
            if (includeJQueryTruncate)
            {
                /* jquery truncate script */
                Write("<script src=\"" + JsCommonFolderPath + "jquery.truncate.min.js?v="+Version+"\" type=\"text/javascript\"></script>");
            }

            // This is computed from the user's short date pattern even when includeJsLocalSettings
            // is false.
            KeyedList items = CulturesHelper.GetDateComponentsInformationFromPattern(
                this.DateTimeFormat.ShortDatePattern, this.DateTimeFormat.DateSeparator);
            /* <script> JsLocalSettings, JQueryTruncate */
            Write("<script type=\"text/javascript\">");
            if (includeJsLocalSettings)
            {
                /* JS LOCAL SETTINGS */
                Write("function getLocalJsLangSettings()");
                Write("{");
                // Each date part gets its index in the short date pattern and a flag, as given by
                // CulturesHelper for "dd", "MM" and "yyyy". The lookups cast to bool, so all three
                // keys must be present.
                Write(string.Format(" var dayPart = new jsDatePart({0},{1});",
                    items.IndexOf("dd"),
                    (bool)items["dd"] ? "true" : "false"));
                Write(string.Format(" var monthPart = new jsDatePart({0},{1});",
                    items.IndexOf("MM"),
                    (bool)items["MM"] ? "true" : "false"));
                Write(string.Format(" var yearPart = new jsDatePart({0},{1});",
                    items.IndexOf("yyyy"),
                    (bool)items["yyyy"] ? "true" : "false"));
                Write(string.Format(" return new jsLangSettings(\"{0}\",dayPart,monthPart,yearPart,\"{1}\",\"{2}\");",
                    StringsHelper.FormatUnicodeStringToHexa(this.DateTimeFormat.DateSeparator),
                    StringsHelper.FormatUnicodeStringToHexa(this.NumberFormat.NumberDecimalSeparator),
                    StringsHelper.FormatUnicodeStringToHexa(this.NumberFormat.NumberGroupSeparator)));
                Write("}");
                Write("var arrJsLangSettings = getLocalJsLangSettings();");
            }

            if(includeJQueryTruncate)
            {
                /* JQUERY TRUNCATE */
                Write("$(document).ready(function() {");
                Write("  $('.TruncateJS').each(function() {");
                Write("    var $this = $(this);");
                Write("    $this.truncate({ addtitle: !$this.hasClass('NoTitle'), multiline: $this.hasClass('Multi') });");
                Write("  });");
                Write("});");
            }
            Write("</script>");

            /* CALENDAR */
            if (includeCalendar)
            {
                // flag used at runtime, by method WriteCalendar
                this.calendarInitialized = true;
                // The localization globals are written before the calendar scripts that follow
                // them in the head.
                this.WriteCalendarLocalization();
                Write("<script type=\"text/javascript\" src=\"" + JsFolderPath + "cal_template.js?v="+Version+"\"></script>");
                Write("<script type=\"text/javascript\" src=\"" + JsFolderPath + "cal_code.js?v="+Version+"\"></script>");
                Write("<script type=\"text/javascript\" src=\"" + JsFolderPath + "cal_dynamic.js?v="+Version+"\"></script>");
                Write("<link rel=\"stylesheet\" href=\"" + CssFolderPath + "calendar.css?v="+Version+"\" type=\"text/css\"></link>");
            }

            /* END HEAD BALISE */
            if (endHeadHtmlTag)
            {
                Write("</head>");
            }
        }

        /// <summary>
        /// Builds the html header with jQuery UI and no page script
        /// </summary>
        public void BuildHtmlHeader(string pageTitle, bool endHeadHtmlTag,
            bool includeCalendar, bool includeJsLocalSettings, String docType, bool includeDocTypeUri,
            bool includeJQuery, bool includeJQueryUi)
        {
            BuildHtmlHeader(pageTitle, endHeadHtmlTag, includeCalendar, includeJsLocalSettings, docType, includeDocTypeUri,
                includeJQuery, includeJQueryUi, null);
        }

        /// <summary>
        /// Builds and closes the html header of a page shown in a dialog, then writes
        /// contentWithoutForm. The base page writes no page header content, so the display flags
        /// only apply with includePageHeaderContent, which the base page does not support.
        /// </summary>
        /// <param name="renderScriptManager">Indicates if jQuery is included</param>
        public void BuildHtmlHeader(string pageTitle, bool displayCancel, bool displayHelpButton, bool displayRefesh,
            string doctype, bool includePageHeaderContent, bool renderScriptManager, string contentWithoutForm)
        {
            BuildHtmlHeader(pageTitle, true, false, true, doctype, false, renderScriptManager);
            Write(contentWithoutForm);
        }

        public void BuildHtmlHeader(string pageTitle, bool endHeadHtmlTag,
            bool includeCalendar, bool includeJsLocalSettings, String docType, bool includeDocTypeUri, 
            bool includeJQuery, bool includeJQueryUi, string pageNameJs)
        {
            // This overload never sets calendarInitialized. A page built with it cannot call
            // WriteCalendar, which would throw; its includeCalendar instead configures the jQuery
            // UI datepicker.
            bool includeJQueryTruncate = false;

            this.WriteDocTypeDirective(docType, includeDocTypeUri);

            Write("<html>");

            //HEAD BALISE
            Write("<head>");

            Write("<meta http-equiv=\"X-UA-Compatible\" content=\"IE=edge\">");
            Write("<meta http-equiv=\"Content-Type\" content=\"text/html;charset=UTF-8\" />");
            Write("<link rel=\"icon\" type=\"image/png\" href=\"./favicon.png\">");
            Write("<title>" + HttpUtility.HtmlEncode(pageTitle) + "</title>");

            // jQuery UI
            if (includeJQueryUi)
            {
                // jQuery UI implies jQuery and truncate. jQuery is written before jquery-ui and
                // the datepicker localization because both depend on it.
                includeJQueryTruncate = true;
                Write("<script src=\"" + JsCommonFolderPath + "jquery.min.js?v=" + Version + "\" type=\"text/javascript\"></script>");
                Write("<script src=\"" + JsCommonFolderPath + "jquery-ui.min.js?v=" + Version + "\" type=\"text/javascript\"></script>");
                Write("<link rel=\"stylesheet\" href=\"" + CssCommonFolderPath + "smoothness/1.13.2/jquery-ui.min.css\" type=\"text/css\" />");
                if (includeCalendar) {
                    Write("<script src=\"" + JsCommonFolderPath + "jquery.ui.datepicker-localize.js?v=" + Version + "\" type=\"text/javascript\"></script>");
                    Write("<script type=\"text/javascript\">");
                    // ShortDatePattern is lower-cased and "yyyy" becomes "yy" to suit the
                    // datepicker format, where "mm" is month and "yy" a four-digit year. For
                    // example, "dd/MM/yyyy" becomes "dd/mm/yy".
                    Write("var calDateFormat = unescape(\"" + StringsHelper.FormatUnicodeStringToHexa(this.DateTimeFormat.ShortDatePattern.ToLowerInvariant().Replace("yyyy", "yy")) + "\");");
                    Write("var validationStrings = new Array();");
                    Write("validationStrings[\"invalidDate\"] = \"" + this.GetLabel("ValidateInvalidDate") + "\";");
                    Write("validationStrings[\"invalidPeriod\"] = \"" + this.GetLabel("ValidateInvalidPeriod") + "\";");
                    Write("validationStrings[\"requiredField\"] = \"" + this.GetLabel("ValidateRequiredField") + "\";");
                    // The datepicker regional entry is picked by the user's language code. An
                    // unknown code leaves the datepicker defaults in place.
                    Write("$(document).ready(function() {$.datepicker.setDefaults($.datepicker.regional['" + this.CurrentUserIdentity.LanguageCode + "']);$.datepicker.setDefaults({ dateFormat: calDateFormat }); });");
                    Write("</script>");
                }
                Write("<script src=\"" + JsCommonFolderPath + "jquery.validate.min.js?v=" + Version + "\" type=\"text/javascript\"></script>");
            }

            // jQuery
            else if (includeJQuery)
            {
                includeJQueryTruncate = true;
                Write("<script src=\"" + JsCommonFolderPath + "jquery.min.js?v=" + Version + "\" type=\"text/javascript\"></script>");
            }

            if (includeJQueryTruncate)
            {
                /* jquery truncate script */
                Write("<script src=\"" + JsCommonFolderPath + "jquery.truncate.min.js?v=" + Version + "\" type=\"text/javascript\"></script>");
            }
            // pageNameJs is a file name without extension under JsFolderPath. For example,
            // "requests" loads "requests.js".
            if (!string.IsNullOrEmpty(pageNameJs))
            {
                //including user controller js file
                Write("<script src=\"" + JsFolderPath + pageNameJs + ".js?v=" + Version + "\" type=\"text/javascript\"></script>");
            }
            //including default css
            Write("<link href=\"" + CssFolderPath + "Default.css?v=" + Version + "\" rel=\"stylesheet\" type=\"text/css\"></link>");
            /* Link css UserSettings */
            Write("<link href=\"" + CssCommonFolderPath + "usersettings.css?v=" + Version + "\" rel=\"stylesheet\" type=\"text/css\"></link>");

            /* Script js UserSettings, JqueryTruncate */
            Write("<script src=\"" + JsFolderPath + "app.js?v=" + Version + "\" type=\"text/javascript\"></script>");
            Write("<script src=\"" + JsCommonFolderPath + "usersettings.js?v=" + Version + "\" type=\"text/javascript\"></script>");
            // Auth refresh scripts go after app.js and usersettings.js here, unlike the
            // seven-parameter overload, which writes them before jQuery.
            this.BuildAuthRefreshSessionScripts();
            KeyedList items = CulturesHelper.GetDateComponentsInformationFromPattern(
                this.DateTimeFormat.ShortDatePattern, this.DateTimeFormat.DateSeparator);
            /* <script> JsLocalSettings, JQueryTruncate */
            Write("<script type=\"text/javascript\">");
            if (includeJsLocalSettings)
            {
                /* JS LOCAL SETTINGS */
                Write("function getLocalJsLangSettings()");
                Write("{");
                Write(string.Format(" var dayPart = new jsDatePart({0},{1});",
                    items.IndexOf("dd"),
                    (bool)items["dd"] ? "true" : "false"));
                Write(string.Format(" var monthPart = new jsDatePart({0},{1});",
                    items.IndexOf("MM"),
                    (bool)items["MM"] ? "true" : "false"));
                Write(string.Format(" var yearPart = new jsDatePart({0},{1});",
                    items.IndexOf("yyyy"),
                    (bool)items["yyyy"] ? "true" : "false"));
                Write(string.Format(" return new jsLangSettings(\"{0}\",dayPart,monthPart,yearPart,\"{1}\",\"{2}\");",
                    StringsHelper.FormatUnicodeStringToHexa(this.DateTimeFormat.DateSeparator),
                    StringsHelper.FormatUnicodeStringToHexa(this.NumberFormat.NumberDecimalSeparator),
                    StringsHelper.FormatUnicodeStringToHexa(this.NumberFormat.NumberGroupSeparator)));
                Write("}");
                Write("var arrJsLangSettings = getLocalJsLangSettings();");
            }

            if (includeJQueryTruncate)
            {
                /* JQUERY TRUNCATE */
                Write("$(document).ready(function() {");
                Write("  $('.TruncateJS').each(function() {");
                Write("    var $this = $(this);");
                Write("    $this.truncate({ addtitle: !$this.hasClass('NoTitle'), multiline: $this.hasClass('Multi') });");
                Write("  });");
                Write("});");
            }
            Write("</script>");

            /* END HEAD BALISE */
            if (endHeadHtmlTag)
            {
                Write("</head>");
            }
        }

        /// <summary>
        /// Writes javascript calendar localization code to output
        /// </summary>
        private void WriteCalendarLocalization()
        {
            // Both KeyedLists must expose Values as a List<object> of strings, otherwise the casts
            // in the loops throw InvalidCastException.
            KeyedList daysNames = CulturesHelper.GetDayNames();
            KeyedList monthName = CulturesHelper.GetMonthNames();

            string dayArrayLong = "[";
            string dayArrayShort = "[";
            bool first = true;
            // Each name is hex-escaped and wrapped in unescape() so non-ASCII day names and quotes
            // cannot end the JavaScript string.
            foreach (string val in (List<object>) daysNames.Values)
            {
                if (!first)
                {
                    dayArrayLong += ",";
                    dayArrayShort += ",";
                }
                else
                    first = false;

                dayArrayLong += "unescape(\"" + StringsHelper.FormatUnicodeStringToHexa( val ) + "\")";
                // Short names are the first three characters, so "Monday" gives "Mon". A name
                // shorter than three characters is kept whole.
                dayArrayShort += "unescape(\"" + StringsHelper.FormatUnicodeStringToHexa( (val.Length < 3) ? val : val.Substring(0, 3) ) +
					"\")";
            }
            dayArrayLong += "]";
            dayArrayShort += "]";

            string monthArrayLong = "[";
            string monthArrayShort = "[";
            first = true;
            foreach (string val in (List<object>) monthName.Values)
            {
                if (!first)
                {
                    monthArrayLong += ",";
                    monthArrayShort += ",";
                }
                else
                    first = false;

                monthArrayLong += "unescape(\"" + StringsHelper.FormatUnicodeStringToHexa( val ) + "\")";
                monthArrayShort += "unescape(\"" + StringsHelper.FormatUnicodeStringToHexa( (val.Length < 3) ? val : val.Substring(0, 3) ) +
					"\")";
			}
            monthArrayLong += "]";
            monthArrayShort += "]";

            /* Writing the code */
            Write("<script type=\"text/javascript\">");
            Write("var ARR_STRINGS = {");
            Write("\t'long_days' : " + dayArrayLong + ",");
            Write("\t'short_days' : " + dayArrayShort + ",");
            Write("\t'long_month' : " + monthArrayLong + ",");
            Write("\t'short_month' : " + monthArrayShort + ",");
            Write("\t'am_pm' : [unescape(\"" + this.DateTimeFormat.AMDesignator.ToUpperInvariant() + "\"), unescape(\"" + this.DateTimeFormat.AMDesignator.ToLowerInvariant() +
						"\"), unescape(\"" + this.DateTimeFormat.PMDesignator.ToUpperInvariant() + "\"), unescape(\"" + this.DateTimeFormat.PMDesignator.ToLowerInvariant() + "\")],");
            Write("\t'bad_month' : unescape(\"" + StringsHelper.FormatUnicodeStringToHexa(this.GetLabel("CalendarErrorBadMonthName")) + "\"),");
            Write("\t'need_form_name' : unescape(\"" + StringsHelper.FormatUnicodeStringToHexa(this.GetLabel("CalendarErrorFormNameRequired")) + "\"),");
            Write("\t'form_not_found' : unescape(\"" + StringsHelper.FormatUnicodeStringToHexa(this.GetLabel("CalendarErrorFormNotFound")) + "\"),");
            Write("\t'max_date' : unescape(\"" + StringsHelper.FormatUnicodeStringToHexa(this.GetLabel("CalendarErrorDateBeyondLimit")) + "\"),");
            Write("\t'min_date' : unescape(\"" + StringsHelper.FormatUnicodeStringToHexa(this.GetLabel("CalendarErrorDateBeforeLimit")) + "\"),");
            Write("\t'combaerror' : unescape(\"" + StringsHelper.FormatUnicodeStringToHexa(this.GetLabel("CalendarErrorCombination")) + "\"),");
            Write("\t'not_meet' : unescape(\"" + StringsHelper.FormatUnicodeStringToHexa(this.GetLabel("CalendarErrorWrongInputFormat")) + "\"),");
            Write("\t'not_format' : unescape(\"" + StringsHelper.FormatUnicodeStringToHexa(this.GetLabel("CalendarErrorBadFormatString")) + "\")");
            Write("}");
            Write("\tvar calLabelClickToSelect = unescape(\""+StringsHelper.FormatUnicodeStringToHexa(this.GetLabel("CalendarLabelClickToSelect"))+"\");");
            Write("\tvar calLabelScrollToNextMonth = unescape(\"" + StringsHelper.FormatUnicodeStringToHexa(this.GetLabel("CalendarLabelScrollToNextMonth")) + "\");");
            Write("\tvar calLabelScrollToPreviousMonth = unescape(\"" + StringsHelper.FormatUnicodeStringToHexa(this.GetLabel("CalendarLabelScrollToPreviousMonth")) + "\");");
            Write("\tvar calLabelScrollToNextYear = unescape(\"" + StringsHelper.FormatUnicodeStringToHexa(this.GetLabel("CalendarLabelScrollToNextYear")) + "\");");
            Write("\tvar calLabelScrollToPreviousYear = unescape(\"" + StringsHelper.FormatUnicodeStringToHexa(this.GetLabel("CalendarLabelScrollToPreviousYear")) + "\");");
            // 1 when the culture's week starts on Monday, otherwise 0; for example, fr-FR gives 1
            // and en-US gives 0.
            Write("\tvar calWeeksStartingMonday = " + ((this.DateTimeFormat.FirstDayOfWeek==DayOfWeek.Monday)?1:0) + ";");
            // This uses the same date-format conversion as the jQuery UI header, so both pickers
            // read and write dates alike.
            Write("\tvar calDateFormat = unescape(\"" + StringsHelper.FormatUnicodeStringToHexa(this.DateTimeFormat.ShortDatePattern.ToLowerInvariant().Replace("yyyy", "yy")) + "\");");
            Write("\tvar appThemeImagesPath = \"" + this.ImagesFolderPath + "\";");
            Write("</script>");
        }

        /// <summary>
        /// Renders a calendar in the form, calendar initialization will be
        /// made in javascript. Sample :
        /// Dim jsFuncToCall as String = "monFunc"
        /// Response.Write "<html>"
        /// BuildHtmlHeader "Choix d'une date", True, True
        /// Response.Write "<script type=""text/javascript"">"
        /// Response.Write "  function "&jsFuncToCall&"(startdate, enddate)"
        /// Response.Write "  { "
        /// Response.Write "    document.monFormulaire.date_debut.value = startdate;"
        /// Response.Write "    document.monFormulaire.date_fin.value = enddate;"
        /// Response.Write "  }"
        /// Response.Write "  function callJsFunc()"
        /// Response.Write "  {"
        /// Response.Write "    &codeJS;"
        /// Response.Write "  }"
        /// Response.Write "</script>"
        /// Write "  <form name=""monFormulaire"" method=""post"" action=""monScript.asp"">"
        /// Write "    <input type=""hidden"" name=""date_debut"" value=""1/1/2000"">"
        ///	Write "    <input type=""hidden"" name=""date_fin"" value=""1/10/2000"">"
        /// RenderCalendarRangeControl "monFormulaire", "JScriptFunction", jsFuncToCall
        ///	Write "    <a href=""#"" onclick=""this.href='javascript:callJsFunc()';"">"
        ///	Write "      Call "&jsFuncToCall&" function"
        ///	Write "    </a> with periode en dash shown in the link"
        ///	Write "    <input type=""submit"" value=""Soumettre"">"
        ///	Write "  </form>"
        ///	Response.Write "</html>"
        /// </summary>
        /// <param name="formName">Name of the form in which the calendar is included</param>
        /// <param name="fieldName">name of the HTML field that will store the calendar value</param>
        /// <param name="positionName">
        ///      string identifying the key (id) of his image : Sample: positionName + "_img"
        ///  </param>
        public void WriteCalendar(string formName, string fieldName, string positionName)
        {
            // No click callback is registered for this overload.
            WriteCalendar(formName, fieldName, positionName, null);
        }

        /// <summary>
        /// Renders a calendar in the form, calendar initialization will be
        /// made in javascript. Sample :
        /// Dim jsFuncToCall as String = "monFunc"
        /// Response.Write "<html>"
        /// BuildHtmlHeader "Choix d'une date", True, True
        /// Response.Write "<script type=""text/javascript"">"
        /// Response.Write "  function "&jsFuncToCall&"(startdate, enddate)"
        /// Response.Write "  { "
        /// Response.Write "    document.monFormulaire.date_debut.value = startdate;"
        /// Response.Write "    document.monFormulaire.date_fin.value = enddate;"
        /// Response.Write "  }"
        /// Response.Write "  function callJsFunc()"
        /// Response.Write "  {"
        /// Response.Write "    &codeJS;"
        /// Response.Write "  }"
        /// Response.Write "</script>"
        /// Write "  <form name=""monFormulaire"" method=""post"" action=""monScript.asp"">"
        /// Write "    <input type=""hidden"" name=""date_debut"" value=""1/1/2000"">"
        ///	Write "    <input type=""hidden"" name=""date_fin"" value=""1/10/2000"">"
        /// RenderCalendarRangeControl "monFormulaire", "JScriptFunction", jsFuncToCall
        ///	Write "    <a href=""#"" onclick=""this.href='javascript:callJsFunc()';"">"
        ///	Write "      Call "&jsFuncToCall&" function"
        ///	Write "    </a> with periode en dash shown in the link"
        ///	Write "    <input type=""submit"" value=""Soumettre"">"
        ///	Write "  </form>"
        ///	Response.Write "</html>"
        /// </summary>
        /// <param name="formName">Name of the form in which the calendar is included</param>
        /// <param name="fieldName">name of the HTML field that will store the calendar value</param>
        /// <param name="positionName">
        ///      string identifying the key (id) of his image : Sample: positionName + "_img"
        ///  </param>
        /// <param name="scriptToCallOnClick">
        /// The name of the script to execute when click on a day.
        /// You can give a string containing javascript code.
        /// calendar ajout of this.document to the parents property of the script.
        /// if you give 'var d=new Date(); alert(d.valueOf());', it will be called as
        /// 'var d=new Date(); currentCalendar.document.alert(d.valueOf());'
        /// in the script context.
        /// You can access to the calendar through a currentCalendar variable.
        ///</param>
        public void WriteCalendar(string formName, string fieldName, string positionName, string scriptToCallOnClick)
        {
            // The header must have been built with includeCalendar true through the
            // seven-parameter overload, otherwise this throws a plain Exception.
            if (this.calendarInitialized)
            {
                // The index couples the image name cal_imgN, the CAL_INITN object and
                // A_CALENDARS[N]. The counter starts at 0 per page, so all calendars on a page
                // must be created through this method, in order, for the indices to line up.
                Write("<img src=\"" + this.ImagesFolderPath + "calendar_s.svg\" name=\"cal_img" + this.calendarIndex.ToString() + "\" class=\"calImg\" " +
                    "onclick=\"document.getElementById('" + formName + "').elements['" + fieldName + "'].focus();A_CALENDARS[" + this.calendarIndex.ToString() + "].showcal()\">",true);
                Write("<script type=\"text/javascript\">var CAL_INIT" + this.calendarIndex.ToString() + " = {");
                Write("\t'formname' : unescape(\"" + StringsHelper.FormatUnicodeStringToHexa(formName) + "\"),");
                Write("\t'controlname': unescape(\"" + StringsHelper.FormatUnicodeStringToHexa(fieldName) + "\"),");
                // scriptToCallOnClick is inserted as a JavaScript expression, not a string, so it
                // must be a function name or a valid expression.
                if (!String.IsNullOrEmpty(scriptToCallOnClick))
                {
                    Write(" 'onclickday': { 'func' : " + scriptToCallOnClick + " },");
                }
                //Was creating a date localization problem on oracle provider
                Write("\t'dataformat' : calDateFormat,");
                Write("\t'positionname' : unescape(\""+ StringsHelper.FormatUnicodeStringToHexa(positionName) + "\"),");
                Write("\t'nocontrols' : {'nohour': true,'nominute' : true,'nosecond' : true,'noampm' : 'true','noothermonthday' : 'true'},");
                Write(" 'picttype':    'img','pictname':    'cal_img"+this.calendarIndex.ToString()+"','replace' : true,'nobasecontrolpanelstyle' : true,'watch' : true};");
                Write("\tnew calendar(CAL_INIT" + this.calendarIndex.ToString() + ", CAL_TEMPLATE);");
                // The calendar just constructed is the last entry of A_CALENDARS, so create() is
                // called on that entry.
                Write("\tA_CALENDARS[A_CALENDARS.length-1].create();");
                Write("</script>");

                // This is incremented after the script is written, so the next calendar gets the
                // next index.
                this.calendarIndex++;
            }
            else
                throw new Exception("Calendar has not been enabled during the BuildHtmlHeader call");
        }

		/// <summary>
		/// Creates view related elements that will store the filters
		/// and tell the engine how to get back the parameters
		/// </summary>
		///<param name="scriptPath">The script path</param>
		///<param name="saveQuery">The save query</param>
		public void BuildViewElements(string scriptPath, string saveQuery)
		{
			// -1 keeps FILTER_PROCESSID exactly as posted.
			BuildViewElements(scriptPath, saveQuery, -1);
		}

        /// <summary>
        /// Creates view related elements that will store the filters
        /// and tell the engine how to get back the parameters
        /// </summary>
        ///<param name="scriptPath">The script path</param>
        ///<param name="saveQuery">The save query</param>
        ///<param name="processId">Id process to create the filter</param>
        public void BuildViewElements(string scriptPath, string saveQuery, int processId)
        {
            // Creates the CSRF cookie when missing and refreshes it when present, so the hidden
            // field below always carries the cookie's value.
            string cookieValue = GetDalviVioCsrfToken(true);

            // Pageload parameters
            StringBuilder reqParams = new StringBuilder();
            // Form keys come first, then query keys. A name present in both appears twice. View
            // bookkeeping keys are left out so a saved view does not replay them.
            foreach (string key in Request.Form.Keys)
            {
                // With processId 42, any posted FILTER_PROCESSID becomes "FILTER_PROCESSID=42".
                // The key is dropped entirely when not posted.
                if (processId > -1 && key == "FILTER_PROCESSID")
                {
                    reqParams.AppendFormat("{0}={1}&", key, processId.ToString());
                }
                else if (key != "CURRENT_NUM_VIEW" && key != "CURRENT_VIEW_USER_ID" && key != "GRID_STATE")
                {
                    reqParams.AppendFormat("{0}={1}&", key, Server.UrlEncode(Request.Form[key]));
                }
            }
            // GRID_STATE is excluded only from the form, so a GRID_STATE in the query string is
            // kept.
            foreach (string key in Request.QueryString.Keys)
            {
                if (key != "CURRENT_NUM_VIEW" && key != "CURRENT_VIEW_USER_ID")
                {
                    reqParams.AppendFormat("{0}={1}&", key, Server.UrlEncode(Request.QueryString[key]));
                }
            }
            // The trailing "&" is trimmed before encoding. For example, form A=1 and query B="x y"
            // give "A=1&B=x+y", then Base64. Encoding.Default is the server's ANSI code page, so
            // the reader must decode with the same encoding.
            string reqParamsText = Convert.ToBase64String(Encoding.Default.GetBytes(reqParams.ToString().TrimEnd('&')));

            // View save target
            Write("<iframe name=\"_SAVE_VIEW_TARGET\" frameborder=\"0\" style=\"width:0px;height:0px;\" src=\"about:blank\"></iframe>", false);

            // View save form
            WriteFormat("<form style=\"margin:0px;\" id=\"_SAVE_VIEW\" method=\"post\" action=\"{0}\" target='_SAVE_VIEW_TARGET'>", scriptPath, false);
            // The form action, hidden fields and CSRF token must sit inside _SAVE_VIEW so a single
            // post to scriptPath carries them all.
            RegisterHiddenField("QUERY", saveQuery);
            RegisterHiddenField("VIEW_DESCRIPTION");
            RegisterHiddenField("REPLACED_VIEW");
            RegisterHiddenField("PORTAL");
            RegisterHiddenField("SHARED");
            RegisterHiddenField("PARTICIPANTS");
            RegisterHiddenField("ORIGINAL_QUERY", Request["QUERY"]);
            RegisterHiddenField("REQUEST_PARAMS", reqParamsText);
            RegisterHiddenField("CLIENT_PARAMS", Request["CLIENT_PARAMS"]);
            RegisterHiddenField("GRID_STATE", Request["GRID_STATE"]);
            RegisterHiddenField("WFGEN_CSRF_TOKEN", cookieValue);
            Write("</form>");
        }

        /// <summary>
        /// Registers a collection of hidden fields
		/// with the specified keys and values
        /// </summary>
        /// <param name="collection">The collection of hidden fields
		/// with the specified keys and values</param>
        public void RegisterHiddenFields(ICollection collection)
        {
            // Each entry must be a DictionaryEntry, so pass a dictionary such as a Hashtable;
            // other collections throw InvalidCastException.
            foreach (DictionaryEntry field in collection)
            {
				RegisterHiddenField(field.Key, field.Value);
			}
        }

        /// <summary>
        /// Registers a hidden field
        /// with the specified parameter name
        /// in the HTML form
        /// </summary>
        /// <param name="inputName">The HTML input name</param>
        public void RegisterHiddenField(object inputName)
        {
            // A null value produces value="".
            RegisterHiddenField(inputName, null);
        }

		/// <summary>
		/// Registers a hidden with the specified parameter name and value
		/// in the HTML form
		/// </summary>
		/// <param name="inputName">The HTML input name</param>
		/// <param name="inputValue">The HTML input value</param>
		/// <remarks>Automatically encodes the httml input name and value</remarks>
		public void RegisterHiddenField(object inputName, object inputValue)
			=> RegisterHiddenField(inputName, inputValue, true);

        /// <summary>
        /// Registers a hidden with the specified parameter name and value
        /// in the HTML form
        /// </summary>
        /// <param name="inputName">The HTML input name</param>
        /// <param name="inputValue">The HTML input value</param>
        /// <param name="encodeInputName">Define if the inputName must be html encoded</param>
        /// <remarks>Automatically encodes the html input value</remarks>
        public void RegisterHiddenField(object inputName, object inputValue, bool encodeInputName)
        {
            string value = null;
            if (inputValue != null)
            {
                // Newlines are stripped before encoding, so a multi-line value posts back as a
                // single line.
                value = Server.HtmlEncode(inputValue.ToString().Replace(Environment.NewLine, string.Empty));
            }

            // Pass encodeInputName false only when the name is already encoded. The same text is
            // used for both name and id.
            if (encodeInputName && inputName != null)
            {
                inputName = Server.HtmlEncode(inputName.ToString().Replace(Environment.NewLine, string.Empty));
            }

            // The name is written into both name and id, so a name used twice on a page gives
            // duplicate ids.
            Write(string.Format("<input type=\"hidden\" name=\"{0}\" id=\"{1}\" value=\"{2}\"></input>",
                inputName, inputName, value), true);
        }

		/// <summary>
		/// Gets the value of a HTTP parameter from the Forms and Query string collections.
		/// 
		/// Alias for Request.Params.Item(parameterName).
		/// </summary>
		/// <param name="paramName">The parameter name</param>
		/// <returns>The parameter value or a null reference if it is missing or empty</returns>
		public string GetHttpParameter(string paramName)
		{
			// Request[] searches the query string, then the form, then cookies, then server
			// variables. The first match wins.
			return GetHttpParameter(paramName, null,  false, false);
		}

		/// <summary>
		/// Gets the value of a HTTP parameter from the Forms and Query string collections.
		/// 
		/// Alias for Request.Params.Item(parameterName).
		/// </summary>
		/// <param name="paramName">The parameter name</param>
		/// <param name="trimValue">Set to true if you want to trim the value from the beginning and end</param>
		/// <returns>The parameter value or a null reference if it is missing or empty</returns>
		public string GetHttpParameter(string paramName, bool trimValue)
		{
			return GetHttpParameter(paramName, null, trimValue, false);
		}

		/// <summary>
		/// Gets the value of a HTTP parameter from the Forms and Query string collections.
		/// 
		/// Alias for Request.Params.Item(parameterName).
		/// </summary>
		/// <param name="paramName">The parameter name</param>
		/// <param name="defaultValue">Value to return if the parameter (or a value for it) does not exist</param>
		/// <returns>The parameter value or the default value</returns>
		public string GetHttpParameter(string paramName, string defaultValue)
		{
			return GetHttpParameter(paramName, defaultValue,  false, false);
		}

		/// <summary>
		/// Gets the value of a HTTP parameter from the Forms and Query string collections.
		/// Alias for Request.Params.Item(parameterName).
		/// </summary>
		/// <param name="paramName">The parameter name</param>
		/// <param name="defaultValue">Value to return if the parameter (or a value for it) does not exist</param>
		/// <param name="trimValue">Set to true if you want to trim the value from the beginning and end</param>
		/// <returns>The parameter value or the default value</returns>
		public string GetHttpParameter(string paramName, string defaultValue, bool trimValue)
		{
			return GetHttpParameter(paramName, defaultValue, trimValue, false);
		}

		/// <summary>
		/// Gets the value of a HTTP parameter from the Forms and Query string collections.
		/// </summary>
		/// <param name="paramName">The parameter name.</param>
		/// <param name="defaultValue">Value to return if the parameter (or a value for it) does not exist.</param>
		/// <param name="trimValue">Set to <see langword="true"/> if you want to trim the value from the beginning and end.</param>
		/// <param name="acceptEmptyString">Set to <see langword="true"/> if you agree to accept a empty string value.</param>
		/// <returns>The parameter value or the default value</returns>
		public string GetHttpParameter(string paramName, string defaultValue, bool trimValue, bool acceptEmptyString)
        {
            string val;
            // An empty value counts as missing unless acceptEmptyString is true. The check happens
            // before trimming, so "   " with trimValue returns "", not the default.
            if (Request[paramName] != null && (Request[paramName] != "" || acceptEmptyString))
            {
                val = Request[paramName];
                if (trimValue) val = val.Trim();
			}
            else val = defaultValue;

            return val;
        }

		/// <summary>
		/// Gets the value of a HTTP parameter
		/// from Forms and Query string collections; -1 when it is missing or empty
		/// </summary>
		/// <param name="paramName">The parameter name</param>
		/// <returns>The parameter value as an <see cref="Int32"/></returns>
		public int GetInt32HttpParameter(string paramName)
		{
			return GetInt32HttpParameter(paramName, -1);
		}

		/// <summary>
		/// Gets the value of a HTTP parameter
		/// from Forms and Query string collections
		/// </summary>
		/// <param name="paramName">The parameter name</param>
		/// <param name="defaultValue">
		/// Value to return if the parameter (or a value for it) does not exist
		/// </param>
		/// <returns>The parameter value as an <see cref="Int32"/></returns>
		public int GetInt32HttpParameter(string paramName, int defaultValue)
		{
			// Only a missing or empty parameter yields the default. A present non-numeric value
			// throws FormatException.
			return Convert.ToInt32(GetHttpParameter(paramName,Convert.ToString(defaultValue)));
		}

		/// <summary>
		/// Gets the value of a HTTP parameter 
		/// from Forms and Query string collections
		/// </summary>
		/// <param name="paramName">The parameter name</param>
		/// <returns>An <see cref="Int32"></see> value if the parameter is parsable; otherwise null reference.</returns>
		public int? GetNullableInt32HttpParameter(string paramName)
		{
			// Null, empty or non-numeric input returns null instead of throwing.
			if (!int.TryParse(GetHttpParameter(paramName), out int value ))
			{
				return null;
			}

			return value;
		}

		/// <summary>
		/// Gets the value of a HTTP parameter
		/// from Forms and Query string collections
		/// </summary>
		/// <param name="paramName">The parameter name</param>
		/// <param name="defaultValue">
		/// Value to return if the parameter (or a value for it) does not exist
		/// </param>
		/// <returns>The parameter value as a <see cref="Double"/></returns>
		public double GetDoubleHttpParameter(string paramName, double defaultValue)
		{
			// A present value is parsed with the thread culture set by SwitchUiCulture, so fr-FR
			// expects a comma as decimal separator.
			return Convert.ToDouble(GetHttpParameter(paramName,
				Convert.ToString(defaultValue,Thread.CurrentThread.CurrentCulture)));
		}

		/// <summary>
		/// Gets the value of a HTTP parameter 
		/// from Forms and Query string collections
		/// </summary>
		/// <param name="paramName">The parameter name</param>
		/// <returns>A <see cref="Double"/> value if the parameter is parsable; otherwise null reference.</returns>
		public double? GetNullableDoubleHttpParameter(string paramName)
		{
			if (!double.TryParse(GetHttpParameter(paramName), out double value))
			{
				return null;
			}

			return value;
		}

		/// <summary>
		/// Gets the value of a HTTP parameter 
		/// from Forms and Query string collections
		/// </summary>
		/// <param name="paramName">The parameter name</param>
		/// <param name="defaultValue">
		/// Value to return if the parameter (or a value for it) does not exist
		/// or is corrupted
		/// </param>
		/// <returns>The parameter value as a <see cref="DateTime"/></returns>
		public DateTime GetDateTimeHttpParameter(string paramName, DateTime defaultValue)
		{
			// Unlike GetInt32HttpParameter, an unparsable value returns the default instead of
			// throwing.
			if (!DateTime.TryParse(GetHttpParameter(paramName), out DateTime value))
			{
				return defaultValue;
			}

			return value;
		}

		/// <summary>
		/// Gets the value of a HTTP parameter 
		/// from Forms and Query string collections
		/// </summary>
		/// <param name="paramName">The parameter name</param>
		/// <returns>A DateTime representation of the parameter value or a null reference if the value is not parsable.</returns>
		public DateTime? GetNullableDateTimeHttpParameter(string paramName)
		{
			if (!DateTime.TryParse(GetHttpParameter(paramName), out DateTime value))
			{
				return null;
			}

			return value;
		}

		/// <summary>
		/// Gets the utc value (using user timezone)
		/// of a HTTP parameter 
		/// from Forms and Query string collections
		/// </summary>
		/// <param name="paramName">The parameter name</param>
		/// <param name="defaultUtcValue">
		/// Value to return if the parameter (or a value for it) does not exist
		/// </param>
		/// <exception cref="FormatException">
		/// Is thrown if the http parameter pointed
		/// by <paramref name="paramName"/> is not parsable.
		/// </exception>
		public DateTime GetUtcHttpParameter(string paramName, DateTime defaultUtcValue)
		{
			// Only a missing or empty parameter yields defaultUtcValue. The value is read as the
			// user's local time and converted to UTC, and unparsable text throws FormatException.
			string httpParameter = GetHttpParameter(paramName);

			if (!String.IsNullOrEmpty(httpParameter))
				return GetUtcFromLocal(httpParameter);

			return defaultUtcValue;
		}

		/// <summary>
		/// Gets the utc value (using user timezone)
		/// of a HTTP parameter 
		/// from Forms and Query string collections
		/// </summary>
		/// <param name="paramName">The parameter name</param>
		/// <returns>A DateTime representation of the utc parameter value or a null reference if the value is not parsable.</returns>
		public DateTime? GetNullableUtcHttpParameter(string paramName)
		{
			// Parsed with the thread culture, then treated as the user's local time. Null or
			// unparsable input returns null.
			if (!DateTime.TryParse(GetHttpParameter(paramName), out DateTime value))
			{
				return null;
			}

			return GetUtcFromLocal(value);
		}

		/// <summary>
		/// Gets the value for the LANGUAGE_PREF parameter
		/// from Forms and Query string collections
		/// </summary>
		/// <returns>The value of the LANGUAGE_PREF parameter</returns>
		public string GetLanguagePrefParameter()
		{
			string cultureCode = GetHttpParameter("LANGUAGE_PREF");

			// A malformed code throws ArgumentException instead of being returned; an absent
			// parameter returns null.
			if (cultureCode != null)
				CheckLanguageRegionFormat(cultureCode);
				
			return cultureCode;
		}

		/// <summary>
		/// Writes and encode the result output
		/// </summary>
		/// <param name="buffer">Text to write</param>
		/// <exception cref="InvalidOperationException">
		/// Implementations using {HttpWorkerRequest} may buffer the output
		/// until the page completes to be able to intercept and modify it.
		/// [...]
		/// For example, the ASP.NET page framework does buffer output and will
		/// accept a write to Response until late in the page life cycle.
		/// If Write is called after that point, an InvalidOperationException is thrown.
		///     </exception>
		public void WriteEncoded(string buffer)
			=> Response.Write(HttpUtility.HtmlEncode(buffer) ?? throw new InvalidOperationException());

		/// <summary>
		/// Writes the text without appending a linefeed
		/// </summary>
		/// <param name="buffer">Text to write</param>
		/// <param name="noCarriageReturn">Not used, no linefeed is appended</param>
		/// <exception cref="InvalidOperationException">
		/// Implementations using {HttpWorkerRequest} may buffer the output
		/// until the page completes to be able to intercept and modify it.
		/// [...]
		/// For example, the ASP.NET page framework does buffer output and will
		/// accept a write to Response until late in the page life cycle.
		/// If Write is called after that point, an InvalidOperationException is thrown.
		///     </exception>
		public void Write(string buffer, bool noCarriageReturn)
		{
			// noCarriageReturn is ignored; this overload never appends "\n".
			Response.Write(buffer);
		}

		/// <summary>
		/// equivalent to String.Format and Write
		/// </summary>
		/// <param name="format">The format string</param>
		/// <param name="args">The object to format</param>
		/// <exception cref="ArgumentNullException">
		/// <para>formatOrTarget is null.</para>
		/// <para>-or- </para>
		/// args is null.
		///     </exception>
		/// <exception cref="FormatException">
		/// The format item in format is invalid.
		///     </exception>
		/// <exception cref="InvalidOperationException">
		/// Implementations using {HttpWorkerRequest} may buffer the output
		/// until the page completes to be able to intercept and modify it.
		/// [...]
		/// For example, the ASP.NET page framework does buffer output and will
		/// accept a write to Response until late in the page life cycle.
		/// If Write is called after that point, an InvalidOperationException is thrown.
		///     </exception>
		public void WriteFormat(string format, object args)
		{
			// args fills only {0}. An array passed here is one object, not spread, so {1} in
			// format throws FormatException.
			Write(string.Format(format, args));
		}

		/// <summary>
		/// equivalent to String.Format and Write
		/// </summary>
		/// <param name="format">The format string</param>
		/// <param name="args">The object to format</param>
		/// <param name="noCarriageReturn">Not used, no linefeed is appended</param>
		/// <exception cref="ArgumentNullException">
		/// <para>formatOrTarget is null.</para>
		/// <para>-or- </para>
		/// args is null.
		///     </exception>
		/// <exception cref="FormatException">
		/// The format item in format is invalid.
		///     </exception>
		/// <exception cref="InvalidOperationException">
		/// Implementations using {HttpWorkerRequest} may buffer the output
		/// until the page completes to be able to intercept and modify it.
		/// [...]
		/// For example, the ASP.NET page framework does buffer output and will
		/// accept a write to Response until late in the page life cycle.
		/// If Write is called after that point, an InvalidOperationException is thrown.
		///     </exception>
		public void WriteFormat(string format, object args, bool noCarriageReturn)
		{
			Write(string.Format(format, args), noCarriageReturn);
		}

		/// <summary>
		/// Writes and append a linefeed
		/// </summary>
		/// <param name="buffer">Text to write</param>
		/// <exception cref="InvalidOperationException">
		/// Implementations using {HttpWorkerRequest} may buffer the output
		/// until the page completes to be able to intercept and modify it.
		/// [...]
		/// For example, the ASP.NET page framework does buffer output and will
		/// accept a write to Response until late in the page life cycle.
		/// If Write is called after that point, an InvalidOperationException is thrown.
		///     </exception>
		public void Write(string buffer)
		{
			// Every call adds "\n", so separate Write calls produce separate lines in the page
			// source.
			Response.Write(buffer + "\n");
		}

		/// <summary>
		/// Writes and append a linefeed
		/// </summary>
		/// <param name="buffer">Text to write</param>
		/// <exception cref="InvalidOperationException">
		/// Implementations using {HttpWorkerRequest} may buffer the output
		/// until the page completes to be able to intercept and modify it.
		/// [...]
		/// For example, the ASP.NET page framework does buffer output and will
		/// accept a write to Response until late in the page life cycle.
		/// If Write is called after that point, an InvalidOperationException is thrown.
		///     </exception>
		public void Write(object buffer)
		{
			Response.Write(buffer + "\n");
		}

		/// <summary>
		/// Writes the object without appending a linefeed
		/// </summary>
		/// <param name="buffer">Object to write</param>
		/// <param name="noCarriageReturn">Not used, no linefeed is appended</param>
		/// <exception cref="InvalidOperationException">
		/// Implementations using {HttpWorkerRequest} may buffer the output
		/// until the page completes to be able to intercept and modify it.
		/// [...]
		/// For example, the ASP.NET page framework does buffer output and will
		/// accept a write to Response until late in the page life cycle.
		/// If Write is called after that point, an InvalidOperationException is thrown.
		///     </exception>
		public void Write(object buffer, bool noCarriageReturn)
		{
			Response.Write(buffer);
		}

		public void WriteAlert(string alertMessage)
		{
			// The message is hex-escaped so quotes and line breaks cannot end the JavaScript
			// string.
			Write("<script>alert('" + StringsHelper.FormatUnicodeStringToHexa(alertMessage) + "');</script>");
		}

        /// <summary>
        /// writes the message to be displayed in an IE javascript alert window box
        /// </summary>
        /// <param name="alertMessage">the message to be displayed in the alert box</param>
        /// <param name="titleMessage"> the title of the alert box</param>
        public void WriteAlert(string alertMessage, string titleMessage)
        {
            Write("<script>alert('" + StringsHelper.FormatUnicodeStringToHexa(alertMessage) + "', '" + StringsHelper.FormatUnicodeStringToHexa(titleMessage) + "' );</script>");
        }

        /// <summary>
        /// Writes a doc type directive to specify the expected doctype.
        /// No Uri and DTD by default.
        /// </summary>
        public void WriteDocTypeDirective()
        {
            WriteDocTypeDirective(false);
        }

        /// <summary>
        /// Writes a doc type directive to specify the expected doctype.
        /// No DTD by default.
        /// </summary>
        /// <param name="includeUri">Include the dtd uri</param>
        public void WriteDocTypeDirective(bool includeUri)
        {
            WriteDocTypeDirective(null, includeUri);
        }

        /// <summary>
        /// Writes a doc type directive to specify the expected doctype.
        /// </summary>
        /// <param name="docType">The name of the doctype</param>
        /// <param name="includeUri">Include the dtd uri</param>
        public void WriteDocTypeDirective(String docType, bool includeUri)
        {
            // Null, empty or "HTML 5" gives "<!DOCTYPE html>". An unrecognized name writes no
            // doctype at all.
            if (String.IsNullOrEmpty(docType) || "HTML 5" == docType)
            {
                Write("<!DOCTYPE html>");
                return;
            }
            else if ("HTML 4.01 Transitional" == docType)
            {
                // includeUri affects only 4.01 Transitional. Strict and Frameset always carry
                // their DTD URI.
                if (includeUri)
                {
                    Write("<!DOCTYPE HTML PUBLIC \"-//W3C//DTD HTML 4.01 Transitional//EN\" \"http://www.w3.org/TR/html4/loose.dtd\">");
                }
                else
                {
                    Write("<!DOCTYPE HTML PUBLIC \"-//W3C//DTD HTML 4.01 Transitional//EN\">");
                }
                return;
            }
            else if ("HTML 4.01" == docType)
            {
                Write("<!DOCTYPE HTML PUBLIC \"-//W3C//DTD HTML 4.01//EN\" \"http://www.w3.org/TR/html4/strict.dtd\">");
                return;
            }
            else if ("HTML 4.01 Frameset" == docType)
            {
                Write("<!DOCTYPE HTML PUBLIC \"-//W3C//DTD HTML 4.01 Frameset//EN\" \"http://www.w3.org/TR/html4/frameset.dtd\">");
                return;
            }
            else if ("XHTML 1.0 Transitional" == docType)
            {
                Write("<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">");
                return;
            }
        }

        /// <summary>
        /// Writes an error message
        /// </summary>
        /// <param name="errorTitle">The error title</param>
        /// <param name="errorDescription">The error description</param>
        public void WriteErrorMessage( string errorTitle, string errorDescription )
        {
            // Through the overload chain, messages are HTML-encoded by default and no back link is
            // shown.
            this.WriteErrorMessage(errorTitle, errorDescription, null);
        }

        /// <summary>
        /// Writes an error message
        /// </summary>
        /// <param name="errorTitle">The error title</param>
        /// <param name="errorDescription">The error description</param>
        /// <param name="htmlEncodeMessages">Define if the message must be encoded in the response</param>
        public void WriteErrorMessage(string errorTitle, string errorDescription, 
            bool htmlEncodeMessages)
        {
            this.WriteErrorMessage(errorTitle, errorDescription, null, htmlEncodeMessages);
        }

        /// <summary>
        /// Writes an error message
        /// </summary>
        /// <param name="errorTitle">The error title</param>
        /// <param name="errorDescription">The error description</param>
        /// <param name="htmlEncodeMessages">Define if the message must be encoded in the response</param>
        /// <param name="funcJsClose">The function call javascript on pop-up close, used to refresh parent window.</param>
        public void WriteErrorMessage(string errorTitle, string errorDescription,
            bool htmlEncodeMessages, string funcJsClose)
        {
            this.WriteErrorMessage(errorTitle, errorDescription, null, htmlEncodeMessages, funcJsClose);
        }

        /// <summary>
        /// Writes an error message whose back link runs a script, such as one closing the dialog
        /// </summary>
        /// <param name="errorTitle">The error title</param>
        /// <param name="errorDescription">The error description</param>
        /// <param name="htmlEncodeMessages">Define if the message must be encoded in the response</param>
        /// <param name="exception">The exception related to the error</param>
        /// <param name="onClientClickTryAgainButton">The javascript the back link runs</param>
        public void WriteErrorMessage(string errorTitle, string errorDescription, bool htmlEncodeMessages,
            Exception exception = null, string onClientClickTryAgainButton = null)
        {
            this.WriteErrorMessage(errorTitle, errorDescription, exception, htmlEncodeMessages,
                string.IsNullOrEmpty(onClientClickTryAgainButton) ? "" : "javascript:" + onClientClickTryAgainButton, "");
        }

        /// <summary>
        /// Writes an error message
        /// </summary>
        /// <param name="errorTitle">The error title</param>
        /// <param name="errorDescription">The error description</param>
		/// <param name="exception">The exception related to the error</param>
        public void WriteErrorMessage(string errorTitle, string errorDescription, Exception exception)
        {
            this.WriteErrorMessage(errorTitle, errorDescription, exception, true);
        }

        /// <summary>
        /// Writes an error message
        /// </summary>
        /// <param name="errorTitle">The error title</param>
        /// <param name="errorDescription">The error description</param>
        /// <param name="exception">The exception related to the error</param>
        /// <param name="htmlEncodeMessages">Define if the message must be encoded in the response</param>
        public void WriteErrorMessage(string errorTitle, string errorDescription, Exception exception, bool htmlEncodeMessages)
        {
            this.WriteErrorMessage(errorTitle, errorDescription, exception, htmlEncodeMessages, "", "");
        }

        /// <summary>
        /// Writes an error message
        /// </summary>
        /// <param name="errorTitle">The error title</param>
        /// <param name="errorDescription">The error description</param>
        /// <param name="exception">The exception related to the error</param>
        /// <param name="htmlEncodeMessages">Define if the message must be encoded in the response</param>
        /// <param name="funcJsClose">The function call javascript on pop-up close, used to refresh parent window.</param>
        public void WriteErrorMessage(string errorTitle, string errorDescription, Exception exception,
            bool htmlEncodeMessages, string funcJsClose)
        {
            this.WriteErrorMessage(errorTitle, errorDescription, exception, htmlEncodeMessages, "", "", funcJsClose);
        }
        /// <summary>
        /// Writes an error message
        /// </summary>
        /// <param name="errorTitle">The error title</param>
        /// <param name="errorDescription">The error description</param>
        /// <param name="exception">The exception related to the error</param>
        /// <param name="htmlEncodeMessages">Define if the message must be encoded in the response</param>
        /// <param name="customBackLink">If not blank then a custom go back text</param>
        /// <param name="customBackLinkText">The text of the custom link</param>
        public void WriteErrorMessage(string errorTitle, string errorDescription, Exception exception,
            bool htmlEncodeMessages, string customBackLink, string customBackLinkText)
        {
            this.WriteErrorMessage(errorTitle, errorDescription, exception, htmlEncodeMessages, customBackLink,
		        customBackLinkText, null);
        }

        /// <summary>
        /// Writes an error message
        /// </summary>
        /// <param name="errorTitle">The error title</param>
        /// <param name="errorDescription">The error description</param>
        /// <param name="exception">The exception related to the error</param>
        /// <param name="isHtmlEncodeMessage">Define if the message must be encoded in the response</param>
        /// <param name="customBackLink">If not blank then a custom go back text</param>
        /// <param name="customBackLinkText">The text of the custom link</param>
		/// <param name="funcJsClose">The function call javascript on pop-up close, used to refresh parent window.</param>
        public void WriteErrorMessage(string errorTitle, string errorDescription, Exception exception, bool isHtmlEncodeMessage,
            string customBackLink, string customBackLinkText, string funcJsClose)
		{
			// ClearContent drops whatever the page has buffered so far, so the error page replaces
			// it. The response is not ended here, and anything written afterwards follows the
			// closing html tag.
			Response.ClearContent();
			this.WriteDocTypeDirective();
            // Creates the CSRF cookie if missing but does not reissue an existing one; the token
            // goes into the hidden field written in the body.
            string token = this.GetDalviVioCsrfToken(true, false);
			Write("<html>");
            Write("<head>");
            Write("<link href=\"" + this.CssFolderPath + "default.css?v="+ this.Version+"\" rel=\"stylesheet\" type=\"text/css\"></link>");
            Write("<link href=\"" + this.CssCommonFolderPath + "usersettings.css?v=" + this.Version + "\" rel=\"stylesheet\" type=\"text/css\"></link>");

            Write("<script src=\"" + this.JsFolderPath + "app.js?v=" + this.Version + "\" type=\"text/javascript\"></script>");
            Write("<script src=\"" + JsCommonFolderPath + "usersettings.js?v=" + this.Version + "\" type=\"text/javascript\"></script>");

            /* Scripts pop-in */
            Write("<script src=\"" + JsCommonFolderPath + "jquery.min.js?v="+Version+"\" type=\"text/javascript\"></script>");
            Write("<script src=\"" + JsCommonFolderPath + "jquery-ui.min.js?v="+Version+"\" type=\"text/javascript\"></script>");
            Write("<script src=\"" + JsCommonFolderPath + "jquery.validate.min.js?v=" + this.Version + "\" type=\"text/javascript\"></script>");
            Write("<link rel=\"stylesheet\" href=\"" + CssCommonFolderPath + "smoothness/1.13.2/jquery-ui.min.css\" type=\"text/css\" />");
            if (!string.IsNullOrEmpty(funcJsClose))
            {
                Write("<script src=\"" + JsCommonFolderPath + "dialog.close.js?v=" + this.Version + "\" type=\"text/javascript\" charset=\"utf-8\"></script>");
			}

            // With isHtmlEncodeMessage false, title and description are written as markup, so
            // callers pass text that is already encoded.
            Write("<title>"+ (isHtmlEncodeMessage ? HttpUtility.HtmlEncode(errorTitle) : errorTitle) + "</title>");
            Write("</head>");
            Write("<body class=\"Error\">");
            RegisterHiddenField("WFGEN_CSRF_TOKEN", token);
            Write("<span class=\"Title\">"+ (isHtmlEncodeMessage ? HttpUtility.HtmlEncode(errorTitle) : errorTitle) +"</span>");
			// Without an exception, only the description is shown. With one, clicking the subtitle
			// toggles a hidden stack trace.
			if(exception == null)
			{
                Write("<span class=\"SubTitle\">"+ (isHtmlEncodeMessage ? HttpUtility.HtmlEncode(errorDescription) : errorDescription) +"</span>");
			}
			else
			{
            Write("<span class=\"SubTitle SubTitleClickable\" onclick=\"if (document.getElementById('exception').style.display=='none') {document.getElementById('exception').style.display='block';} else {document.getElementById('exception').style.display='none';}\">"+ (isHtmlEncodeMessage ? HttpUtility.HtmlEncode(errorDescription) : errorDescription));
			// When there is an inner exception, only that one is printed, not the outer wrapper;
			// only one level is unwrapped.
			if(exception.InnerException != null)
			{
                Response.Write("<div id=\"exception\" style=\"display:none;\">");
                Response.Write("<span class=\"Label\">Stack Trace:</span>");
                Response.Write("<span class=\"Content\">"+ (isHtmlEncodeMessage ? HttpUtility.HtmlEncode(exception.InnerException.ToString()) : exception.InnerException.ToString())+"</span>");
                Response.Write("</div>");
			}
			else
			{
                Response.Write("<div id=\"exception\" style=\"display:none;\">");
                Response.Write("<span class=\"Label\">Stack Trace:</span>");
                Response.Write("<span class=\"Content\">"+ (isHtmlEncodeMessage ? HttpUtility.HtmlEncode(exception.ToString()) : exception.ToString())+"</span>");
                Response.Write("</div>");
			}
            Write("</span>");
            }
			// An empty customBackLink shows no link. An empty link text falls back to the
			// ExceptionDetailsBackLink label.
			if(!string.IsNullOrEmpty(customBackLink))
			{
                Write("<a class=\"CustomBackButton\" href=\""+customBackLink+"\">");
				if (!string.IsNullOrEmpty(customBackLinkText))
				{
                    Write(customBackLinkText);
				}
				else
				{
                    Write(this.GetLabel("ExceptionDetailsBackLink"));
				}
                    Write("</a>");
			}
			// funcJsClose also loads dialog.close.js in the head. The code itself runs last in the
			// body, after the message is in place.
			if (!string.IsNullOrEmpty(funcJsClose))
			{
                Write("<script type=\"text/javascript\">" + funcJsClose + "</script>");
			}
            Write("</body>");
            Write("</html>");
        }

        /// <summary>
        /// Writes an unlock form
        /// </summary>
        public void WriteUnLockBySerialForm()
        {
            // Any content buffered by the page is dropped, so only the license message reaches the
            // client.
            this.Response.ClearContent();
            this.WriteDocTypeDirective();
            Write("<html>");
            Write("<head>");
            Write("<link href=\"" + this.CssFolderPath + "default.css?v=" + this.Version + "\" rel=\"stylesheet\" type=\"text/css\"></link>");
            Write("</head>");
            Write("<html>");
            Write("<body class=\"Error\">");
            Write("<span class=\"Title\">");
            Write(this.GetLabel("LicenseErrorTitle"));
            Write("</span>");
            Write("<span class=\"SubTitle\">");
            Write( this.GetLabel("LicenseErrorDescription") );
            Write("</span>");
            Write("<span class=\"Detail\">");
            Write( this.GetLabel("LicenseErrorDescriptionDetail") );
            Write("</span>");
            Write("</body>");
            Write("</html>");
            try
            {
                // Response.End can raise ThreadAbortException. It is caught here so the stop is
                // not reported as an error.
                this.Response.End();
            }
            catch (System.Threading.ThreadAbortException) { }
        }

		private static bool TryGetLabelFromResourcesCache(string culture, string module, string key, out string value)
		{
			try
			{
				// A missing culture, module or key throws KeyNotFoundException, which is turned
				// into a cache miss.
				lock (Resources)
				{
					value = Resources[culture][module][key];
				}

				return true;
			}
			catch
			{
				value = null;

				return false;
			}
		}

		/// <summary>
		/// The first value stored for a key wins; later calls for the same key leave it unchanged.
		/// Any exception returns false and leaves the cache as it was.
		/// </summary>
		private static bool TryAddLabelToResourcesCache(string culture, string module, string key, string value)
		{
			try
			{
				lock (Resources)
				{
					if (!Resources.ContainsKey(culture))
					{
						Resources.Add(culture, new Dictionary<string, Dictionary<string, string>>());
					}

					if (!Resources[culture].ContainsKey(module))
					{
						Resources[culture].Add(module, new Dictionary<string, string>());
					}

					if (!Resources[culture][module].ContainsKey(key))
					{
						Resources[culture][module].Add(key, value);
					}
				}

				return true;
			}
			catch
			{
				return false;
			}
		}

        /// <summary>
        /// Gets the label using current culture identified by key
        /// </summary>
        /// <param name="key">The resource key</param>
        /// <returns>The label</returns>
        public string GetLabel(string key)
        {
			// The cache is keyed by the UI culture name, so two users with different languages
			// never share a label.
			if (TryGetLabelFromResourcesCache(Thread.CurrentThread.CurrentUICulture.Name, pageControllerAssemblyName, key, out string label))
			{
				return label;
			}

			// UseGlobalResources, set by SwitchUiCulture, chooses between App_GlobalResources and
			// the ResourceManager built from the constructor's type.
			string tmpStr = (UseGlobalResources ?
				this.GetGlobalResourceObject(this.pageControllerAssemblyName, key) as string :
				ResourcesManager.GetString(key));

			// A missing or empty resource becomes "", so GetLabel never returns null. The empty
			// result is cached too.
			label = !(tmpStr == null || string.IsNullOrEmpty(tmpStr)) ? tmpStr : String.Empty;

			TryAddLabelToResourcesCache(Thread.CurrentThread.CurrentUICulture.Name, pageControllerAssemblyName, key, label);

			return label;
        }

        /// <summary>
        /// Formats the label using String.Format method
        /// </summary>
        /// <param name="key">The resource key</param>
        /// <param name="formatItems">Format items. Accepts an array or an object</param>
        /// <returns>The label</returns>
        public string GetLabel(string key, object formatItems)
        {
            // A null formatItems returns null, not the unformatted label.
            if (formatItems == null) return null;
            // Arrays are spread into the placeholders. string[] converts to object[] through array
            // covariance, but a value-type array such as int[] throws InvalidCastException.
            return (formatItems.GetType().IsArray) ?
                String.Format(this.GetLabel(key), (object[])formatItems) :
                string.Format(this.GetLabel(key), formatItems);
        }

        /// <summary>
        /// Formats the label using String.Format method
        /// </summary>
        /// <param name="key">The resource key</param>
        /// <param name="formatItems">Format items</param>
        /// <returns>The label</returns>
        public string GetLabel(string key, params object[] formatItems)
        {
            return this.GetLabel(key, (object)formatItems);
        }

        /// <summary>
        /// Returns the approriate key for the count,
        /// append _0 for zero, _1 for one and _N for
        /// number greater than one to the base resource id
        /// </summary>
        /// <param name="baseKey">The base resource key</param>
        /// <param name="counter">The count</param>
        /// <returns>The formatted label</returns>
        public string GetCountedLabel(string baseKey, int counter)
        {
            // The counted form replaces the base label. counter 3 with baseKey_N "{0} requests"
            // gives "3 requests". A negative counter keeps the base label, which is also formatted
            // with the count.
            string label = this.GetLabel(baseKey);
            string zero = this.GetLabel(baseKey + "_0");
            string one = this.GetLabel(baseKey + "_1");
            string more = this.GetLabel(baseKey + "_N");
            string output = label;
            if (counter > 1)
            {
                if (more != null)
                    output = more;
            }
            else if (counter == 1)
            {
                if (one != null)
                    output = one;
            }
            else if (counter == 0)
            {
                if (zero != null)
                    output = zero;
            }

            if (output != null)
                output = String.Format(output, counter);

            return output;
		}

		/// <summary>
		/// Expire the current custom session
        /// </summary>
        public void ExpireCurrentSession()
        {
			// Sign-out errors are ignored, so the expiry cookie below is always written.
			try
			{
				FormsAuthentication.SignOut();
			}
			catch
			{
				// nothing to do
			}

			// Yesterday's UTC time in sortable "s" form (yyyy-MM-ddTHH:mm:ss) goes into a session
			// cookie. Anything comparing it with the current time sees the login as expired.
			SetCookieWithSessionExpires("SessionLoginExpiry", DateTime.UtcNow.AddDays(-1.0).ToString("s"));
        }

		/// <summary>
		/// Updates the date of the user's last visit
		/// </summary>
		public void SetDateLastVisit()
		{
			// Acts on the current user's id. The time is stored in UTC.
			DataAccess da = new DataAccess(DatabaseProviderName, DatabaseConnectionString);
			Hashtable parameters = new Hashtable
			{
				["@ID_USER"] = CurrentUserIdentity.UserId,
				["@DATE_LAST_VISIT"] = DateTime.UtcNow
			};
			string strSql;
			strSql = "UPDATE USERS SET DATE_LAST_VISIT=@DATE_LAST_VISIT " +
						 "WHERE ID_USER=@ID_USER";
			da.ExecuteNonQuery(strSql,parameters);
		}

		/// <summary>
		/// Gets the number of requests running 
		/// </summary>
		/// <returns>The count</returns>
		public int CountActiveProcess()
		{
			DataAccess da = new DataAccess(this.DatabaseProviderName, this.DatabaseConnectionString);
			// UPPER makes the status test case-insensitive in the database, so "active" and
			// "Active" rows both count.
			String sql = "SELECT COUNT(ID_PROCESS) FROM WFPROCESS " +
						 "WHERE UPPER(ID_PROCESS_STATUS)=@ID_PROCESS_STATUS";
			Hashtable paramList = new Hashtable();
			paramList["@ID_PROCESS_STATUS"] = "ACTIVE";
			return DataAccess.GetInt32FieldValue(da.ExecuteScalar(sql, paramList), 0);
		}

		/// <summary>
		/// Counts all users that are administrators
		/// </summary>
		/// <returns>The count</returns>
		public int CountActiveAdministrators()
		{
			DataAccess da = new DataAccess(this.DatabaseProviderName, this.DatabaseConnectionString);
			// A user counts once if active and either holds the profile below or has any folder
			// permission through a participant mapped to the user, one of the user's groups, or
			// the user's directory.
			string sql = "SELECT COUNT(U.ID_USER) FROM USERS U WHERE U.ACTIVE=@ACTIVE " +
				"  AND ( " +
				"     EXISTS (SELECT UP.ID_USER FROM USERS_PROFILE UP WHERE UP.ID_USER=U.ID_USER AND UP.ID_PROFILE=@ID_PROFILE) " +
				"     OR " +
				"     EXISTS (SELECT FP.ID_PARTICIPANT FROM WFFOLDER_PERM FP, WFPARTICIPANT_MAPTO PM " +
				"               WHERE FP.ID_PARTICIPANT=PM.ID_PARTICIPANT " +
				"                 AND ( " +
				"                   (PM.MAPTO='USERS' AND PM.ID_USER=U.ID_USER) " +
				"                   OR " +
				"                   (PM.MAPTO='GROUPS' AND EXISTS (SELECT UG.ID_GROUP FROM USERS_GROUPS UG WHERE UG.ID_USER=U.ID_USER AND UG.ID_GROUP=PM.ID_GROUP)) " +
				"                   OR " +
				"                   (PM.MAPTO='DIRECTORY' AND PM.ID_DIRECTORY=U.ID_DIRECTORY) " +
				"                 ) " +
				"     ) " +
				"   )";
			Hashtable paramList = new Hashtable();
			paramList["@ACTIVE"] = "Y";
			paramList["@ID_PROFILE"] = 1;	// Administrator
			return DataAccess.GetInt32FieldValue(da.ExecuteScalar(sql,paramList),0);
        }

        /// <summary>
        /// Counts all users
        /// </summary>
        /// <returns>The count</returns>
        public int CountActiveUsers()
        {
            DataAccess da = new DataAccess(this.DatabaseProviderName, this.DatabaseConnectionString);
            string sql = "SELECT COUNT(ID_USER) FROM USERS WHERE ACTIVE=@ACTIVE";
            Hashtable paramList = new Hashtable();
            paramList["@ACTIVE"] = "Y";
            return DataAccess.GetInt32FieldValue(da.ExecuteScalar(sql,paramList),0);
        }

		/// <summary>
		/// Counts all requesters
		/// </summary>
		/// <returns>The count</returns>
		public int CountActiveRequesters()
		{
			DataAccess da = new DataAccess(this.DatabaseProviderName, this.DatabaseConnectionString);
			// Only exclusive requesters count. These are active users reachable through a
			// REQUESTER participant and through no participant of any other role. A user who is
			// requester in one process and holds another role elsewhere is not counted.
			string sql = "SELECT COUNT(U.ID_USER) FROM USERS U WHERE U.ACTIVE=@ACTIVE " +
				"   AND EXISTS (SELECT PP.ID_PARTICIPANT FROM WFPROCESS_PARTICIPANT PP, WFPARTICIPANT_MAPTO PM " +
				"               WHERE PP.ID_PARTICIPANT=PM.ID_PARTICIPANT " +
				"                 AND PP.ID_PARTICIPANT_ROLE = 'REQUESTER' " +
				"                 AND ( " +
				"                   (PM.MAPTO='USERS' AND PM.ID_USER=U.ID_USER) " +
				"                   OR " +
				"                   (PM.MAPTO='GROUPS' AND EXISTS (SELECT UG.ID_GROUP FROM USERS_GROUPS UG WHERE UG.ID_USER=U.ID_USER AND UG.ID_GROUP=PM.ID_GROUP)) " +
				"                   OR " +
				"                   (PM.MAPTO='DIRECTORY' AND PM.ID_DIRECTORY=U.ID_DIRECTORY) " +
				"                 ) " +
				"   ) " +
			    "   AND NOT EXISTS (SELECT PP.ID_PARTICIPANT FROM WFPROCESS_PARTICIPANT PP, WFPARTICIPANT_MAPTO PM " +
			    "                   WHERE PP.ID_PARTICIPANT=PM.ID_PARTICIPANT " +
			    "                     AND PP.ID_PARTICIPANT_ROLE != 'REQUESTER' " +
			    "                     AND ( " +
			    "                       (PM.MAPTO='USERS' AND PM.ID_USER=U.ID_USER) " +
			    "                       OR " +
			    "                       (PM.MAPTO='GROUPS' AND EXISTS (SELECT UG.ID_GROUP FROM USERS_GROUPS UG WHERE UG.ID_USER=U.ID_USER AND UG.ID_GROUP=PM.ID_GROUP)) " +
			    "                       OR " +
			    "                       (PM.MAPTO='DIRECTORY' AND PM.ID_DIRECTORY=U.ID_DIRECTORY) " +
			    "                     ) " +
				"   )";
			Hashtable paramList = new Hashtable();
			paramList["@ACTIVE"] = "Y";
			return DataAccess.GetInt32FieldValue(da.ExecuteScalar(sql,paramList),0);
		}

        /// <summary>
        /// Determines if the specified user is administrator
        /// </summary>
        public bool IsAdministratorLicenseRequiredForUser(int userId)
        {
            DataAccess da = new DataAccess(DatabaseProviderName, DatabaseConnectionString);
            // This applies the same administrator rule as CountActiveAdministrators but ignores
            // ACTIVE, so it also answers for a user who is about to be activated.
            string sql = "SELECT COUNT(U.ID_USER) FROM USERS U WHERE U.ID_USER=@ID_USER " +
				"  AND ( " +
				"     EXISTS (SELECT UP.ID_USER FROM USERS_PROFILE UP WHERE UP.ID_USER=U.ID_USER AND UP.ID_PROFILE=@ID_PROFILE) " +
				"     OR " +
				"     EXISTS (SELECT FP.ID_PARTICIPANT FROM WFFOLDER_PERM FP, WFPARTICIPANT_MAPTO PM " +
				"               WHERE FP.ID_PARTICIPANT=PM.ID_PARTICIPANT " +
				"                 AND ( " +
				"                   (PM.MAPTO='USERS' AND PM.ID_USER=U.ID_USER) " +
				"                   OR " +
				"                   (PM.MAPTO='GROUPS' AND EXISTS (SELECT UG.ID_GROUP FROM USERS_GROUPS UG WHERE UG.ID_USER=U.ID_USER AND UG.ID_GROUP=PM.ID_GROUP)) " +
				"                   OR " +
				"                   (PM.MAPTO='DIRECTORY' AND PM.ID_DIRECTORY=U.ID_DIRECTORY) " +
				"                 ) " +
				"     ) " +
				"   )";

            Hashtable paramList = new Hashtable();
            paramList["@ID_PROFILE"] = 1;	// Administrator
            paramList["@ID_USER"] = userId;
            // The query filters on one ID_USER, so the count is 1 when the user qualifies.
            return DataAccess.GetInt32FieldValue(da.ExecuteScalar(sql, paramList), 0) == 1;
		}

        /// <summary>
        /// Determines if the specified user is a Requester
        /// </summary>
        /// <remarks>
        /// Need exclusive requesters to check the requester limit
        /// </remarks>
        /// <param name="userId">User ID</param>
        /// <returns>Returns if the user has a participant for the process.</returns>
        public bool IsRequesterLicenseRequiredForUser(int userId)
        {
            // This is the exclusive-requester rule of CountActiveRequesters for one user, ignoring
            // ACTIVE.
            var da = new DataAccess(DatabaseProviderName, DatabaseConnectionString);
            String sql = "SELECT COUNT(U.ID_USER) FROM USERS U WHERE U.ID_USER=@ID_USER " +
                "   AND EXISTS (SELECT PP.ID_PARTICIPANT FROM WFPROCESS_PARTICIPANT PP, WFPARTICIPANT_MAPTO PM " +
                "               WHERE PP.ID_PARTICIPANT=PM.ID_PARTICIPANT " +
                "                 AND PP.ID_PARTICIPANT_ROLE = 'REQUESTER' " +
                "                 AND ( " +
                "                   (PM.MAPTO='USERS' AND PM.ID_USER=U.ID_USER) " +
                "                   OR " +
                "                   (PM.MAPTO='GROUPS' AND EXISTS (SELECT UG.ID_GROUP FROM USERS_GROUPS UG WHERE UG.ID_USER=U.ID_USER AND UG.ID_GROUP=PM.ID_GROUP)) " +
                "                   OR " +
                "                   (PM.MAPTO='DIRECTORY' AND PM.ID_DIRECTORY=U.ID_DIRECTORY) " +
                "                 ) " +
                "   ) " +
                "   AND NOT EXISTS (SELECT PP.ID_PARTICIPANT FROM WFPROCESS_PARTICIPANT PP, WFPARTICIPANT_MAPTO PM " +
                "                   WHERE PP.ID_PARTICIPANT=PM.ID_PARTICIPANT " +
                "                     AND PP.ID_PARTICIPANT_ROLE != 'REQUESTER' " +
                "                     AND ( " +
                "                       (PM.MAPTO='USERS' AND PM.ID_USER=U.ID_USER) " +
                "                       OR " +
                "                       (PM.MAPTO='GROUPS' AND EXISTS (SELECT UG.ID_GROUP FROM USERS_GROUPS UG WHERE UG.ID_USER=U.ID_USER AND UG.ID_GROUP=PM.ID_GROUP)) " +
                "                       OR " +
                "                       (PM.MAPTO='DIRECTORY' AND PM.ID_DIRECTORY=U.ID_DIRECTORY) " +
                "                     ) " +
                "   )";
            Hashtable paramList = new Hashtable();
            paramList["@ID_USER"] = userId;
            return DataAccess.GetInt32FieldValue(da.ExecuteScalar(sql, paramList), 0) == 1;
        }

		/// <summary>
		/// Determines if the count of administrators accounts
		/// fails the administrators license
		/// </summary>
		/// <returns>
		///     True if the active administrators number is greater than the current license administrators number
		///     False if the active administrators number is less than the current license administrators number or
		///         if the current license administrators number is not set ( == -1 )
		///  </returns>
		public bool IsAdministratorsLicenseFailed()
		{
			// A negative NbAdministrators means the quota is not set, so it always passes.
			// Equality passes too: 5 active administrators against a quota of 5 is not a failure.
			bool failed = false;

			// If license not set
			if (LicenseProperties == null)
				return false;

			// If license administrators not set
			if (LicenseProperties.NbAdministrators < 0)
				return false;

			// If active administrators number is greater than the license administrators number
			if (CountActiveAdministrators() > LicenseProperties.NbAdministrators)
			{
				failed = true;
			}

			return failed;
		}

        /// <summary>
        /// Determines if the count of active requesters
        /// fails the requesters license
        /// </summary>
        /// <returns>True if the active requesters exceed the license</returns>
        public bool IsRequestersLicenseFailed()
        {
            // NbRequesters of 1000000 or more means unlimited. Below 0 means not set. Either way
            // there is no failure.
            bool failed = false;

            // If license not set
            if (LicenseProperties == null)
                return false;

            // If license requesters is unlimited
            if (LicenseProperties.NbRequesters >= 1000000)
                return false;

            // If license requesters not set
            if (LicenseProperties.NbRequesters < 0)
                return false;

            // If active requesters number is greater than the license requesters number
            if (CountActiveRequesters() > LicenseProperties.NbRequesters)
            {
                failed = true;
            }

            return failed;
        }

        /// <summary>
        /// Determines if the count of active users
        /// fails the full users license
        /// </summary>
        /// <remarks>
        /// Will calculate the remaining number of license users
        /// after decreasing active requester count
        /// <para>-or- </para>
        /// skip the requester test if requesters are not defined.
        /// Compare only the users count.
        /// <para>-or- </para>
        /// If license users is undefined, it will return false
        /// </remarks>
        /// <returns>True if the active full users exceed the license</returns>
        public bool IsFullUsersLicenseFailed()
        {
            // NbUsers below 0 or at 1000000 and above disables the full-user check.
            bool failed = false;

            // If license not set
            if (LicenseProperties == null)
                return false;

            // Full users is unlimited
            if (LicenseProperties.NbUsers >= 1000000
                || LicenseProperties.NbUsers < 0)
                return false;

            int iUserCount;
            // When a requester quota exists, exclusive requesters are not full users. For example,
            // 120 active users with 30 exclusive requesters against NbUsers 100 gives 90, which
            // passes.
            if (LicenseProperties.NbRequesters >= 0)
            {
                iUserCount = CountActiveUsers() - CountActiveRequesters();
            }
            else
            {
                iUserCount = CountActiveUsers();
            }

            // If active users number is greater than license full users number
            if (iUserCount > LicenseProperties.NbUsers)
            {
                failed = true;
            }

            return failed;
        }

        /// <summary>
		/// Determines if the specified user activation fails 
		/// the user or administrator licenses or not
		/// </summary>
		/// <param name="userId">User ID</param>
		/// <returns>Returns if an account activation request fails the corresponding license.</returns>
		public bool CanActivateUser(Int32 userId)
		{
			// No license means activation is refused, unlike the *LicenseFailed checks, which
			// treat no license as passing.
			bool success = false;

			// If license not set
			if (LicenseProperties == null)
				return false;

			// If administrator accounts are licensed
			if (LicenseProperties.NbAdministrators >= 0)
			{
				// When administrators are licensed, only that quota is checked. A user who needs
				// no administrator seat is allowed without looking at requester or user quotas.
				if (IsAdministratorLicenseRequiredForUser(userId))
				{
					// "<" leaves room for the user being activated. 4 active administrators with a
					// quota of 5 allows one more; 5 does not.
					if (CountActiveAdministrators() < LicenseProperties.NbAdministrators)
						success = true;
				}
				else
				{
					success = true;
				}
			}
            // Else if full exclusive requesters are licensed
			else if (LicenseProperties.NbRequesters >= 0)
			{
				// Requester quotas are checked only when no administrator quota is set. An
				// exclusive requester consumes a requester seat; anyone else consumes a full-user
				// seat.
				if (IsRequesterLicenseRequiredForUser(userId))
				{
                    if (LicenseProperties.NbRequesters >= 1000000)
					{
						success = true;
					}
					else
					{
                        int iNbRequesters = CountActiveRequesters();
                        if (iNbRequesters < LicenseProperties.NbRequesters)
                            success = true;
                        
					}
				}
				else if (LicenseProperties.NbUsers < 0 || LicenseProperties.NbUsers >= 1000000)
				{
					// A full-user quota that is unset or unlimited allows any non-requester.
					success = true;
				}
				else
				{
                    //compte le nombre de requester actif, 
                    int iNbRequester = CountActiveRequesters();
                    // On compte les users actif: 
                    // si les users actif moins les requesters actif sont inferieur au nombre de users license 
                    // on peut en activer un
					if (CountActiveUsers() - iNbRequester < LicenseProperties.NbUsers)
						success = true;
				}
            }
            // Else if full users accounts are licensed
            else if (LicenseProperties.NbUsers < 0 || LicenseProperties.NbUsers >= 1000000)
            {
                success = true;
            }
            else
            {
                // With neither an administrator nor a requester quota, every active user counts
                // against NbUsers.
                if (CountActiveUsers() < LicenseProperties.NbUsers)
                    success = true;
            }

			return success;
        }

		/// <summary>
        /// Sets the DateActivation field to now
        /// </summary>
        public void UserActivation()
        {
            // Activates the current user, not an arbitrary id. The activation time is stored in
            // UTC.
            DataAccess da = new DataAccess(DatabaseProviderName, DatabaseConnectionString);
            Hashtable param = new Hashtable();
            param["@ID_USER"] = CurrentUserIdentity.UserId;
            param["@ACTIVE"] = "Y";
            param["@DATE_ACTIVATION"] = DateTime.UtcNow;
            string cmd;
            cmd = "UPDATE USERS SET DATE_ACTIVATION=@DATE_ACTIVATION, ACTIVE=@ACTIVE " +
                          "WHERE ID_USER=@ID_USER";
            da.ExecuteNonQuery(cmd,param);
        }

        /// <summary>
        /// Check language region format 
        /// </summary>
        /// <param name="language">The language code to check</param>
        /// <returns>True if the format is valid</returns>
        public bool CheckLanguageRegionFormat(string language)
        {
            // Two to four letters, then one or two groups of a hyphen and two to four letters.
            // "en-GB" and "zh-Hant-TW" pass; "en" and "en_US" throw ArgumentException. The method
            // never returns false.
            Regex r = new Regex(@"^[a-zA-Z]{2,4}(-[a-zA-Z]{2,4}){1,2}$");
			if (!r.IsMatch(language))
				throw new ArgumentException("Wrong language/region format. Example of good format : en-GB, fr-CA, de-CH");

            return true;
		}

		#endregion

		#region Private methods

		/// <summary>
		/// Get the application data path that corresponding to 
		/// a local file system physical path (e.g. c:\app_data)
		/// </summary>
		/// <param name="appDataPath">The configured application data path</param>
		/// <returns>The physical application data path</returns>
		private string GetApplicationDataPath(String appDataPath)
		{
			// Empty means "~/App_Data". A leading "/" is an application-relative path mapped on
			// the server. Anything else is used as a physical path unchanged.
			if (String.IsNullOrEmpty(appDataPath))
				return Server.MapPath("~/App_Data");
			else if (appDataPath.StartsWith("/"))
				return Server.MapPath(appDataPath);
			else
				return appDataPath;
		}

		#endregion

		/// <summary>
		/// Sets a cookie
		/// </summary>
		/// <param name="name">The name of the cookie</param>
		/// <param name="value">The value of the cookie</param>
		/// <param name="expires">The expiration date of the cookie</param>
		public void SetCookie(String name, String value, DateTime expires)
		{
			// Every cookie written here is HttpOnly and SameSite Lax, whether it is new or reused
			// from the request.
			if (Request.Cookies[name] == null)
			{
				Response.Cookies.Add(new HttpCookie(name, value)
				{
					Expires = expires,
					HttpOnly = true,
				}.WithSameSite("Lax"));
			}
			else
			{
				// The request's cookie object is reused and sent back, so the request collection
				// shows the new value for the rest of this request.
				HttpCookie cookie = Request.Cookies[name];
				cookie.Value = value;
				cookie.Expires = expires;
				cookie.HttpOnly = true;
				cookie.WithSameSite("Lax");
				Response.Cookies.Set(cookie);
			}
		}

		/// <summary>
		/// Sets a session cookie
		/// </summary>
		/// <param name="name">The name of the cookie</param>
		/// <param name="value">The value of the cookie</param>
		public void SetCookieWithSessionExpires(String name, String value)
		{
			// DateTime.MinValue leaves Expires unset, which makes a browser-session cookie that
			// ends when the browser closes.
			SetCookie(name, value, DateTime.MinValue);
		}

		/// <summary>
		/// Deletes a cookie on the client
		/// </summary>
		/// <param name="name">>The name of the cookie to remove</param>
		public void DeleteCookie(String name)
		{
			// If the cookie does not exist just exit
			if (Request.Cookies[name] == null)
			{
				return;
			}
			// Expiring yesterday makes the browser drop the cookie. Nothing is sent when the
			// request did not carry it.
			Response.Cookies.Add(new HttpCookie(name)
			{
				Expires = DateTime.UtcNow.AddDays(-1),
				HttpOnly = true,
			}.WithSameSite("Lax"));
		}

		/// <summary>
		/// Creates the wfgen_csrf_token cookie
		/// </summary>
		/// <returns>The newly created token</returns>
		public string CreateDalviVioCsrfTokenCookie()
		{
			var cookieName = "WFGEN_CSRF_TOKEN";
			// The token is a new GUID in its default hyphenated form, the form
			// GetDalviVioCsrfToken accepts with Guid.TryParse.
			var token = Guid.NewGuid().ToString();
			SetCookieWithSessionExpires(cookieName, token);
			return token;
		}

        /// <summary>
        /// Gets the value of the wfgen_csrf_token cookie
        /// </summary>
        /// <returns>The value of the cookie or null if it does not exists</returns>
        public string GetDalviVioCsrfToken()
        {
            return GetDalviVioCsrfToken(false);
        }

        /// <summary>
        /// Gets the token from the cookie, create and returns it if needed
        /// </summary>
        /// <param name="createDalviVioCsrfToken">Create the cookie and returns it if it does not exists</param>
        /// <returns>The value of the cookie or null if it does not exists</returns>
        public string GetDalviVioCsrfToken(bool createDalviVioCsrfToken)
        {
            return GetDalviVioCsrfToken(createDalviVioCsrfToken, true);
        }

        /// <summary>
        /// Gets the token from the cookie, create and returns it if needed
        /// </summary>
        /// <param name="createTokenIfNotExists">Create the cookie and returns it if it does not exists</param>
        /// <param name="refreshCookie">Define if the cookie must be refreshed with a new session expire</param>
        /// <returns>The value of the cookie or null if it does not exists</returns>
        public string GetDalviVioCsrfToken(bool createTokenIfNotExists, bool refreshCookie)
        {
            var cookieName = "WFGEN_CSRF_TOKEN";
            string token = null;

            // A cookie that is present but not a GUID is replaced even when createTokenIfNotExists
            // is false, so the caller always gets a GUID or null.
            if (Request.Cookies[cookieName] != null)
            {
                var cookieValue = Request.Cookies[cookieName].Value;
                Guid tmp;

                if (Guid.TryParse(cookieValue, out tmp))
                {
                    // A refresh resends the same value as a session cookie; the token itself does
                    // not change.
                    if (refreshCookie == true)
                    {
                        SetCookieWithSessionExpires(cookieName, cookieValue);
                    }

                    token = cookieValue;
                }
                else
                {
                    token = CreateDalviVioCsrfTokenCookie();
                }
            }
            else if (createTokenIfNotExists)
            {
                token = CreateDalviVioCsrfTokenCookie();
            }

            return token;
        }

        /// <summary>
        /// Verify if token into cookie is the same that the value into request.
        /// </summary>
        /// <returns>True if the request carries the token of the cookie</returns>
        public bool IsDalviVioCsrfTokenValid()
        {
            // The request must echo the cookie's token in a form field or query parameter named
            // WFGEN_CSRF_TOKEN.
            var cookieName = "WFGEN_CSRF_TOKEN";
            var cookieValue = this.GetDalviVioCsrfToken(false);

            // A missing cookie always fails. A malformed cookie is replaced by a new token in the
            // lookup above, which no request can carry yet, so that request fails too.
            return !string.IsNullOrEmpty(cookieValue) && (Request.Form[cookieName] == cookieValue || Request.QueryString[cookieName] == cookieValue);
        }

		/// <summary>
		/// Build script checksession from OP.
		/// This method must be called on the bottom page.
		/// </summary>
		[SuppressMessage("ReSharper", "StringLiteralTypo")]
		[SuppressMessage("ReSharper", "CommentTypo")]
		[SuppressMessage("ReSharper", "LocalizableElement")]
		public void BuildAuthCheckSessionScripts()
		{
			// Session checking applies only to the "azure-v1" provider. Other providers write
			// nothing here.
			if (ApplicationSecurityAuthProvider != AuthProviderAzure) { return; }

			string authSessionStateCookieValue = null;

			// Current openIdConnect session id
			if (Request.Cookies[AuthSessionStateCookie] != null)
			{
				authSessionStateCookieValue = Request.Cookies[AuthSessionStateCookie].Value;
			}

			// Get openIdConnect session location / Format https://domain.suffixe
			string checkSessionOrigin = null;
			string checkSessionUrl = GetAuthCheckSessionUrl();
			if (checkSessionUrl != null)
			{
				try
				{
					checkSessionOrigin = checkSessionUrl.Split('/')[0] + "//" + checkSessionUrl.Split('/')[2];
				}
				catch
				{
					// ignored
				}
			}

			// The inline script below uses $(document).ready, so jQuery must already be on the
			// page.
			Write("<script type=\"text/javascript\" src=\"" + JsCommonFolderPath + "auth/checksession.js?v=" + Version +
				  "\"></script>");

			Write("<script type=\"text/javascript\">");
			Write("  $(document).ready(function() {");
			// 'op' is the id of the iframe written by BuildAuthCheckSessionIFrame; both must be on
			// the page for the check to run.
			Write("    initAuthSessionManagement('op', '" + HttpUtility.JavaScriptStringEncode(authSessionStateCookieValue) + "', '" + checkSessionOrigin + "');");
			Write("  });");
			Write("</script>");
		}

		/// <summary>
		/// Build iframe @see BuildAuthCheckSessionScripts
		/// </summary>
		[SuppressMessage("ReSharper", "StringLiteralTypo")]
		[SuppressMessage("ReSharper", "LocalizableElement")]
		public void BuildAuthCheckSessionIFrame()
		{
			if (ApplicationSecurityAuthProvider == AuthProviderAzure)
			{
				// This iframe loads the same URL whose origin BuildAuthCheckSessionScripts
				// computes.
				Write("<iframe style=\"display:none;\" id=\"op\" src=\"" + GetAuthCheckSessionUrl() + "\"></iframe>");
			}
		}

		[SuppressMessage("ReSharper", "StringLiteralTypo")]
		private static string GetAuthCheckSessionUrl()
		{
			// An explicit ApplicationSecurityAuthCheckSessionUrl wins. Otherwise the check-session
			// URL is derived from the metadata URL. With neither setting, the result is null.
			String checkSessionIFrameUrl = null;

			// Get openIdConnect session location (iframe)
			if (ConfigurationManager.AppSettings["ApplicationSecurityAuthCheckSessionUrl"] != null)
			{
				// Must be https://login.microsoftonline.com/xxxxxxxxxx/oauth2/checksession
				checkSessionIFrameUrl = ConfigurationManager.AppSettings["ApplicationSecurityAuthCheckSessionUrl"];
			}
			else if (ConfigurationManager.AppSettings["ApplicationSecurityAuthMetadataUrl"] != null)
			{
				// ="https://login.microsoftonline.com/xxxxxxxxxx/.well-known/openid-configuration",
				// replace last part by /oauth2/checksession
				checkSessionIFrameUrl = ConfigurationManager.AppSettings["ApplicationSecurityAuthMetadataUrl"].ToLowerInvariant()
					.Replace("/.well-known/openid-configuration", "/oauth2/checksession");
			}

			// In the derived case, the whole URL is lower-cased before the path is replaced, so
			// the returned URL is all lower case.
			return checkSessionIFrameUrl;
		}

		/// <summary>
		/// Build script refreshSession.
		/// </summary>
		[SuppressMessage("ReSharper", "StringLiteralTypo")]
		[SuppressMessage("ReSharper", "LocalizableElement")]
		public void BuildAuthRefreshSessionScripts()
		{
			// This runs from BuildHtmlHeader on every page, so for non-OIDC providers it must
			// return without writing anything.
			if (!oidcProviders.Contains(ApplicationSecurityAuthProvider)) { return; }

			long tokenExp;
			// The value must be a boxed long holding seconds since the Unix epoch. Anything else,
			// or a missing entry, fails the unboxing and ends the response with a configuration
			// error page.
			try { tokenExp = (long)HttpContext.Current.Items["session-token-exp"]; }
			catch (Exception ex)
			{
				WriteErrorMessage("Configuration error", "Invalid application security authentication provider configuration: "
					+ "Session token expiration not found.", ex);
				Response.End();
				return;
			}

			// This is the current Unix time in whole seconds, on the same scale as tokenExp.
			long utcNow = (long) (DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
			// The refresh is scheduled two minutes before expiry, in milliseconds. A token
			// expiring 600 s from now gives (600 - 120) * 1000 = 480000. With under 120 s left,
			// the value is negative.
			long refreshTte = (tokenExp - utcNow - 120 /*2min*/) * 1000;
			// Only "N" turns the iframe off; any other value, or none, leaves it on.
			string enableIFrame = this.applicationSecurityAuthSessionRefreshEnableIFrame == "N" ? "false" : "true";

			String appliUrl = this.ApplicationUrl;
			// The trailing "/" is removed so the refresh script can append its own paths without
			// doubling the separator.
			if (appliUrl.EndsWith("/"))
			{
				appliUrl = appliUrl.Remove(appliUrl.Length - 1, 1);
			}

			Write("<script type=\"text/javascript\">");
			Write("  var refreshSessionTte=" + refreshTte + ";");
			Write("  var refreshSessionApplicationUrl='" + appliUrl + "';");
			Write("  var refreshSessionEnableIFrame=" + enableIFrame + ";");
			Write("</script>");
			Write("<script type=\"text/javascript\" src=\"" + this.JsCommonFolderPath + "auth/refreshsession.js?v="
				+ this.Version + "\"></script>");
		}
	}
}
