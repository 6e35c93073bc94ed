/*
 * Builds the signed-in user from one USERS row, found either by name, with a configured domain
 * prefix removed first, or by ID_USER. Load copies the columns, then lets the LANGUAGE_PREF and
 * ID_TIMEZONE_PREF preferences override LANGUAGE and ID_TIMEZONE, and runs two more queries: one
 * against USERS_PROFILE for the administrator flag and one against DIRECTORY for self-activation.
 * Preferences is created lazily from the current UserId and reads and writes USERS_PREFS on every
 * access. TryActivate re-reads only the status columns. When no row matches, the defaults stay:
 * UserId -1 and IsIdentified false.
 */
using System;
using System.Collections;
using System.Data;
using Selnotec.My.Data;

namespace Selnotec.Security
{
	/// <summary>
	/// The signed-in user as the USERS table holds it. An unknown name or id leaves the identity
	/// unidentified (UserId -1) instead of throwing.
	/// </summary>
	public class UserIdentity
	{
		#region Constants

		/// <summary>
		/// USERS_PROFILE.ID_PROFILE of the administrator profile.
		/// </summary>
		private const int AdministratorProfileId = 1;

		#endregion

		#region Class variables

		private PreferencesCollection preferences;
		/// <summary>
		/// The raw USERS.LANGUAGE value, kept so that clearing the language preference can fall
		/// back to it without querying USERS again.
		/// </summary>
		private string languageColumn;

		#endregion

		#region Constructors

		public UserIdentity(string fullUsername, string providerName, string connectionString, IEnumerator removeDomainPrefix)
			: this(fullUsername, new DataAccess(providerName, connectionString), removeDomainPrefix)
		{
		}

		public UserIdentity(string fullUsername, DataAccess dataAccess, IEnumerator removeDomainPrefix)
		{
			InnerDataAccess = dataAccess;
			Username = GetPaddedUsername(fullUsername, removeDomainPrefix);
			// Username is set before Load so that a NULL USERNAME column keeps the padded name.
			// The name is matched upper-cased against UPPER(USERNAME), which makes the lookup
			// case-insensitive.
			Load("UPPER(USERNAME)=@USERNAME", new Hashtable { { "@USERNAME", Username.ToUpper() } });
		}

		public UserIdentity(int userId, string providerName, string connectionString)
			: this(userId, new DataAccess(providerName, connectionString))
		{
		}

		public UserIdentity(int userId, DataAccess dataAccess)
		{
			InnerDataAccess = dataAccess;
			// With this constructor Username stays null unless a row is found, because Load's
			// USERNAME fallback is the current, unset Username.
			Load("ID_USER=@ID_USER", new Hashtable { { "@ID_USER", userId } });
		}

		#endregion

		#region Properties

		protected DataAccess InnerDataAccess { get; private set; }

		/// <summary>
		/// The -1 and MinValue defaults remain when Load finds no row, and also when a found row
		/// holds NULL in that column.
		/// </summary>
		public int UserId { get; private set; } = -1;
		public bool IsIdentified { get; private set; }
		public bool IsAdministrator { get; protected set; }
		public int DirectoryId { get; private set; } = -1;
		public string Username { get; private set; }
		public string Firstname { get; private set; }
		public string Lastname { get; private set; }
		public string Email { get; private set; }
		public bool Active { get; private set; }
		public bool Archived { get; private set; }
		public bool Synchronized { get; private set; }
		public bool SelfActivation { get; private set; }
		public DateTime ActivationDate { get; private set; } = DateTime.MinValue;
		public DateTime LastVisitDate { get; private set; } = DateTime.MinValue;
		public int ManagerUserId { get; private set; } = -1;

		/// <summary>
		/// The user's LANGUAGE_PREF preference when set, else the USERS.LANGUAGE culture name
		/// (e.g. "fr-CA").
		/// </summary>
		public string Language { get; private set; }

		/// <summary>
		/// The neutral part of Language, lower case ("fr"); "en" when no language is stored.
		/// </summary>
		public string LanguageCode
			=> string.IsNullOrEmpty(Language) ? "en" : Language.Split('-')[0].ToLowerInvariant();

		/// <summary>
		/// The region part of Language ("CA"), or the upper-case language code when the culture
		/// has no region.
		/// </summary>
		public string DefaultCountryCode
		{
			get
			{
				// Examples: "fr-CA" splits into ["fr","CA"] and gives "CA"; "zh-Hant-TW" gives the
				// last part, "TW"; "fr" gives "FR". A null Language splits into [""], so it falls
				// to LanguageCode and gives "EN".
				string[] parts = (Language ?? string.Empty).Split('-');
				return parts.Length > 1 ? parts[parts.Length - 1].ToUpperInvariant() : LanguageCode.ToUpperInvariant();
			}
		}

