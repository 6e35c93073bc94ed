-- The rows the product expects before first use: lookup codes the code compares with, the id counters,
-- one directory with the administrator profile and user (its password is set through the sign-in code),
-- and the built-in workflow applications of Selnotec.Workflow.Applications.

INSERT INTO WFDATATYPE (ID_DATATYPE, DESCRIPTION_EN, DESCRIPTION_FR, DISP_ORDER) VALUES
	('TEXT', 'Text', 'Texte', 1), ('NUMERIC', 'Numeric', 'Numérique', 2), ('DATETIME', 'Date/Time', 'Date/Heure', 3), ('FILE', 'File', 'Fichier', 4);

INSERT INTO WFDURATION_UNIT (ID_DURATION_UNIT, DESCRIPTION, DESCRIPTION_EN, DESCRIPTION_FR, DISP_ORDER) VALUES
	('second', 'Seconds', 'Seconds', 'Secondes', 1), ('minute', 'Minutes', 'Minutes', 'Minutes', 2), ('hour', 'Hours', 'Hours', 'Heures', 3),
	('day', 'Days', 'Days', 'Jours', 4), ('week', 'Weeks', 'Weeks', 'Semaines', 5), ('month', 'Months', 'Months', 'Mois', 6), ('year', 'Years', 'Years', 'Années', 7);

INSERT INTO WFNOTIFY_TYPE (ID_NOTIFY_TYPE, DESCRIPTION_EN, DESCRIPTION_FR, DISP_ORDER) VALUES
	('prior_overdue', 'Before the action is overdue', 'Avant le retard de l''action', 1), ('overdue', 'Action overdue', 'Action en retard', 2);

INSERT INTO WFACTIVITY_TYPE (ID_ACTIVITY_TYPE, DESCRIPTION_EN, DESCRIPTION_FR, DISP_ORDER) VALUES
	('MANUAL', 'Manual', 'Manuelle', 1), ('APPLICATION', 'Application', 'Application', 2), ('SUBFLOW', 'Subprocess', 'Sous-procédé', 3), ('ROUTE', 'Route', 'Routage', 4);

INSERT INTO WFACTIVITY_ASSIGN_TYPE (ID_ASSIGN_TYPE, DESCRIPTION_EN, DESCRIPTION_FR, DISP_ORDER) VALUES
	('PULL', 'Pull by a participant', 'Prise en charge par un participant', 1),
	('PUSH_AUTO_HUMAN', 'Automatic to the person', 'Automatique à la personne', 2),
	('PUSH_AUTO_INITIATOR', 'Automatic to the connected user', 'Automatique à l''utilisateur connecté', 3),
	('PUSH_AUTO_SYSTEM', 'Automatic to the system', 'Automatique au système', 4),
	('PUSH_MANUAL_BYCOORD', 'Manual by the coordinator', 'Manuelle par le coordonnateur', 5),
	('PUSH_MANUAL_BYINITIATOR', 'Manual by the requester', 'Manuelle par le demandeur', 6),
	('PUSH_MANUAL_BYACTION_ASSIGNEE', 'Manual by the assignee of an action', 'Manuelle par l''assigné d''une action', 7),
	('PUSH_AUTO_REQUESTER', 'Automatic to the requester', 'Automatique au demandeur', 8),
	('PUSH_AUTO_REQUESTER_MANAGER', 'Automatic to the requester''s manager', 'Automatique au gestionnaire du demandeur', 9),
	('PUSH_AUTO_INITIATOR_MANAGER', 'Automatic to the connected user''s manager', 'Automatique au gestionnaire de l''utilisateur connecté', 10),
	('SAME_AS', 'Same as another action', 'Comme une autre action', 11),
	('SAME_AS_MANAGER', 'Manager of the assignee of another action', 'Gestionnaire de l''assigné d''une autre action', 12);

