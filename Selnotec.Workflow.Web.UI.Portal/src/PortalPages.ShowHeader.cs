/*
 * Renders the portal's header frame as one complete HTML page, writing every tag through the
 * PageController's Write and RegisterHiddenField calls. It first reads the filter, delegation,
 * sub-query, language and quick-search request parameters and derives role flags from the current
 * or delegated identity. It then writes client-side script, a row of hidden forms each aimed at a
 * named frame or popup, the process filter and quick-search controls, the delegator selector, the
 * user-settings arrays and two menu rows. The script functions fill and submit those hidden forms
 * by id and field name, so the C# markup and the script strings must keep the same names. The
 * header reposts to itself with QUERY=HEADER, carrying the filter, delegator, sub-query and search
 * values back into the parameters read at the start, and each database-backed section writes an
 * error message and stops rendering if it throws.
 */
using System;
using System.Configuration;
using System.Web;
using System.Collections.Generic;
using System.Data;
using Selnotec.My;
using Selnotec.My.Collections;
using Selnotec.My.Data;
using Selnotec.My.Globalization;
using Selnotec.My.Text;
using Selnotec.Security;
using Selnotec.Workflow.Processes.Design;
using Selnotec.Workflow.Processes.Runtime;
using Selnotec.Workflow.Web.UI;
using Selnotec.Workflow.Web.UI.Portal;
using Selnotec.Web.UI;
using Selnotec.Workflow.Security;

namespace Selnotec.Workflow.Web.UI.Portal
{
	public partial class PortalPages
	{
		/// <summary>
		/// Writes the whole header page in a single pass and returns nothing; both catch blocks
		/// write an error message and return, so no markup after the failing section is written.
		/// </summary>
		public static void ShowHeader(PageController pageController)
		{
			// *** INIT ***
			int intFilteredProcess = pageController.GetInt32HttpParameter("FILTER_PROCESSID", -1);
			// Defaults to -1 when absent; the value is echoed into most hidden forms and compared
			// with each delegator's ID_USER to preselect that user in the delegator list.
			int intDelegatedUser = pageController.GetInt32HttpParameter("ID_USER_DELEGATOR", -1);
			// Holds the main frame's page name that switchToFilter copied from FORM_REDIRECT into
			// FORM_REFRESH.SUB_QUERY; it seeds FORM_REDIRECT's QUERY again so a header refresh
			// keeps track of the page shown in the main frame, falling back to WELCOME when empty.
			string strSubQuery = pageController.GetHttpParameter("SUB_QUERY", string.Empty);
			// Only tested for emptiness: a non-empty value makes init call switchToFilter(false)
			// as soon as the header loads.
			string strLanguagePref = pageController.GetHttpParameter("LANGUAGE_PREF", string.Empty);
			// True only when FILTER_PROCESSID was not posted at all or was posted empty; choosing
			// the default option posts "-1", which makes this false, so the single-process
			// auto-selection further down runs only on a first load.
			bool blnIsInitialFilter = pageController.GetHttpParameter("FILTER_PROCESSID", string.Empty) == string.Empty;
			// QuickSearch parameters
			string strQuickSearchType = pageController.GetHttpParameter("SEARCH_TYPE", string.Empty);
			// Echoed back into the quick-search input only when the posted SEARCH_TYPE matches one
			// of the options written for the current filter; otherwise the input starts empty.
			string strQuickSearchValue = pageController.GetHttpParameter("SEARCH_VALUE", string.Empty);
			// handle both enterprise and single db source settings...
			bool blnEnableDistributedDbEnv = (pageController.LicenseProperties != null) && ((pageController.LicenseProperties.Edition == LicenseProperties.Editions.Ultimate) || (pageController.LicenseProperties.Edition == LicenseProperties.Editions.Unlimited));
			// Every data call in this method (processes, quick-search data, delegators, password
			// management) goes through this one manager, built either from the provider and
			// connection lists plus the distributed home setting or from the single provider and
			// connection string.
			PortalsManager portalManager = ((blnEnableDistributedDbEnv == true) ? new PortalsManager(pageController.DatabaseProviderNames, pageController.DatabaseConnectionStrings, pageController.PortalEnableDistributedDatabaseSourceHome) : new PortalsManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString));
			// get delegation status
			bool blnIsLogonDesigner, blnIsFolderManager, blnIsSupervisor;
			// In delegation mode the role flags are taken from the delegated identity, so the
			// process list scope and the quick-search target follow the rights of the user being
			// acted for.
			if (pageController.IsDelegationMode == false)
			{
				blnIsLogonDesigner = pageController.CurrentUserIdentity.IsAdministrator;
				blnIsFolderManager = pageController.CurrentUserIdentity.IsProcessFolderManager;
				blnIsSupervisor = pageController.CurrentUserIdentity.IsProcessSupervisor;
			}
			else
			{
				blnIsLogonDesigner = pageController.DelegatedUserIdentity.IsAdministrator;
				blnIsFolderManager = pageController.DelegatedUserIdentity.IsProcessFolderManager;
				blnIsSupervisor = pageController.DelegatedUserIdentity.IsProcessSupervisor;
			}

			// Any one of the three roles makes the user a manager; this widens the process list
			// request and switches quick search to the manage-instance list with superuser fields
			// set.
			bool blnIsManager = (blnIsLogonDesigner || blnIsFolderManager || blnIsSupervisor);
			bool blnIsDesigner, blnIsSuperviser;
			// An administrator counts as both designer and supervisor; otherwise each flag maps to
			// its own role. Example: a folder manager who is not a supervisor gets designer true
			// and superviser false, which still shows the administration link when the license
			// allows it.
			if (blnIsLogonDesigner == true)
			{
				blnIsDesigner = true;
				blnIsSuperviser = true;
			}
			else
			{
				blnIsDesigner = blnIsFolderManager;
				blnIsSuperviser = blnIsSupervisor;
			}

			// Joins the participant process keys with commas, e.g. keys 3 and 7 give "3,7"; an
			// identity with no participant processes yields "-1", so the list passed to
			// GetHeaderProcesses is never an empty string.
			string strParticipantProcessList;
			if (pageController.IsDelegationMode == false)
				strParticipantProcessList = pageController.CurrentUserIdentity.ProcessesAsParticipant.Count > 0 ? StringsHelper.Join(",", pageController.CurrentUserIdentity.ProcessesAsParticipant.Keys) : "-1";
			else
				strParticipantProcessList = pageController.DelegatedUserIdentity.ProcessesAsParticipant.Count > 0 ? StringsHelper.Join(",", pageController.DelegatedUserIdentity.ProcessesAsParticipant.Keys) : "-1";