		/// <summary>
		/// Reads as Language; setting it stores the LANGUAGE_PREF preference.
		/// </summary>
		public string PreferredLanguage
		{
			get { return Language; }
			set
			{
				// The value is written to USERS_PREFS at once. A null value is stored as SQL NULL
				// rather than removing the row; an empty value makes Language fall back to the
				// column.
				Preferences["LANGUAGE_PREF"] = value;
				Language = !string.IsNullOrEmpty(value) ? value : languageColumn;
			}
		}

		/// <summary>
		/// The ID_TIMEZONE_PREF preference when set and not 0, else USERS.ID_TIMEZONE.
		/// </summary>
		public int TimeZoneId { get; private set; }

		public string PhoneNumber { get; private set; }
		public string MobilePhoneNumber { get; private set; }
		public string Pager { get; private set; }
		public string Fax { get; private set; }
		public string Office { get; private set; }
		public string Department { get; private set; }
		public string Company { get; private set; }
		public string JobTitle { get; private set; }
		public string Initials { get; private set; }
		public string PersonalTitle { get; private set; }
		public string EmployeeNumber { get; private set; }
		public string EmployeeType { get; private set; }
		public string PostalAddress { get; private set; }
		public string PostalCode { get; private set; }
		public string City { get; private set; }
		public string State { get; private set; }
		public string Country { get; private set; }
		public string AdsPath { get; private set; }
		public string AdsCn { get; private set; }
		public string AdsDn { get; private set; }
		public string ObjectSid { get; private set; }

		/// <summary>
		/// EXTATT_1 to EXTATT_5.
		/// </summary>
		public string[] ExtendedAttributes { get; private set; } = new string[5];

