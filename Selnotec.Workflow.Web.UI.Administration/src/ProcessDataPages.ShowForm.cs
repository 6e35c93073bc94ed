/*
 * Renders the administration dialog for adding or editing one data field of a workflow process as
 * a complete HTML page with inline JavaScript. ShowForm first checks the caller's rights. It then
 * reads the process flags (read-only, built-in, subflow, XML data file, FORM_HTML field) and, in
 * edit mode, the field definition and its stored default value, and copies them into local
 * variables. Those locals drive every later branch: both the server-side choice of HTML and the
 * text of the generated script functions such as verif, switchDatatype and onChangeFormatString.
 * Four forms post to the same script path into named targets: FORM_DOWNLOAD into a hidden iframe,
 * FORM_SECURITY into WinSecurity, FORM_FIELD_SELECT into WinFieldSelect and FORM_SAVE into
 * WinReldata.
 */
using System;
using System.Collections;
using System.Data;
using System.Globalization;
using System.Text;
using System.Web;

using Selnotec.My;
using Selnotec.My.Collections;
using Selnotec.My.Data;
using Selnotec.My.Globalization;
using Selnotec.My.IO;
using Selnotec.My.Text;
using Selnotec.Security;
using Selnotec.Web.UI;
using Selnotec.Workflow.Processes.Design;
using Selnotec.Workflow.Engine;