INSERT INTO WFAPPLICATION_TYPE (ID_APP_TYPE, DESCRIPTION_EN, DESCRIPTION_FR, DISP_ORDER) VALUES
	('WEBAPP', 'Web application', 'Application web', 1), ('WEBPROC', 'Web procedure', 'Procédure web', 2),
	('WEBPROCASYNC', 'Asynchronous web procedure', 'Procédure web asynchrone', 3), ('WEBSERVICE', 'Web service', 'Service web', 4),
	('WCFSERVICE', 'WCF service', 'Service WCF', 5), ('ASSEMBLY', '.NET assembly', 'Assemblage .NET', 6), ('INWEBHOOK', 'Incoming webhook', 'Webhook entrant', 7);

INSERT INTO WFPARTICIPANT_TYPE (ID_PARTICIPANT_TYPE, DESCRIPTION_EN, DESCRIPTION_FR, DISP_ORDER) VALUES
	('HUMAN', 'Person', 'Personne', 1), ('ROLE', 'Role', 'Rôle', 2), ('SYSTEM', 'System', 'Système', 3);

INSERT INTO WFPARTICIPANT_ROLE (ID_PARTICIPANT_ROLE, DESCRIPTION_EN, DESCRIPTION_FR, DISP_ORDER) VALUES
	('REQUESTER', 'Requester', 'Demandeur', 1), ('ACTOR', 'Actor', 'Acteur', 2), ('SUPERVISOR', 'Supervisor', 'Superviseur', 3);

INSERT INTO WFPROCESS_STATUS (ID_PROCESS_STATUS, DESCRIPTION_EN, DESCRIPTION_FR, DISP_ORDER) VALUES
	('DEV', 'In development', 'En développement', 1), ('TEST', 'In test', 'En test', 2), ('ACTIVE', 'Active', 'Actif', 3), ('ARCHIVE', 'Archived', 'Archivé', 4);

INSERT INTO WFSUBSTATE (ID_STATE, ID_SUBSTATE, DESCRIPTION_EN, DESCRIPTION_FR, DISPLAY_ORDER) VALUES
	('open', 'not_running.not_started', 'Not started', 'Non démarré', 1), ('open', 'running', 'Running', 'En cours', 2),
	('closed', 'completed', 'Completed', 'Terminé', 3), ('closed', 'aborted', 'Aborted', 'Annulé', 4);

INSERT INTO WFCOUNTER (ID_COUNTER, COUNTER_VALUE) VALUES
	('WFPROCESS.ID_PROCESS', 0), ('WFDATASET.ID_DATASET', 0), ('WFPROCESS_INST.ID_PROCESS_INST', 0);

INSERT INTO DIRECTORY (ID_DIRECTORY, DIRNAME, DESCRIPTION, TYPE, DEFAULTDIR, DISP_ORDER, AUTH, BUILTIN, READONLY) VALUES
	(1, 'SELNOTEC', 'Default directory', 'NONE', 'Y', 1, 'Y', 'Y', 'N');

INSERT INTO PROFILE (ID_PROFILE, DESCRIPTION) VALUES (1, 'Administrator'), (2, 'User');

INSERT INTO USERS (ID_USER, USERNAME, FIRSTNAME, LASTNAME, EMAIL, ACTIVE, ARCHIVE, BUILTIN, ID_DIRECTORY, LANGUAGE, DATE_CREATION, DATE_UPDATE) VALUES
	(1, 'admin', 'Administrator', 'Selnotec', 'admin@localhost', 'Y', 'N', 'Y', 1, 'en', UTC_TIMESTAMP(), UTC_TIMESTAMP());
INSERT INTO USERS_PROFILE (ID_USER, ID_PROFILE) VALUES (1, 1);

