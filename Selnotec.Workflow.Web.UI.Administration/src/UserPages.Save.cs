/*
 * Processes the posted user administration form, for administrators only: every form field is
 * read, then one of three paths runs, which are bulk deletion of the selected users, bulk
 * activation or deactivation of them, or a single-user action (delete, unblock, create or update).
 * All paths share one DirectoriesManager and one set of deletion rules built from it. Validation
 * failures and caught exceptions write an error message and return, while users that could not be
 * deleted or have their status changed are listed in a warning text instead. When processing
 * finishes, a self-submitting hidden form posts back to the same script, opening either the user
 * list or the user form, and carries the paging, sort, filter and warning values.
 */
using System;
using System.Collections;
using System.Data;

using Selnotec.Security;
using Selnotec.Workflow.Security;

using Selnotec.My.Data;
using Selnotec.My.Convertion;
using Selnotec.My.Security;
using Selnotec.My.Text;
using Selnotec.Workflow.Directories;
using Selnotec.Workflow.Web.UI;

namespace Selnotec.Workflow.Web.UI.Administration
{
	/// <summary>
	/// Handles pages relative to users accounts management.
	/// </summary>
	public partial class UserPages
	{
		/// <summary>
		/// Any exit after an error returns before the redirect form is written, so the browser
		/// stays on the error message; the HTML header is written only once the rights check has
		/// passed.
		/// </summary>
		public static void Save( PageController pageController )
		{
			// Checks that the session user has the administrator rights for to be able to continue.
			if ( !pageController.CurrentUserIdentity.IsAdministrator )
			{
				// Rejects the request before any header output or directory access, so
				// non-administrators never reach the directory code.
				pageController.WriteErrorMessage( pageController.GetLabel( "ErrorTitleSecurity" ), pageController.GetLabel( "ErrorDescriptionUnauthorizedAccess" ) );
				return;
			}
						
			// Comma-separated id lists built up during bulk operations; they are passed to
			// GetUsers to fetch the names shown in the warning text.
			string _idUsersWithChildren = null;
			string _idUsersWithNonActivableOrNonDeactivable = null;
			
			// Warning shown on the next page, posted back as DELETE_ERROR_MSG; it stays null when
			// every requested user was handled.
			string _deleteErrorMessageToDisplay = null;

			// Set only on update when the posted directory differs from the stored one; it
			// triggers removal of the user's relationships after the save.
			bool _directoryChanged = false;

			DataSet _users = null;

			// Gets the postedback values.

			int _idUser					= pageController.GetInt32HttpParameter( "ID_USER", -1 );
			// Numeric fields default to -1 when absent; for ID_USER, read just above, a negative
			// value marks a creation.
			int _idProfile				= pageController.GetInt32HttpParameter( "ID_PROFILE", -1 );
			int _idDirectory			= pageController.GetInt32HttpParameter( "ID_DIRECTORY", -1 );
			int _filterDirectory		= pageController.GetInt32HttpParameter( "FILTER_DIRECTORY", -1 );
			string _filterValue			= pageController.GetHttpParameter( "FILTER_VALUE" );
			int _filterProfile			= pageController.GetInt32HttpParameter( "FILTER_PROFILE", -1 );
			string _filterField			= pageController.GetHttpParameter( "FILTER_FIELD" );
			int _idCurrentUser			= pageController.GetInt32HttpParameter( "CURRENT_USER", -1 );
			int _idUserManager			= pageController.GetInt32HttpParameter( "ID_USER_MANAGER", -1 );
			int _idTimezone				= pageController.GetInt32HttpParameter( "ID_TIMEZONE", -1 );
			int _idTimezonePref			= pageController.GetInt32HttpParameter( "ID_TIMEZONE_PREF", -1 );
			// The default sort is the FullNamePattern label filled with the two column names, so
			// the list order follows the same name layout as the displayed names.
			string _sortBy				= pageController.GetHttpParameter( "SORTBY", pageController.GetLabel( "FullNameOrderPattern", (object) new string[] { "FIRSTNAME", "LASTNAME" } ) );
			string _order				= pageController.GetHttpParameter( "ORDER", "ASC" );
			string _username			= pageController.GetHttpParameter( "USERNAME" );
			string _lastname			= pageController.GetHttpParameter( "LASTNAME" );
			string _firstname			= pageController.GetHttpParameter( "FIRSTNAME" );
			string _personalTitle		= pageController.GetHttpParameter( "PERSONALTITLE" );
			// Defaults to an empty string when absent, so the later Length comparison always has a
			// value to measure.
			string _password			= pageController.GetHttpParameter( "PASSWORD", "" );
			string _email				= pageController.GetHttpParameter( "EMAIL" );
			string _active				= pageController.GetHttpParameter( "ACTIVE" );
			string _phone				= pageController.GetHttpParameter( "PHONE" );
			string _mobile				= pageController.GetHttpParameter( "MOBILE" );
			string _pager				= pageController.GetHttpParameter( "PAGER" );
			string _fax					= pageController.GetHttpParameter( "FAX" );
			string _office				= pageController.GetHttpParameter( "OFFICE" );
			string _department			= pageController.GetHttpParameter( "DEPARTMENT" );
			string _company				= pageController.GetHttpParameter( "COMPANY" );
			string _jobTitle			= pageController.GetHttpParameter( "JOBTITLE" );
			string _employeeType		= pageController.GetHttpParameter( "EMPLOYEETYPE" );
			string _initials			= pageController.GetHttpParameter( "INITIALS" );
			string _employeeNumber		= pageController.GetHttpParameter( "EMPLOYEENUMBER" );
			string _postalAddress		= pageController.GetHttpParameter( "POSTALADDRESS" );
			string _postalCode			= pageController.GetHttpParameter( "POSTALCODE" );
            string _stateArea = pageController.GetHttpParameter("STATE_AREA");
            string _city = pageController.GetHttpParameter("CITY");
            string _country = pageController.GetHttpParameter("COUNTRY");
			string _dn					= pageController.GetHttpParameter( "ADS_DN" );
			string _path				= pageController.GetHttpParameter( "ADS_PATH" );
			string _cn					= pageController.GetHttpParameter( "ADS_CN" );
			string _guil				= pageController.GetHttpParameter( "GUIL" );
			// Only the exact value "Y" counts as synchronized; any other or missing value is
			// stored as "N".
			bool _synchronized			= ( pageController.GetHttpParameter( "SYNCHRO" ) == "Y" );
			string _objectSID			= pageController.GetHttpParameter( "OBJECTSID" );
			string _language			= pageController.GetHttpParameter( "LANGUAGE" );
            // The language is passed to CheckLanguageRegionFormat unless it is empty or "DEF" in
            // any casing.
            if (!string.IsNullOrEmpty(_language) && _language.ToUpper() != "DEF")
            {
                pageController.CheckLanguageRegionFormat(_language);
            }

            string _language_pref = pageController.GetHttpParameter("LANGUAGE_PREF");
            if (!string.IsNullOrEmpty(_language_pref) && _language_pref.ToUpper() != "DEF")
            {
                pageController.CheckLanguageRegionFormat(_language_pref);
            }

			// Action flags default to "N", so a plain form post is treated as a create or an
			// update.
			string _deleteRequested		= pageController.GetHttpParameter( "DEL_REQUEST", "N" );
			string _unblockRequested	= pageController.GetHttpParameter( "UNBLOCK_REQUEST", "N" );
			string _extAttribute1		= pageController.GetHttpParameter( "EXT_ATT1" );
			string _extAttribute2		= pageController.GetHttpParameter( "EXT_ATT2" );
			string _extAttribute3		= pageController.GetHttpParameter( "EXT_ATT3" );
			string _extAttribute4		= pageController.GetHttpParameter( "EXT_ATT4" );
			string _extAttribute5		= pageController.GetHttpParameter( "EXT_ATT5" );
			// The bulk flags are tested in order below: if several were posted, multi-delete wins
			// over activate, which wins over deactivate.
			bool _multiDelRequested		= ( pageController.GetHttpParameter( "MULTI_DEL_REQUEST", "N" ) == "Y" );
			bool _multiActRequested		= ( pageController.GetHttpParameter( "MULTI_ACTIVATE_REQUEST", "N" ) == "Y" );
			bool _multiDeactRequested	= ( pageController.GetHttpParameter( "MULTI_DEACTIVATE_REQUEST", "N" ) == "Y" );

			// Selection ids arrive as one comma-separated string; non-numeric items are skipped by
			// the IsInt32 tests, e.g. "3,x,7" processes users 3 and 7 only.
			IEnumerator _selectionItems = pageController.GetHttpParameter( "SELECTION", "" ).Split( ',' ).GetEnumerator();
			bool _passwordSkip = Convert.ToBoolean( pageController.GetHttpParameter( "PASSWORD_SKIP", "Y" ) == "Y" );

			// A missing ID_USER falls back to -1, so any negative id means a new user is being
			// created.
			bool _isCreation				= ( _idUser < 0 );
			bool _isMultiDeleteRequest		= _multiDelRequested;
			bool _isMultiActivateRequest	= _multiActRequested;
			bool _isMultiDectivateRequest	= _multiDeactRequested;
			bool _isDeleteRequest			= ( _deleteRequested == "Y" );
			bool _isUnblockRequest			= ( _unblockRequested == "Y" );

			// One manager and one rules object serve every branch; the rules decide whether a user
			// may be deleted and, below, whether they may be deactivated.
			DirectoriesManager _directory = new DirectoriesManager( pageController.DatabaseProviderName, pageController.DatabaseConnectionString );
			WorkflowDirectoryDeletionRules _rules = new WorkflowDirectoryDeletionRules( _directory );

			// Writes the html header.
			pageController.BuildHtmlHeader( pageController.GetLabel( "UserPageTitle" ), true, false, false, "HTML 5", true );
						
			// Bulk delete attempts each numeric id and collects the ids that were refused, then
			// trims the trailing comma before building the warning.
			if ( _isMultiDeleteRequest )
			{
				try
				{
					while ( _selectionItems.MoveNext() )
					{
						if ( ConvertHelper.IsInt32( _selectionItems.Current ) )
						{
							int _itemId = Convert.ToInt32( _selectionItems.Current );

							// A deletion level of None means the user was kept; e.g. with
							// selection 3,7 and 7 refused, the list becomes "7," and then "7"
							// after trimming.
							if ( _directory.TryToDeleteUser( _itemId, _rules ) == DirectoryDeletionLevels.None )
								_idUsersWithChildren = _idUsersWithChildren + _itemId.ToString() + ",";
						}
					}

					if ( !string.IsNullOrEmpty( _idUsersWithChildren ) )
					{
						_idUsersWithChildren = _idUsersWithChildren.TrimEnd( ',' );
						// Names for all refused ids are fetched in one query and formatted one per
						// line after the WarningUndeletableUsers label.
						_users = _directory.GetUsers( _idUsersWithChildren );

						string _userFullNameToDislay = StringsHelper.Join( "\n", _users.Tables["USERS"].Rows, new string[] { "FIRSTNAME", "LASTNAME" }, pageController.GetLabel( "FullNamePattern" ) );

						_users.Dispose();
						
						_deleteErrorMessageToDisplay = pageController.GetLabel( "WarningUndeletableUsers" ) + "\n- " + _userFullNameToDislay;
					}
				}
				catch
				{
					// Any exception aborts the remaining bulk delete with a generic deletion
					// error; users deleted before the failure are not restored here.
					pageController.WriteErrorMessage( pageController.GetLabel( "ErrorTitleErrorDuringDeletion" ), pageController.GetLabel( "ErrorDescriptionErrorDuringDeletion" ) );
					return;
				}
			}
			else if ( _isMultiActivateRequest || _isMultiDectivateRequest )
			{
				try
				{
					// Keys are the ids whose state could not change; the Contains check keeps a
					// duplicated id in SELECTION from being counted twice.
					Hashtable ht = new Hashtable();
					while ( _selectionItems.MoveNext() )
					{

						if ( ConvertHelper.IsInt32( _selectionItems.Current ) )
						{
							int _itemId = Convert.ToInt32( _selectionItems.Current );
							// Each user is loaded, changed in its own DataSet and saved
							// individually, so one refusal does not stop the others.
							DataSet _userSet = _directory.GetUser( _itemId );
							if ( _userSet.Tables["USERS"].Rows.Count > 0 )
							{
								if ( _isMultiActivateRequest )
								{
									// Activation skips users that are already active, read-only or
									// archived; those are neither changed nor reported.
									if ( _userSet.Tables["USERS"].Rows[0]["ACTIVE"].ToString() != "Y" 
										&& _userSet.Tables["USERS"].Rows[0]["READONLY"].ToString() != "Y" 
										&& _userSet.Tables["USERS"].Rows[0]["ARCHIVE"].ToString() != "Y" )
									{
										// CanActivateUser gates each activation, and a refused id
										// goes into the table for the warning.
										if ( pageController.CanActivateUser( _itemId ) )
										{					
											_userSet.Tables["USERS"].Rows[0]["ACTIVE"] = "Y";
											_directory.UpdateUser( _userSet );
										}
										else
										{
											if ( !ht.Contains( _itemId ) )
											{
												ht.Add( _itemId, _itemId );
											}
										}
									}
								}
								else
								{
									// Deactivation touches only active users and reuses the
									// deletion rules: a user who may not be deleted may not be
									// deactivated either.
									if ( _userSet.Tables["USERS"].Rows[0]["ACTIVE"].ToString() == "Y" )
									{		
										if ( _rules.IsUserDeletionAllowed( _itemId ) )
										{
											_userSet.Tables["USERS"].Rows[0]["ACTIVE"] = "N";
											_directory.UpdateUser( _userSet );
										}
										else
										{
											if ( !ht.Contains( _itemId ) )
											{
												ht.Add( _itemId, _itemId );
											}
										}
									}
								}
							}

							// Disposed whether or not a row was found; ids with no matching row
							// are ignored without a warning.
							_userSet.Dispose();
						}
					}

					if ( ht.Count > 0 )
					{
						string _userFullNameToDislay;
						DataSet _u;
						// At most 15 names are shown: with 20 refused ids, the first 15 in
						// Hashtable enumeration order are fetched, the count in the message still
						// says 20, and "\n..." is appended.
						if ( ht.Count > 15 )
						{
							int _index = 0;
							foreach ( int _itemId in ht.Keys )
							{
								_idUsersWithNonActivableOrNonDeactivable = _idUsersWithNonActivableOrNonDeactivable + _itemId.ToString() + ",";
								_index++;
								if ( _index >= 15 ) break; 
							}
							_idUsersWithNonActivableOrNonDeactivable = _idUsersWithNonActivableOrNonDeactivable.TrimEnd( ',' );

							_u = _directory.GetUsers( _idUsersWithNonActivableOrNonDeactivable );
						}
						else
						{
							// With 15 or fewer refused ids, all keys are joined directly into the
							// id list.
							_u = _directory.GetUsers( StringsHelper.Join( ",", ht.Keys ) );
						}
						// Here the "- " bullet is part of the pattern, so every line gets it,
						// whereas the delete warnings prepend it once before the joined names.
						_userFullNameToDislay = StringsHelper.Join( 
                            "\n", _u.Tables["USERS"].Rows, new string[] { "FIRSTNAME", "LASTNAME" },"- " + pageController.GetLabel( "FullNamePattern" ));

						_u.Dispose();

						
						// The chosen label is used as a format string and receives the total
						// number of refused users, not the number of names listed.
						_deleteErrorMessageToDisplay = string.Format( _isMultiActivateRequest ? pageController.GetLabel( "WarningNonActivatedUsers" ) : pageController.GetLabel( "WarningNonDeactivatedUsers" ), ht.Count.ToString() )
							+ "\n"+ _userFullNameToDislay + ( ht.Count > 15 ? "\n..." : string.Empty );
					}
				}

				catch
				{
					// Users saved earlier in the loop keep their new state, because each one was
					// updated separately.
					pageController.WriteErrorMessage( pageController.GetLabel( "ErrorTitleErrorDuringUserStatusUpdate" ), pageController.GetLabel( "ErrorDescriptionErrorDuringUserStatusUpdate" ) );
					return;
				}
			}
			else
			{
				// The single-user path first checks whether the posted username exists; that
				// answer drives both the creation guard and the delete guard.
				bool _usernameAlreadyExists;
				
				// Check if username is already used.
				try
				{
					_usernameAlreadyExists = _directory.UserExists(_username);
				}
				catch
				{
					pageController.WriteErrorMessage( pageController.GetLabel( "ErrorTitleUnexpectedError" ), pageController.GetLabel( "ErrorDescriptionUnexpectedError" ) );
					return;
				}

				// Checks if the username is still used.

				if ( _isCreation && _usernameAlreadyExists )
				{
					// Creation is refused when the username is already present.
					pageController.WriteErrorMessage( pageController.GetLabel( "ErrorTitleNameStillUsed" ), pageController.GetLabel( "ErrorDescriptionUsernameStillUsed", "username" ) );
					return;
				}
				else if ( _isDeleteRequest && !_usernameAlreadyExists)
				{
					// A delete requires the posted username to still exist; otherwise nothing is
					// removed and the record-missing error is shown.
					pageController.WriteErrorMessage( pageController.GetLabel( "ErrorTitleRecordNotExist" ), pageController.GetLabel("ErrorDescriptionRecordNotExist") );
					return;
				}
				else
				{
					// Checks if username is already used in case of an update.

					if ( _isDeleteRequest == false && _isCreation == false )
					{
						// On update, IsUsernameAlreadyUsed receives the HTML-encoded name and the
						// user's id; a false result stops the save as a non-unique name.
						bool _usernameSame;

						try
						{
							_usernameSame = _directory.IsUsernameAlreadyUsed( pageController.Server.HtmlEncode(_username), _idUser );
						}
						catch
						{
							pageController.WriteErrorMessage( pageController.GetLabel( "ErrorTitleUnexpectedError" ), pageController.GetLabel( "ErrorDescriptionUnexpectedError" ) );
							return;
						}

						if ( !_usernameSame )
						{
							pageController.WriteErrorMessage( pageController.GetLabel( "ErrorTitleNotUniqueRecord" ), pageController.GetLabel( "ErrorDescriptionNotUniqueRecord" , "groupname" ) );
							return;
						}
					}
				}

				// Checks if the request must be removed, if not, creates a new _users record or modifies the selected user.

				if (_isDeleteRequest)
				{
					try
					{
						// Single delete reuses the same rules; a None level means the user was
						// kept, so the name is looked up and a warning is prepared instead of an
						// error, and the redirect still goes to the list.
						if ( _directory.TryToDeleteUser( _idUser, _rules ) == DirectoryDeletionLevels.None )
						{
							_users = _directory.GetUsers(_idUser.ToString());

							string _userFullNameToDislay = string.Format(pageController.GetLabel("FullNamePattern"),
								DataAccess.GetStringFieldValue(_users.Tables["USERS"].Rows[0], "FIRSTNAME"),
								DataAccess.GetStringFieldValue(_users.Tables["USERS"].Rows[0], "LASTNAME"));

							_users.Dispose();
							
							_deleteErrorMessageToDisplay = pageController.GetLabel("WarningUndeletableUsers") + "\n- " + _userFullNameToDislay;
						}
					}
					catch
					{
						pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"));
						return;
					}
				}
				else
				{
					// For a creation both rows are new; for an update they are the first rows of
					// the loaded user, and all assignments below go to them.
					DataRow _users_newRow, _users_profile_newRow;
					int count;

					// Resets the number of password attempts for the user having this id if it is asked.

					if ( _isUnblockRequest )
					{
						// Unblock only resets CONN_ATTEMPTS to 0 on the stored user; no posted
						// field is written, and the redirect reopens the user form.
						_users = _directory.GetUser( _idUser, new string[] {"*"}, true );
						_users_newRow = _users.Tables["USERS"].Rows[0];
						_users_newRow["CONN_ATTEMPTS"] = 0;
						_directory.UpdateUser( _users );

						_users.Dispose();
					}
					else
					{
						// In the case of the username containing a character which is forbidden

						if ( !string.IsNullOrEmpty( _username ) && _username.Contains( ":" ) )
						{
							pageController.WriteErrorMessage( pageController.GetLabel( "ErrorTitleUsernameInvalidCharacters" ), pageController.GetLabel( "ErrorDescriptionUsernameInvalidCharacters" ) );
							return;
						}

						// Gets the empty _users table and 'user' rows.
						// Inserts the values from the posted data through the new row-

						try
						{
							if ( _isCreation )
							{
								// GetEmptyUser supplies the table schemas; the new rows stay
								// detached until every field has been filled.
								_users = _directory.GetEmptyUser();
								_users_newRow = _users.Tables["USERS"].NewRow();
								_users_profile_newRow = _users.Tables["USERS_PROFILE"].NewRow();

								// A new user requested as active is created inactive when the
								// license is full: requester seats are checked first, then
								// ordinary user seats, and a negative limit skips that check.
								if (_active == "Y")
								{
									if (pageController.LicenseProperties.NbRequesters >= 0 && pageController.CountActiveRequesters() >= pageController.LicenseProperties.NbRequesters)
									{
										_active = "N";
									}

									if (_active == "Y" && pageController.LicenseProperties.NbUsers >= 0)
									{
										int _nbUsersTake;
										if (pageController.LicenseProperties.NbRequesters >= 0)
										{
											// When requesters are limited they are subtracted, so
											// ordinary seats count only non-requesters; e.g. 12
											// active users including 3 requesters take 9 seats,
											// which stays active under a limit of 10.
											_nbUsersTake = pageController.CountActiveUsers() - pageController.CountActiveRequesters();
										}
										else
										{
											_nbUsersTake = pageController.CountActiveUsers();
										}

										if (_nbUsersTake >= pageController.LicenseProperties.NbUsers)
										{
											_active = "N";
										}
									}
								}
							}
							else
							{
								// On update the stored user is loaded and its first USERS and
								// USERS_PROFILE rows are edited in place.
								_users = _directory.GetUser( _idUser, new string[] {"*"}, true );
								_users_newRow = _users.Tables["USERS"].Rows[0];
								_users_profile_newRow = _users.Tables["USERS_PROFILE"].Rows[0];
							
								// Reactivation is downgraded to inactive only when no
								// administrator limit applies and CanActivateUser refuses; with a
								// limit, the license check happens at save time instead.
								if ( _active == "Y" && DataAccess.GetStringFieldValue( _users_newRow, "ACTIVE" ) != "Y" )
								{
									if ( pageController.LicenseProperties.NbAdministrators < 0 && !pageController.CanActivateUser( _idUser ) )
									{
										_active = "N";
									}
								}
								else if( _active != "Y" && DataAccess.GetStringFieldValue( _users_newRow, "ACTIVE" ) == "Y" )
								{
									// Deactivation goes through the deletion rules: a user the
									// rules would not let be deleted cannot be made inactive, and
									// the save stops with an error.
									if ( !_rules.IsUserDeletionAllowed( _idUser ) )
									{
										pageController.WriteErrorMessage( pageController.GetLabel( "ErrorDescriptionUserIsRequiredAsAParticipant" ), pageController.GetLabel( "ErrorDescriptionUserIsRequiredAsAParticipant", "username" ) );
										return;
									}
								}
							}
						
							// SERVICE DATA

							if ( _isCreation )
							{
								// The new id comes from GetNewUserIdentifier and is copied to the
								// profile row, so both rows refer to the same user.
								_users_newRow["ID_USER"] = _directory.GetNewUserIdentifier();
								_users_newRow["DATE_CREATION"] = DateTime.UtcNow;
								_users_newRow["BUILTIN"] = "N";
								_users_newRow["READONLY"] = "N";
								_users_newRow["ARCHIVE"] = "N";
								
								_users_profile_newRow["ID_USER"] = _users_newRow["ID_USER"];
							}
						}
						catch
						{
							pageController.WriteErrorMessage( pageController.GetLabel( "ErrorTitleUnexpectedError" ), pageController.GetLabel( "ErrorDescriptionUnexpectedError" ) );
							_users.Dispose();
							return;
						}
						
						// If there is a change of directory
						if ( _isCreation )
						{
							_users_newRow["ID_DIRECTORY"] = _idDirectory;
						}
						else
						{
							// The stored directory, with null read as -1, is compared with the
							// posted one before it is overwritten.
							if ( DataAccess.GetInt32FieldValue( _users_newRow["ID_DIRECTORY"], -1 ) != _idDirectory )
							{
								_directoryChanged = true;
							}

							_users_newRow["ID_DIRECTORY"] = _idDirectory;
						}

                        // TIMEZONE DATA
                        _users_newRow["ID_TIMEZONE"] = _idTimezone;

						// PROPERTIES DATA

						_users_newRow["USERNAME"]		= _username;
						_users_newRow["LASTNAME"]		= _lastname;
						_users_newRow["FIRSTNAME"]		= _firstname;
						_users_newRow["PERSONALTITLE"]	= _personalTitle;
						_users_newRow["EMAIL"]			= _email;
						_users_newRow["ACTIVE"]			= _active;
						_users_newRow["PHONE"]			= _phone;
						_users_newRow["MOBILE"]			= _mobile;
						_users_newRow["PAGER"]			= _pager;
						_users_newRow["FAX"]			= _fax;
						_users_newRow["OFFICE"]			= _office;
						_users_newRow["DEPARTMENT"]		= _department;
						_users_newRow["COMPANY"]		= _company;
						_users_newRow["JOBTITLE"]		= _jobTitle;
						_users_newRow["EMPLOYEETYPE"]	= _employeeType;
						_users_newRow["INITIALS"]		= _initials;
						_users_newRow["EMPLOYEENUMBER"] = _employeeNumber;
						_users_newRow["POSTALADDRESS"]	= _postalAddress;
						_users_newRow["POSTALCODE"]		= _postalCode;
						_users_newRow["STATE"] = _stateArea;
						_users_newRow["CITY"]			= _city;
						_users_newRow["COUNTRY"]		= _country;
						_users_newRow["ADS_DN"]			= _dn;
						_users_newRow["ADS_PATH"]		= _path;
						_users_newRow["ADS_CN"]			= _cn;
						_users_newRow["SYNCHRO"]		= _synchronized ? "Y" : "N";
						_users_newRow["OBJECTSID"]		= _objectSID;
						// Only the exact value "Def" is stored as null, while the earlier
						// validation ignored "DEF" in any casing.
						_users_newRow["LANGUAGE"]		= _language == "Def" ? null : _language;
						_users_newRow["DATE_UPDATE"]	= DateTime.UtcNow;

						// EXTATT DATA

						_users_newRow["EXTATT_1"]		= _extAttribute1;
						_users_newRow["EXTATT_2"]		= _extAttribute2;
						_users_newRow["EXTATT_3"]		= _extAttribute3;
						_users_newRow["EXTATT_4"]		= _extAttribute4;
						_users_newRow["EXTATT_5"]		= _extAttribute5;

						// PASSWORD DATA
						count = pageController.ApplicationSecurityMinimumPasswordLength;
						// The password is written only when PASSWORD_SKIP is not "Y"; with a
						// minimum length of 8, a 5-character password aborts the save with the
						// minimum-characters error.
						if ( !_passwordSkip )
						{
							if ( _password.Length >= count )
							{
								// The password mode chooses the stored form: the two SHA-256 modes
								// store a fresh salt from CreateSalt32Bytes beside the hash of
								// salt plus password, and any other mode clears SALT and stores an
								// MD5 value.
								switch ( pageController.ApplicationSecurityPasswordManagementMode )
								{
										
									case "OWH" :

										string _salt = CryptographyHelper.CreateSalt32Bytes();
										_users_newRow["SALT"] = _salt;
										_users_newRow["PASSWORD"] = CryptographyHelper.EncryptSHA256( _salt + _password );
										break;

									case "OWH_FIPS" :
										
										string _saltFIPS = CryptographyHelper.CreateSalt32Bytes();
										_users_newRow["SALT"] = _saltFIPS;
										_users_newRow["PASSWORD"] = CryptographyHelper.EncryptSHA256FIPS( _saltFIPS + _password );
										break;

									default :
										
										_users_newRow["SALT"] = DBNull.Value;
										_users_newRow["PASSWORD"] = CryptographyHelper.MD5Encrypt( _password );
										break;

								}
								// Setting a password also clears the failed connection attempts.
								_users_newRow["CONN_ATTEMPTS"] = 0;
							}
							else
							{
								pageController.WriteErrorMessage( pageController.GetLabel( "UserPageErrorTitle" ), pageController.GetLabel( "UserPageResetPasswordErrorMinChars", count ) );
								return;
							}
						}

						// RELATION SHIP INFORMATION

						if ( _idUserManager > 0 )
						{
							// Only a positive id sets a manager; 0 or the -1 default clears the
							// column to DBNull.
							_users_newRow["ID_USER_MANAGER"] = _idUserManager;
						}
						else
						{
							_users_newRow["ID_USER_MANAGER"] = DBNull.Value;
						}

						_users_profile_newRow["ID_PROFILE"] = _idProfile;

						if ( _isCreation )
						{
							// New rows are attached only now, after every column is set.
							_users.Tables["USERS"].Rows.Add( _users_newRow );
							_users.Tables["USERS_PROFILE"].Rows.Add( _users_profile_newRow );
						}

						int _userId;
						// The id is read back from the row, so creation and update both continue
						// with the saved user's id.
						_idUser = DataAccess.GetInt32FieldValue( _users_newRow, "ID_USER", -1 );
						_userId = _idUser;

						// Updating...
						try
						{
							// A non-negative NbAdministrators means an administrator limit
							// applies, so the license-checked update is used; a false result stops
							// the save with a license error.
							if ( pageController.LicenseProperties.NbAdministrators >= 0 )
							{
								if ( !_directory.UpdateUserWithAdminLicenseCheck( _users, true, pageController.LicenseProperties.NbAdministrators ) )
								{
									pageController.WriteErrorMessage( pageController.GetLabel( "LicenseErrorTitle" ), pageController.GetLabel( "LicenseUsr005" ) );
									return;
								}
							}
							else
							{
								_directory.UpdateUser( _users );
							}
						
							//When the assigned directory changes, we need to delete al the data from other directories
							if ( _directoryChanged )
							{
								// Relationship cleanup runs only after the user row is saved,
								// using the id read back above.
								_directory.DeleteRelationShips( _userId );
							}
						}
						catch
						{
							pageController.WriteErrorMessage( pageController.GetLabel( "ErrorTitleUnexpectedError" ), pageController.GetLabel( "ErrorDescriptionUnexpectedError" ) );
							_users.Dispose();
							return;
						}

						//update preferences
						UserIdentity.PreferencesCollection _preferences = new UserIdentity.PreferencesCollection( _directory.InnerDataAccess, _userId );
						_preferences[ "ID_TIMEZONE_PREF" ] = Convert.ToString( _idTimezonePref );
						_preferences[ "LANGUAGE_PREF" ] = _language_pref == "Def" ? null : _language_pref;

						_users.Dispose();
					}
				}
			}
			
			// Redirect the page which has been requested.
			pageController.Write( "<body>" );
			// Reached only when nothing returned early; this hidden form posts back to the same
			// script and is submitted by the script below.
			pageController.Write( "<form style=\"margin:0px;\" method=\"post\" id=\"FORM_REDIR\" action=\"" + pageController.ScriptPath + "\">", false );

			// Deletes and bulk actions return to the user list with no ID_USER; create, update and
			// unblock reopen the user form for the saved id.
			pageController.RegisterHiddenField( "QUERY", ( _isDeleteRequest || _isMultiDeleteRequest || _isMultiActivateRequest || _isMultiDectivateRequest ) ? "USER_LIST" : "USER_FORM" );
			pageController.RegisterHiddenField( "ID_USER", ( _isDeleteRequest || _isMultiDeleteRequest || _isMultiActivateRequest || _isMultiDectivateRequest) ? string.Empty : _idUser.ToString() );
			// Paging, sort and filter values are carried over so the list reopens in the same
			// state.
			pageController.RegisterHiddenField( "ABSOLUTE_PAGE", pageController.GetHttpParameter( "ABSOLUTE_PAGE" ) );
			pageController.RegisterHiddenField( "SORTBY", pageController.GetHttpParameter( "SORTBY" ) );
			pageController.RegisterHiddenField( "ORDER", pageController.GetHttpParameter( "ORDER" ) );
			pageController.RegisterHiddenField( "FILTER_FIELD", _filterField );
			pageController.RegisterHiddenField( "FILTER_PROFILE", _filterProfile );
			pageController.RegisterHiddenField( "FILTER_DATATYPE", pageController.GetHttpParameter( "FILTER_DATATYPE" ) );
			pageController.RegisterHiddenField( "FILTER_DIRECTORY", _filterDirectory );
			pageController.RegisterHiddenField( "FILTER_VALUE", _filterValue );
			pageController.RegisterHiddenField( "FILTER_ACTIVE", pageController.GetHttpParameter( "FILTER_ACTIVE" ) );
			pageController.RegisterHiddenField( "FILTER_ARCHIVE", pageController.GetHttpParameter( "FILTER_ARCHIVE" ) );
			// Null when nothing was refused; otherwise it holds the warning lines built above.
			pageController.RegisterHiddenField( "DELETE_ERROR_MSG", _deleteErrorMessageToDisplay );

			pageController.Write( "</form>" );

			pageController.Write( "<script type=\"text/javascript\">" );
			// Submits the form as soon as the page loads, so this response acts as a redirect by
			// POST.
			pageController.Write( "  document.getElementById('FORM_REDIR').submit();" );
			pageController.Write( "</script>" );
			
			pageController.Write( "</body>" );
			pageController.Write( "</html>" );
		}
	}
}