namespace Selnotec.Workflow.Web.UI.Administration
{
	public partial class ProcessDataPages
	{
		/// <summary>
		/// Writes the whole page through pageController in one pass. It returns early after writing
		/// only an error message if the user is neither an administrator nor a manager of the
		/// process folder, or if the requested field does not belong to the process.
		/// </summary>
		public static void ShowForm( PageController pageController )
		{
			// PRIMITIVE UI DATA
			string			name = null;
			string			description = null;
			string			datatypeId = null;
			string			direction = null;
			bool			isNewData = false;
			bool			visible = false;
			bool			displaySearch = false;
			bool			displayList = false;
			bool			displayHome = false;
			// Stays -1 when no column width is stored; the DISP_SIZE input is then rendered empty,
			// because only values above -1 are printed into it.
			int				displaySize = -1;
			string			restrictAll = null;
			string			formatString = null;
			string			formatCulture = null;
			int				formatPrecision = 0;
			int				formatTimezone = 0;
			string			valueText = null;
			// -1 can also be a real stored number, so whether a numeric default exists is tracked
			// by valueNumericIsNull and not by this starting value.
			double			valueNumeric = -1;
			string			valueDateTime = null;
			string			formDate = null;
			string			formTime = null;
			bool			valueNumericIsNull = true;
			// Filled from DATE_UPDATE of the default value record and shown after the file
			// download link, converted to local time with the general 'g' pattern.
			string			valueFileUpdateTimeStamp = null;
			string			valueFileName = null;
			// Remains -1 when no default value record exists. It is still passed to
			// IOHelper.FormatFileSize further down, but the size text is written only when
			// defaultValueIsSet is true.
			double			valueFileSize = -1;
			// Set only from a non-empty VALUE_FILE_NAME, so it decides between the download link
			// and the 'no file' message in the FILE row; text, numeric and date values do not
			// touch it.
			bool			defaultValueIsSet = false;
			// Keeps READ_ONLY as the raw "Y"/"N" string, unlike the display flags, which become
			// booleans when read; later code compares it with "Y".
			string			readOnly = null;
			// When true, the data type select is rendered disabled under another name, and a
			// hidden ID_DATATYPE carries the stored type instead.
			bool			isReadOnlyValue = false;
			// Stays -1 in add mode. It is posted as ID_DATASET by the download and save forms and
			// is placed in the editor URL built by editFile.
			int				dataSetId = -1;
			// Set when the process has an .XML data file. Together with isPresentFormHtml it
			// decides whether the Browse button and the field-select dialog are offered.
			bool			isDataFileSubflow = false;
			bool			isDataFileSubflowUsed = false;
			bool			isProcessSubflow = false;
			bool			isPresentFormHtml = false;
			
			// GET DATA FROM FORM
			int idReldata = pageController.GetInt32HttpParameter( "ID_RELDATA", -1 );
			int idProcess = pageController.GetInt32HttpParameter( "ID_PROCESS", -1 );

			// INSTANCIATE CLASSES
			ProcessDataManager	processDataManager = new ProcessDataManager( pageController.DatabaseProviderName, pageController.DatabaseConnectionString );
			// Used only to read the stored default value of the field in edit mode.
			WorkflowDataManager	workflowData = new WorkflowDataManager( pageController.Settings, null );

			// GET VALUES
			if( ! pageController.CurrentUserIdentity.IsAdministrator && ! pageController.CurrentUserIdentity.IsMemberOfProcessFolderManager( processDataManager.GetProcessFolderIdentifier( idProcess ) ) )
			{
				// Reached when the caller is neither an administrator nor in the manager group of
				// the folder that holds idProcess. Only the unauthorized-access message is
				// written, and the method stops before any header.
				pageController.WriteErrorMessage( pageController.GetLabel( "ErrorTitleSecurity" ), pageController.GetLabel( "ErrorDescriptionUnauthorizedAccess" ) );
				return;
			}
			
			// CHECK READ-ONLY and BUILT-IN
			bool isReadOnly = processDataManager.IsProcessReadOnly( idProcess );
			bool isBuildIn = processDataManager.IsProcessBuiltInForm( idProcess );
			// IsSubflow also decides whether the direction row is written. IsSubflowUsed below is
			// asked only for subflows, so for other processes isDataFileSubflowUsed stays false,
			// and the direction part of isReadOnlyValue is false.
			isProcessSubflow = processDataManager.IsSubflow( idProcess );
			// Both this flag and the next one concern where a field name can be picked from; edit
			// mode clears them again for FILE fields.
			isDataFileSubflow = processDataManager.IsDataFilePresent( idProcess, ".XML" );
			// A positive id from GetRelDataId means the process already has a field named
			// FORM_HTML.
			isPresentFormHtml = processDataManager.GetRelDataId( "FORM_HTML", idProcess ) > 0;
			// GET INFORMATIONS IF IS SUBFLOW
			if( isProcessSubflow )
				isDataFileSubflowUsed = processDataManager.IsSubflowUsed( idProcess );

			// IF ADD MODE
			if( idReldata == -1 )
			{
				// Add mode. The field starts visible, so the search, list and home checkboxes
				// render enabled. RESTRICT_ALL "N" preselects the first security radio.
				isNewData = true;
				restrictAll = "N";
				visible = true;
			}
			// IF EDIT MODE
			else
			{
				DataSet					dataset;
				
				// Reads only the field definition by its id; the default value columns are read
				// separately through workflowData.
				dataset = processDataManager.GetProcessData( idReldata, new string[] { "NAME", "DESCRIPTION", "ID_DATATYPE", "DIRECTION", "FORMAT_STRING", "FORMAT_CULTURE", "FORMAT_PRECISION", "FORMAT_TIMEZONE", "RESTRICT_ALL", "VISIBLE", "DISP_SEARCH", "DISP_LIST", "DISP_HOME", "DISP_SIZE", "READ_ONLY", "ID_DATASET_DEFAULT" } );
				// When no row comes back, every local keeps its initial value, and the form is
				// rendered in edit mode with empty fields.
				if( dataset.Tables[ 0 ].Rows.Count > 0 )
				{
					name				=		DataAccess.GetStringFieldValue( dataset.Tables[ 0 ].Rows[ 0 ], "NAME", null );
					description			=		DataAccess.GetStringFieldValue( dataset.Tables[ 0 ].Rows[ 0 ], "DESCRIPTION", null );
					datatypeId			=		DataAccess.GetStringFieldValue( dataset.Tables[ 0 ].Rows[ 0 ], "ID_DATATYPE", null );
					direction			=		DataAccess.GetStringFieldValue( dataset.Tables[ 0 ].Rows[ 0 ], "DIRECTION", null );
					formatString		=		DataAccess.GetStringFieldValue( dataset.Tables[ 0 ].Rows[ 0 ], "FORMAT_STRING", null );
					formatCulture		=		DataAccess.GetStringFieldValue( dataset.Tables[ 0 ].Rows[ 0 ], "FORMAT_CULTURE", null );
					formatPrecision		=		DataAccess.GetInt32FieldValue( dataset.Tables[ 0 ].Rows[ 0 ], "FORMAT_PRECISION", 0 );
					formatTimezone		=		DataAccess.GetInt32FieldValue( dataset.Tables[ 0 ].Rows[ 0 ], "FORMAT_TIMEZONE", 0 );
					// The flag columns fall back to "N", so a NULL column reads as off; only the
					// exact string "Y" turns a flag on.
					restrictAll			=		DataAccess.GetStringFieldValue( dataset.Tables[ 0 ].Rows[ 0 ], "RESTRICT_ALL", "N" );
					visible				=		DataAccess.GetStringFieldValue( dataset.Tables[ 0 ].Rows[ 0 ], "VISIBLE", "N" ) == "Y";
					displaySearch		=		DataAccess.GetStringFieldValue( dataset.Tables[ 0 ].Rows[ 0 ], "DISP_SEARCH", "N" ) == "Y";
					displayList			=		DataAccess.GetStringFieldValue( dataset.Tables[ 0 ].Rows[ 0 ], "DISP_LIST", "N" ) == "Y";
					displayHome			=		DataAccess.GetStringFieldValue( dataset.Tables[ 0 ].Rows[ 0 ], "DISP_HOME", "N" ) == "Y";
					displaySize			=		DataAccess.GetInt32FieldValue( dataset.Tables[ 0 ].Rows[ 0 ], "DISP_SIZE", -1 );
					readOnly			=		DataAccess.GetStringFieldValue( dataset.Tables[ 0 ].Rows[ 0 ], "READ_ONLY", "N" );
					// ID_DATASET_DEFAULT links the field to its stored default value record. It is
					// -1 when NULL, and that value is passed as is to WorkflowDataValueExists
					// below.
					dataSetId			=		DataAccess.GetInt32FieldValue( dataset.Tables[ 0 ].Rows[ 0 ], "ID_DATASET_DEFAULT", -1 );
					// Looks the loaded name up again inside the requested process. When it
					// resolves to a different id, the requested field does not belong to
					// idProcess. The dataset is then released, and the same unauthorized message
					// as the rights check is written before any page output.
					if( processDataManager.GetRelDataId( name, idProcess ) != idReldata )
					{
						dataset.Dispose();
						pageController.WriteErrorMessage( pageController.GetLabel( "ErrorTitleSecurity" ), pageController.GetLabel( "ErrorDescriptionUnauthorizedAccess" ) );
						return;
					}
				}
				// Released once the values are copied; the early return above disposes it itself
				// because it leaves before this line.
				dataset.Dispose();
				// For FILE fields, both flags are cleared so that neither the Browse button nor
				// the body of showFieldSelect is written.
				if( datatypeId == "FILE" )
				{
					isDataFileSubflow = false;
					isPresentFormHtml = false;
				}

				// Value columns are read only when a default value record exists for dataSetId;
				// otherwise the value locals keep their empty defaults.
				if( workflowData.WorkflowDataValueExists( dataSetId ) )
				{
					DateTime						dateTime;
					DataRow							dataRow = workflowData.GetWorkflowDataValue( dataSetId, new string[] { "DATE_UPDATE", "VALUE_TEXT", "VALUE_NUMERIC", "VALUE_DATETIME", "VALUE_FILE_NAME", "VALUE_FILE_SIZE", "VALUE_FILE_CONTENTTYPE", "VALUE_FILE_DESCRIPTION", "VALUE_FILE_ORIGINALPATH", "VALUE_FILE_DATELASTMODIFIED" } );
						
					valueText				=		DataAccess.GetStringFieldValue( dataRow, "VALUE_TEXT", null );
					
					dateTime				=		DataAccess.GetDateTimeFieldValue( dataRow, "DATE_UPDATE", DateTime.MinValue );
					// DateTime.MinValue is the fallback for a NULL column, so it means no update
					// date and leaves the timestamp null.
					if( dateTime != DateTime.MinValue ) valueFileUpdateTimeStamp = pageController.FormatUtcToLocal( dateTime, "g" );
					
					valueFileName			=		DataAccess.GetStringFieldValue( dataRow, "VALUE_FILE_NAME", null );
					// Only the file name decides whether a file default counts as present; size
					// and content type are not checked.
					if( ! String.IsNullOrEmpty( valueFileName ) ) defaultValueIsSet	=		true;
					
					dateTime				=		DataAccess.GetDateTimeFieldValue( dataRow, "VALUE_DATETIME", DateTime.MinValue );
					// The same UTC value is formatted three times: valueDateTime with 'g' for the
					// read-only label, formDate with the user's short date pattern for the date
					// picker, and formTime as 24-hour HH:mm, which fits the five-character
					// VALUE_TIME box.
					if( dateTime != DateTime.MinValue )
					{
						valueDateTime		=		pageController.FormatUtcToLocal( dateTime, "g" );
						formDate			=		pageController.FormatUtcToLocal( dateTime, pageController.DateTimeFormat.ShortDatePattern );
						formTime			=		pageController.FormatUtcToLocal( dateTime, "HH:mm" );
					}

					// Tested on the raw column because GetDoubleFieldValue returns -1 for NULL,
					// which could not be told apart from a stored -1.
					valueNumericIsNull		=		dataRow[ "VALUE_NUMERIC" ] == DBNull.Value;
					valueNumeric			=		DataAccess.GetDoubleFieldValue( dataRow, "VALUE_NUMERIC", -1 );

					// Here the fallback is 0, not the -1 start value, when the record exists but
					// holds no size.
					valueFileSize			=		DataAccess.GetDoubleFieldValue( dataRow, "VALUE_FILE_SIZE", 0 );
				}

				// && binds tighter than ||. The type is therefore locked when the field has a
				// direction inside a subflow that is in use, or whenever IsDataUsed reports the
				// field as used, whatever its direction.
				isReadOnlyValue = ( ! String.IsNullOrEmpty( direction ) && isDataFileSubflowUsed || processDataManager.IsDataUsed( idReldata, idProcess, name ) );
			}

			// Build a string of participants
				FilterCriteriaCollection criteriaParticipant = new FilterCriteriaCollection();
				// Collects the names of the participants attached to this field, sorted by NAME
				// ascending and joined with ';'. Rows "Managers" and "Readers" give
				// "Managers;Readers". An empty result makes the security link show the 'all' label
				// instead.
				criteriaParticipant.Add( new FilterCriteria( "ID_PROCESS", idProcess ) );
				criteriaParticipant.Add( new FilterCriteria( "ID_RELDATA", idReldata ) );
				KeyedList orderByParticipant = new KeyedList();
				orderByParticipant.Add( "NAME", "ASC" );
				// Rows are walked through the table's DefaultView, so each item is a DataRowView,
				// which explains the cast inside the loop.
				IEnumerator enumerator = processDataManager.GetRestrictParticipants( new string[] { "NAME" }, orderByParticipant, criteriaParticipant ).Tables[ 0 ].DefaultView.GetEnumerator();
				StringBuilder sbParticipants = new StringBuilder();
				while( enumerator.MoveNext() )
				{
					// The separator is added before every name except the first, so the string
					// never starts or ends with ';'.
					if( sbParticipants.Length > 0 ) sbParticipants.Append( ";" );
					DataRowView drView = ( DataRowView ) enumerator.Current;
					sbParticipants.Append( DataAccess.GetStringFieldValue( drView , "NAME", String.Empty ) );
				}
				string participants = sbParticipants.ToString();

			// HEADER
			string title = isNewData ? pageController.GetLabel( "ProcessDataHeaderTitleFormAdd" ) : pageController.GetLabel( "ProcessDataHeaderTitleFormEdit" );
			// The same title text goes into the page header and, through the script below, into
			// the title bar of the parent's dialog.
			pageController.BuildHtmlHeader( title, false, true, true, "HTML 5", false, true, true, "process.data.edit" );
			// Each script URL carries the version as a query string, so a new version is fetched
			// instead of an older cached copy.
			pageController.Write( "<script src=\"" + pageController.JsCommonFolderPath + "dialog.js?v=" + pageController.Version + "\" type=\"text/javascript\" ></script>" );
			pageController.Write( "<script src=\"" + pageController.JsCommonFolderPath + "ace/ace.js?v=" + pageController.Version + "\" type=\"text/javascript\" charset=\"utf-8\"></script>" );
		pageController.Write( "<script src=\"" + pageController.JsCommonFolderPath + "ace/ext-modelist.js?v=" + pageController.Version + "\" type=\"text/javascript\" charset=\"utf-8\"></script>" );
		pageController.Write( "<script type=\"text/javascript\">" );
		// The page runs inside a dialog held by the parent window as $WFD_DATA. Its title is set
		// here, and its close handler is replaced next.
		pageController.Write( "if(window.parent.$WFD_DATA != null) { window.parent.$WFD_DATA.dialog('option', 'title', \"" + title + "\"); }" );
		// On close, a true $WFD_DATA_CHANGED in the parent makes the parent's list document
		// resubmit its FORM_REFRESH form so the list reloads. The dialog content is emptied in
		// every case.
		pageController.Write( "  window.parent.$WFD_DATA.dialog({ close : function(){ " );
		pageController.Write( "                                      if(window.parent.$WFD_DATA_CHANGED) { " );
		pageController.Write( "                                          window.parent.$WFD_SHOW_LIST_DATA_DOC.getElementById('FORM_REFRESH').submit(); " );
		pageController.Write( "                                      }" );
		pageController.Write( "                                      $(this).empty();" );
		pageController.Write( "                                  } });" );
		// Validation messages reach the client scripts through the global localStrings array. Each
		// label is encoded by StringsHelper.FormatUnicodeStringToHexa before it is placed in a
		// JavaScript string literal.
		pageController.Write( "localStrings = new Array();" );
		pageController.Write( "localStrings[\"ErrorValidateRequired\"] = \"" + StringsHelper.FormatUnicodeStringToHexa( pageController.GetLabel( "ErrorValidateRequired" ) ) + "\";" );
		pageController.Write( "localStrings[\"ErrorValidateNumber\"] = \"" + StringsHelper.FormatUnicodeStringToHexa( pageController.GetLabel( "ErrorValidateNumber" ) ) + "\";" );
		pageController.Write( "localStrings[\"ErrorValidateEmail\"] = \"" + StringsHelper.FormatUnicodeStringToHexa( pageController.GetLabel( "ErrorValidateEmail" ) ) + "\";" );
		pageController.Write( "localStrings[\"ErrorValidateTime\"] = \"" + StringsHelper.FormatUnicodeStringToHexa( pageController.GetLabel( "ErrorValidateTime" ) ) + "\";" );
		pageController.Write( "localStrings[\"ErrorValidatePositive\"] = \"" + StringsHelper.FormatUnicodeStringToHexa( pageController.GetLabel( "ErrorValidatePositive" ) ) + "\";" );
		pageController.Write( "localStrings[\"ErrorValidateInteger\"] = \"" + StringsHelper.FormatUnicodeStringToHexa( pageController.GetLabel( "ErrorValidateInteger" ) ) + "\";" );
		pageController.Write( "localStrings[\"ErrorValidateDigits\"] = \"" + StringsHelper.FormatUnicodeStringToHexa( pageController.GetLabel( "ErrorValidateDigits" ) ) + "\";" );
		// Once the DOM is ready, this attaches the date picker to VALUE_DATE and jQuery validation
		// to FORM_SAVE, with error placement done by showErrorBottom, and then calls
		// createDateValidation. The 'required' and 'digits' classes written on inputs below are
		// what this validator picks up.
		pageController.Write( "$(document).ready(function() { $('#VALUE_DATE').datepicker(); $('#FORM_SAVE').validate({errorPlacement: function(error, element) { showErrorBottom(error,element); } });createDateValidation();});" );
		pageController.Write( "var winHeight;" );
		pageController.Write( "var winWidth;" );
        pageController.Write( "var imagesFolderPath = '" + pageController.ImagesFolderPath + "';" );
        // Publishes this window to the parent as $WFD_SHOW_FORM_DOC, so scripts in the parent or
        // its other dialogs can reach this page's window object.
        pageController.Write( "window.parent.$WFD_SHOW_FORM_DOC = window;" );
		pageController.Write( "var modelist = ace.require(\"ace/ext/modelist\");" );
			// init runs from body onload. It stores the window size in winWidth and winHeight,
			// taken from the first size source the browser offers. It then calls switchDatatype
			// and onChangeFormatString so that row visibility and the format controls match the
			// values the server rendered.
			pageController.Write( "function init() {" );
			pageController.Write( "\t  if (self.innerHeight)" );
			pageController.Write( "\t  {" );
			pageController.Write( "\t      winWidth = self.innerWidth - 4;" );
			pageController.Write( "\t      winHeight = self.innerHeight + 81;" );
			pageController.Write( "\t  }" );
			pageController.Write( "\t  else if (document.documentElement && document.documentElement.clientHeight)" );
			pageController.Write( "\t  {" );
			pageController.Write( "\t      winWidth = document.documentElement.clientWidth - 4;" );
			pageController.Write( "\t      winHeight = document.documentElement.clientHeight + 81;" );
			pageController.Write( "\t  }" );
			pageController.Write( "\t  else if (document.body)" );
			pageController.Write( "\t  {" );
			pageController.Write( "\t      winWidth = document.body.clientWidth - 4;" );
			pageController.Write( "\t      winHeight = document.body.clientHeight + 81;" );
			pageController.Write( "\t  }" );
			pageController.Write( "    switchDatatype();" );
			pageController.Write( "    onChangeFormatString();" );
			// NAME gets focus only when editable, because in read-only mode NAME is a hidden
			// field, which cannot take focus.
			if( !isReadOnly )
			{
				pageController.Write( "\tdocument.getElementById('FORM_SAVE').NAME.focus();" );
			}
			pageController.Write( "}" );
		// jQuery validation runs first, and verif runs only when it passes, because &&
		// short-circuits.
		pageController.Write( "function submitForm() {" );
		pageController.Write( "    if ($('#FORM_SAVE').valid() && verif())" );
		pageController.Write( "    {" );
		pageController.Write( "        document.getElementById('FORM_SAVE').submit()" );
		pageController.Write( "    }" );
		pageController.Write( "}" );
		// In read-only mode the generated verif returns true at its first statement, so none of
		// the checks, the encoding switch or the clearing below it run there.
		pageController.Write( "function verif() {" );
		if( isReadOnly ) pageController.Write( "return true;" );
		// checkFormFieldInformation receives two encoded messages per field: the
		// NameNull/DescriptionNull label for an empty value and the NameSpace/DescriptionSpace
		// label for the space check.
		pageController.Write( "    if (!checkFormFieldInformation(document.getElementById('FORM_SAVE').NAME, '" + StringsHelper.FormatUnicodeStringToHexa( pageController.GetLabel( "ProcessDataFormAlertNameNull" ) ) + "','" + StringsHelper.FormatUnicodeStringToHexa( pageController.GetLabel( "ProcessDataFormAlertNameSpace" ) ) + "'))" );
		pageController.Write( "    {" );
		pageController.Write( "        return false;" );
		pageController.Write( "    }" );
		pageController.Write( "    if (!checkFormFieldInformation(document.getElementById('FORM_SAVE').DESCRIPTION, '" + StringsHelper.FormatUnicodeStringToHexa( pageController.GetLabel( "ProcessDataFormAlertDescriptionNull" ) ) + "','" + StringsHelper.FormatUnicodeStringToHexa( pageController.GetLabel( "ProcessDataFormAlertDescriptionSpace" ) ) + "'))" );
		pageController.Write( "    {" );
		pageController.Write( "        return false;" );
		pageController.Write( "    }" );
		// A numeric default is checked with jsCheckNumber only when the type is NUMERIC and the
		// box is not empty; an empty box passes.
		pageController.Write( "    if (document.getElementById('FORM_SAVE').ID_DATATYPE.value=='NUMERIC' && document.getElementById('VALUE_NUMERIC').value!='') {" );
		pageController.Write( "        if(!jsCheckNumber(document.getElementById('VALUE_NUMERIC').value)) {" );
		pageController.Write( "            alert( " );
		pageController.Write( "                \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel( "ErrorDescriptionDefaultValue" )) + "\", " );
		pageController.Write( "                \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel( "ProcessWorkflowDesignTitleDialogError" )) + "\"" );
		pageController.Write( "            );" );

		pageController.Write( "            return false;" );
		pageController.Write( "        }" );
		pageController.Write( "    }" );
		// These two calls change the form, so they run last, after every check has passed and
		// right before submission goes ahead.
		pageController.Write( "    setFormEncodingType();" );
		pageController.Write( "\t  clearDefaultFieldValues();" );
		pageController.Write( "    return true;" );
		pageController.Write( "}" );
		// Opens the WinSecurity dialog first, so that FORM_SECURITY, which targets that window
		// name, loads the participant page inside it; the dialog's minimum size is set afterwards.
		pageController.Write( "function security(idProcess,idReldata) {" );
		pageController.Write( "    window.parent.openDialog(null, 'WinSecurity', 678, 320, window.parent.$WFD_DATA_LVL2);" );
		pageController.Write( "\t  document.getElementById('FORM_SECURITY').submit();" );
        pageController.Write( "    window.parent.$WFD_DATA_LVL2.dialog({minWidth: 678, minHeight: 350});" );
		pageController.Write( "}" );
		// RESTRICT_ALL[1] is the second radio in document order, the one with value Y. When it is
		// checked, the participant link is hidden and the grey SECURITY_OFF text is shown;
		// checking the N radio does the reverse.
		pageController.Write( "function setSecurity() {" );
		pageController.Write( "\t  if (document.getElementById('FORM_SAVE').RESTRICT_ALL[1].checked) {" );
		pageController.Write( "\t\t  document.getElementById('SECURITY_ON').style.display='none';" );
		pageController.Write( "\t\t  document.getElementById('SECURITY_OFF').style.display='';" );
		pageController.Write( "\t  } else {" );
		pageController.Write( "\t\t  document.getElementById('SECURITY_ON').style.display='';" );
		pageController.Write( "\t\t  document.getElementById('SECURITY_OFF').style.display='none';" );
		pageController.Write( "\t  }" );
		pageController.Write( "}" );
		// Shows only the default-value row that matches the selected type. The upload row is
		// written only in editable mode, so its line is left out of the script in read-only mode,
		// where getElementById would return null.
		pageController.Write( "function switchDatatype() {" );
		pageController.Write( "\t  sDatatype = document.getElementById('FORM_SAVE').ID_DATATYPE.value;" );
		pageController.Write( "\t  document.getElementById('dataSetValueFileLink').style.display=(sDatatype=='FILE'?'':'none');" );
		if( ! isReadOnly ) pageController.Write( "\t  document.getElementById('dataSetValueFileUpload').style.display=(sDatatype=='FILE'?'':'none');" );
		pageController.Write( "\t  document.getElementById('dataSetValueText').style.display=(sDatatype=='TEXT'?'':'none');" );
		pageController.Write( "\t  document.getElementById('dataSetValueNumeric').style.display=(sDatatype=='NUMERIC'?'':'none');" );
		pageController.Write( "\t  document.getElementById('dataSetValueDate').style.display=(sDatatype=='DATETIME'?'':'none');" );
		// FILE fields cannot be search criteria, so the box is cleared and disabled. For other
		// types it is enabled again only if the field is visible, matching setVisibility.
		pageController.Write( "\t  if(sDatatype=='FILE'){" );
		pageController.Write( "\t\t  document.getElementById('FORM_SAVE').DATA_DEFAULT_SEARCH.checked=false;" );
		pageController.Write( "\t\t  document.getElementById('FORM_SAVE').DATA_DEFAULT_SEARCH.disabled=true;" );
		pageController.Write( "\t  }else if (document.getElementById('FORM_SAVE').DATA_VISIBILITY.checked){" );
		pageController.Write( "\t\t  document.getElementById('FORM_SAVE').DATA_DEFAULT_SEARCH.disabled=false;" );
		pageController.Write( "\t  }" );
		// NUMERIC enables every format control except the time zone, DATETIME enables every one
		// except precision, and any other type disables all five.
		pageController.Write( "\t  switch(sDatatype){" );
		pageController.Write( "\t  case 'NUMERIC':" );
		pageController.Write( "\t\t  document.getElementById('FORM_SAVE').FORMAT_STRING.disabled=false;" );
		pageController.Write( "\t\t  document.getElementById('FORM_SAVE').FORMAT_CUSTOM.disabled=false;" );
		pageController.Write( "\t\t  document.getElementById('FORM_SAVE').FORMAT_CULTURE.disabled=false;" );
		pageController.Write( "\t\t  document.getElementById('FORM_SAVE').FORMAT_PRECISION.disabled=false;" );
		pageController.Write( "\t\t  document.getElementById('FORM_SAVE').FORMAT_TIMEZONE.disabled=true;" );
		pageController.Write( "        break;" );
		pageController.Write( "\t  case 'DATETIME':" );
		pageController.Write( "\t\t  document.getElementById('FORM_SAVE').FORMAT_STRING.disabled=false;" );
		pageController.Write( "\t\t  document.getElementById('FORM_SAVE').FORMAT_CUSTOM.disabled=false;" );
		pageController.Write( "\t\t  document.getElementById('FORM_SAVE').FORMAT_CULTURE.disabled=false;" );
		pageController.Write( "\t\t  document.getElementById('FORM_SAVE').FORMAT_PRECISION.disabled=true;" );
		pageController.Write( "\t\t  document.getElementById('FORM_SAVE').FORMAT_TIMEZONE.disabled=false;" );
		pageController.Write( "        break;" );
		pageController.Write( "\t  default:" );
		pageController.Write( "\t\t  document.getElementById('FORM_SAVE').FORMAT_STRING.disabled=true;" );
		pageController.Write( "\t\t  document.getElementById('FORM_SAVE').FORMAT_CUSTOM.disabled=true;" );
		pageController.Write( "\t\t  document.getElementById('FORM_SAVE').FORMAT_CULTURE.disabled=true;" );
		pageController.Write( "\t\t  document.getElementById('FORM_SAVE').FORMAT_PRECISION.disabled=true;" );
		pageController.Write( "\t\t  document.getElementById('FORM_SAVE').FORMAT_TIMEZONE.disabled=true;" );
		pageController.Write( "\t  }" );
		pageController.Write( "}" );
		// After confirmation, sets DEL_FILE_REQUEST to Y and submits FORM_SAVE directly, which
		// skips both verif and jQuery validation; the cancel callback does nothing.
		pageController.Write( "function deleteValueFile() {" );
		pageController.Write( "  $.confirm(" );
		pageController.Write( "      \"" + StringsHelper.FormatUnicodeStringToHexa( pageController.GetLabel( "ProcessDataFormConfirmFileDeletion" ) ) + "\" , " );
		pageController.Write( "      \"" + StringsHelper.FormatUnicodeStringToHexa( pageController.GetLabel( "ProcessWorkflowDesignTitleDialogConfirmDeletion" ) ) + "\", " );
		pageController.Write( "      function(){ " );
		pageController.Write( "          document.getElementById('FORM_SAVE').DEL_FILE_REQUEST.value=\"Y\";" );
		pageController.Write( "\t        clearDefaultFieldValues();" );
		pageController.Write( "          document.getElementById('FORM_SAVE').submit();" );
		pageController.Write( "\t    }, " );
		pageController.Write( "      function(){ } " );
		pageController.Write( "  );" );
		pageController.Write( "}" );
		pageController.Write( "function editValueFile(typeFile) {" );
		pageController.Write( "  editFile(typeFile);" );
		pageController.Write( "}" );
		// Deletes the whole field. DEL_REQUEST is set to Y and the three value inputs are emptied
		// before a direct submit, which skips verif just as deleteValueFile does.
		pageController.Write( "function removeData() {" );
		pageController.Write( "  $.confirm(" );
		pageController.Write( "      \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel( "JavaScriptPromptConfirmDeletion" )) + "\" , " );
		pageController.Write( "      \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel( "ProcessWorkflowDesignTitleDialogConfirmDeletion" )) + "\", " );
		pageController.Write( "      function(){ " );
		pageController.Write( "          document.getElementById('FORM_SAVE').DEL_REQUEST.value=\"Y\";");
		pageController.Write( "\t        document.getElementById('VALUE_TEXT').value = '';" );
		pageController.Write( "\t        document.getElementById('VALUE_NUMERIC').value = '';" );
		pageController.Write( "\t        document.getElementById('VALUE_DATE').value = '';" );
		pageController.Write( "          document.getElementById('FORM_SAVE').submit();" );
		pageController.Write( "\t    }, " );
		pageController.Write( "      function(){ } " );
		pageController.Write( "  );" );
		pageController.Write( "}" );
		// Empties every default-value input that does not match the selected type, so only one
		// kind of default is posted. With type NUMERIC, text left in VALUE_TEXT and a date in
		// VALUE_DATE are both blanked, while VALUE_NUMERIC keeps its content.
		pageController.Write( "function clearDefaultFieldValues() {" );
		pageController.Write( "\t  var dataType = document.getElementById('FORM_SAVE').ID_DATATYPE.value;" );
		pageController.Write( "\t  document.getElementById('VALUE_TEXT').value=(dataType=='TEXT'?document.getElementById('VALUE_TEXT').value:'');");
		pageController.Write( "\t  document.getElementById('VALUE_NUMERIC').value = (dataType=='NUMERIC'?document.getElementById('VALUE_NUMERIC').value:'');" );
		pageController.Write( "\t  document.getElementById('VALUE_DATE').value=(dataType=='DATETIME'?document.getElementById('VALUE_DATE').value:'');" );
		pageController.Write( "}" );
		// A file can only be sent as multipart/form-data, so that encoding is chosen when the file
		// input named VALUE_FILE_UPDATE holds a selection. Read-only pages have no such input and
		// are fixed to URL encoding.
		pageController.Write( "function setFormEncodingType() {" );
		if( isReadOnly ) pageController.Write( "    document.getElementById('FORM_SAVE').encoding='application/x-www-form-urlencoded';" );
		else pageController.Write( "    document.getElementById('FORM_SAVE').encoding=(document.getElementById('FORM_SAVE').VALUE_FILE_UPDATE.value!='')?'multipart/form-data':'application/x-www-form-urlencoded';" );
		pageController.Write( "}" );
		// Unchecking visibility clears and disables the search, list and home boxes and empties
		// and disables DISP_SIZE. Checking it enables the boxes again (search only for non-FILE
		// types) but leaves DISP_SIZE disabled until setColumnSizeVisibility turns it on.
		pageController.Write( "function setVisibility(){" );
		pageController.Write( "\tif(document.getElementById('FORM_SAVE').DATA_VISIBILITY.checked){" );
		pageController.Write( "\t\tif(document.getElementById('FORM_SAVE').ID_DATATYPE.value!='FILE'){" );
		pageController.Write( "\t\t\tdocument.getElementById('FORM_SAVE').DATA_DEFAULT_SEARCH.disabled=false;" );
		pageController.Write( "\t\t}" );
		pageController.Write( "\t\tdocument.getElementById('FORM_SAVE').DATA_DEFAULT_COLUMN.disabled=false;" );
		pageController.Write( "\t\tdocument.getElementById('FORM_SAVE').DATA_HOME_COLUMN.disabled=false;" );
		pageController.Write( "\t}else{" );
		pageController.Write( "\t\tdocument.getElementById('FORM_SAVE').DATA_DEFAULT_SEARCH.checked=false;" );
		pageController.Write( "\t\tdocument.getElementById('FORM_SAVE').DATA_DEFAULT_SEARCH.disabled=true;" );
		pageController.Write( "\t\tdocument.getElementById('FORM_SAVE').DATA_DEFAULT_COLUMN.checked=false;" );
		pageController.Write( "\t\tdocument.getElementById('FORM_SAVE').DATA_DEFAULT_COLUMN.disabled=true;" );
		pageController.Write( "\t\tdocument.getElementById('FORM_SAVE').DATA_HOME_COLUMN.checked=false;" );
		pageController.Write( "\t\tdocument.getElementById('FORM_SAVE').DATA_HOME_COLUMN.disabled=true;" );
		pageController.Write( "\t\tdocument.getElementById('FORM_SAVE').DISP_SIZE.disabled=true;" );
		pageController.Write( "\t\tdocument.getElementById('FORM_SAVE').DISP_SIZE.value='';" );
		pageController.Write( "\t}" );
		pageController.Write( "}" );
		// With neither the list nor the home column checked, the width is emptied and disabled,
		// and its class is reset so the required rule stops applying. Otherwise, and only while
		// the box is still disabled, it gets 'required digits' and the portal default width and is
		// enabled. Checking the second box therefore keeps a width already typed.
		pageController.Write( "function setColumnSizeVisibility(){" );
		pageController.Write( "\tif(!document.getElementById('FORM_SAVE').DATA_DEFAULT_COLUMN.checked && !document.getElementById('FORM_SAVE').DATA_HOME_COLUMN.checked){" );
		pageController.Write( "\t\tdocument.getElementById('FORM_SAVE').DISP_SIZE.value='';" );
		pageController.Write( "\t\tdocument.getElementById('FORM_SAVE').DISP_SIZE.disabled=true;" );
		pageController.Write( "      document.getElementsByName('DISP_SIZE')[0].className = 'inputText'; " );
		pageController.Write( "\t}else{" );
		pageController.Write( "\t    if (document.getElementById('FORM_SAVE').DISP_SIZE.disabled == true){" );
		pageController.Write( "\t        if (document.getElementById('FORM_SAVE').DATA_DEFAULT_COLUMN.checked || document.getElementById('FORM_SAVE').DATA_HOME_COLUMN.checked){" );
		pageController.Write( "              document.getElementsByName('DISP_SIZE')[0].className += ' required digits'; " );
		pageController.Write( "\t\t        document.getElementById('FORM_SAVE').DISP_SIZE.value='" + pageController.PortalDefaultProcessDataColumnSize + "';" );
		pageController.Write( "\t\t        document.getElementById('FORM_SAVE').DISP_SIZE.disabled=false;" );
		pageController.Write( "\t        }");
		pageController.Write( "\t    }");
		pageController.Write( "\t}");
		pageController.Write( "}");
		// Enables or disables the READ_ONLY checkbox; disabling it also unchecks it.
		pageController.Write( "function enableReadOnly(bEnable) {" );
		pageController.Write( "\tdocument.getElementById('FORM_SAVE').READ_ONLY.disabled=!bEnable;" );
		pageController.Write( "\tif (!bEnable) document.getElementById('FORM_SAVE').READ_ONLY.checked=false;" );
		pageController.Write( "}" );
        // The body is written only when field names can be browsed; otherwise the function exists
        // but does nothing. MULTI_SELECT is Y in add mode and N when one field is edited, and the
        // dialog is opened before FORM_FIELD_SELECT is submitted into it.
        pageController.Write( "function showFieldSelect() {" );
		if( isDataFileSubflow || isPresentFormHtml )
		{
			pageController.Write( "  openDialog(null, 'WinFieldSelect', 365, 402, window.parent.$WFD_DATA_LVL2);" );
			pageController.Write( "\tdocument.getElementById('FORM_FIELD_SELECT').MULTI_SELECT.value='" + ( idReldata < 0 ? "Y" : "N" ) + "';" );
			pageController.Write( "\tdocument.getElementById('FORM_FIELD_SELECT').submit();" );
	        pageController.Write( "  window.parent.$WFD_DATA_LVL2.dialog({minWidth: 365, minHeight: 432});" );
		}
		pageController.Write( "}" );
		// Copies the picked name, description and type into FORM_SAVE and reruns switchDatatype,
		// so the value rows and format controls follow the new type.
		pageController.Write( "function updateSelectedField(fieldName,fieldDirection,fieldDatatype,fieldDescription)" );
		pageController.Write( "{" );
		pageController.Write( "    document.getElementById('FORM_SAVE').NAME.value = fieldName;" );
		pageController.Write( "    document.getElementById('FORM_SAVE').DESCRIPTION.value = fieldDescription;" );
		pageController.Write( "    document.getElementById('FORM_SAVE').ID_DATATYPE.value = fieldDatatype;" );
		pageController.Write( "    switchDatatype();" );
		pageController.Write( "}" );
		// The server chooses the body from datatypeId as loaded, not from the select's live value.
		// In add mode datatypeId is null, so the branch that disables all format controls is
		// written.
		pageController.Write( "function onChangeFormatString() {" );
		if( datatypeId != "NUMERIC" && datatypeId != "DATETIME" )
		{
			pageController.Write( "      document.getElementById('FORM_SAVE').FORMAT_STRING.disabled=true;" );
			pageController.Write( "      document.getElementById('FORM_SAVE').FORMAT_CUSTOM.disabled=true;" );
			pageController.Write( "      document.getElementById('FORM_SAVE').FORMAT_CULTURE.disabled=true;" );
			pageController.Write( "      document.getElementById('FORM_SAVE').FORMAT_PRECISION.disabled=true;" );
			pageController.Write( "      document.getElementById('FORM_SAVE').FORMAT_TIMEZONE.disabled=true;" );
		}
		else
		{
			// Index 0 is the custom entry. Choosing it resets the culture to the user's culture
			// and disables it, enables the custom box and copies its text into option 0, so the
			// select posts that text. For NUMERIC, the precision is also cleared and disabled.
			pageController.Write( "\t  if(document.getElementById('FORM_SAVE').FORMAT_STRING.selectedIndex==0){" );
			pageController.Write( "      document.getElementById('FORM_SAVE').FORMAT_CULTURE.selectedIndex=0;" );
			pageController.Write( "      document.getElementById('FORM_SAVE').FORMAT_CULTURE.disabled=true;" );
			pageController.Write( "      document.getElementById('FORM_SAVE').FORMAT_CUSTOM.disabled=false;" );
			pageController.Write( "      setFormatString(document.getElementById('FORM_SAVE').FORMAT_CUSTOM.value);" );
			if( datatypeId == "NUMERIC" )
			{
				pageController.Write( "      document.getElementById('FORM_SAVE').FORMAT_PRECISION.value='';" );
				pageController.Write( "      document.getElementById('FORM_SAVE').FORMAT_PRECISION.disabled=true;" );
			}
			pageController.Write("\t  }else{" );
			// A preset is chosen: its value, such as {0:N}, is copied into the now-disabled custom
			// box, and the culture select is enabled again.
			pageController.Write( "      document.getElementById('FORM_SAVE').FORMAT_CUSTOM.value=document.getElementById('FORM_SAVE').FORMAT_STRING.options[document.getElementById('FORM_SAVE').FORMAT_STRING.selectedIndex].value;" );
			pageController.Write( "      document.getElementById('FORM_SAVE').FORMAT_CUSTOM.disabled=true;" );
			pageController.Write( "      document.getElementById('FORM_SAVE').FORMAT_CULTURE.disabled=false;" );
			if( datatypeId == "NUMERIC" )
			{
				pageController.Write( "      document.getElementById('FORM_SAVE').FORMAT_PRECISION.disabled=false;" );
			}
			pageController.Write("\t  }" );
		}
		pageController.Write( "}" );
		// Option 0 of FORMAT_STRING carries the custom format as its value, so while that option
		// is selected the typed text is what the select submits.
		pageController.Write( "function setFormatString(formatCustom) {" );
		pageController.Write( "  document.getElementById('FORM_SAVE').FORMAT_STRING.options[0].value=formatCustom;" );
		pageController.Write( "}" );
		// FILE EDITOR
		pageController.Write( "function createFile(){" );
		// Opens the text editor page in a dialog sized from the top document, 80% of its width and
		// 70% of its height, for a new file of this process.
		pageController.Write( "  openDialog('" + pageController.ScriptPath + "?QUERY=PROCESS_DATA_FILE_TEXT_EDITOR&TYPE_FILE=Y&ID_PROCESS=" + idProcess + "','WinDataFile', $(top.document).width() * 0.8, $(top.document).height() * 0.7, window.parent.$WFD_DATA_LVL2);" );
		pageController.Write( "}" );
		pageController.Write( "function editFile(typeFile){" );
		// typeFile is 'Y' from the file link and 'N' from the text value link. The dataset,
		// process and field ids tell the editor which stored value to open.
		pageController.Write( "  openDialog('" + pageController.ScriptPath + "?QUERY=PROCESS_DATA_FILE_TEXT_EDITOR&TYPE_FILE='+typeFile+'&EDIT_FILE=Y&ID_DATASET_DEFAULT=" + dataSetId + "&ID_PROCESS=" + idProcess + "&ID_RELDATA=" + idReldata + "','WinDataFile', $(top.document).width() * 0.8, $(top.document).height() * 0.7, window.parent.$WFD_DATA_LVL2);" );
		pageController.Write( "}" );
		pageController.Write( "</script>" );
		pageController.Write( "</head>" );
		pageController.Write( "<body class=\"AdminDialogPage DialogWithHeaderBodyFooter\" onload=\"init();\">" );
		
		// Form Download
		pageController.Write( "<form style=\"margin:0px\" method=\"POST\"  id=\"FORM_DOWNLOAD\" action=\"" + pageController.ScriptPath + "\" target=\"WFGEN_SECURED_DOWNLOAD_FRAME\">", false );
		// FORM_DOWNLOAD posts into the hidden iframe written at the end of the body, so the
		// download response does not replace this dialog.
		pageController.RegisterHiddenField( "QUERY", "PROCESS_DATA_DOWNLOAD" );
		pageController.RegisterHiddenField( "ID_PROCESS", idProcess );
		pageController.RegisterHiddenField( "ID_RELDATA", idReldata );
		pageController.RegisterHiddenField( "ID_DATASET", dataSetId );
		pageController.RegisterHiddenField( "NUM_VALUE", "1" );
		pageController.Write( "</form>" );

		// Form Security
		pageController.Write( "<form style=\"margin:0px\" method=\"POST\" id=\"FORM_SECURITY\" action=\"" + pageController.ScriptPath + "\" target=\"WinSecurity\">", false );
		// FORM_SECURITY targets the WinSecurity window, which security() opens before submitting
		// this form.
		pageController.RegisterHiddenField( "QUERY", "PROCESS_DATA_PARTICIPANT" );
		pageController.RegisterHiddenField( "ID_RELDATA", idReldata );
		pageController.RegisterHiddenField( "ID_PROCESS", idProcess );
		pageController.Write( "</form>" );

		// Form Field Select
		pageController.Write( "<form style=\"margin:0px\" method=\"POST\" id=\"FORM_FIELD_SELECT\" action=\"" + pageController.ScriptPath + "\" target=\"WinFieldSelect\">", false );
		// MULTI_SELECT is posted empty from here and is filled by showFieldSelect just before the
		// submit.
		pageController.RegisterHiddenField( "QUERY", "PROCESS_DATA_FIELD_SELECT" );
		pageController.RegisterHiddenField( "ID_PROCESS", idProcess );
		pageController.RegisterHiddenField( "MULTI_SELECT", String.Empty );
		pageController.Write( "</form>" );

		// Form Save
		pageController.Write( "<form style=\"margin:0px\" method=\"POST\" id=\"FORM_SAVE\" action=\"" + pageController.ScriptPath + "\" target=\"WinReldata\" onsubmit=\"return verif();\">", false );
		// FORM_SAVE's onsubmit runs verif, but the footer buttons submit through submit(), which
		// does not fire onsubmit, so they call verif themselves. DEL_REQUEST, DEL_FILE_REQUEST and
		// CLOSE start empty and are set to Y by removeData, deleteValueFile and the Save & Close
		// button.
		pageController.RegisterHiddenField( "DEL_REQUEST", String.Empty );
		pageController.RegisterHiddenField( "DEL_FILE_REQUEST", String.Empty );
		pageController.RegisterHiddenField( "CLOSE", String.Empty );
		pageController.RegisterHiddenField( "QUERY", "PROCESS_DATA_SAVE" );
		pageController.RegisterHiddenField( "ID_PROCESS", idProcess );
		pageController.RegisterHiddenField( "ID_RELDATA", idReldata );
		pageController.RegisterHiddenField( "ID_DATASET", dataSetId );
		// The caller's list filters are copied unchanged from the request, so they go back with
		// the save post.
		pageController.RegisterHiddenField( "FILTER_STATUS", pageController.GetHttpParameter( "FILTER_STATUS" ) );
		pageController.RegisterHiddenField( "FILTER_FIELD", pageController.GetHttpParameter( "FILTER_FIELD" ) );
		pageController.RegisterHiddenField( "PROCESS_FILTER_FIELD", pageController.GetHttpParameter( "PROCESS_FILTER_FIELD" ) );
		pageController.RegisterHiddenField( "FILTER_VALUE", pageController.GetHttpParameter( "FILTER_VALUE" ) );
		pageController.RegisterHiddenField( "PROCESS_FILTER_VALUE", pageController.GetHttpParameter( "PROCESS_FILTER_VALUE" ) );
		pageController.RegisterHiddenField( "FILENAME_EDITOR", String.Empty );
		pageController.RegisterHiddenField( "DATA_EDITOR", String.Empty );
		pageController.RegisterHiddenField( "FROM_EDITOR", "N" );

		// Body
		
		// Form
		pageController.Write( "<div class=\"DivContentBodyWrapper NoHeader\">" );
		pageController.Write( "<div class=\"DivContentBody\">" );
		pageController.Write( "<table class=\"ContentBody\" cellpadding=\"0\" cellspacing=\"0\">" );
		
		pageController.Write( "<tr class=\"Row\">" );
		pageController.Write( "<td class=\"CellLabel\">", false );
		pageController.Write( "<span class=\"Label\">" + pageController.GetLabel( "ProcessDataFormLabelName" ) + "</span>", false );
		pageController.Write( "</td>" );
		pageController.Write( "<td class=\"CellValue\">", false );
		// In read-only mode the name travels in a hidden field and is shown HTML-encoded. In
		// editable mode it gets a 64-character input that validateNameWithXmlRules checks on every
		// key release.
		if( isReadOnly )
		{
			pageController.RegisterHiddenField( "NAME", name );
			pageController.Write( "<span class=\"Label\" >" + pageController.Server.HtmlEncode( name ) + "</span>", false );
		}
		else
		{
			pageController.Write( "<input class=\"InputText required\" type=\"text\" name=\"NAME\" id=\"NAME\" onkeyup=\"validateNameWithXmlRules(this.id, '" + StringsHelper.FormatUnicodeStringToHexa( pageController.GetLabel( "ProcessWorkflowNameDoesntFollowXmlRules" ) ) + "')\" maxlength=\"64\" value=\"" + pageController.Server.HtmlEncode( name ) + "\">", false );
			// Browse focuses NAME and then opens the field picker through showFieldSelect, which
			// fills the form via updateSelectedField.
			if( isDataFileSubflow || isPresentFormHtml )
				pageController.Write( "&nbsp;&nbsp;<input class=\"Button InlineButton\" type=\"button\" value=\"" + pageController.GetLabel( "ProcessDataFormLabelBrowse" ) + "\" onclick=\"document.getElementById('FORM_SAVE').NAME.focus();showFieldSelect();\">", false );
		}
		pageController.Write( "</td>" );
		pageController.Write( "</tr>" );
		pageController.Write( "<tr class=\"Row\">" );
		pageController.Write( "<td class=\"CellLabel\">", false );
		pageController.Write( "<span class=\"Label\" >" + pageController.GetLabel( "ProcessDataFormLabelDescription" ) + "</span>", false );
		pageController.Write( "</td>" );
		pageController.Write( "<td class=\"CellValue\">", false );
		// Browsers do not post disabled inputs, so in read-only mode a hidden DESCRIPTION carries
		// the value and the disabled box only displays it.
		if( isReadOnly )
		{
			pageController.RegisterHiddenField( "DESCRIPTION", description );
			pageController.Write( "<input class=\"InputText\" type=\"text\" name=\"DESCRIPTION\" maxlength=\"255\" value=\"" + pageController.Server.HtmlEncode( description ) + "\" disabled>", false );
		}
		else
		{
			pageController.Write( "<input class=\"InputText required\" type=\"text\" name=\"DESCRIPTION\" maxlength=\"255\" value=\"" + pageController.Server.HtmlEncode( description ) + "\">", false );
		}
		pageController.Write( "</td>" );
		pageController.Write( "</tr>" );
		pageController.Write( "<tr class=\"Row\">" );
		pageController.Write( "<td class=\"CellLabel\">", false );
		pageController.Write( "<span class=\"Label\" >" + pageController.GetLabel( "ProcessDataFormLabelDataType" ) + "</span>", false );
		pageController.Write( "</td>" );
		pageController.Write( "<td class=\"CellValue\">", false );
		// In read-only mode the type is posted in a hidden field and shown as its localized
		// description, looked up through GetDataTypes and read from the first row.
		if( isReadOnly )
		{
			DataSet					dataType;
			pageController.RegisterHiddenField( "ID_DATATYPE", datatypeId );
			dataType = processDataManager.GetDataTypes( datatypeId, new string[] { "DESCRIPTION" }, pageController.CurrentUserIdentity.LanguageCode );
			pageController.Write( "<span class=\"Label\" >" + DataAccess.GetStringFieldValue( dataType.Tables[ 0 ].Rows[ 0 ], "DESCRIPTION", String.Empty ) + "</span>", false );
			dataType.Dispose();
		}
		else
		{
			// When the type is locked, the select is renamed ID_DATATYPE_DISABLED and disabled.
			// The hidden ID_DATATYPE written below is then what gets posted and what
			// form.ID_DATATYPE in the scripts reads.
			pageController.Write( "<select class=\"Select\" name=\"ID_DATATYPE" + (isReadOnlyValue ? "_DISABLED" : "")  + "\" onChange=\"switchDatatype();\" " + (isReadOnlyValue ? "disabled" : "") + " >", false );
			DataSet					dataType;
			dataType = processDataManager.GetDataTypes( pageController.CurrentUserIdentity.LanguageCode );
			pageController.BuildSelectOptions( dataType.Tables[ 0 ], "ID_DATATYPE", "DESCRIPTION", datatypeId );
			dataType.Dispose();
			pageController.Write( "</select>", false );
			// If disabled we keep the information
			if( isReadOnlyValue ) pageController.RegisterHiddenField( "ID_DATATYPE", datatypeId );
		}
		pageController.Write( "</td>" );
		pageController.Write( "</tr>" );		
		// TEXT VALUE
		bool isFileDisabled = ! isReadOnly || ( isReadOnly && ! String.IsNullOrEmpty(valueText ) );
		pageController.Write( isFileDisabled ? "<tr id=\"dataSetValueText\" style=\"\" class=\"Row RowWithInnerTable\">" : "<tr id=\"dataSetValueText\" style=\"\" class=\"Row\">" );
		pageController.Write( "<td class=\"CellLabel\">", false );
		pageController.Write( "<span class=\"Label\" >" + pageController.GetLabel( "ProcessDataFormLabelDefaultValue" ) + "</span>", false );
		pageController.Write( "</td>" );
		pageController.Write( isFileDisabled ? "<td class=\"CellValue CellWithInnerTable\">" : "<td class=\"CellValue\">", false );
		// Set whenever the editor link was written, so the script that gives the link an href and
		// a title runs only when that anchor exists.
		bool resize = false;
		if( isReadOnly )
		{
			if( ! String.IsNullOrEmpty( valueText ) )
			{
				pageController.Write( "<textarea class=\"Textarea\" id=\"VALUE_TEXT\" name=\"VALUE_TEXT\" onmouseover=\"$(this).attr('title', $(this).val().length);\" readonly=\"readonly\">" + pageController.Server.HtmlEncode( valueText ) + "</textarea>", false );
				pageController.Write( "<a style=\"vertical-align:top;\" id=\"FORM_DATA_EDIT_TEXT_EDITOR_TEXT\" style=\"margin-left:4px;\">", false );
	            pageController.Write( "<img style=\"vertical-align:top; padding: 3px 0px 0px 4px;\" class=\"Image\" src=\"" + pageController.ImagesFolderPath + "data-view-editor.svg\" style=\"vertical-align:top;\" width=\"12\" height=\"12\" border=\"0\" /></a>", false );
				resize = true;
			}
			else
			{
				pageController.Write( "<span class=\"DisabledItem\">" + pageController.GetLabel( "ProcessDataFormLabelNoValueFound" ) + "</span>", false );
				// An empty hidden VALUE_TEXT keeps the field in the post even though no textarea
				// is shown.
				pageController.RegisterHiddenField( "VALUE_TEXT" );
			}
		}
		else 
		{
			pageController.Write( "<textarea class=\"Textarea\" id=\"VALUE_TEXT\" name=\"VALUE_TEXT\" onmouseover=\"$(this).attr('title', $(this).val().length);\" onkeyup=\"$(this).attr('title', $(this).val().length);\">" + pageController.Server.HtmlEncode( valueText ) + "</textarea>", false );
			pageController.Write( "<a style=\"vertical-align:top;\" id=\"FORM_DATA_EDIT_TEXT_EDITOR_TEXT\" style=\"margin-left:4px;\" >", false );
	        pageController.Write( "<img style=\"vertical-align:top; padding: 3px 0px 0px 4px;\"  class=\"Image\" src=\"" + pageController.ImagesFolderPath + "formeditor-edit.svg\" width=\"10\" height=\"10\" border=\"0\"/></a>", false );
			resize = true;
		}
		if (resize)
		{
			pageController.Write( "<script type=\"text/javascript\">" );
	        // Both modes open the editor with 'N' for the text value; only the tooltip label
	        // differs between viewing and editing.
	        pageController.Write( "  document.getElementById(\"FORM_DATA_EDIT_TEXT_EDITOR_TEXT\").href=\"javascript:editValueFile('N')\";" );
			pageController.Write( "  document.getElementById(\"FORM_DATA_EDIT_TEXT_EDITOR_TEXT\").title= \"" + ( isReadOnly ? pageController.GetLabel( "ProcessDataFormLabelTextViewToolTip" ) : pageController.GetLabel( "ProcessDataFormLabelTextEditToolTip" ) ) + "\" " );
			pageController.Write( "</script>" );
			
		}
		pageController.Write( "</td>" );
		pageController.Write( "</tr>" );
		// NUMERIC VALUE
		pageController.Write( "<tr id=\"dataSetValueNumeric\" style=\"\" class=\"Row\">" );
		pageController.Write( "<td class=\"CellLabel\">", false );
		pageController.Write( "<span class=\"Label\" >" + pageController.GetLabel( "ProcessDataFormLabelDefaultValue" ) + "</span>", false );
		pageController.Write( "</td>" );
		pageController.Write( "<td class=\"CellValue\">", false );
		if( isReadOnly )
		{
			// A null numeric default is shown as the 'no value' label and posted as an empty
			// hidden field.
			if( valueNumericIsNull )
			{
				pageController.Write( "<span class=\"DisabledItem\">" + pageController.GetLabel( "ProcessDataFormLabelNoValueFound" ) + "</span>", false );
				pageController.RegisterHiddenField( "VALUE_NUMERIC" );
			}
			else
			{
				// A whole number is printed with N0, which uses the current culture's group
				// separator: 1234 becomes "1,234" under en-US. The same text is posted in the
				// hidden field.
				if ( valueNumeric % 1 == 0) // If nombre est entier
				{
					pageController.Write( "<span class=\"Label\">" + valueNumeric.ToString("N0") + "</span>", false );
					pageController.RegisterHiddenField("VALUE_NUMERIC", valueNumeric.ToString("N0") );
				}
				else
				{
					// The number of decimals is counted from the invariant-culture string so that
					// N keeps every stored digit. For 3.25 the string is "3.25", which has two
					// digits after the dot, so the format is N2. 0.00001 prints as "1E-05", the
					// part after "E-" parses to 5, and N5 shows 0.00001.
					int cpt = 0;
					if (valueNumeric.ToString( CultureInfo.InvariantCulture ).Contains("."))
					{
						cpt = valueNumeric.ToString( CultureInfo.InvariantCulture ).Split('.')[1].Length;
					}
					else if (valueNumeric.ToString( CultureInfo.InvariantCulture ).Contains("E-"))
					{
						Int32.TryParse( valueNumeric.ToString( CultureInfo.InvariantCulture ).Split(new string[]{"E-"}, StringSplitOptions.None)[1], out cpt );
					}
					pageController.Write("<span class=\"Label\">" + valueNumeric.ToString("N" + cpt) + "</span>", false );
					pageController.RegisterHiddenField("VALUE_NUMERIC", valueNumeric.ToString("N" + cpt) );
				}
			}
		}
		else 
		{
			// Same digit rules as the read-only branch, but the result goes into an editable
			// input, and a null default gives an empty box.
			if( valueNumericIsNull )
			{
				pageController.Write("<input class=\"InputText\" maxlength=\"255\" type=\"text\" id=\"VALUE_NUMERIC\" name=\"VALUE_NUMERIC\" value=\"\">", false );
			}
			else if (valueNumeric % 1 == 0) // If nombre est entier
			{
				pageController.Write("<input class=\"InputText\" maxlength=\"255\" type=\"text\" id=\"VALUE_NUMERIC\" name=\"VALUE_NUMERIC\" value=\""+valueNumeric.ToString("N0")+"\">", false );			
			}
			else
			{
				int cpt = 0;
				if (valueNumeric.ToString( CultureInfo.InvariantCulture ).Contains("."))
				{
					cpt = valueNumeric.ToString( CultureInfo.InvariantCulture ).Split('.')[1].Length;
				}
				else if (valueNumeric.ToString( CultureInfo.InvariantCulture ).Contains("E-"))
				{
					Int32.TryParse( valueNumeric.ToString( CultureInfo.InvariantCulture ).Split(new string[]{"E-"}, StringSplitOptions.None)[1], out cpt );
				}
				pageController.Write("<input class=\"InputText\" maxlength=\"255\" type=\"text\" id=\"VALUE_NUMERIC\" name=\"VALUE_NUMERIC\" value=\""+valueNumeric.ToString("N" + cpt)+"\">", false );
			}
		}

		pageController.Write( "</td>" );
		pageController.Write( "</tr>" );
		// DATETIME VALUE
		pageController.Write( "<tr id=\"dataSetValueDate\" style=\"\" class=\"Row\">" );
		// Read-only mode shows the 'g' text and posts it in a hidden VALUE_DATETIME. Editable mode
		// splits the value into VALUE_DATE and VALUE_TIME inputs, prefilled from formDate and
		// formTime.
		pageController.Write( "<td class=\"CellLabel\">" );
		pageController.Write( "<span class=\"Label\" >" + pageController.GetLabel( "ProcessDataFormLabelDefaultValue" ) + "</span>" );
		pageController.Write( "</td>" );
		if( isReadOnly )
		{
			pageController.Write( "<td class=\"CellValue\">", false );
			if( ! String.IsNullOrEmpty( valueDateTime ) )
			{
				pageController.Write( "<span class=\"Label\">" + valueDateTime + "</span>", false );
				pageController.RegisterHiddenField( "VALUE_DATETIME", valueDateTime );
			}
			else
			{
				pageController.Write( "<span class=\"DisabledItem\">" + pageController.GetLabel( "ProcessDataFormLabelNoValueFound" ) + "</span>", false );
				pageController.RegisterHiddenField( "VALUE_DATETIME" );
			}
			pageController.Write( "</td>" );
		}
		else 
		{
			pageController.Write( "<td class=\"CellValue\">" );
			pageController.Write( "<table class=\"DateTime\" cellpadding=\"0\" cellspacing=\"0\">" );
			pageController.Write( "<tr class=\"Row\">" );
			pageController.Write( "<td class=\"CellCalendar\">" );
			pageController.Write( "<input type=\"text\" class=\"InputText inputDate\" maxlength=\"13\" style=\"width:80px;\" id=\"VALUE_DATE\" name=\"VALUE_DATE\" value=\"" + pageController.Server.HtmlEncode( formDate ) + "\" onChange=\"$(this).valid()\">");
			pageController.Write( "</td>" );
			pageController.Write( "<td class=\"CellTime\">" );
			// initHour and autoCompleteTime work on VALUE_TIME. The increase and decrease buttons
			// start on mouse down, clear isButtonDown on mouse up or when the pointer leaves, and
			// return focus to VALUE_TIME.
			pageController.Write( "&nbsp;<input class=\"InputText time\" type=\"text\" name=\"VALUE_TIME\" id=\"VALUE_TIME\" maxlength=5 value=\"" + formTime + "\" onFocus=\"initHour(document.getElementById('FORM_SAVE').VALUE_TIME);\" onChange=\"autoCompleteTime(this)\" onBlur=\"autoCompleteTime(this)\">");
			pageController.Write( "</td>" );
			pageController.Write( "<td class=\"CellTime\">" );
			pageController.Write( "<table class=\"TimeButtonIncreaseDecrease\" cellspacing=\"0\" cellpadding=\"0\">" );
			pageController.Write( "<tr class=\"Row\">" );
			pageController.Write( "<td class=\"Cell\"><input type=\"button\" class=\"ButtonIncrease\" onMouseDown=\"initIncrease('VALUE_TIME');\" onMouseUp=\"isButtonDown=false;document.getElementById('FORM_SAVE').VALUE_TIME.focus();\" onMouseOut=\"isButtonDown=false;document.getElementById('FORM_SAVE').VALUE_TIME.focus();\" />" );
			pageController.Write( "</td>" );
			pageController.Write( "</tr>" );
			pageController.Write( "<tr class=\"Row\">" );
			pageController.Write( "<td class=\"Cell\"><input type=\"button\" class=\"ButtonDecrease\" type=\"button\" onMouseDown=\"initDecrease('VALUE_TIME');\" onMouseUp=\"isButtonDown=false;document.getElementById('FORM_SAVE').VALUE_TIME.focus();\" onMouseOut=\"isButtonDown=false;document.getElementById('FORM_SAVE').VALUE_TIME.focus();\" />" );
			pageController.Write( "</td>" );
			pageController.Write( "</tr>" );
			pageController.Write( "</table>" );
			pageController.Write( "</td>" );
			pageController.Write( "<td class=\"CellValueNoBorder\" style=\"padding-left:5px\">", false );
			pageController.Write( "<span class=\"Label\">(" + pageController.GetLabel( "ProcessDataFormLabel24HourFormat" ) + ")</span>", false );
			pageController.Write( "</td>" );
			pageController.Write( "</tr>" );
			pageController.Write( "</table>" );
			pageController.Write( "</td>" );
		}
		pageController.Write( "</tr>" );
		// FORMAT
		pageController.Write( "<tr id=\"formatData\" style=\"\" class=\"Row\">" );
		// Preset lists exist only for NUMERIC and DATETIME; other types get only the custom entry.
		// An option is selected when its value equals the stored formatString exactly: a stored
		// "{0:N}" on a NUMERIC field selects the Number entry. Any other string leaves the custom
		// entry first and selected by default.
		pageController.Write( "<td class=\"CellLabel\"><span class=\"Label\">" + pageController.GetLabel( "ProcessDataFormLabelFormat" ) + "</span></td>" );
		pageController.Write( "<td class=\"CellValue\"><span class=\"Label\">", false );
		pageController.Write( "<select class=\"Select\" name=\"FORMAT_STRING\" onChange=\"onChangeFormatString();\">", false );
		pageController.Write( "<option value=\"\">" + pageController.GetLabel( "ProcessDataFormLabelFormatCustom" ) + "</option>" );
		switch( datatypeId )
		{
			case "NUMERIC" :
				pageController.Write( "<option value=\"{0:C}\" " + ( "{0:C}" == formatString ? "selected" : "" ) + ">" + pageController.GetLabel( "ProcessDataFormLabelFormatCurrency" ) + "</option>" );
				pageController.Write( "<option value=\"{0:D}\" " + ( "{0:D}" == formatString ? "selected" : "" ) + ">" + pageController.GetLabel( "ProcessDataFormLabelFormatDecimal" ) + "</option>" );
				pageController.Write( "<option value=\"{0:E}\" " + ( "{0:E}" == formatString ? "selected" : "" ) + ">" + pageController.GetLabel( "ProcessDataFormLabelFormatScientific" ) + "</option>" );
				pageController.Write( "<option value=\"{0:F}\" " + ( "{0:F}" == formatString ? "selected" : "" ) + ">" + pageController.GetLabel( "ProcessDataFormLabelFormatFixedPoint" ) + "</option>" );
				pageController.Write( "<option value=\"{0:G}\" " + ( "{0:G}" == formatString ? "selected" : "" ) + ">" + pageController.GetLabel( "ProcessDataFormLabelFormatGeneral" ) + "</option>" );
				pageController.Write( "<option value=\"{0:N}\" " + ( "{0:N}" == formatString ? "selected" : "" ) + ">" + pageController.GetLabel( "ProcessDataFormLabelFormatNumber" ) + "</option>" );
				pageController.Write( "<option value=\"{0:P}\" " + ( "{0:P}" == formatString ? "selected" : "" ) + ">" + pageController.GetLabel( "ProcessDataFormLabelFormatPercent" ) + "</option>" );
				pageController.Write( "<option value=\"{0:R}\" " + ( "{0:R}" == formatString ? "selected" : "" ) + ">" + pageController.GetLabel( "ProcessDataFormLabelFormatRoundTrip" ) + "</option>" );
				pageController.Write( "<option value=\"{0:X}\" " + ( "{0:X}" == formatString ? "selected" : "" ) + ">" + pageController.GetLabel( "ProcessDataFormLabelFormatHexadecimal" ) + "</option>" );
				break;
			case "DATETIME" :
				pageController.Write( "<option value=\"{0:d}\" " + ( "{0:d}" == formatString ? "selected" : "" ) + ">" + pageController.GetLabel( "ProcessDataFormLabelFormatShortDate" ) + "</option>" );
				pageController.Write( "<option value=\"{0:D}\" " + ( "{0:D}" == formatString ? "selected" : "" ) + ">" + pageController.GetLabel( "ProcessDataFormLabelFormatLongDate" ) + "</option>" );
				pageController.Write( "<option value=\"{0:f}\" " + ( "{0:f}" == formatString ? "selected" : "" ) + ">" + pageController.GetLabel( "ProcessDataFormLabelFormatFullDateShortTime" ) + "</option>" );
				pageController.Write( "<option value=\"{0:F}\" " + ( "{0:F}" == formatString ? "selected" : "" ) + ">" + pageController.GetLabel( "ProcessDataFormLabelFormatFullDateLongTime" ) + "</option>" );
				pageController.Write( "<option value=\"{0:g}\" " + ( "{0:g}" == formatString ? "selected" : "" ) + ">" + pageController.GetLabel( "ProcessDataFormLabelFormatGeneralDateShortTime" ) + "</option>" );
				pageController.Write( "<option value=\"{0:G}\" " + ( "{0:G}" == formatString ? "selected" : "" ) + ">" + pageController.GetLabel( "ProcessDataFormLabelFormatGeneralDateLongTime" ) + "</option>" );
				pageController.Write( "<option value=\"{0:M}\" " + ( "{0:M}" == formatString ? "selected" : "" ) + ">" + pageController.GetLabel( "ProcessDataFormLabelFormatMonthDay" ) + "</option>" );
				pageController.Write( "<option value=\"{0:o}\" " + ( "{0:o}" == formatString ? "selected" : "" ) + ">" + pageController.GetLabel( "ProcessDataFormLabelFormatRoundTripDateTime" ) + "</option>" );
				pageController.Write( "<option value=\"{0:r}\" " + ( "{0:r}" == formatString ? "selected" : "" ) + ">" + pageController.GetLabel( "ProcessDataFormLabelFormatRFC1123DateTime" ) + "</option>" );
				pageController.Write( "<option value=\"{0:s}\" " + ( "{0:s}" == formatString ? "selected" : "" ) + ">" + pageController.GetLabel( "ProcessDataFormLabelFormatSortableDateTime" ) + "</option>" );
				pageController.Write( "<option value=\"{0:t}\" " + ( "{0:t}" == formatString ? "selected" : "" ) + ">" + pageController.GetLabel( "ProcessDataFormLabelFormatShortTime" ) + "</option>" );
				pageController.Write( "<option value=\"{0:T}\" " + ( "{0:T}" == formatString ? "selected" : "" ) + ">" + pageController.GetLabel( "ProcessDataFormLabelFormatLongTime" ) + "</option>" );
				pageController.Write( "<option value=\"{0:u}\" " + ( "{0:u}" == formatString ? "selected" : "" ) + ">" + pageController.GetLabel( "ProcessDataFormLabelFormatUniversalSortableDateTime" ) + "</option>" );
				pageController.Write( "<option value=\"{0:U}\" " + ( "{0:U}" == formatString ? "selected" : "" ) + ">" + pageController.GetLabel( "ProcessDataFormLabelFormatUniversalFullDateTime" ) + "</option>" );
				pageController.Write( "<option value=\"{0:Y}\" " + ( "{0:Y}" == formatString ? "selected" : "" ) + ">" + pageController.GetLabel( "ProcessDataFormLabelFormatYearMonth" ) + "</option>" );
				break;
		}
		pageController.Write( "</select>" );
		pageController.Write( "</td>" );
		pageController.Write( "</tr>" );
		pageController.Write( "<tr id=\"formatDataCustom\" class=\"Row\">" );
		pageController.Write( "<td class=\"CellLabel\"><span class=\"Label\">" + pageController.GetLabel( "ProcessDataFormLabelCustom" ) + "</span></td>" );
		pageController.Write( "<td class=\"CellValue\"><span class=\"Label\">", false );
		// The stored string is also placed in the custom box, so a custom format is kept while
		// editing; onChange copies the typed text into option 0.
		pageController.Write( "<input class=\"InputText\" maxlength=\"255\" type=\"text\" id=\"FORMAT_CUSTOM\" name=\"FORMAT_CUSTOM\" value=\"" + pageController.Server.HtmlEncode( formatString ) + "\" onChange=\"javascript:{setFormatString(this.value)}\" >", false );
		pageController.Write( "</td>" );
		pageController.Write( "</tr>" );
		pageController.Write( "<tr id=\"formatDataPrecision\" class=\"Row\">" );
		pageController.Write( "<td class=\"CellLabel\"><span class=\"Label\">" + pageController.GetLabel( "ProcessDataFormLabelPrecision" ) + "</span></td>" );
		pageController.Write( "<td class=\"CellValue\"><span class=\"Label\">", false );
		// A two-character 'digits' field, disabled unless the stored type is NUMERIC; init then
		// adjusts it through switchDatatype and onChangeFormatString.
		pageController.Write( "<input class=\"InputText digits\" style=\"width:25px;\" maxlength=\"2\" type=\"text\" id=\"FORMAT_PRECISION\" name=\"FORMAT_PRECISION\" value=\"" + formatPrecision.ToString() + "\" " + ( datatypeId == "NUMERIC" ? "" : "disabled" ) + " >", false );
		pageController.Write( "</td>" );
		pageController.Write( "</tr>" );
		// Each specific culture becomes an option keyed by its name and labeled with its English
		// name, currency English name and currency symbol, sorted by that label. The leading empty
		// option stands for the user's own culture.
		KeyedList						sortCultures = new KeyedList();
		pageController.Write( "<tr id=\"formatDataCulture\" class=\"Row\">" );
		pageController.Write( "<td class=\"CellLabel\"><span class=\"Label\">" + pageController.GetLabel( "ProcessDataFormLabelCulture" ) + "</span></td>" );
		pageController.Write( "<td class=\"CellValue\"><span class=\"Label\">", false );
		pageController.Write( "<select class=\"Select\" name=\"FORMAT_CULTURE\">", false );
		pageController.Write( "<option value=\"\">" + pageController.GetLabel( "ProcessDataFormLabelCultureUser" ) + "</option>" );
		foreach( CultureInfo cultureInfo in CultureInfo.GetCultures( CultureTypes.SpecificCultures ) )
		{
			RegionInfo regionInfo = new RegionInfo( cultureInfo.Name );
			sortCultures.Add( cultureInfo.Name, cultureInfo.EnglishName + " - " + regionInfo.CurrencyEnglishName + "(" + regionInfo.CurrencySymbol +")" );
		}
		sortCultures.Sort( KeyedListSortOrder.ByValue );
		pageController.BuildSelectOptions( sortCultures, formatCulture );
		pageController.Write( "</select></td>" );
		pageController.Write( "</tr>" );
		// Key 0 stands for the user's own time zone and is listed first, so a FORMAT_TIMEZONE of
		// 0, which is also the NULL fallback, selects it. The select tag is closed with '>' only
		// after the disabled attribute has been decided.
		TimeZoneInformation[]			timeZones = TimeZoneInformation.GetTimeZones();
		KeyedList						sortTimezones = new KeyedList();
		pageController.Write( "<tr class=\"Row\">" );
		pageController.Write( "<td class=\"CellLabel\"><span class=\"Label\">" + pageController.GetLabel( "ProcessDataFormLabelTimeZone" ) + "</span></td>" );
		pageController.Write( "<td class=\"CellValue\"><select class=\"Select\" name=\"FORMAT_TIMEZONE\"" + ( datatypeId == "DATETIME" ? "" : "disabled" ) , false );
		sortTimezones.Add( 0, pageController.GetLabel( "ProcessDataFormLabelTimeZoneUser" ) );
		foreach( TimeZoneInformation timeZone in timeZones ) sortTimezones.Add( timeZone.Identifier, timeZone.DisplayName );
		pageController.Write( ">", false );
		pageController.BuildSelectOptions( sortTimezones, formatTimezone );
		pageController.Write( "</select></td>" );
		pageController.Write( "</tr>" );
		// FILE VALUE
		FileSizeInfo					fileSizeInfo = IOHelper.FormatFileSize( valueFileSize );
		// FormatFileSize yields a size and a unit; the unit is appended to "FileSize" to form the
		// key of the unit's label.
		pageController.Write( "<tr id=\"dataSetValueFileLink\" style=\"\" class=\"Row\">" );
		pageController.Write( "<td class=\"CellLabel\">", false );
		pageController.Write( "<span class=\"Label\">" + pageController.GetLabel( "ProcessDataFormLabelDefaultValue" ) + "</span>", false );
		pageController.Write( "</td>" );
		pageController.Write("<td class=\"CellValue\">", false );
		pageController.Write( "<span class=\"Label\">" );
		// Without a stored file, the row shows the 'no file' label and, when editable, a link that
		// creates one in the editor. With a file, it shows a download link that submits
		// FORM_DOWNLOAD, the name shortened by Ellipses to 15, the size and the update timestamp.
		if( ! defaultValueIsSet )
		{
            pageController.Write( pageController.GetLabel( "ProcessDataFormLabelNoFileFound" ) + (!isReadOnly ? "&nbsp; <a class=\"Link\" href=\"javascript:createFile();\" title=\"" + pageController.GetLabel( "ProcessDataFormLabelFileCreateToolTip" ) + "\" > <img class=\"Image\" src=\"" + pageController.ImagesFolderPath + "formeditor-edit.svg\" width=\"10\" height=\"10\" border=\"0\" /> </a>  " : ""), false );
		}
		else
		{
			pageController.Write( "<a class=\"Link\" href=\"javascript:document.getElementById('FORM_DOWNLOAD').submit();\" title=\"" + pageController.Server.HtmlEncode( valueFileName ) + "\" >  " + pageController.Server.HtmlEncode( StringsHelper.Ellipses( valueFileName, 15 ) ) + "</a> &nbsp; (" + String.Format( "{0} {1}", fileSizeInfo.Size, pageController.GetLabel( "FileSize" + fileSizeInfo.Unit) ) + ") - " + valueFileUpdateTimeStamp, false );
		}
		// The editor link stays visible only if the client-side isExtensionSupported accepts the
		// file name; otherwise it is hidden. The name goes through JavaScriptStringEncode so it
		// fits inside the single-quoted literal.
		if ( defaultValueIsSet )
		{
			pageController.Write( "<a id=\"FORM_DATA_EDIT_TEXT_EDITOR\" style=\"margin-left:5px; margin-right:5px;\" >", false );
			pageController.Write( "<img class=\"Image\" src=\"" + pageController.ImagesFolderPath + ( isReadOnly ? "data-view-editor.svg\" style=\"vertical-align:top;\" width=\"12\" height=\"12\"" : "formeditor-edit.svg\" width=\"10\" height=\"10\"" ) + " border=\"0\" /></a>", false );
			if( ! isReadOnly )
			{
				pageController.Write( "<a class=\"Link\" href=\"javascript:deleteValueFile();\" title=\"" + pageController.GetLabel( "ProcessDataFormLabelFileDeleteToolTip" ) + "\" >", false );
				pageController.Write( "<img class=\"Image\" src=\"" + pageController.ImagesFolderPath + "delete.svg\" width=\"10\" height=\"10\" border=\"0\" /> </a>", false );
			}
			pageController.Write( "<script type=\"text/javascript\">" );
			pageController.Write("  var isModeSupported = isExtensionSupported('" + HttpUtility.JavaScriptStringEncode( valueFileName ) +"');" );
			pageController.Write("  if(isModeSupported){" );
			pageController.Write("      document.getElementById(\"FORM_DATA_EDIT_TEXT_EDITOR\").className=\"Link\";" );
			pageController.Write("      document.getElementById(\"FORM_DATA_EDIT_TEXT_EDITOR\").title=\"" + pageController.GetLabel( isReadOnly ? "ProcessDataFormLabelFileViewToolTip" : "ProcessDataFormLabelFileEditToolTip" ) + "\";" );
			pageController.Write("      document.getElementById(\"FORM_DATA_EDIT_TEXT_EDITOR\").href=\"javascript:editValueFile('Y');\"; " );
			pageController.Write("  }" );
			pageController.Write("  else{" );
			pageController.Write("      document.getElementById(\"FORM_DATA_EDIT_TEXT_EDITOR\").style.display=\"none\";");
			pageController.Write("  }" );
			pageController.Write( "</script>" );
		}
		pageController.Write( "</span>" );
		pageController.Write( "</td>" );
		pageController.Write( "</tr>" );
		// The upload input is named VALUE_FILE_UPDATE, which is the name setFormEncodingType tests
		// when it switches to multipart encoding.
		if( !isReadOnly )
		{
			pageController.Write( "<tr id=\"dataSetValueFileUpload\" class=\"Row\">" );
			pageController.Write( "<td class=\"CellLabel\">", false );
			pageController.Write( "<span class=\"Label\" >&nbsp;</span>", false );
			pageController.Write( "</td>" );
			pageController.Write( "<td class=\"CellValue\">", false );
			pageController.Write( "<input id=\"VALUE_FILE_UPDATE_DATA\" type=\"file\" class=\"InputFile\" name=\"VALUE_FILE_UPDATE\"/ title=\" \" >", false );
			pageController.Write( "</td>" );
			pageController.Write( "</tr>" );
		}
		// DIRECTION
		if( isProcessSubflow )
		{
			// Direction exists only for subflows. Read-only mode shows a label, and a null or
			// unknown value shows as 'No'. Editable mode writes four radios, and the NO radio is
			// checked only when direction is null.
			pageController.Write( "<tr class=\"Row\">" );
			pageController.Write( "<td class=\"CellLabel\">", false );
			pageController.Write( "<span class=\"Label\" >" + pageController.GetLabel( "ProcessDataFormLabelDirection" ) + "</span>", false );
			pageController.Write( "</td>" );
			pageController.Write( "<td class=\"CellValue\">", false );
			if( isReadOnly )
			{
				pageController.Write( "<span class=\"Label\" >", false );
				switch( direction )
				{
					case "IN" :
						pageController.Write( pageController.GetLabel( "ProcessDataFormLabelDirectionIn" ) + " (" + pageController.GetLabel( "ProcessDataFormLabelDirectionInText" ) + ")", false );
						break;
					case "INOUT" :
						pageController.Write( pageController.GetLabel( "ProcessDataFormLabelDirectionInOut" ) + " (" + pageController.GetLabel( "ProcessDataFormLabelDirectionInOutText" ) + ")", false );
						break;
					case "OUT" :
						pageController.Write( pageController.GetLabel( "ProcessDataFormLabelDirectionOut" ) + " (" + pageController.GetLabel( "ProcessDataFormLabelDirectionOutText" ) + ")", false );
						break;
					case "NO" :
						pageController.Write( pageController.GetLabel( "ProcessDataFormLabelDirectionNo" ), false );
						break;
					default :
						pageController.Write( pageController.GetLabel( "ProcessDataFormLabelDirectionNo" ) );
						break;
				}
				pageController.Write( "</span>", false );
			}
			else 
			{
				pageController.Write( "<input class=\"RadioButton\" type=\"Radio\" name=\"DIRECTION\" value=\"NO\"" + ( direction == null ? "checked=\"checked\"" : "" ) + " onclick=\"\" />", false );
				pageController.Write( "<span class=\"RadioButtonLabel\" >" + pageController.GetLabel( "ProcessDataFormLabelDirectionNo" ) + "</span>&nbsp;", false );
				pageController.Write( "<input class=\"RadioButton\" type=\"Radio\" name=\"DIRECTION\" value=\"IN\"" + ( direction == "IN" ? "checked=\"checked\"" : "" ) + " onclick=\"\" />", false );
				pageController.Write( "<span class=\"RadioButtonLabel\" >" + pageController.GetLabel( "ProcessDataFormLabelDirectionIn" ) + "</span>&nbsp;", false );
				pageController.Write( "<input class=\"RadioButton\" type=\"Radio\" name=\"DIRECTION\" value=\"INOUT\"" + ( direction == "INOUT" ? "checked=\"checked\"" : "" ) + " onclick=\"\" />", false );
				pageController.Write( "<span class=\"RadioButtonLabel\" >" + pageController.GetLabel( "ProcessDataFormLabelDirectionInOut" ) + "</span>&nbsp;", false );
				pageController.Write( "<input class=\"RadioButton\" type=\"Radio\" name=\"DIRECTION\" value=\"OUT\"" + ( direction == "OUT" ? "checked=\"checked\"" : "" ) + " onclick=\"\" />", false );
				pageController.Write( "<span class=\"RadioButtonLabel\" >" + pageController.GetLabel( "ProcessDataFormLabelDirectionOut" ) + "</span>", false );
			}
			pageController.Write( "</td>" );
			pageController.Write( "</tr>" );
		}
		// SECURITY
		pageController.Write( "<tr class=\"Row RowWithInnerTable\">" );
		// Both security radios are disabled in read-only mode and in add mode, where ID_RELDATA is
		// still -1.
		pageController.Write( "<td class=\"CellLabel\">", false );
		pageController.Write( "<span class=\"Label\" >" + pageController.GetLabel( "ProcessDataFormLabelSecurity" ) + "</span>", false );
		pageController.Write( "</td>" );
		pageController.Write( "<td class=\"CellWithInnerTable\">" );
		pageController.Write( "<table class=\"InnerTable\" cellpadding=\"0\" cellspacing=\"0\">" );
		pageController.Write( "<tr class=\"Row\">" );
		pageController.Write( "<td class=\"CellValue\">", false );
		pageController.Write( "<input class=\"RadioButton\" type=\"Radio\" name=\"RESTRICT_ALL\" value=\"N\"" + ( restrictAll == "N" ? " checked=\"checked\"" : "" ) + ( isReadOnly || isNewData ? " disabled" : " onclick=\"setSecurity();\"" ) + " />", false );
		// The link and the grey text show the same participant list, shortened by Ellipses to 20,
		// or the 'all' label when no participant is stored. restrictAll decides which of the two
		// starts visible, and setSecurity swaps them.
		pageController.Write( "<a id=\"SECURITY_ON\" " + ( restrictAll == "Y" ? " style=\"display:none\"" : "" ) + " style=\"text-decoration:none;\" " + ( isReadOnly || isNewData ? " class=\"DisabledLink\">" : " class=\"Link\" href=\"javascript:security()\">" ) + ( ! String.IsNullOrEmpty( participants ) ? pageController.Server.HtmlEncode( StringsHelper.Ellipses( participants, 20 ) ) : pageController.GetLabel( "ProcessDataFormLabelSecurityAll" ) ) + "</a>", false );
		pageController.Write( "<span class=\"DisabledItem\" id=\"SECURITY_OFF\" style=\"text-decoration:none;" + ( restrictAll == "Y" ? "" : "display:none;" ) + "\">" + ( ! String.IsNullOrEmpty( participants ) ? pageController.Server.HtmlEncode( StringsHelper.Ellipses( participants, 20 ) ) : pageController.GetLabel( "ProcessDataFormLabelSecurityAll" ) ) + "</span>", false );
		pageController.Write( "</td>" );
		pageController.Write( "<tr class=\"Row\">" );
		pageController.Write( "<td class=\"CellValue\">", false );
		pageController.Write( "<input class=\"RadioButton\" type=\"Radio\" name=\"RESTRICT_ALL\" value=\"Y\"" + ( restrictAll == "Y" ? " checked=\"checked\"" : "" ) + ( isReadOnly || isNewData ? " disabled" : " onclick=\"setSecurity();\"" ) + " />", false );
		pageController.Write( "<span class=\"Label\" >" + pageController.GetLabel( "ProcessDataFormLabelSecurityNone" ) + "</span>", false );
		pageController.Write( "</td>" );
		pageController.Write( "</tr>" );
		pageController.Write( "</table>" );
		pageController.Write( "</td>" );
		// VISIBILITY
		pageController.Write( "<tr class=\"Row RowWithInnerTable\">" );
		// Search stays disabled for invisible or FILE fields, and the two column boxes for
		// invisible fields. These are the same rules that setVisibility and switchDatatype apply
		// on the client.
		pageController.Write( "<td class=\"CellLabel\">", false );
		pageController.Write( "<span class=\"Label\" >" + pageController.GetLabel( "ProcessDataFormLabelVisibility" ) + "</span>", false );
		pageController.Write( "</td>" );
		pageController.Write( "<td class=\"CellWithInnerTable\">" );
		pageController.Write( "<table class=\"InnerTable\" cellpadding=\"0\" cellspacing=\"0\">" );
		pageController.Write( "<tr class=\"Row\">" );
		pageController.Write( "<td class=\"CellValue\">", false );
		pageController.Write( "<input class=\"CheckBox\" type=\"CheckBox\" name=\"DATA_VISIBILITY\" value=\"Y\"" + ( visible ? "checked=\"checked\"" : "" ) + " onclick=\"setVisibility();\" />", false );
		pageController.Write( "<span class=\"Label\">" + pageController.GetLabel( "ProcessDataFormLabelVisiShow" ) + "</span>", false );
		pageController.Write( "</td>" );
		pageController.Write( "</tr>" );
		pageController.Write( "<tr class=\"Row\">" );
		pageController.Write( "<td class=\"CellValue\">", false );
		pageController.Write( "<input class=\"CheckBox\" type=\"CheckBox\" name=\"DATA_DEFAULT_SEARCH\" value=\"Y\"" + ( displaySearch ? "checked=\"checked\"" : "" ) + ( ! visible || datatypeId == "FILE" ? " disabled" : "" ) + " />", false );
		pageController.Write( "<span class=\"Label\" >" + pageController.GetLabel( "ProcessDataFormLabelVisiSearch" ) + "</span>", false );
		pageController.Write( "</td>" );
		pageController.Write( "</tr>" );
		pageController.Write( "<tr class=\"Row\">" );
		pageController.Write( "<td class=\"CellValue\">", false );
		pageController.Write( "<input class=\"CheckBox\" type=\"CheckBox\" name=\"DATA_DEFAULT_COLUMN\" value=\"Y\"" + ( displayList ? "checked=\"checked\"" : "" ) + ( ! visible ? " disabled" : "" ) + "  onclick=\"setColumnSizeVisibility();\" />", false );
		pageController.Write( "<span class=\"Label\" >" + pageController.GetLabel( "ProcessDataFormLabelVisiList" ) + "</span>", false );
		pageController.Write( "</td>" );
		pageController.Write( "</tr>" );
		pageController.Write( "<tr class=\"Row\">" );
		pageController.Write( "<td class=\"CellValue\">", false );
		pageController.Write( "<input class=\"CheckBox\" type=\"CheckBox\" name=\"DATA_HOME_COLUMN\" value=\"Y\"" + ( displayHome ? "checked=\"checked\"" : "" ) + ( ! visible ? " disabled" : "" ) + "  onclick=\"setColumnSizeVisibility();\" />", false );
		pageController.Write( "<span class=\"Label\" >" + pageController.GetLabel( "ProcessDataFormLabelVisiHome" ) + "</span>", false );
		pageController.Write( "</td>" );
		pageController.Write( "</tr>" );
		pageController.Write( "<tr class=\"Row\">" );
		pageController.Write( "<td class=\"CellValue\" style=\"padding-top:7px;\">", false );
		pageController.Write( "<span class=\"Label\" >" + pageController.GetLabel( "ProcessDataFormLabelVisiWidth" ) + "</span>" );
		// With neither column box checked, the width box is disabled. Otherwise it carries
		// 'required digits', unless the page is read-only or the field is invisible, in which case
		// it is disabled instead. A displaySize of -1 renders as an empty box.
		if( ! displayList && ! displayHome )
		{
			pageController.Write( "<input class=\"InputText\" style=\"width:50px\" maxlength=\"4\" type=\"text\" name=\"DISP_SIZE\" value=\"" + ( displaySize > -1 ? displaySize.ToString() : "" ) + "\" disabled>", false );
		}
		else
		{
			pageController.Write( "<input class=\"InputText " + ( isReadOnly || ! visible ? "" : " required digits" ) + "\" style=\"width:50px\" maxlength=\"4\"type=\"text\" name=\"DISP_SIZE\" value=\"" + ( displaySize > -1 ? displaySize.ToString() : "" ) + "\"" + ( isReadOnly || ! visible ? " disabled" : "" ) + "\">", false );
		}
		pageController.Write( "</td>" );
		pageController.Write( "</tr>" );
		pageController.Write( "</table>" );
		pageController.Write( "</td>" );
		pageController.Write( "</tr>" );
		//	Readonly
		pageController.Write( "<tr class=\"Row\">" );
		// Read-only mode posts the stored flag in a hidden field and shows Yes or No. In editable
		// mode the box is disabled for a subflow field that has any stored direction.
		pageController.Write( "<td class=\"CellLabel\">", false );
		pageController.Write( "<span class=\"Label\">" + pageController.GetLabel( "ProcessDataFormLabelReadOnly" ) + "</span>", false );
		pageController.Write( "</td>" );
		pageController.Write( "<td class=\"CellValue\">", false );
		if( isReadOnly )
		{
			pageController.RegisterHiddenField( "READ_ONLY", readOnly );
			pageController.Write( "<span class=\"Label\">" + ( readOnly == "Y" ? pageController.GetLabel( "ProcessDataFormLabelYes" ) : pageController.GetLabel( "ProcessDataFormLabelNo" ) ) + "</span>", false );
		}
		else
		{
			pageController.Write( "<input class=\"CheckBox\" type=\"CheckBox\" name=\"READ_ONLY\" value=\"Y\"" + ( readOnly == "Y" ? " checked=\"checked\"" : "" ) + ( isProcessSubflow && direction != null ? " disabled" : "" ) + " />", false );
			pageController.Write( "<span class=\"Label\">" + pageController.GetLabel( "ProcessDataFormLabelReadOnlyText" ) + "</span>" );
		}
		pageController.Write( "</td>" );
		pageController.Write( "</tr>" );
		pageController.Write( "</table>" );
		pageController.Write( "</div>" );
		pageController.Write( "</div>" );
		pageController.Write( "</form>" );
		
		// Footer
		pageController.Write( "<table class=\"Footer\" cellpadding=\"0\" cellspacing=\"0\">" );
		pageController.Write( "<tr class=\"Row\">" );
		pageController.Write( "<td class=\"Cell\">", false );
		// The delete button appears only in edit mode. It is disabled for a read-only process, for
		// the FORM_HTML field of a built-in form, and when IsProcessDataDeletionAllowed refuses;
		// because of short-circuiting, that database call runs only when the first two tests are
		// false.
		if( ! isNewData )
		{
			//	Bouton supprimer
			if( isReadOnly || ( isBuildIn && name == "FORM_HTML" ) || ! processDataManager.IsProcessDataDeletionAllowed( idReldata, idProcess ) )
			{
				pageController.Write( "<input class=\"Button\" type=\"button\" value=\"" + pageController.GetLabel( "ProcessDataFormButtonDelete" ) + "\" disabled=\"disabled\" />", false );
			}
			else
			{
				pageController.Write( "<input class=\"Button\" type=\"button\" value=\"" + pageController.GetLabel( "ProcessDataFormButtonDelete" ) + "\" onclick=\"removeData();\" />", false );
			}
		}
		// Closing the parent dialog fires the close handler set in the header, which refreshes the
		// list when the parent has marked the data as changed.
		pageController.Write( "<input class=\"Button\" type=\"button\" value=\"" + pageController.GetLabel( "ProcessDataFormButtonClose" ) + "\" onclick=\"window.parent.$WFD_DATA.dialog('close');\" />", false );
		// Save and Save & Close run the same checks as submitForm; Save & Close also sets CLOSE to
		// Y before submitting.
		pageController.Write( "<input class=\"Button\" type=\"button\" value=\"" + pageController.GetLabel( "ProcessDataFormButtonSave" ) + "\" onclick=\"if($('#FORM_SAVE').valid() && verif()){document.getElementById('FORM_SAVE').submit();}\" />", false );
		pageController.Write( "<input class=\"Button\" type=\"button\" value=\"" + pageController.GetLabel( "ProcessDataFormButtonSaveClose" ) + "\" onclick=\"if($('#FORM_SAVE').valid() && verif()){document.getElementById('FORM_SAVE').CLOSE.value='Y';document.getElementById('FORM_SAVE').submit();}\" />", false );
		pageController.Write( "</td>" );
		pageController.Write( "</tr>" );
		pageController.Write( "</table>" );

		// Named target of FORM_DOWNLOAD; it is never displayed.
		pageController.Write( "<iframe style=\"display:none;\" name=\"WFGEN_SECURED_DOWNLOAD_FRAME\" src=\"about:blank\"></iframe>");

		pageController.Write( "</body>" );
		pageController.Write( "</html>" );
	}
	}
}