			// *** HTML HEADER ***
			pageController.BuildHtmlHeader(pageController.GetLabel("PageTitle"), false);
			// oPopupRequestData is a page-wide script variable that writeBodyRequestData writes
			// into.
			pageController.Write("<script type=\"text/javascript\">");
			pageController.Write("var oPopupRequestData;");
            // init runs from the body's onload; it renames the top window only when the top window
            // defines the global object tested here, then puts the cursor in the quick-search box.
            pageController.Write("function init()");
            pageController.Write("{");
            pageController.Write("  if (typeof(top.WFGEN)!='undefined')");
			pageController.Write("    top.document.title = \"" + pageController.PortalDisplayName + " - " + pageController.GetLabel("HeaderPortalTitleWorkflowPortal") + "\";");
			pageController.Write("  document.getElementById(\"QUICK_SEARCH_VALUE\").focus();");
			// FORM_REFRESH, which switchToFilter submits, carries no LANGUAGE_PREF field, so the
			// reposted header has an empty preference and this call does not repeat on the next
			// load.
			if(!string.IsNullOrEmpty(strLanguagePref)){
			pageController.Write("  switchToFilter(false);");
			}
			pageController.Write("}");
			// Posts FORM_FILTER, which wraps the process, quick-search and delegator controls,
			// back to this header with QUERY=HEADER.
			pageController.Write("function changePreferences()");
			pageController.Write("{");
			pageController.Write(" document.getElementById('FORM_FILTER').submit();");
			pageController.Write("}");
			// Text longer than maxSize is cut to maxSize-3 characters plus '...'; e.g. a
			// 60-character name with maxSize 50 becomes 47 characters and '...', 50 in all. Null
			// or short text is returned unchanged.
			pageController.Write("function ellipses(buffer, maxSize) {");
			pageController.Write("  var result;");
			pageController.Write("  if (buffer != null && buffer.length > maxSize) {");
			pageController.Write("    result=buffer.substr(0,maxSize-3)+'...';");
			pageController.Write("  } ");
			pageController.Write("  else {");
			pageController.Write("    result=buffer;");
			pageController.Write("  } ");
			pageController.Write("  return result;");
			pageController.Write("}");
			// Opens or reuses a popup window by name and returns it; callers open the window
			// before submitting a form whose target is that same name, so the response loads into
			// the sized popup. Example: 800x600 on a 1920x1080 screen gives left 560 and top 240.
			pageController.Write("function openWinHelp(name,lngWidth,lngHeight,bScroll)");
			pageController.Write("{");
			pageController.Write("	var xCoord;");
			pageController.Write("	var yCoord;");
			pageController.Write("	var strAgent=navigator.userAgent;");
			pageController.Write("	if (strAgent.indexOf('Mozilla/3') == -1 && strAgent.indexOf('MSIE 3') == -1)");
			pageController.Write("	{");
			pageController.Write("		xCoord = (screen.width/2 - (lngWidth/2));");
			pageController.Write("		yCoord = (screen.height/2 - (lngHeight/2));");
			pageController.Write("	}");
			pageController.Write("	tmp=open('',name,'top='+ yCoord + ',left='+ xCoord + ',directories=no,menubar=no,scrollbars='+ bScroll + ',resizable=yes,location=no,toolbar=no,width='+lngWidth + ',height='+lngHeight);");
			pageController.Write("	if (strAgent.indexOf('MSIE 3') == -1) ");
			pageController.Write("	{");
			pageController.Write("		tmp.focus();");
			pageController.Write("	}");
			pageController.Write("	return tmp;");
			pageController.Write("}");
			// Called with arguments it enters action mode for one request and action; called with
			// none, idAction is undefined and it returns to the classic toolbar and clears the
			// hidden ids. In action mode the filter, delegator, language and quick-search controls
			// are disabled so they cannot change while an action is open.
			pageController.Write("function switchMode(idRequest,idAction,idProcess,idActivity,sRequest,sAction,bGraph,bComments)");
			pageController.Write("{");
			pageController.Write("	if (typeof(idAction)!='undefined') {");
			// Request and action names arrive escaped; they are unescaped for display and cut to
			// 50 characters for the link text, while the full text goes into the tooltip.
			pageController.Write("		document.getElementById('requestLink').innerHTML=unescape(ellipses(sRequest, 50));");
			pageController.Write("		document.getElementById('actionLink').innerHTML=unescape(ellipses(sAction, 50));");
			// The rel attribute keeps the base tooltip label written with the link, so each call
			// rebuilds the title from it instead of appending to the previous title.
			pageController.Write("		document.getElementById('requestLink').title=document.getElementById('requestLink').rel +'\\n'+ unescape(sRequest);");
			pageController.Write("		document.getElementById('actionLink').title=document.getElementById('actionLink').rel +'\\n'+ unescape(sAction);");
			pageController.Write("		document.getElementById('graphLink').style.display=(bGraph?'':'none');");
			pageController.Write("		document.getElementById('commentsLink').style.display=(bComments?'':'none');");
			pageController.Write("		document.getElementById('toolbarClassic').style.display='none';");
			pageController.Write("		document.getElementById('toolbarAction').style.display='';");
			pageController.Write("		document.getElementById('FORM_REQUEST').ID_PROCESS_INST.value=idRequest;");
			pageController.Write("		document.getElementById('FORM_ACTIVITY').ID_PROCESS_INST.value=idRequest;");
			pageController.Write("		document.getElementById('FORM_ACTIVITY').ID_ACTIVITY_INST.value=idAction;");
			pageController.Write("		document.getElementById('FORM_GRAPHIC').ID_PROCESS_INST.value=idRequest;");
			pageController.Write("		document.getElementById('FORM_GRAPHIC').ID_ACTIVITY.value=idActivity;");
			pageController.Write("		document.getElementById('FORM_GRAPHIC').ACTIVITY_NAME.value=sAction;");
			pageController.Write("		document.getElementById('FORM_HELP').ID_PROCESS.value=idProcess;");
			pageController.Write("		document.getElementById('FORM_HELP').ID_ACTIVITY.value=idActivity;");
			pageController.Write("		document.getElementById('FORM_DATA').ID_PROCESS_INST.value=idRequest;");
			pageController.Write("		document.getElementById('FORM_COMMENTS').ID_PROCESS_INST.value=idRequest;");
			// Each control is guarded with typeof because the form only contains some of them; for
			// example the delegator select exists only when the user has delegators.
			pageController.Write("		if (typeof(document.getElementById('FORM_FILTER').ID_USER_DELEGATOR)!='undefined') {");
			pageController.Write("			document.getElementById('FORM_FILTER').ID_USER_DELEGATOR.disabled=true;");
			pageController.Write("		}");
			pageController.Write("		if (typeof(document.getElementById('FORM_FILTER').FILTER_PROCESSID)!='undefined') {");
			pageController.Write("			document.getElementById('FORM_FILTER').FILTER_PROCESSID.disabled=true;");
			pageController.Write("		}");
			pageController.Write("		if (typeof(document.getElementById('FORM_FILTER').LANGUAGE_PREF)!='undefined') {");
			pageController.Write("			document.getElementById('FORM_FILTER').LANGUAGE_PREF.disabled=true;");
			pageController.Write("		}");
			pageController.Write("		if (typeof(document.getElementById('FORM_FILTER').SettingsButton)!='undefined') {");
			pageController.Write("			document.getElementById('FORM_FILTER').SettingsButton.className = \"SettingsButton SettingsButtonDisabled\";");
			pageController.Write("		}");
			// The quick-search controls are reached through jQuery's $ and get(0) to set the DOM
			// element's disabled flag.
			pageController.Write("		$('#QUICK_SEARCH_TYPE').get(0).disabled=true;");
			pageController.Write("		$('#QUICK_SEARCH_VALUE').get(0).disabled=true;");
			// Classic mode: clears every request and action id, hides the graph and comments
			// cells, swaps the toolbars back and re-enables the filter controls and quick search.
			pageController.Write("	} else {");
			pageController.Write("		document.getElementById('requestLink').innerHTML='';");
			pageController.Write("		document.getElementById('actionLink').innerHTML='';");
			pageController.Write("		document.getElementById('graphLink').style.display='none';");
			pageController.Write("		document.getElementById('commentsLink').style.display='none';");
			pageController.Write("		document.getElementById('toolbarClassic').style.display='';");
			pageController.Write("		document.getElementById('toolbarAction').style.display='none';");
			pageController.Write("		document.getElementById('FORM_REQUEST').ID_PROCESS_INST.value='';");
			pageController.Write("		document.getElementById('FORM_ACTIVITY').ID_PROCESS_INST.value='';");
			pageController.Write("		document.getElementById('FORM_ACTIVITY').ID_ACTIVITY_INST.value='';");
			pageController.Write("		document.getElementById('FORM_GRAPHIC').ID_PROCESS_INST.value='';");
			pageController.Write("		document.getElementById('FORM_GRAPHIC').ID_ACTIVITY.value='';");
			pageController.Write("		document.getElementById('FORM_GRAPHIC').ACTIVITY_NAME.value='';");
			pageController.Write("		document.getElementById('FORM_HELP').ID_PROCESS.value=idProcess;");
			pageController.Write("		document.getElementById('FORM_HELP').ID_ACTIVITY.value=idActivity;");
			pageController.Write("		document.getElementById('FORM_DATA').ID_PROCESS_INST.value='';");
			pageController.Write("		document.getElementById('FORM_COMMENTS').ID_PROCESS_INST.value='';");
			pageController.Write("		if (typeof(document.getElementById('FORM_FILTER').ID_USER_DELEGATOR)!='undefined') {");
			pageController.Write("			document.getElementById('FORM_FILTER').ID_USER_DELEGATOR.disabled=false;");
			pageController.Write("		}");
			pageController.Write("		if (typeof(document.getElementById('FORM_FILTER').FILTER_PROCESSID)!='undefined') {");
			pageController.Write("			document.getElementById('FORM_FILTER').FILTER_PROCESSID.disabled=false;");
			pageController.Write("		}");
			pageController.Write("		if (typeof(document.getElementById('FORM_FILTER').LANGUAGE_PREF)!='undefined') {");
			pageController.Write("			document.getElementById('FORM_FILTER').LANGUAGE_PREF.disabled=false;");
			pageController.Write("		}");
			pageController.Write("		if (typeof(document.getElementById('FORM_FILTER').SettingsButton)!='undefined') {");
			pageController.Write("			document.getElementById('FORM_FILTER').SettingsButton.className = \"SettingsButton\";");
			pageController.Write("		}");
			pageController.Write("		$('#QUICK_SEARCH_TYPE').get(0).disabled=false;");
			pageController.Write("		$('#QUICK_SEARCH_VALUE').get(0).disabled=false;");
			pageController.Write("	}");
			pageController.Write("}");
			// Both navigation functions submit into the main frame and then call switchMode with
			// no arguments, so the header returns to the classic toolbar after leaving the action.
			pageController.Write("function goToRequest()");
			pageController.Write("{");
			pageController.Write("	document.getElementById('FORM_REQUEST').submit();");
			pageController.Write("	switchMode();");
			pageController.Write("}");
			pageController.Write("function goToActivity()");
			pageController.Write("{");
			pageController.Write("	document.getElementById('FORM_ACTIVITY').submit();");
			pageController.Write("	switchMode();");
			pageController.Write("}");
			// The help window is opened at 800x600 without scrollbars before FORM_HELP is
			// submitted, so the help page loads in that popup.
			pageController.Write("function goToHelp()");
			pageController.Write("{");
			pageController.Write("	openWinHelp('WFGEN_HELP',800,600,false);");
			pageController.Write("	document.getElementById('FORM_HELP').submit();");
			pageController.Write("}");
			// Copies the live process select value and delegator (empty when there is no delegator
			// select) into FORM_REDIRECT and loads the requested page in the main frame; the QUERY
			// written here is what switchToFilter later sends back as SUB_QUERY.
			pageController.Write("function redirect(sQuery) {");
			pageController.Write("    var sFilteredProcess = document.getElementById('FORM_FILTER').FILTER_PROCESSID.value;");
			pageController.Write("    var lngUserDelegated = '';");
			pageController.Write("    if (typeof(document.getElementById('FORM_FILTER').ID_USER_DELEGATOR)!='undefined') {");
			pageController.Write("        lngUserDelegated = document.getElementById('FORM_FILTER').ID_USER_DELEGATOR.value;");
			pageController.Write("    }");
			pageController.Write("    document.getElementById('FORM_REDIRECT').FILTER_PROCESSID.value=sFilteredProcess;");
			pageController.Write("    document.getElementById('FORM_REDIRECT').ID_USER_DELEGATOR.value=lngUserDelegated;");
			pageController.Write("    document.getElementById('FORM_REDIRECT').QUERY.value=sQuery;");
			// ScriptPath is inserted into a single-quoted script string when the page is rendered,
			// so every redirect posts to the same handler.
			pageController.Write("    document.getElementById('FORM_REDIRECT').action='" + pageController.ScriptPath + "';");
			pageController.Write("    document.getElementById('FORM_REDIRECT').submit();");
			pageController.Write("}");
            // blnSelfRefresh is true when the delegator select changes and false when the process
            // select changes; a delegator change resets the process filter to empty, and the value
            // 'all' is also mapped to empty.
            pageController.Write("function switchToFilter(blnSelfRefresh) {");
			pageController.Write("	var intIdFrame;");
			pageController.Write("	if(blnSelfRefresh){");
			pageController.Write("		var sFilteredProcess ='';");
			pageController.Write("	}else{");
			pageController.Write("		var sFilteredProcess = document.getElementById('FORM_FILTER').FILTER_PROCESSID.value;");
			pageController.Write("	}");
			pageController.Write("	if (typeof(document.getElementById('FORM_FILTER').ID_USER_DELEGATOR)!='undefined'){");
			pageController.Write("		var lngUserDelegated = document.getElementById('FORM_FILTER').ID_USER_DELEGATOR.value;");
			pageController.Write("	}else{");
			pageController.Write("		var lngUserDelegated = '';");
			pageController.Write("	}");
			pageController.Write("	sFilteredProcess = (sFilteredProcess=='all')?'':sFilteredProcess;");
			// Scans the parent's frames from index 1 for the main frame; if it exposes
			// refreshFilter, the seven listed list and report pages get the self-refresh flag as a
			// third argument, other pages get two arguments, and STATISTICS during a delegator
			// change is replaced by reloading WELCOME through FORM_REDIRECT.
			pageController.Write("	for(intIdFrame=1;intIdFrame<parent.frames.length;intIdFrame++){");
			pageController.Write("		if(typeof(parent.frames[intIdFrame])!='undefined'){");
			pageController.Write("			if(parent.frames[intIdFrame].name=='WFGEN_MAIN'){");
			pageController.Write("				if (typeof(parent.frames[intIdFrame].refreshFilter)!='undefined') {");
			pageController.Write("					if ((document.getElementById('FORM_REDIRECT').QUERY.value=='MANAGE_INSTANCE_FORM') || (document.getElementById('FORM_REDIRECT').QUERY.value=='MANAGE_INSTANCE_LIST') || (document.getElementById('FORM_REDIRECT').QUERY.value=='ADVANCED_SEARCH_LIST') || (document.getElementById('FORM_REDIRECT').QUERY.value=='DATA_LIST') || (document.getElementById('FORM_REDIRECT').QUERY.value=='ACTIVITY_BY_PROCESS_REPORTS') || (document.getElementById('FORM_REDIRECT').QUERY.value=='ACTIVITY_REAL_TIME_REPORTS') || (document.getElementById('FORM_REDIRECT').QUERY.value=='ACTIVITY_REPORTS')){");
			pageController.Write("						parent.frames[intIdFrame].refreshFilter(sFilteredProcess,lngUserDelegated,blnSelfRefresh);");
			pageController.Write("					}else{");
			pageController.Write("					    if(document.getElementById('FORM_REDIRECT').QUERY.value=='STATISTICS' && blnSelfRefresh){");
			pageController.Write("                          document.getElementById('FORM_REDIRECT').action='" + pageController.ScriptPath + "';");
			pageController.Write("					        document.getElementById('FORM_REDIRECT').QUERY.value='WELCOME';");
			pageController.Write("					        document.getElementById('FORM_REDIRECT').FILTER_PROCESSID.value=sFilteredProcess;");
			pageController.Write("					        document.getElementById('FORM_REDIRECT').ID_USER_DELEGATOR.value=lngUserDelegated;");
			pageController.Write("					        document.getElementById('FORM_REDIRECT').submit();");
			pageController.Write("					    }else{");
			pageController.Write("	                        parent.frames[intIdFrame].refreshFilter(sFilteredProcess,lngUserDelegated);");
			pageController.Write("					    }");
			pageController.Write("					}");
			pageController.Write("				}");
			pageController.Write("			}");
			pageController.Write("		}");
			pageController.Write("	}");
			// The selects are disabled only after their values were read, then FORM_REFRESH
			// reposts this header with the filter, delegator, current main page and quick-search
			// type and value so the rebuilt header matches the new selection.
			pageController.Write("	if (typeof(document.getElementById('FORM_FILTER').ID_USER_DELEGATOR)!='undefined') {");
			pageController.Write("		document.getElementById('FORM_FILTER').ID_USER_DELEGATOR.disabled=true;");
			pageController.Write("	}");
			pageController.Write("	if (typeof(document.getElementById('FORM_FILTER').FILTER_PROCESSID)!='undefined') {");
			pageController.Write("		document.getElementById('FORM_FILTER').FILTER_PROCESSID.disabled=true;");
			pageController.Write("	}");
			pageController.Write("	if (typeof(document.getElementById('FORM_FILTER').LANGUAGE_PREF)!='undefined') {");
			pageController.Write("		document.getElementById('FORM_FILTER').LANGUAGE_PREF.disabled=true;");
			pageController.Write("	}");
			// Example: with ACTIVITY_INSTANCE_LIST in the main frame and process 12 chosen,
			// FORM_REFRESH posts FILTER_PROCESSID=12 and SUB_QUERY=ACTIVITY_INSTANCE_LIST, and the
			// new header writes 12 into its forms and lists process 12's data in quick search.
			pageController.Write("	document.getElementById('FORM_REFRESH').FILTER_PROCESSID.value=sFilteredProcess;");
			pageController.Write("	document.getElementById('FORM_REFRESH').ID_USER_DELEGATOR.value=lngUserDelegated;");
			pageController.Write("	document.getElementById('FORM_REFRESH').SUB_QUERY.value=document.getElementById('FORM_REDIRECT').QUERY.value;");
			pageController.Write("	document.getElementById('FORM_REFRESH').SEARCH_TYPE.value = $('#QUICK_SEARCH_TYPE').val();");
			pageController.Write("	document.getElementById('FORM_REFRESH').SEARCH_VALUE.value = $('#QUICK_SEARCH_VALUE').val();");
			pageController.Write("	document.getElementById('FORM_REFRESH').submit();");
			pageController.Write("}");
			// Writes the given markup into the window held in oPopupRequestData.
			pageController.Write("function writeBodyRequestData(src)");
			pageController.Write("{");
			pageController.Write("	oPopupRequestData.document.write(src); ");
			pageController.Write("}");
			// Opens the request-data popup at 880x344 with scrollbars before FORM_DATA is
			// submitted into it by name.
			pageController.Write("function goToRequestData()");
			pageController.Write("{");
			pageController.Write("	openWin('WFGEN_PROCESS_INSTANCE_DATA',880, 344,true);");
			pageController.Write("	document.getElementById('FORM_DATA').submit();");
			pageController.Write("}");
			pageController.Write("function goToGraph()");
			pageController.Write("{");
			pageController.Write("	openWinHelp('WFGEN_GRAPHICS',800,600,true);");
			pageController.Write("	document.getElementById('FORM_GRAPHIC').submit();");
			pageController.Write("}");
			pageController.Write("function goToRequestComments()");
			pageController.Write("{");
			// The comments popup height comes from PortalCommentsPopUpHeight plus 4, e.g. a
			// setting of 400 gives 404, with a fixed width of 600.
			pageController.Write("	openWin('WFGEN_COMMENTS_LIST', 600," + (pageController.PortalCommentsPopUpHeight + 4).ToString() + ",true);");
			pageController.Write("  document.getElementById('FORM_COMMENTS').submit();");
			pageController.Write("}");
			// Fills the secure download form and submits it; the target argument replaces the
			// hidden download frame set in the form's markup, so a caller can send the file to
			// another window.
			pageController.Write("function downloadSecuredFile(idProcess,idReldata,idDataset,numValue,isAttachment,target)");
			pageController.Write("{");
			pageController.Write("	document.getElementById('FORM_DOWNLOAD_SECURE_FILE').ID_PROCESS.value=idProcess;");
			pageController.Write("	document.getElementById('FORM_DOWNLOAD_SECURE_FILE').ID_RELDATA.value=idReldata;");
			pageController.Write("	document.getElementById('FORM_DOWNLOAD_SECURE_FILE').ID_DATASET.value=idDataset;");
			pageController.Write("	document.getElementById('FORM_DOWNLOAD_SECURE_FILE').NUM_VALUE.value=numValue;");
			pageController.Write("	document.getElementById('FORM_DOWNLOAD_SECURE_FILE').ATTACHMENT.value=isAttachment;");
			pageController.Write("	document.getElementById('FORM_DOWNLOAD_SECURE_FILE').target=target;");
			pageController.Write("	document.getElementById('FORM_DOWNLOAD_SECURE_FILE').submit();");
			pageController.Write("}");
			// The plain download form has no action of its own; the file path becomes its action
			// and the GET request loads into the hidden download frame.
			pageController.Write("function downloadNotSecuredFile(strFilepath){");
			pageController.Write("	document.getElementById('FORM_DOWNLOAD_FILE').action=strFilepath;");
			pageController.Write("	document.getElementById('FORM_DOWNLOAD_FILE').submit();");
			pageController.Write("}");
			// Posts QUERY=CONTEXT with SESSION_EXPIRES=Y to the top window; this is the logout
			// used when no token-based provider is configured.
			pageController.Write("function expireSession()");
			pageController.Write("{");
			pageController.Write(" document.getElementById('FORM_PREFERENCES').SESSION_EXPIRES.value = 'Y';");
			pageController.Write(" document.getElementById('FORM_PREFERENCES').submit();");
			pageController.Write("}");
            // Sets a logoutInitiated cookie on path / that expires five minutes later, then posts
            // FORM_REDIR to ./logout in the top window.
            pageController.Write(@"
                function logoutJwtAuth() {
                    var now = new Date();
                    var time = now.getTime();
                    var expireTime = time + 1000 * 60 * 5; // 5 minutes

                    now.setTime(expireTime);
                    document.cookie = 'logoutInitiated=true;expires=' + now.toGMTString() + ';path=/';
                    document.getElementById('FORM_REDIR').submit();
                }
            ");
			// Bound to the quick-search input's keypress; any key other than Enter returns true so
			// typing proceeds, while Enter builds FORM_QUICK_SEARCH, submits it and returns false
			// to cancel the key's default action.
			pageController.Write("function requestQuickSearch(e) {");
			pageController.Write("  var keynum;");
			pageController.Write("  // IE");
			pageController.Write("  if (window.event) {");
			pageController.Write("    keynum = e.keyCode;");
			pageController.Write("  }");
			pageController.Write("  // Netscape/Firefox/Opera");
			pageController.Write("  else if (e.which) {");
			pageController.Write("    keynum = e.which;");
			pageController.Write("  }");
			pageController.Write("  // Enter key");
			pageController.Write("  if (keynum == 13) {");
			pageController.Write("    var quickSearchType = $('#QUICK_SEARCH_TYPE').val();");
			pageController.Write("    var quickSearchTypeDataType = $('#QUICK_SEARCH_TYPE').find('option:selected').attr('ID_DATATYPE');");
			pageController.Write("    var quickSearchValue = $('#QUICK_SEARCH_VALUE').val();");
			// A request number is trimmed and must pass jsCheckInteger; it opens that request's
			// form directly, and the advanced-search fields are cleared because the same form
			// object keeps values from an earlier search.
			pageController.Write("    if (quickSearchType == '_REQUEST_NUMBER') {");
			pageController.Write("      quickSearchValue = $.trim(quickSearchValue);");
			pageController.Write("      if (!jsCheckInteger(quickSearchValue)) {");
            // The localized message passes through StringsHelper.FormatUnicodeStringToHexa before
            // being placed inside the double-quoted alert string.
            pageController.Write("        alert(\"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("PortalPagesFormFilterValidationFieldRequestNumberNumeric")) + "\");");
			pageController.Write("        return false;");
			pageController.Write("      }");
			pageController.Write("      document.getElementById(\"FORM_QUICK_SEARCH\").QUERY.value = 'PROCESS_INSTANCE_FORM';");
			pageController.Write("      document.getElementById(\"FORM_QUICK_SEARCH\").ID_PROCESS_INST.value = quickSearchValue;");
			// The filter is taken from the option currently selected in the process select, not
			// from the value the hidden field was rendered with.
			pageController.Write("      document.getElementById(\"FORM_QUICK_SEARCH\").FILTER_PROCESSID.value = $(\"select[name='FILTER_PROCESSID']\").find('option:selected').val();");
			pageController.Write("      document.getElementById(\"FORM_QUICK_SEARCH\").NEWPROCESS.value = '';");
			pageController.Write("      document.getElementById(\"FORM_QUICK_SEARCH\").SUPERUSER.value = '';");
			pageController.Write("      document.getElementById(\"FORM_QUICK_SEARCH\").SUPERVISOR_MODE.value = '';");
			pageController.Write("      document.getElementById(\"FORM_QUICK_SEARCH\").CHECKDATA.value = '';");
			pageController.Write("      document.getElementById(\"FORM_QUICK_SEARCH\").TYPESQL.value = '';");
			pageController.Write("      document.getElementById(\"FORM_QUICK_SEARCH\").NAMEDATA.value = '';");
			pageController.Write("      document.getElementById(\"FORM_QUICK_SEARCH\").TYPECOMPARE.value = '';");
			pageController.Write("      document.getElementById(\"FORM_QUICK_SEARCH\").VALUEDATA1.value = '';");
			pageController.Write("    }");
			pageController.Write("    else {");
			// Only NUMERIC data values are validated with jsCheckNumericFilter; TEXT values are
			// sent as typed.
			pageController.Write("      if (quickSearchTypeDataType == 'NUMERIC') {");
			pageController.Write("        quickSearchValue = $.trim(quickSearchValue);");
			pageController.Write("        if(!jsCheckNumericFilter(quickSearchValue)) {");
            pageController.Write("          alert(\"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("PortalPagesFormFilterValidationValueMustNumeric")) + "\");");
			pageController.Write("          document.getElementById(\"QUICK_SEARCH_VALUE\").focus();");
			pageController.Write("          return false;");
			pageController.Write("        }");
			pageController.Write("      }");
			// The manager choice is fixed when the page is rendered: managers search
			// MANAGE_INSTANCE_LIST with SUPERUSER=Y and SUPERVISOR_MODE=on, everyone else
			// ADVANCED_SEARCH_LIST with both fields empty.
			pageController.Write("      document.getElementById(\"FORM_QUICK_SEARCH\").QUERY.value = '" + (blnIsManager == true ? "MANAGE_INSTANCE_LIST" : "ADVANCED_SEARCH_LIST") + "';");
			pageController.Write("      document.getElementById(\"FORM_QUICK_SEARCH\").ID_PROCESS_INST.value = '';");
			pageController.Write("      document.getElementById(\"FORM_QUICK_SEARCH\").FILTER_PROCESSID.value = $(\"select[name='FILTER_PROCESSID']\").find('option:selected').val();");
			pageController.Write("      document.getElementById(\"FORM_QUICK_SEARCH\").NEWPROCESS.value = 'TRUE';");
			pageController.Write("      document.getElementById(\"FORM_QUICK_SEARCH\").SUPERUSER.value = '" + (blnIsManager == true ? "Y" : string.Empty) + "';");
			pageController.Write("      document.getElementById(\"FORM_QUICK_SEARCH\").SUPERVISOR_MODE.value = '" + (blnIsManager == true ? "on" : string.Empty) + "';");
			pageController.Write("      document.getElementById(\"FORM_QUICK_SEARCH\").CHECKDATA.value = 'on';");
			pageController.Write("      document.getElementById(\"FORM_QUICK_SEARCH\").TYPESQL.value = 'AND';");
			// NAMEDATA joins datatype and data name, e.g. NUMERIC and AMOUNT give
			// "NUMERIC;AMOUNT"; TEXT uses a like template and other types an equality template,
			// each with a {0} slot, and the value is URI-encoded.
			pageController.Write("      document.getElementById(\"FORM_QUICK_SEARCH\").NAMEDATA.value = quickSearchTypeDataType + ';' + quickSearchType;");
			pageController.Write("      document.getElementById(\"FORM_QUICK_SEARCH\").TYPECOMPARE.value = quickSearchTypeDataType == 'TEXT' ? \"like '{0}' \" : \"={0}\";");
			pageController.Write("      document.getElementById(\"FORM_QUICK_SEARCH\").VALUEDATA1.value = encodeURIComponent(quickSearchValue);");
			pageController.Write("    }");
			pageController.Write("    document.getElementById(\"FORM_QUICK_SEARCH\").submit();");
			pageController.Write("    return false;");
			pageController.Write("  }");
			pageController.Write("  return true;");
			pageController.Write("}");
            // strUrl exposes ScriptPath as a page-wide script variable.
            pageController.Write("var strUrl  = '" + pageController.ScriptPath  + "'");
			pageController.Write("</script>");

            // The session-check scripts go inside the head, and their iframe is written right
            // after the body opens.
            pageController.BuildAuthCheckSessionScripts();
			pageController.Write("</head>");

			// *** HTML BODY ***
			pageController.Write("<body class=\"HeaderPortal\" onload=\"javascript:{init();}\">");
            pageController.BuildAuthCheckSessionIFrame();

			// *** PAGE HEADER ***
			pageController.Write("<table class=\"PageHeader\" border=\"0\" cellspacing=\"0\" cellpadding=\"0\">");
			pageController.Write("<tr class=\"Row\">");
			// Posts DATASET_FILE_DOWNLOAD to the hidden secure-download frame with NO_CHARSET and
			// NO_REDIRECTION set to Y; ATTACHMENT defaults to N and the ids start empty until
			// downloadSecuredFile fills them.
			pageController.Write("<form method=\"POST\" id=\"FORM_DOWNLOAD_SECURE_FILE\" action=\"" + pageController.ScriptPath + "\" target=\"WFGEN_SECURED_DOWNLOAD_FRAME\">");
			pageController.RegisterHiddenField("QUERY", "DATASET_FILE_DOWNLOAD");
			pageController.RegisterHiddenField("ID_PROCESS", string.Empty);
			pageController.RegisterHiddenField("ID_RELDATA", string.Empty);
			pageController.RegisterHiddenField("ID_DATASET", string.Empty);
			pageController.RegisterHiddenField("NUM_VALUE", string.Empty);
			pageController.RegisterHiddenField("NO_CHARSET", "Y");
			pageController.RegisterHiddenField("NO_REDIRECTION", "Y");
			// These forms are written before the process list is read, so they carry the filter as
			// posted, even when the single-process auto-selection later preselects a process in
			// the dropdown.
			pageController.RegisterHiddenField("FILTER_PROCESSID", intFilteredProcess);
			pageController.RegisterHiddenField("ID_USER_DELEGATOR", intDelegatedUser);
			pageController.RegisterHiddenField("ATTACHMENT", "N");
			pageController.Write("</form>");
			// Has no action until downloadNotSecuredFile sets one.
			pageController.Write("<form method=\"GET\" id=\"FORM_DOWNLOAD_FILE\" target=\"WFGEN_NOTSECURE_DOWNLOAD_FRAME\">");
			pageController.Write("</form>");
			// Targets the request-data popup by the same window name goToRequestData opens.
			pageController.Write("<form method=\"POST\" id=\"FORM_DATA\" action=\"" + pageController.ScriptPath + "\" target=\"WFGEN_PROCESS_INSTANCE_DATA\">");
			pageController.RegisterHiddenField("QUERY", "PROCESS_INSTANCE_DATA");
			pageController.RegisterHiddenField("ID_PROCESS_INST", string.Empty);
			pageController.RegisterHiddenField("FILTER_PROCESSID", intFilteredProcess);
			pageController.RegisterHiddenField("ID_USER_DELEGATOR", intDelegatedUser);
			pageController.Write("</form>");
			// Both forms load into the main frame; their request and action ids are set by
			// switchMode.
			pageController.Write("<form method=\"POST\" id=\"FORM_REQUEST\" action=\"" + pageController.ScriptPath + "\" target=\"WFGEN_MAIN\">");
			pageController.RegisterHiddenField("QUERY", "PROCESS_INSTANCE_FORM");
			pageController.RegisterHiddenField("ID_PROCESS_INST", string.Empty);
			pageController.RegisterHiddenField("FILTER_PROCESSID", intFilteredProcess);
			pageController.RegisterHiddenField("ID_USER_DELEGATOR", intDelegatedUser);
			pageController.Write("</form>");
			pageController.Write("<form method=\"POST\"  id=\"FORM_ACTIVITY\" action=\"" + pageController.ScriptPath + "\" target=\"WFGEN_MAIN\">");
			pageController.RegisterHiddenField("QUERY", "ACTIVITY_INSTANCE_FORM");
			pageController.RegisterHiddenField("ID_PROCESS_INST", string.Empty);
			pageController.RegisterHiddenField("ID_ACTIVITY_INST", string.Empty);
			pageController.RegisterHiddenField("FILTER_PROCESSID", intFilteredProcess);
			pageController.RegisterHiddenField("ID_USER_DELEGATOR", intDelegatedUser);
			pageController.Write("</form>");
			// Loads the process-instance graph into the graphics popup opened by goToGraph, using
			// the ids and activity name set by switchMode.
			pageController.Write("<form method=\"POST\"  id=\"FORM_GRAPHIC\" action=\"" + pageController.ScriptPath + "\" target=\"WFGEN_GRAPHICS\">");
			pageController.RegisterHiddenField("QUERY", "WFCANVAS_PROCESS_INSTANCE");
			pageController.RegisterHiddenField("ID_PROCESS_INST", string.Empty);
			pageController.RegisterHiddenField("ID_ACTIVITY", string.Empty);
			pageController.RegisterHiddenField("ACTIVITY_NAME", string.Empty);
			pageController.RegisterHiddenField("FILTER_PROCESSID", intFilteredProcess);
			pageController.RegisterHiddenField("ID_USER_DELEGATOR", intDelegatedUser);
			pageController.Write("</form>");
			// The comments form carries no process filter; it asks for popup output and names the
			// opener window for file downloads.
			pageController.Write("<form method=\"POST\" id=\"FORM_COMMENTS\" action=\"" + pageController.ScriptPath + "\" target=\"WFGEN_COMMENTS_LIST\">");
			pageController.RegisterHiddenField("QUERY", "SHOW_COMMENTS_LIST");
			pageController.RegisterHiddenField("ID_PROCESS_INST", string.Empty);
			pageController.RegisterHiddenField("ID_USER_DELEGATOR", intDelegatedUser);
			pageController.RegisterHiddenField("SHOW_POPUP", "Y");
			pageController.RegisterHiddenField("WINDOW_DOWNLOAD_FILE", "opener");
			pageController.Write("</form>");
			// Opens process help with SHOW_GRAPHIC=Y; FORM_HELP keeps idProcess and idActivity in
			// both switchMode branches.
			pageController.Write("<form method=\"POST\"  id=\"FORM_HELP\" action=\"" + pageController.ScriptPath + "\" target=\"WFGEN_HELP\">");
			pageController.RegisterHiddenField("QUERY", "SHOW_WIN_HELP");
			pageController.RegisterHiddenField("ID_PROCESS", string.Empty);
			pageController.RegisterHiddenField("ID_ACTIVITY", string.Empty);
			pageController.RegisterHiddenField("SHOW_GRAPHIC", "Y");
			pageController.RegisterHiddenField("FILTER_PROCESSID", intFilteredProcess);
			pageController.RegisterHiddenField("ID_USER_DELEGATOR", intDelegatedUser);
			pageController.Write("</form>");
			// Has no target, so it reloads this header frame; SEARCH_TYPE and SEARCH_VALUE are
			// registered without values and filled by switchToFilter.
			pageController.Write("<form method=\"POST\"  id=\"FORM_REFRESH\" action=\"" + pageController.ScriptPath + "\">");
			pageController.RegisterHiddenField("QUERY", "HEADER");
			pageController.RegisterHiddenField("SUB_QUERY", string.Empty);
			pageController.RegisterHiddenField("FILTER_PROCESSID", intFilteredProcess);
			pageController.RegisterHiddenField("ID_USER_DELEGATOR", intDelegatedUser);
			pageController.RegisterHiddenField("SEARCH_TYPE");
			pageController.RegisterHiddenField("SEARCH_VALUE");
			pageController.Write("</form>");

			// Posts to the top window so the session request replaces the whole portal.
			pageController.Write("<form id=\"FORM_PREFERENCES\" method=\"POST\" action=\"" + pageController.ScriptPath + "\" target=\"_top\">");
			pageController.RegisterHiddenField("QUERY", "CONTEXT");
			pageController.RegisterHiddenField("SESSION_EXPIRES", string.Empty);
			pageController.Write("</form>");

			// Its QUERY starts as the sub-query handed back by a header refresh, or WELCOME when
			// none was sent.
			pageController.Write("<form method=\"POST\"  id=\"FORM_REDIRECT\" action=\"" + pageController.ScriptPath + "\" target=\"WFGEN_MAIN\">");
			pageController.RegisterHiddenField("QUERY", (string.IsNullOrEmpty(strSubQuery)) ? "WELCOME" : strSubQuery);
			pageController.RegisterHiddenField("FILTER_PROCESSID", intFilteredProcess);
			pageController.RegisterHiddenField("ID_USER_DELEGATOR", intDelegatedUser);
			pageController.Write("</form>");

			// Defaults to opening a request form; QUERY_FROM marks the post as a quick search, and
			// the other fields start empty and are set by requestQuickSearch.
			pageController.Write("<form method=\"POST\" id=\"FORM_QUICK_SEARCH\" action=\"" + pageController.ScriptPath + "\" target=\"WFGEN_MAIN\">");
			pageController.RegisterHiddenField("QUERY", "PROCESS_INSTANCE_FORM");
			pageController.RegisterHiddenField("ID_PROCESS_INST");
			pageController.RegisterHiddenField("FILTER_PROCESSID", intFilteredProcess);
			pageController.RegisterHiddenField("ID_USER_DELEGATOR", intDelegatedUser);
			// QuickSearch fields
			pageController.RegisterHiddenField("QUERY_FROM", "REQUEST_QUICK_SEARCH");
			pageController.RegisterHiddenField("NEWPROCESS");
			pageController.RegisterHiddenField("SUPERUSER");
			pageController.RegisterHiddenField("SUPERVISOR_MODE");
			pageController.RegisterHiddenField("CHECKDATA");
			pageController.RegisterHiddenField("TYPESQL");
			pageController.RegisterHiddenField("NAMEDATA");
			pageController.RegisterHiddenField("TYPECOMPARE");
			pageController.RegisterHiddenField("VALUEDATA1");
			pageController.Write("</form>");

			// FORM_FILTER stays open through the filter cell, the user cell and the settings
			// script and is closed after them, so the process select, quick-search controls and
			// delegator select are all its fields.
			pageController.Write("<form method=\"POST\" id=\"FORM_FILTER\" action=\"" + pageController.ScriptPath + "\">");
			pageController.RegisterHiddenField("QUERY", "HEADER");
			// Filter
			pageController.Write("<td class=\"CellProcess\">", false);
			// The caption is HTML-encoded before being written into the span.
			pageController.Write("<span class=\"Label\">" + pageController.Server.HtmlEncode(pageController.GetLabel("HeaderPortalProcessFilterTitle")) + "</span>", false);
			// Assigned inside the try block; the catch returns, so it is always set when the menu
			// reads it.
			bool blnIsProcessFiltered;
			try
			{
				DataSet dsProcess;

				// Changing the process calls switchToFilter(false); the first option posts -1, the
				// value that counts as no filter.
				pageController.Write("<select name=\"FILTER_PROCESSID\" class=\"Select\" onchange=\"javascript:{switchToFilter(false);}\">", false);
				pageController.Write("<option class=\"SubOption\" value=\"-1\">" + pageController.GetLabel("HeaderPortalProcessSelectDefault") + "</option>", false);

				// Returns the WFPROCESS_CATEGORY table scoped by the participant list and manager
				// flag, with the grouping and display settings passed along.
				dsProcess = portalManager.GetHeaderProcesses(strParticipantProcessList, blnIsManager, pageController.PortalFilterProcessGroupByCategory, pageController.PortalDisplayCodeNames);

				if (dsProcess.Tables["WFPROCESS_CATEGORY"].Rows.Count > 0)
				{

					// Example: on a first load with one row whose ID_PROCESS is 5, the filter
					// becomes 5, so that option is selected, quick search lists process 5's data
					// and the new-request link is hidden.
					if ((blnIsInitialFilter == true) && (dsProcess.Tables["WFPROCESS_CATEGORY"].Rows.Count == 1))
					{
						intFilteredProcess = DataAccess.GetInt32FieldValue(dsProcess.Tables["WFPROCESS_CATEGORY"].Rows[0], "ID_PROCESS", -1);
					}
					// Grouped mode makes two passes over the view, first rows with a category name
					// and then rows with none; a new optgroup starts whenever the category name
					// differs from the previous row, labelled with its description or a fallback
					// label.
					if (pageController.PortalFilterProcessGroupByCategory == true)
					{
						string strOldCategory = string.Empty;
						string[] strFilter = new string[] { "CATEGORY_NAME<>''", "CATEGORY_NAME IS NULL" };
						foreach (string strOneFilter in strFilter)
						{
							DataView dv = dsProcess.Tables["WFPROCESS_CATEGORY"].DefaultView;
							dv.RowFilter = strOneFilter;
							foreach (System.Data.DataRowView drv in dv)
							{
								if (strOldCategory != DataAccess.GetStringFieldValue(drv, "CATEGORY_NAME", string.Empty))
								{
									pageController.Write("<optgroup />", false);
									pageController.Write("<optgroup label=\"" + pageController.Server.HtmlEncode(DataAccess.GetStringFieldValue(drv, "CATEGORY_DESCRIPTION", pageController.GetLabel("HeaderPortalProcessSelectOthers"))) + "\">", false);
								}
								// Shows the code name or the description depending on
								// PortalDisplayCodeNames, truncated to 100 characters, with the
								// full text HTML-encoded in the title; the option matching the
								// current filter is marked selected.
								string strProcessName = DataAccess.GetStringFieldValue(drv, (pageController.PortalDisplayCodeNames ? "NAME" : "DESCRIPTION"));
								int intOneFilteredProcess = DataAccess.GetInt32FieldValue(drv, "ID_PROCESS", -1);
								pageController.Write("<option class=\"SubOption\"" + (intOneFilteredProcess == intFilteredProcess ? " selected" : string.Empty) + " value=\"" + intOneFilteredProcess.ToString() + "\" title=\"" + pageController.Server.HtmlEncode(strProcessName) + "\">" + pageController.Server.HtmlEncode(StringsHelper.Ellipses(strProcessName, 100)) + "</option>", false);
								strOldCategory = DataAccess.GetStringFieldValue(drv, "CATEGORY_NAME", string.Empty);
							}
							pageController.Write("</optgroup>", false);
						}
					}
					else
					{
						// Ungrouped mode writes one option per row in the table's default view
						// order.
						foreach (System.Data.DataRowView drv in dsProcess.Tables["WFPROCESS_CATEGORY"].DefaultView)
						{
							string strProcessName = DataAccess.GetStringFieldValue(drv, (pageController.PortalDisplayCodeNames ? "NAME" : "DESCRIPTION"));
							int intOneFilteredProcess = DataAccess.GetInt32FieldValue(drv, "ID_PROCESS", -1);
							pageController.Write("<option class=\"SubOption\"" + (intOneFilteredProcess == intFilteredProcess ? " selected" : string.Empty) + " value=\"" + intOneFilteredProcess.ToString() + "\" title=\"" + pageController.Server.HtmlEncode(strProcessName) + "\">" + pageController.Server.HtmlEncode(StringsHelper.Ellipses(strProcessName, 100)) + "</option>", false);
						}
					}
				}

				// The process data set is released once its options are written.
				dsProcess.Dispose();

				pageController.Write("</select>", false);

				// Add QuickSearch controls in Header Portal

				// QuickSearch Type Selector
				pageController.Write("<select class=\"Select\" style=\"width: 150px; margin-left: 20px; margin-right: 5px;\" id=\"QUICK_SEARCH_TYPE\" name=\"QUICK_SEARCH_TYPE\" title=\"" + pageController.Server.HtmlEncode(pageController.GetLabel("HeaderPortalQuickSearchTypeTitle")) + "\" onchange=\"document.getElementById('QUICK_SEARCH_VALUE').focus();\">", false);
				// The request-number option is always offered first and has no ID_DATATYPE
				// attribute; requestQuickSearch checks for this value before it reads the
				// datatype.
				pageController.Write("<option value=\"_REQUEST_NUMBER\">" + pageController.GetLabel("HeaderPortalQuickSearchTypeOptionRequestNumber") + "</option>");

				bool blnProcessDataFound = false;
				DataSet dsProcessData;
				// Uses the filter after any auto-selection, so a lone process also limits quick
				// search to its own data.
				blnIsProcessFiltered = (intFilteredProcess != -1);
				if (blnIsProcessFiltered)
				{
					// When a process is filtered it will aggregate the process data names
					dsProcessData = portalManager.GetProcessDataListForQuickSearch(intFilteredProcess);
					foreach (System.Data.DataRow drow in dsProcessData.Tables[0].Rows)
					{
						// A data row is listed only if the effective identity, delegated or
						// current, has access to that process data; a null ID_RELDATA is read as
						// -1.
						if (pageController.IsDelegationMode ? pageController.DelegatedUserIdentity.HasProcessDataAccess(intFilteredProcess, DataAccess.GetInt32FieldValue(drow, "ID_RELDATA", -1)) : pageController.CurrentUserIdentity.HasProcessDataAccess(intFilteredProcess, DataAccess.GetInt32FieldValue(drow, "ID_RELDATA", -1)))
						{
							// The row whose NAME equals the posted search type is written selected
							// and sets blnProcessDataFound, which decides whether the previous
							// search value is refilled.
							if (drow["NAME"].ToString() == strQuickSearchType)
							{
								blnProcessDataFound = true;
								pageController.Write("<option value=\"" + pageController.Server.HtmlEncode(drow["NAME"].ToString()) + "\" ID_DATATYPE=\"" + pageController.Server.HtmlEncode(drow["ID_DATATYPE"].ToString()) + "\" selected=\"selected\">" + pageController.Server.HtmlEncode(drow["DESCRIPTION"].ToString()) + "</option>");
							}
							else
							{
								pageController.Write("<option value=\"" + pageController.Server.HtmlEncode(drow["NAME"].ToString()) + "\" ID_DATATYPE=\"" + pageController.Server.HtmlEncode(drow["ID_DATATYPE"].ToString()) + "\">" + pageController.Server.HtmlEncode(drow["DESCRIPTION"].ToString()) + "</option>");
							}
						}
					}

					dsProcessData.Dispose();
				}
				else
				{
					// when there is no filtered Process, agregate only through a list specified in the configuration xml file
					if (string.IsNullOrEmpty(ConfigurationManager.AppSettings["PortalCommonProcessDataNameList"]) == false)
					{
						// Names are trimmed, empty entries dropped and duplicates kept once in
						// first-seen order, e.g. "AMOUNT, CUSTOMER,,AMOUNT" gives AMOUNT then
						// CUSTOMER.
						List<string> listCommonDataNames = new List<string>();
						foreach (string strCommonDataName in ConfigurationManager.AppSettings["PortalCommonProcessDataNameList"].Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries))
						{
							if (listCommonDataNames.Contains(strCommonDataName.Trim()) == false)
							{
								listCommonDataNames.Add(strCommonDataName.Trim());
							}
						}

						// The result is sorted by NAME only so Find can search that key; options
						// are still written in the configured order.
						dsProcessData = portalManager.GetCommonProcessDataList(listCommonDataNames);
						if (dsProcessData.Tables[0].Rows.Count > 0)
						{
							DataView dvSortedProcessData = dsProcessData.Tables[0].DefaultView;
							dvSortedProcessData.Sort = "NAME ASC";
							foreach (string strCommonDataName in listCommonDataNames)
							{
								// Find returns -1 for a name with no matching row, and that name
								// is skipped; only TEXT and NUMERIC data are offered.
								int intProcessIndex = dvSortedProcessData.Find(strCommonDataName);
								if (intProcessIndex != -1)
								{
									string strIdDatatype = DataAccess.GetStringFieldValue(dvSortedProcessData[intProcessIndex], "ID_DATATYPE");
									string strNameDatatype = DataAccess.GetStringFieldValue(dvSortedProcessData[intProcessIndex], "NAME");
									string strDescDatatype = DataAccess.GetStringFieldValue(dvSortedProcessData[intProcessIndex], "DESCRIPTION");
									if (strIdDatatype == "TEXT" || strIdDatatype == "NUMERIC")
									{
										if (strNameDatatype == strQuickSearchType)
										{
											blnProcessDataFound = true;
											pageController.Write("<option value=\"" + pageController.Server.HtmlEncode(strNameDatatype) + "\" ID_DATATYPE=\"" + pageController.Server.HtmlEncode(strIdDatatype) + "\" selected=\"selected\">" + pageController.Server.HtmlEncode(strDescDatatype) + "</option>");
										}
										else
										{
											pageController.Write("<option value=\"" + pageController.Server.HtmlEncode(strNameDatatype) + "\" ID_DATATYPE=\"" + pageController.Server.HtmlEncode(strIdDatatype) + "\">" + pageController.Server.HtmlEncode(strDescDatatype) + "</option>");
										}
									}
								}
							}

							// The sorted view and then the data set are released after the options
							// are written.
							dvSortedProcessData.Dispose();
						}

						dsProcessData.Dispose();
					}
				}

				// Closes the type select; the value box after it is refilled only when the posted
				// type was found among the options.
				pageController.Write("</select>", false);
				// QuickSearch Value field
				pageController.Write("<input class=\"InputText\" style=\"width: 150px; padding-left: 3px; padding-right: 3px;\" type=\"text\" id=\"QUICK_SEARCH_VALUE\" name=\"QUICK_SEARCH_VALUE\" title=\"" + pageController.Server.HtmlEncode(pageController.GetLabel("HeaderPortalQuickSearchValueTitle")) + "\" value=\"" + ((blnProcessDataFound == true && string.IsNullOrEmpty(strQuickSearchValue) == false) ? pageController.Server.HtmlEncode(strQuickSearchValue) : string.Empty) + "\" onkeypress=\"javascript:{return requestQuickSearch(event);}\">", false);

				// END ADD QUickSearch controls in Header Portal

				pageController.Write("</td>");
			}
			catch (Exception e)
			{
				// Any failure while reading processes or quick-search data writes the standard
				// error and stops rendering.
				pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), e);
				return;
			}

			// Cellule vide
			pageController.Write("<td style=\"width:100%\"></td>");

			// Preferences
			pageController.Write("<td class=\"CellUser\">", false);

			try
			{
				// Delegators are always looked up for the logged-in user, not the delegated
				// identity, so the list stays the same while acting for someone.
				DataSet dsUsers = portalManager.GetUserDelegators(pageController.CurrentUserIdentity.UserId);
				// With at least one delegator a select is shown whose first option, value empty,
				// is the user themself; changing it calls switchToFilter(true), which also clears
				// the process filter.
				if (dsUsers.Tables["WFDELEGATE_USERS"].Rows.Count > 0)
				{
					pageController.Write("<span class=\"Label\">" + pageController.GetLabel("HeaderPortalUser") + "</span>", false);
					pageController.Write("<select class=\"Select\" name=\"ID_USER_DELEGATOR\" onchange=\"javascript:{switchToFilter(true);}\">", false);
					// The FullNamePattern label is a format string filled with first and last
					// name, then HTML-encoded.
					pageController.Write("<option class=\"SubOption\" value=\"\">" + pageController.Server.HtmlEncode(string.Format(pageController.GetLabel("FullNamePattern"), pageController.CurrentUserIdentity.Firstname, pageController.CurrentUserIdentity.Lastname)) + "</option>", false);
					foreach (System.Data.DataRowView drv in dsUsers.Tables["WFDELEGATE_USERS"].DefaultView)
					{
						// The delegator whose ID_USER equals the posted delegator id is marked
						// selected so the choice survives a refresh.
						pageController.Write(string.Format("<option class=\"SubOption\"" + (DataAccess.GetInt32FieldValue(drv, "ID_USER", -1) == intDelegatedUser ? "selected" : string.Empty) + " value=\"" + DataAccess.GetInt32FieldValue(drv, "ID_USER", -1) + "\">{0}</option>", pageController.Server.HtmlEncode(string.Format(pageController.GetLabel("FullNamePattern"), DataAccess.GetStringFieldValue(drv, "FIRSTNAME"), DataAccess.GetStringFieldValue(drv, "LASTNAME")))), false);
					}
					pageController.Write("</select>", false);
				}
				else
				{
					// Suppression du Select
					pageController.Write("<span class=\"Label\">" + pageController.Server.HtmlEncode(string.Format(pageController.GetLabel("FullNamePattern"), pageController.CurrentUserIdentity.Firstname, pageController.CurrentUserIdentity.Lastname)) + "</span>", false);
				}

				// The delegator data set is released before the settings icon is written.
				dsUsers.Dispose();

				// switchMode greys this icon through its class while an action is open.
				pageController.Write("<img id=\"SettingsButton\" name=\"SettingsButton\" class=\"SettingsButton\" src=\"" + pageController.ImagesFolderPath + "control_panel_s.svg\" width=\"16\" height=\"16\" onclick=\"toggleUserSettingsPopup()\"/>", false);

                // The five listed auth provider values get the cookie-based logout; otherwise a
                // session-expiring logout link appears only when ApplicationSessionTimeOut is not
                // 0, and with neither there is no logout link.
                if (pageController.ApplicationSecurityAuthProvider == "azure-v1" 
                    || pageController.ApplicationSecurityAuthProvider == "auth0" 
                    || pageController.ApplicationSecurityAuthProvider == "okta" 
                    || pageController.ApplicationSecurityAuthProvider == "adfs"
                    || pageController.ApplicationSecurityAuthProvider == "ms-identity-v2") {
                    pageController.Write("<a class=\"Link\" href=\"javascript:logoutJwtAuth();\">" + pageController.GetLabel("HeaderPortalLogout") + "</a>", false);
                }
                else if (pageController.ApplicationSessionTimeOut != 0)
                {
                    pageController.Write("<a class=\"Link\" href=\"javascript:expireSession();\">" + pageController.GetLabel("HeaderPortalLogout") + "</a>", false);
                }
			}
			catch (Exception e)
			{
				// Same handling as the process section: write the standard error and stop
				// rendering.
				pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), e);
				return;
			}

			pageController.Write("</td>");

			/* Build javascript arrays for Change password, Language and TimeZone preferences**/
			// get timezone list
			TimeZoneInformation[] timeZones = TimeZoneInformation.GetTimeZones();
			// get cultures
			KeyedList availableCultures = CulturesHelper.GetAvailableCultures(pageController.Server.MapPath(pageController.ResolveUrl("~/App_GlobalResources")), new string[] { "en-US" }, CulturesHelper.CultureLiteralName.Native);

			// This script defines data for the user settings popup: time zones, languages,
			// password rules and localized captions.
			pageController.Write("<script>");
			pageController.Write("var arrayTimeZones = [];");
			pageController.Write("var arrayLanguages = [];");

			// The same minimum length is exposed to the script and passed into the too-short
			// password message.
			int intMinimumPasswordLength = pageController.ApplicationSecurityMinimumPasswordLength;
			pageController.Write("var ApplicationSecurityMinimumPasswordLength = " + intMinimumPasswordLength + ";");
			// bool.ToString gives "True" or "False", lowered here so the script receives a valid
			// literal.
			pageController.Write("var isPasswordManagedByWfgen = " + (portalManager.IsPasswordManagedByWfgen(pageController.CurrentUserIdentity.DirectoryId)).ToString().ToLower() + ";");
			// Language choice is enabled only when no unique portal language is configured.
			pageController.Write("var isLanguageEnabled = " + (string.IsNullOrEmpty(pageController.PortalUniqueLanguage) ? "true" : "false") + ";");

			// Add localized strings usefull for the usersettings.js :
			// Start by modal strings
			pageController.Write("var localStrings = [];");
			pageController.Write("localStrings['ForgotPasswordResetPasswordErrorMatch'] = \"" + pageController.GetLabel("ForgotPasswordResetPasswordErrorMatch") + "\";");
			// This label takes the minimum password length as its argument.
			pageController.Write("localStrings['ForgotPasswordResetPasswordErrorMinChars'] = \"" + pageController.GetLabel("ForgotPasswordResetPasswordErrorMinChars", intMinimumPasswordLength) + "\";");
			pageController.Write("localStrings['UserSettingsWindowTitle'] = \"" + pageController.GetLabel("UserSettingsWindowTitle") + "\";");
			pageController.Write("localStrings['UserSettingsWindowTimezone'] = \"" + pageController.GetLabel("UserSettingsWindowTimezone") + "\";");
			pageController.Write("localStrings['UserSettingsWindowLang'] = \"" + pageController.GetLabel("UserSettingsWindowLang") + "\";");
			pageController.Write("localStrings['UserSettingsWindowOldPassword'] = \"" + pageController.GetLabel("UserSettingsWindowOldPassword") + "\";");
			pageController.Write("localStrings['UserSettingsChangePasswordTitle'] = \"" + pageController.GetLabel("UserSettingsChangePasswordTitle") + "\";");
			pageController.Write("localStrings['UserSettingsLanguageAndTimeZoneTitle'] = \"" + pageController.GetLabel("UserSettingsLanguageAndTimeZoneTitle") + "\";");
			pageController.Write("localStrings['UserSettingsTimeZoneTitle'] = \"" + pageController.GetLabel("UserSettingsTimeZoneTitle") + "\";");
			pageController.Write("localStrings['UserSettingsWindowNewPassword'] = \"" + pageController.GetLabel("UserSettingsWindowNewPassword") + "\";");
			pageController.Write("localStrings['UserSettingsWindowConfirmPassword'] = \"" + pageController.GetLabel("UserSettingsWindowConfirmPassword") + "\";");
			pageController.Write("localStrings['UserSettingsWindowCancel'] = \"" + pageController.GetLabel("UserSettingsWindowCancel") + "\";");
			pageController.Write("localStrings['UserSettingsWindowOk'] = \"" + pageController.GetLabel("UserSettingsWindowOk") + "\";");
			pageController.Write("localStrings['UserSettingsLanguageOptionEmpty'] = \"" + pageController.GetLabel("UserSettingsLanguageOptionEmpty") + "\";");

			// Then listed strings for timezone and languages
			foreach (TimeZoneInformation timeZone in timeZones)
			{
				// Each time zone becomes an object with id, display name and a selected flag that
				// is true only for the user's own TimeZoneId.
				pageController.Write("arrayTimeZones.push({ id:\"" + timeZone.Identifier.ToString() + "\",");
				pageController.Write("name: \"" + timeZone.DisplayName + "\",");
				pageController.Write("selected: " + ((pageController.CurrentUserIdentity.TimeZoneId == timeZone.Identifier) ? "true" : "false") + " });");
			}
			foreach (object key in availableCultures.Keys)
			{
				// Cultures come from the resource files in App_GlobalResources, with en-US passed
				// in explicitly and native names shown; the user's current language is marked
				// selected.
				pageController.Write("arrayLanguages.push({ id:\"" + key + "\",");
				pageController.Write("name: \"" + availableCultures[key] + "\",");
				pageController.Write("selected: " + ((pageController.CurrentUserIdentity.Language == key.ToString()) ? "true" : "false") + " });");
			}
			pageController.Write("</script>");

			// Closes FORM_FILTER, which wraps the filter and user cells.
			pageController.Write("</form>");

			// The target of logoutJwtAuth; it posts to the relative ./logout path in the top
			// window.
			pageController.Write("<form method=\"POST\" id=\"FORM_REDIR\" action=\"./logout\" target=\"_top\">");
			pageController.Write("</form>");

			pageController.Write("</tr>");
			pageController.Write("</table>");

			// *** MENU ***
			string strLightClass = pageController.Request.Browser.Browser == "IE" ? "LabelHighLightMSIE" : "LabelHighLight";

			// Two rows share this table: the classic toolbar and the action toolbar, and
			// switchMode shows exactly one of them.
			pageController.Write("<table class=\"Menu\" cellspacing=\"0\" cellpadding=\"0\" width=\"100%\">");
			// Current view : classic mode
			pageController.Write("<tr class=\"Row\" id=\"toolbarClassic\">");
			// Home
			pageController.Write("<td class=\"Label\" onmouseover=\"this.className='" + strLightClass + "'\" onmouseout=\"this.className='Label'\">");
			// Each menu link calls redirect, so the page opens in the main frame with the current
			// process filter and delegator.
			pageController.Write("<a class=\"Link\" href=\"javascript:redirect('WELCOME');\">" + pageController.GetLabel("HeaderPortalMenuHome") + "</a>");
			pageController.Write("</td>");
			// New request
			if ((pageController.LicenseProperties != null) && (pageController.LicenseProperties.Edition != LicenseProperties.Editions.OnlyProcessView) && (blnIsProcessFiltered == false))
			{
				// New request is offered only with a license that is not OnlyProcessView and when
				// no process is filtered, which includes a process selected automatically.
				pageController.Write("<td class=\"Label\" onmouseover=\"this.className='" + strLightClass + "'\" onmouseout=\"this.className='Label'\">");
				pageController.Write("<a class=\"Link\" href=\"javascript:redirect('PROCESS_LIST');\">" + pageController.GetLabel("HeaderPortalMenuNewRequest") + "</a>");
				pageController.Write("</td>");
			}

			// Custom views are hidden while acting as a delegate.
			if (pageController.IsDelegationMode == false)
			{
				// Views
				pageController.Write("<td class=\"Label\" onmouseover=\"this.className='" + strLightClass + "'\" onmouseout=\"this.className='Label'\">");
				pageController.Write("<a class=\"Link\" href=\"javascript:redirect('CUSTOM_VIEWS_LIST');\">" + pageController.GetLabel("HeaderPortalMenuViews") + "</a>");
				pageController.Write("</td>");
			}

			// Requests follow-up
			pageController.Write("<td class=\"Label\" onmouseover=\"this.className='" + strLightClass + "'\" onmouseout=\"this.className='Label'\">");
			pageController.Write("<a class=\"Link\" href=\"javascript:redirect('PROCESS_INSTANCE_REQUESTED_LIST');\">" + pageController.GetLabel("HeaderPortalMenuRequests") + "</a>");
			pageController.Write("</td>");
			// Action follow-up
			pageController.Write("<td class=\"Label\" onmouseover=\"this.className='" + strLightClass + "'\" onmouseout=\"this.className='Label'\">");
			pageController.Write("<a class=\"Link\" href=\"javascript:redirect('ACTIVITY_INSTANCE_LIST');\">" + pageController.GetLabel("HeaderPortalMenuActions") + "</a>");
			pageController.Write("</td>");
			// Assignment
			pageController.Write("<td class=\"Label\" onmouseover=\"this.className='" + strLightClass + "'\" onmouseout=\"this.className='Label'\">");
			pageController.Write("<a class=\"Link\" href=\"javascript:redirect('ACTIVITY_INSTANCE_ASSIGN_LIST');\">" + pageController.GetLabel("HeaderPortalMenuAssignments") + "</a>");
			pageController.Write("</td>");
			// Team
			pageController.Write("<td class=\"Label\" onmouseover=\"this.className='" + strLightClass + "'\" onmouseout=\"this.className='Label'\">");
			pageController.Write("<a class=\"Link\" href=\"javascript:redirect('ACTIVITY_INSTANCE_TEAM_LIST');\">" + pageController.GetLabel("HeaderPortalMenuTeam") + "</a>");
			pageController.Write("</td>");
			// Delegate
			if ((pageController.LicenseProperties != null) && (pageController.LicenseProperties.Edition != LicenseProperties.Editions.OnlyProcessView) && (pageController.IsDelegationMode == false) && pageController.PortalEnableDelegation)
			{
				// Delegation management needs a license that is not OnlyProcessView, delegation
				// enabled in the portal and not already acting as a delegate.
				pageController.Write("<td class=\"Label\" onmouseover=\"this.className='" + strLightClass + "'\" onmouseout=\"this.className='Label'\">");
				pageController.Write("<a class=\"Link\" href=\"javascript:redirect('DELEGATE_LIST');\">" + pageController.GetLabel("HeaderPortalMenuDelegations") + "</a>");
				pageController.Write("</td>");
			}
			// Search
			pageController.Write("<td class=\"Label\" onmouseover=\"this.className='" + strLightClass + "'\" onmouseout=\"this.className='Label'\">");
			pageController.Write("<a class=\"Link\" href=\"javascript:redirect('ADVANCED_SEARCH_FORM');\">" + pageController.GetLabel("HeaderPortalMenuSearch") + "</a>");
			pageController.Write("</td>");
			// Supervision
			if (pageController.IsDelegationMode == false) // Desactivation des stats et de ladministration en mode dlgu
			{
				// Statistics and administration are offered only outside delegation mode and to
				// designers, supervisors or global list managers; statistics also needs
				// HasStatisticsAccess, and administration needs a license that is not
				// OnlyProcessView and the designer or global list manager role.
				if (blnIsDesigner || blnIsSuperviser || pageController.CurrentUserIdentity.IsGlobalListManager)
				{
					if (pageController.CurrentUserIdentity.HasStatisticsAccess)
					{
						// Statistiques
						pageController.Write("<td class=\"Label\" onmouseover=\"this.className='" + strLightClass + "'\" onmouseout=\"this.className='Label'\">");
						pageController.Write("<a class=\"Link\" href=\"javascript:redirect('STATISTICS');\">" + pageController.GetLabel("HeaderPortalMenuStatistics") + "</a>");
						pageController.Write("</td>");
					}
					if ((pageController.LicenseProperties != null) && (pageController.LicenseProperties.Edition != LicenseProperties.Editions.OnlyProcessView))
					{
						// Administration
						if (blnIsDesigner || pageController.CurrentUserIdentity.IsGlobalListManager)
						{
							pageController.Write("<td class=\"Label\" onmouseover=\"this.className='" + strLightClass + "'\" onmouseout=\"this.className='Label'\">");
							// Administration opens ./admin/ in a new window instead of the main
							// frame.
							pageController.Write("<a class=\"Link\" href=\"./admin/\" target='_blank'>" + pageController.GetLabel("HeaderPortalMenuAdmin") + "</a>");
							pageController.Write("</td>");
						}
					}
				}
			}
			// Cellule vide
			pageController.Write("<td class=\"Label\" style=\"width:100%\">");
			pageController.Write("</td>");

			pageController.Write("</tr>");
			// Current view : Action mode
			pageController.Write("<tr class=\"Row\" id=\"toolbarAction\" style=\"display:none\">");
			// Home
			pageController.Write("<td class=\"Label\" onmouseover=\"this.className='" + strLightClass + "'\" onmouseout=\"this.className='Label'\">");
			// Returns to the home page and calls switchMode with no arguments, so the classic
			// toolbar comes back.
			pageController.Write("<a class=\"Link\" onclick=\"javascript:redirect('WELCOME');switchMode();\" href=\"javascript:void(0);\" title=\"" + pageController.GetLabel("HeaderPortalMenuHomeToolTip") + "\">" + pageController.GetLabel("HeaderPortalMenuHome") + "</a>");
			pageController.Write("</td>");
			// Request follow-up
			pageController.Write("<td class=\"Label\" onmouseover=\"this.className='" + strLightClass + "'\" onmouseout=\"this.className='Label'\">");
			// Starts with no text; switchMode fills it with the request name, and rel keeps the
			// base tooltip.
			pageController.Write("<a class=\"Link\" id='requestLink' onclick=\"javascript:goToRequest();\" href=\"javascript:void(0);\" title=\"" + pageController.GetLabel("HeaderPortalMenuRequestFollowUpToolTip") + "\" rel=\"" + pageController.GetLabel("HeaderPortalMenuRequestFollowUpToolTip") + "\"></a>");
			pageController.Write("</td>");
			// Action follow-up
			pageController.Write("<td class=\"Label\" onmouseover=\"this.className='" + strLightClass + "'\" onmouseout=\"this.className='Label'\">");
			// Filled by switchMode with the action name; clicking it reopens the action form in
			// the main frame.
			pageController.Write("<a class=\"Link\" id='actionLink' onclick=\"javascript:goToActivity();\" href=\"javascript:void(0);\" title=\"" + pageController.GetLabel("HeaderPortalMenuActionFollowUpToolTip") + "\" rel=\"" + pageController.GetLabel("HeaderPortalMenuActionFollowUpToolTip") + "\"></a>");
			pageController.Write("</td>");
			// Request data
			pageController.Write("<td class=\"Label\" onmouseover=\"this.className='" + strLightClass + "'\" onmouseout=\"this.className='Label'\">");
			// Opens the request data popup for the request whose id switchMode stored in
			// FORM_DATA.
			pageController.Write("<a class=\"Link\" id=\"RequestData\" onclick=\"javascript:goToRequestData();\" href=\"javascript:void(0);\" title=\"" + pageController.GetLabel("HeaderPortalMenuRequestDataToolTip") + "\">" + pageController.GetLabel("HeaderPortalMenuRequestData") + "</a>");
			pageController.Write("</td>");
			// Help
			pageController.Write("<td class=\"Label\" onmouseover=\"this.className='" + strLightClass + "'\" onmouseout=\"this.className='Label'\">");
			pageController.Write("<a class=\"Link\" onclick=\"javascript:goToHelp();\" href=\"javascript:void(0);\" title=\"" + pageController.GetLabel("HeaderPortalMenuHelpToolTip") + "\">" + pageController.GetLabel("HeaderPortalMenuHelp") + "</a>");
			pageController.Write("</td>");
			// Graphic follow-up
			pageController.Write("<td class=\"Label\" id=\"graphLink\" onmouseover=\"this.className='" + strLightClass + "'\" onmouseout=\"this.className='Label'\">");
			pageController.Write("<a class=\"Link\" onclick=\"javascript:goToGraph();\" href=\"javascript:void(0);\" title=\"" + pageController.GetLabel("HeaderPortalMenuGraphicFollowUpToolTip") + "\">" + pageController.GetLabel("HeaderPortalMenuGraphicFollowUp") + "</a>");
			pageController.Write("</td>");
			// (Public) comments
			pageController.Write("<td class=\"Label\" id=\"commentsLink\" onmouseover=\"this.className='" + strLightClass + "'\" onmouseout=\"this.className='Label'\">");
			pageController.Write("<a class=\"Link\" id=\"RequestComments\"  onclick=\"javascript:goToRequestComments();\" href=\"javascript:void(0);\" title=\"" + pageController.GetLabel("HeaderPortalMenuCommentsToolTip") + "\">" + pageController.GetLabel("HeaderPortalMenuComments") + "</a>");
			pageController.Write("</td>");

			pageController.Write("<td class=\"Label\" style=\"width:100%\">");
			pageController.Write("</td>");

			pageController.Write("</tr>");
			pageController.Write("</table>");

			// Ends the header document.
			pageController.Write("</body>");
			pageController.Write("</html>");
		}
	}
}