INSERT INTO WFAPPLICATION (ID_APPLICATION, NAME, DESCRIPTION, ID_APP_TYPE, ASSEMBLY, CLASS, WEBMETHOD, DISP_ORDER, ACTIVE) VALUES
	(1, 'XMLTODATABASE', 'Runs the SQL commands of a transaction filled from an XML file', 'ASSEMBLY', 'Selnotec.Workflow.Applications', 'Selnotec.Workflow.Applications.XmlToDatabase.XmlToDatabaseService', 'Export', 1, 'Y'),
	(2, 'XMLTRANS', 'Applies an XSLT file to an XML file', 'ASSEMBLY', 'Selnotec.Workflow.Applications', 'Selnotec.Workflow.Applications.XmlTrans.XmlTransService', 'Convert', 2, 'Y'),
	(3, 'MERGEFORM', 'Merges form data and form archives', 'ASSEMBLY', 'Selnotec.Workflow.Applications', 'Selnotec.Workflow.Applications.MergeForm.MergeForm', 'Merge', 3, 'Y'),
	(4, 'GETUSERSFROMDIR', 'Gets users from the directory', 'ASSEMBLY', 'Selnotec.Workflow.Applications', 'Selnotec.Workflow.Applications.GetUsersFromDir.GetUsersFromDirService', 'GetUsers', 4, 'Y'),
	(5, 'EXECSQL', 'Runs SQL on a named connection', 'ASSEMBLY', 'Selnotec.Workflow.Applications', 'Selnotec.Workflow.Applications.ExecSql.ExecSql', 'Execute', 5, 'Y'),
	(6, 'RESTAPICLIENT', 'Calls a REST API', 'ASSEMBLY', 'Selnotec.Workflow.Applications', 'Selnotec.Workflow.Applications.RestApiClient.RestApiClient', 'Send', 6, 'Y'),
	(7, 'SENDHTTPPOST', 'Posts the parameters to a URL', 'ASSEMBLY', 'Selnotec.Workflow.Applications', 'Selnotec.Workflow.Applications.RestApiClient.RestApiClient', 'SendHttpPost', 7, 'Y'),
	(8, 'JSONTODATA', 'Copies JSON content into the context', 'ASSEMBLY', 'Selnotec.Workflow.Applications', 'Selnotec.Workflow.Applications.JsonToData.JsonToData', 'Transform', 8, 'Y'),
	(9, 'SENDMESSAGE', 'Sends a text message', 'ASSEMBLY', 'Selnotec.Workflow.Applications', 'Selnotec.Workflow.Applications.SendMessage.SendMessage', 'Send', 9, 'Y'),
	(10, 'DOCUSIGNSEND', 'Sends documents to sign (DocuSign)', 'ASSEMBLY', 'Selnotec.Workflow.Applications', 'Selnotec.Workflow.Applications.DocuSign.DocuSign', 'Send', 10, 'Y'),
	(11, 'DOCUSIGNCHECK', 'Checks and downloads signed documents (DocuSign)', 'ASSEMBLY', 'Selnotec.Workflow.Applications', 'Selnotec.Workflow.Applications.DocuSign.DocuSign', 'CheckAndDownload', 11, 'Y'),
	(12, 'ADOBESIGNSEND', 'Sends documents to sign (Adobe Sign)', 'ASSEMBLY', 'Selnotec.Workflow.Applications', 'Selnotec.Workflow.Applications.AdobeSign.AdobeSign', 'Send', 12, 'Y'),
	(13, 'ADOBESIGNCHECK', 'Checks and downloads signed documents (Adobe Sign)', 'ASSEMBLY', 'Selnotec.Workflow.Applications', 'Selnotec.Workflow.Applications.AdobeSign.AdobeSign', 'CheckAndDownload', 13, 'Y'),
	(14, 'DOCAPOSTESEND', 'Sends documents to sign (Docaposte)', 'ASSEMBLY', 'Selnotec.Workflow.Applications', 'Selnotec.Workflow.Applications.Docaposte.Docaposte', 'Send', 14, 'Y'),
	(15, 'DOCAPOSTECHECK', 'Checks and downloads signed documents (Docaposte)', 'ASSEMBLY', 'Selnotec.Workflow.Applications', 'Selnotec.Workflow.Applications.Docaposte.Docaposte', 'CheckAndDownload', 15, 'Y');