		public PreferencesCollection Preferences
		{
			get
			{
				// The collection is bound to the UserId current at first access and is never
				// rebuilt. Load must therefore set UserId before it first reads a preference.
				if (preferences == null)
				{
					preferences = new PreferencesCollection(InnerDataAccess, UserId);
				}

				return preferences;
			}
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Removes the domain part of "DOMAIN\user" when the domain is one of the configured
		/// prefixes, or any domain when the list holds "_all".
		/// </summary>
		public static string GetPaddedUsername(string fullUsername, IEnumerator removeDomainPrefix)
		{
			string username = fullUsername ?? string.Empty;
			int separator = username.IndexOf('\\');

			// Without a backslash, or without a prefix list, the name is returned unchanged; a
			// null name becomes "". Only the first backslash separates the domain from the user.
			if (separator < 0 || removeDomainPrefix == null)
			{
				return username;
			}

			string domain = username.Substring(0, separator);
			// The enumerator passed in may be shared and already used by an earlier call, so it is
			// rewound before each scan.
			removeDomainPrefix.Reset();

			while (removeDomainPrefix.MoveNext())
			{
				string prefix = Convert.ToString(removeDomainPrefix.Current).Trim();

				// Example: with prefixes "corp, other", "CORP\jdoe" gives "jdoe", since entries
				// are trimmed and compared ignoring case. Empty entries, such as the one an empty
				// setting splits into, match nothing. "_all" matches any domain but is compared
				// exactly as written.
				if (prefix == "_all" || (prefix.Length > 0 && string.Equals(prefix, domain, StringComparison.OrdinalIgnoreCase)))
				{
					return username.Substring(separator + 1);
				}
			}

			return username;
		}

		/// <summary>
		/// Reads the account status again from USERS, since it may have changed since this
		/// identity was built. Returns whether the account is now active.
		/// </summary>
		public bool TryActivate()
		{
			if (!IsIdentified)
			{
				return false;
			}

			// Only ACTIVE, ARCHIVE and DATE_ACTIVATION are refreshed; every other property keeps
			// the value read at construction.
			Hashtable parameters = new Hashtable { { "@ID_USER", UserId } };
			DataSet user = InnerDataAccess.ExecuteQuery("SELECT ACTIVE, ARCHIVE, DATE_ACTIVATION FROM USERS WHERE ID_USER=@ID_USER", parameters, "USERS");

			if (user.Tables["USERS"].Rows.Count == 0)
			{
				// If the row has gone, the previous status values are left as they were and the
				// result is false.
				return false;
			}

			DataRow row = user.Tables["USERS"].Rows[0];
			Active = DataAccess.GetStringFieldValue(row, "ACTIVE", "N") == "Y";
			Archived = DataAccess.GetStringFieldValue(row, "ARCHIVE", "N") == "Y";
			ActivationDate = DataAccess.GetDateTimeFieldValue(row, "DATE_ACTIVATION", DateTime.MinValue);

			return Active && !Archived;
		}

		#endregion

		#region Private methods

		private void Load(string condition, Hashtable parameters)
		{
			// The condition is always one of the two fixed strings from the constructors, and the
			// values travel as parameters. If several rows match, only the first is used.
			DataSet user = InnerDataAccess.ExecuteQuery("SELECT * FROM USERS WHERE " + condition, parameters, "USERS");

			if (user.Tables["USERS"].Rows.Count == 0)
			{
				return;
			}

			DataRow row = user.Tables["USERS"].Rows[0];

			UserId = DataAccess.GetInt32FieldValue(row, "ID_USER", -1);
			// IsIdentified is true for any found row, even when ID_USER reads as NULL and UserId
			// stays -1.
			IsIdentified = true;
			DirectoryId = DataAccess.GetInt32FieldValue(row, "ID_DIRECTORY", -1);
			Username = DataAccess.GetStringFieldValue(row, "USERNAME", Username);
			Firstname = DataAccess.GetStringFieldValue(row, "FIRSTNAME");
			Lastname = DataAccess.GetStringFieldValue(row, "LASTNAME");
			Email = DataAccess.GetStringFieldValue(row, "EMAIL");
			// Only the exact value "Y" counts as true; "N", NULL or any other text gives false.
			Active = DataAccess.GetStringFieldValue(row, "ACTIVE", "N") == "Y";
			Archived = DataAccess.GetStringFieldValue(row, "ARCHIVE", "N") == "Y";
			Synchronized = DataAccess.GetStringFieldValue(row, "SYNCHRO", "N") == "Y";
			ActivationDate = DataAccess.GetDateTimeFieldValue(row, "DATE_ACTIVATION", DateTime.MinValue);
			LastVisitDate = DataAccess.GetDateTimeFieldValue(row, "DATE_LAST_VISIT", DateTime.MinValue);
			ManagerUserId = DataAccess.GetInt32FieldValue(row, "ID_USER_MANAGER", -1);
			PhoneNumber = DataAccess.GetStringFieldValue(row, "PHONE");
			MobilePhoneNumber = DataAccess.GetStringFieldValue(row, "MOBILE");
			Pager = DataAccess.GetStringFieldValue(row, "PAGER");
			Fax = DataAccess.GetStringFieldValue(row, "FAX");
			Office = DataAccess.GetStringFieldValue(row, "OFFICE");
			Department = DataAccess.GetStringFieldValue(row, "DEPARTMENT");
			Company = DataAccess.GetStringFieldValue(row, "COMPANY");
			JobTitle = DataAccess.GetStringFieldValue(row, "JOBTITLE");
			Initials = DataAccess.GetStringFieldValue(row, "INITIALS");
			PersonalTitle = DataAccess.GetStringFieldValue(row, "PERSONALTITLE");
			EmployeeNumber = DataAccess.GetStringFieldValue(row, "EMPLOYEENUMBER");
			EmployeeType = DataAccess.GetStringFieldValue(row, "EMPLOYEETYPE");
			PostalAddress = DataAccess.GetStringFieldValue(row, "POSTALADDRESS");
			PostalCode = DataAccess.GetStringFieldValue(row, "POSTALCODE");
			City = DataAccess.GetStringFieldValue(row, "CITY");
			State = DataAccess.GetStringFieldValue(row, "STATE");
			Country = DataAccess.GetStringFieldValue(row, "COUNTRY");
			AdsPath = DataAccess.GetStringFieldValue(row, "ADS_PATH");
			AdsCn = DataAccess.GetStringFieldValue(row, "ADS_CN");
			AdsDn = DataAccess.GetStringFieldValue(row, "ADS_DN");
			ObjectSid = DataAccess.GetStringFieldValue(row, "OBJECTSID");

			// Fills the five slots in order: slot 0 from EXTATT_1 through slot 4 from EXTATT_5.
			for (int i = 0; i < ExtendedAttributes.Length; i++)
			{
				ExtendedAttributes[i] = DataAccess.GetStringFieldValue(row, "EXTATT_" + (i + 1));
			}

			// Preferences win over the columns of the same meaning.
			languageColumn = DataAccess.GetStringFieldValue(row, "LANGUAGE");
			// This is the first Preferences access, so it binds the collection to the UserId set
			// above and costs one query.
			string languagePreference = Preferences["LANGUAGE_PREF"];
			Language = !string.IsNullOrEmpty(languagePreference) ? languagePreference : languageColumn;

			// A missing preference, or one that converts to 0, falls back to ID_TIMEZONE, so 0 can
			// never be stored as a preferred zone.
			int timeZonePreference = DataAccess.GetInt32FieldValue((object)Preferences["ID_TIMEZONE_PREF"], 0);
			TimeZoneId = timeZonePreference != 0 ? timeZonePreference : DataAccess.GetInt32FieldValue(row, "ID_TIMEZONE", 0);

			Hashtable userParameters = new Hashtable { { "@ID_USER", UserId }, { "@ID_PROFILE", AdministratorProfileId } };
			// Administrator means at least one USERS_PROFILE row links this user to profile 1; a
			// count of 0, or no value at all, gives false.
			IsAdministrator = DataAccess.GetInt32FieldValue(InnerDataAccess.ExecuteScalar(
				"SELECT COUNT(*) FROM USERS_PROFILE WHERE ID_USER=@ID_USER AND ID_PROFILE=@ID_PROFILE", userParameters), 0) > 0;

			Hashtable directoryParameters = new Hashtable { { "@ID_DIRECTORY", DirectoryId } };
			// When DirectoryId is -1 or the directory has no value, the "N" default makes
			// SelfActivation false.
			SelfActivation = DataAccess.GetStringFieldValue(InnerDataAccess.ExecuteScalar(
				"SELECT NEW_USER_SELFACTIVATION FROM DIRECTORY WHERE ID_DIRECTORY=@ID_DIRECTORY", directoryParameters), "N") == "Y";
		}

		#endregion

		#region Nested classes

		/// <summary>
		/// The USERS_PREFS rows (NAME, VALUE) of one user, read and written straight through to
		/// the table. A missing name reads as null.
		/// </summary>
		public class PreferencesCollection
		{
			/// <summary>
			/// Nothing is cached: every indexer read, Contains, Add, Update and Remove is its own
			/// statement against USERS_PREFS.
			/// </summary>
			private readonly DataAccess dataAccess;
			private readonly int userId;

			public PreferencesCollection(DataAccess dataAccess, int userId)
			{
				this.dataAccess = dataAccess;
				this.userId = userId;
			}

			/// <summary>
			/// Setting a name that has no row yet adds it.
			/// </summary>
			public string this[string name]
			{
				get
				{
					return DataAccess.GetStringFieldValue(dataAccess.ExecuteScalar(
						"SELECT VALUE FROM USERS_PREFS WHERE ID_USER=@ID_USER AND NAME=@NAME", GetParameters(name, null)), null);
				}
				set
				{
					// Setting a value costs two round trips, a COUNT followed by an UPDATE or an
					// INSERT. Both go through the same parameter set, so they address the same
					// (ID_USER, NAME) pair.
					if (Contains(name))
					{
						Update(name, value);
					}
					else
					{
						Add(name, value);
					}
				}
			}

			public bool Contains(string name)
			{
				return DataAccess.GetInt32FieldValue(dataAccess.ExecuteScalar(
					"SELECT COUNT(*) FROM USERS_PREFS WHERE ID_USER=@ID_USER AND NAME=@NAME", GetParameters(name, null)), 0) > 0;
			}

			public void Add(string name, string value)
			{
				dataAccess.ExecuteNonQuery("INSERT INTO USERS_PREFS (ID_USER, NAME, VALUE) VALUES (@ID_USER, @NAME, @VALUE)", GetParameters(name, value));
			}

			public void Update(string name, string value)
			{
				dataAccess.ExecuteNonQuery("UPDATE USERS_PREFS SET VALUE=@VALUE WHERE ID_USER=@ID_USER AND NAME=@NAME", GetParameters(name, value));
			}

			public void Remove(string name)
			{
				dataAccess.ExecuteNonQuery("DELETE FROM USERS_PREFS WHERE ID_USER=@ID_USER AND NAME=@NAME", GetParameters(name, null));
			}

			private Hashtable GetParameters(string name, string value)
			{
				// A null value becomes DBNull so that the database receives SQL NULL. Read-only
				// statements also pass @VALUE; it is harmless when the SQL does not use it.
				return new Hashtable
				{
					{ "@ID_USER", userId },
					{ "@NAME", name },
					{ "@VALUE", value != null ? (object)value : DBNull.Value }
				};
			}
		}

		#endregion
	}
}