-- The shared application of the processes' built-in web forms: the portal opens its action's form (FORM_URL) with FORM_DATA.
INSERT INTO WFAPPLICATION (ID_APPLICATION, NAME, DESCRIPTION, ID_APP_TYPE, DISP_ORDER, ACTIVE) VALUES
	(16, 'EFORMASPX', 'Built-in web form of the process', 'WEBAPP', 16, 'Y');
INSERT INTO WFAPPLICATION_PARAM (ID_APPLICATION, NUM_PARAM, NAME, DESCRIPTION, DIRECTION, ID_DATATYPE, REQUIRED, `DEFAULT`) VALUES
	(16, 1, 'FORM_URL', 'Address of the form', 'IN', 'TEXT', 'Y', 'Y'),
	(16, 2, 'CURRENT_ACTION', 'Name of the current action', 'IN', 'TEXT', 'N', 'Y'),
	(16, 3, 'CURRENT_REQUEST', 'Number of the current request', 'IN', 'TEXT', 'N', 'Y'),
	(16, 4, 'FORM_DATA', 'Form data', 'INOUT', 'FILE', 'Y', 'Y'),
	(16, 5, 'FORM_ARCHIVE', 'Form archive', 'OUT', 'FILE', 'N', 'N'),
	(16, 6, 'FORM_DRAFT', 'Form saved as a draft', 'OUT', 'TEXT', 'N', 'N'),
	(16, 7, 'FORM_FIELDS_REQUIRED', 'Required fields', 'IN', 'TEXT', 'N', 'N'),
	(16, 8, 'FORM_FIELDS_READONLY', 'Read-only fields', 'IN', 'TEXT', 'N', 'N'),
	(16, 9, 'FORM_FIELDS_HIDDEN', 'Hidden fields', 'IN', 'TEXT', 'N', 'N');

-- Sign-in (Selnotec.Security.Http.AuthenticationModule, "WFG" mode): the administrator's password
-- "Selnotec-admin1" in the form the user pages store it under ApplicationSecurityPasswordManagementMode
-- "V5" (CryptographyHelper.MD5Encrypt).
UPDATE USERS SET PASSWORD = 'mEWrnOkhCdLRPtb3TA0I0Q==', SALT = NULL, CONN_ATTEMPTS = 0 WHERE ID_USER = 1;

-- ---------------------------------------------------------------------------------------------
-- Directories: a text-file directory for the directory synchronization (001, 029). Its files are
-- db/textdirectory/TEXTDIR_USER.txt, _GROUP.txt and _USERGROUP.txt, FILE_PATH being relative to
-- the repository root, where the synchronization service runs.
INSERT INTO DIRECTORY (ID_DIRECTORY, DIRNAME, DESCRIPTION, TYPE, DEFAULTDIR, DISP_ORDER, AUTH, BUILTIN, READONLY, FILE_PATH, TEXT_SEPARATOR,
	MODE_USER, MODE_GROUP, NEW_USER_ACTIVE, SYNC_AUTO, FREQUENCY, SYNC_FIELD_USER, SYNC_FIELD_GROUP, SYNC_USERS, SYNC_GROUPS, USER_DELETION_MODE,
	FIELDS_MAPPING_USERS, FIELDS_MAPPING_GROUPS) VALUES
	(2, 'TEXTDIR', 'Text-file directory', 'TEXT', 'N', 2, 'Y', 'N', 'N', 'db/textdirectory/TEXTDIR', ';',
	'MIRROR', 'MIRROR', 'Y', 'Y', 'DAY', 'USERNAME', 'GROUPNAME', 'Y', 'Y', 'ARCHIVE',
	'<fields><field key="USERNAME">login</field><field key="LASTNAME">last</field><field key="FIRSTNAME">first</field><field key="EMAIL">mail</field></fields>',
	'<fields><field key="GROUPNAME">name</field><field key="DESCRIPTION">desc</field></fields>');
