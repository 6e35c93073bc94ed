/*
 * Writes the stylesheet links and inline JavaScript that the portal home page needs, sending every
 * line through pageController.Write so server settings, labels and request values are baked into
 * the script text. When quick view is enabled, it first loads Colorbox and writes a script block
 * that binds popups to the links of seven sections, keyed by their rel attribute, along with
 * handlers for popup titles, footer buttons, navigation and the page refresh on close. It then
 * always writes a second block of globals and form-submitting functions, the user's home views as
 * JSON and the favorites URLs. After that come favorites.js and, when comments are enabled, the
 * comments scripts. Quick-view titles call editProcess and editActivity from the second block;
 * this works because both blocks define top-level functions before any link can be clicked. The
 * generated code expects the page to contain FORM_ACTIVITY, FORM_FILTER_REFRESH_PAGE,
 * FORM_DOWNLOAD and the hidden QV_* inputs.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using Selnotec.Security;
using Selnotec.Web.UI;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Processes.Design;
using Selnotec.Workflow.Processes.Runtime;
using Selnotec.My.Text;

namespace Selnotec.Workflow.Web.UI.Portal
{
	public partial class PortalPages
	{
		/// <summary>
		/// Writes the page's client script from its arguments. isLaunchToDoApp chooses the query
		/// runActivity posts when it gets an application id. filterProcessId and delegatorUserId
		/// are baked into the list URL that showLayer navigates to. autoExpandTodoList and
		/// listsExpand decide which lists init() opens. wfgenCsrfToken is appended to both favorite
		/// URLs. listsExpand must not be null, because Contains and Split are called on it. Nothing
		/// is returned: the result is whatever text pageController has buffered.
		/// </summary>
		public static void AddJavascriptFunctions(PageController pageController, bool isLaunchToDoApp, int filterProcessId, int delegatorUserId, bool autoExpandTodoList, string listsExpand, string wfgenCsrfToken)
		{
			// Everything up to the closing script tag of the quick-view block is written only when
			// quick view is on. Without it no Colorbox bindings exist, but the second block
			// (editProcess, runProcess and the rest) is still written.
			if (pageController.PortalQuickViewEnabled)
			{
				// Download other resources for Colorbox
				pageController.Write("<link type=\"text/css\" media=\"screen\" rel=\"stylesheet\" href=\"" + pageController.CssFolderPath + "colorbox.css?v=" + pageController.Version + "\" />");
				// The version value goes into the query string, so a change to
				// pageController.Version gives new URLs and browsers fetch the files again instead
				// of using cached copies.
				pageController.Write("<script src=\"" + pageController.JsCommonFolderPath + "jquery.colorbox-min.js?v=" + pageController.Version + "\" type=\"text/javascript\"></script>");

				// Input for QuickView
				pageController.Write("<script type=\"text/javascript\">");
				// Label text placed inside single-quoted JavaScript literals in this block is
				// passed through StringsHelper.FormatUnicodeStringToHexa first. These lbl* globals
				// are then referenced by name in every colorbox() call below.
				pageController.Write("  var lblNextTooltip = '" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("QuickViewButtonNextTooltip")) + "';");
				pageController.Write("  var lblPreviousTooltip = '" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("QuickViewButtonPreviousTooltip")) + "';");
				pageController.Write("  var lblCloseTooltip = '" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("QuickViewButtonCloseTooltip")) + "';");
				pageController.Write("  var lblPrintTooltip = '" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("QuickViewButtonPrintTooltip")) + "';");
				pageController.Write("  var lblEditModeConfirmMessage = '" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("QuickViewEditModeConfirmMessage")) + "';");
				pageController.Write("  var lblRunProcessConfirmMessage = '" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("HomePortalRunProcessConfirmMessage")) + "';");
				// A C# bool prints as True or False, which JavaScript does not accept as literals,
				// so the ternary writes the lowercase true or false explicitly.
				pageController.Write("  var portalProcessStartConfirmation = " + (pageController.PortalProcessStartConfirmation ? "true" : "false") + ";");
				// The same setting is also compared on the server below to decide whether hover
				// handlers are written at all; this variable only exposes the value to client
				// script.
				pageController.Write("  var displayOnMouseEvent = '" + StringsHelper.FormatUnicodeStringToHexa(pageController.PortalQuickViewDisplayOnMouseEvent) + "'; ");
				// The bindings run on document ready so that every section anchor exists before
				// jQuery selects it.
				pageController.Write("$(document).ready(function(){");
				// Each section's links are found by their rel value; rev holds the item id, and
				// the title, onLoad and onClosed callbacks forward both to the global functions
				// written below. Favorites and new requests get rel:'nofollow', which tells
				// Colorbox not to group them, so each link opens alone with no next or previous.
				// They also get launchConfirm and launchConfirmMessage, taken from the same
				// start-confirmation setting as runProcess.
				pageController.Write("  $(\"a[rel='QV_FAV']\").colorbox({iframe:true, width:'85%', height:'95%', opacity:0.25, title:function(){ return getColorBoxTitle($(this).attr('rel'), $(this).attr('rev')); }, onLoad:function(){ colorBoxOnLoad($(this).attr('rel'), $(this).attr('rev')); }, onClosed:function(){ colorBoxOnClosed($(this).attr('rel'), $(this).attr('rev')); }, closeTooltip:lblCloseTooltip, printTooltip:lblPrintTooltip, nextTooltip:lblNextTooltip, previousTooltip:lblPreviousTooltip, editModeConfirmMessage:lblEditModeConfirmMessage, rel:'nofollow', launchConfirm:" + (pageController.PortalProcessStartConfirmation ? "true" : "false")+ ", launchConfirmMessage:'" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("HomePortalRunProcessConfirmMessage")) + "'});");
				pageController.Write("  $(\"a[rel='QV_NEWREQ']\").colorbox({iframe:true, width:'85%', height:'95%', opacity:0.25, title:function(){ return getColorBoxTitle($(this).attr('rel'), $(this).attr('rev')); }, onLoad:function(){ colorBoxOnLoad($(this).attr('rel'), $(this).attr('rev')); }, onClosed:function(){ colorBoxOnClosed($(this).attr('rel'), $(this).attr('rev')); }, closeTooltip:lblCloseTooltip, printTooltip:lblPrintTooltip, nextTooltip:lblNextTooltip, previousTooltip:lblPreviousTooltip, editModeConfirmMessage:lblEditModeConfirmMessage, rel:'nofollow', launchConfirm:" + (pageController.PortalProcessStartConfirmation ? "true" : "false") + ", launchConfirmMessage:'" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("HomePortalRunProcessConfirmMessage")) + "'});");
				// List sections keep Colorbox's default grouping by rel, so next and previous move
				// through that section's items. current is the counter template; Colorbox fills in
				// {current} and {total}, and colorBoxOnLoad fills the same template by hand when a
				// section has only one item.
				pageController.Write("  $(\"a[rel='QV_REQ']\").colorbox({iframe:true, width:'85%', height:'95%', opacity:0.25, title:function(){ return getColorBoxTitle($(this).attr('rel'), $(this).attr('rev')); }, onLoad:function(){ colorBoxOnLoad($(this).attr('rel'), $(this).attr('rev')); }, onClosed:function(){ colorBoxOnClosed($(this).attr('rel'), $(this).attr('rev')); }, closeTooltip:lblCloseTooltip, printTooltip:lblPrintTooltip, nextTooltip:lblNextTooltip, previousTooltip:lblPreviousTooltip, editModeConfirmMessage:lblEditModeConfirmMessage, current:'" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("QuickViewMyRequestsInProgressCurrent")) + "'});");
				pageController.Write("  $(\"a[rel='QV_ACT']\").colorbox({iframe:true, width:'85%', height:'95%', opacity:0.25, title:function(){ return getColorBoxTitle($(this).attr('rel'), $(this).attr('rev')); }, onLoad:function(){ colorBoxOnLoad($(this).attr('rel'), $(this).attr('rev')); }, onClosed:function(){ colorBoxOnClosed($(this).attr('rel'), $(this).attr('rev')); }, closeTooltip:lblCloseTooltip, printTooltip:lblPrintTooltip, nextTooltip:lblNextTooltip, previousTooltip:lblPreviousTooltip, editModeConfirmMessage:lblEditModeConfirmMessage, current:'" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("QuickViewMyActionsToDoCurrent")) + "'});");
				pageController.Write("  $(\"a[rel='QV_TEAM']\").colorbox({iframe:true, width:'85%', height:'95%', opacity:0.25, title:function(){ return getColorBoxTitle($(this).attr('rel'), $(this).attr('rev')); }, onLoad:function(){ colorBoxOnLoad($(this).attr('rel'), $(this).attr('rev')); }, onClosed:function(){ colorBoxOnClosed($(this).attr('rel'), $(this).attr('rev')); }, closeTooltip:lblCloseTooltip, printTooltip:lblPrintTooltip, nextTooltip:lblNextTooltip, previousTooltip:lblPreviousTooltip, editModeConfirmMessage:lblEditModeConfirmMessage, current:'" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("QuickViewTeamActionsToDoCurrent")) + "'});");
				pageController.Write("  $(\"a[rel='QV_ASSIGN']\").colorbox({iframe:true, width:'85%', height:'95%', opacity:0.25, title:function(){ return getColorBoxTitle($(this).attr('rel'), $(this).attr('rev')); }, onLoad:function(){ colorBoxOnLoad($(this).attr('rel'), $(this).attr('rev')); }, onClosed:function(){ colorBoxOnClosed($(this).attr('rel'), $(this).attr('rev')); }, closeTooltip:lblCloseTooltip, printTooltip:lblPrintTooltip, nextTooltip:lblNextTooltip, previousTooltip:lblPreviousTooltip, editModeConfirmMessage:lblEditModeConfirmMessage, current:'" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("QuickViewActionsToAssignCurrent")) + "'});");
				pageController.Write("  $(\"a[rel='QV_REQ_CLOSED']\").colorbox({iframe:true, width:'85%', height:'95%', opacity:0.25, title:function(){ return getColorBoxTitle($(this).attr('rel'), $(this).attr('rev')); }, onLoad:function(){ colorBoxOnLoad($(this).attr('rel'), $(this).attr('rev')); }, onClosed:function(){ colorBoxOnClosed($(this).attr('rel'), $(this).attr('rev')); }, closeTooltip:lblCloseTooltip, printTooltip:lblPrintTooltip, nextTooltip:lblNextTooltip, previousTooltip:lblPreviousTooltip, editModeConfirmMessage:lblEditModeConfirmMessage, current:'" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("QuickViewMyRequestsClosedCurrent")) + "'});");
				// Exact, case-sensitive match: any other value, including null, writes no hover
				// handlers and leaves the popups opening on click only.
				if (pageController.PortalQuickViewDisplayOnMouseEvent == "MOUSEENTER")
				{
					// Hovering fires a click, which Colorbox intercepts to open the popup as if
					// the user had clicked.
					pageController.Write("  $(\"a[rel='QV_FAV']\").mouseenter(function(){ $(this).click(); });");
					pageController.Write("  $(\"a[rel='QV_NEWREQ']\").mouseenter(function(){ $(this).click(); });");
					pageController.Write("  $(\"a[rel='QV_REQ']\").mouseenter(function(){ $(this).click(); });");
					pageController.Write("  $(\"a[rel='QV_ACT']\").mouseenter(function(){ $(this).click(); });");
					pageController.Write("  $(\"a[rel='QV_TEAM']\").mouseenter(function(){ $(this).click(); });");
					pageController.Write("  $(\"a[rel='QV_ASSIGN']\").mouseenter(function(){ $(this).click(); });");
					pageController.Write("  $(\"a[rel='QV_REQ_CLOSED']\").mouseenter(function(){ $(this).click(); });");
				}
				// Closes the ready handler. The functions written after this are page-level
				// globals, which the Colorbox callbacks and footer buttons reach by name.
				pageController.Write("});");
				// Builds the popup title from hidden inputs whose ids join the section, the item
				// id and a suffix. For QV_ACT with rev "123_45", it reads #QV_ACT_123_45_PDESC and
				// #QV_ACT_123_45_ADESC and produces two links: process 123 opening
				// editProcess(123), then activity 45 opening editActivity(123,45).
				pageController.Write("function getColorBoxTitle(slideViewSectionName, slideViewItemId) {");
				pageController.Write("  var response;");
				pageController.Write("  var processInstId;");
				pageController.Write("  var pDescription;");
				pageController.Write("  var activityInstId;");
				pageController.Write("  var aDescription;");
				// Favorites and new requests have no process instance yet, so their title is
				// empty.
				pageController.Write("  if (slideViewSectionName == 'QV_NEWREQ' || slideViewSectionName == 'QV_FAV') {");
				pageController.Write("    response = '';");
				pageController.Write("  }");
				pageController.Write("  else if (slideViewSectionName == 'QV_REQ' || slideViewSectionName == 'QV_REQ_CLOSED') {");
				pageController.Write("    pDescription = $('#'+slideViewSectionName+'_'+slideViewItemId+'_PDESC').val();");
				// Request sections use the whole item id as the process instance id, prefixed by
				// the QuickViewRequestNo label and followed by the description from the _PDESC
				// input.
				pageController.Write("    response = '<a class=\"Link\" id=\"RequestFollowUpFormLink\" href=\"#\" onclick=\"editProcess('+slideViewItemId+'); return false;\" title=\"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("QuickViewRequestFollowUpFormTooltip")) + "\">" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("QuickViewRequestNo")) + "'+slideViewItemId+' - '+pDescription+'</a>';");
				pageController.Write("  }");
				pageController.Write("  else if (slideViewSectionName == 'QV_ACT' || slideViewSectionName == 'QV_TEAM' || slideViewSectionName == 'QV_ASSIGN') {");
				// Action sections encode the item id as processInstance_activityInstance; index 0
				// is the process and index 1 is the activity.
				pageController.Write("    processInstId = slideViewItemId.split('_')[0];");
				pageController.Write("    pDescription = $('#'+slideViewSectionName+'_'+slideViewItemId+'_PDESC').val();");
				pageController.Write("    activityInstId = slideViewItemId.split('_')[1];");
				pageController.Write("    aDescription = $('#'+slideViewSectionName+'_'+slideViewItemId+'_ADESC').val();");
				pageController.Write("    response  = '<a class=\"Link\" id=\"RequestFollowUpFormLink\" href=\"#\" onclick=\"editProcess('+processInstId+'); return false;\" title=\"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("QuickViewRequestFollowUpFormTooltip")) + "\">" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("QuickViewRequestNo")) + "'+processInstId+' - '+pDescription+'</a>';");
				// A separator span is written between the process link and the activity link.
				pageController.Write("    response += '<span id=\"Span1\">&nbsp;&nbsp;>&nbsp;&nbsp;</span>';");
				pageController.Write("    response += '<a class=\"Link\" id=\"ActionFollowUpFormLink\" href=\"#\" onclick=\"editActivity('+processInstId+','+activityInstId+'); return false;\" title=\"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("QuickViewActionFollowUpForm")) + "\">'+activityInstId+'-'+aDescription+'</a>';");
				pageController.Write("  }");
				pageController.Write("  else {");
				pageController.Write("    response = '';");
				pageController.Write("  }");
				pageController.Write("  return response;");
				pageController.Write("}");
				// Copies the row's deadline into the popup's #cboxTimeLimit area. It climbs three
				// parents from the anchor to reach the row, so it depends on the link sitting at
				// that depth. A ProgressDate cell wins over a DelayedDate cell; if the row has
				// neither, the area is cleared so a previous item's deadline does not remain.
				pageController.Write("function checkOverdue(slideViewSectionName, slideViewItemId) {");
				pageController.Write("  var slideViewItem = $('a[rel='+slideViewSectionName+'][rev='+slideViewItemId+']');");
				pageController.Write("  var tr = slideViewItem.parent().parent().parent();");
				pageController.Write("  var progressDate = tr.find('.ProgressDate');");
				pageController.Write("  if (progressDate.length > 0) {");
				pageController.Write("    $('#cboxTimeLimit').html('" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("QuickViewTimeLimit")) + " <span class=\"ProgressDate\" title=\"'+progressDate.attr('title')+'\">'+progressDate.html()+'</span>');");
				pageController.Write("    return;");
				pageController.Write("  }");
				pageController.Write("  var delayedDate = tr.find('.DelayedDate');");
				pageController.Write("  if (delayedDate.length > 0) {");
				pageController.Write("    $('#cboxTimeLimit').html('" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("QuickViewTimeLimit")) + " <span class=\"DelayedDate\" title=\"'+delayedDate.attr('title')+'\">'+delayedDate.html()+'</span>');");
				pageController.Write("    return;");
				pageController.Write("  }");
				pageController.Write("  $('#cboxTimeLimit').html('');");
				pageController.Write("}");
				// Fills the three footer cells with the buttons suited to the section. Every
				// branch writes all three cells, so no buttons from the previous item survive
				// navigation. ensureFooterExists runs before any cell is written.
				pageController.Write("function setColorBoxActions(slideViewSectionName, slideViewItemId) {");
				pageController.Write("ensureFooterExists();");
				pageController.Write("  if (slideViewSectionName == 'QV_NEWREQ' || slideViewSectionName == 'QV_FAV') {");
				pageController.Write("    $('#cboxFooterLeft').html('');");
				pageController.Write("    $('#cboxFooterCenter').html('');");
				// The C# text \\' becomes \' inside the JavaScript string, so the generated HTML
				// carries quoted arguments. For section QV_FAV and item 12, the result is
				// onclick="deleteRequest('QV_FAV', '12');".
				pageController.Write("    $('#cboxFooterRight').html('<input id=\"DeleteRequest\" type=\"button\" value=\"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("QuickViewButtonDeleteRequest")) + "\" onclick=\"deleteRequest(\\''+slideViewSectionName+'\\', \\''+slideViewItemId+'\\');\" title=\"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("QuickViewButtonDeleteRequest")) + "\" />&nbsp;&nbsp;<input id=\"CancelRequest\" type=\"button\" value=\"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("QuickViewButtonCancelRequest")) + "\" onclick=\"cancelRequest(\\''+slideViewSectionName+'\\', \\''+slideViewItemId+'\\');\" title=\"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("QuickViewButtonCancelRequest")) + "\" />');");
				pageController.Write("  }");
				// Requests in progress and closed requests show no footer buttons.
				pageController.Write("  else if (slideViewSectionName == 'QV_REQ' || slideViewSectionName == 'QV_REQ_CLOSED') {");
				pageController.Write("    $('#cboxFooterLeft').html('');");
				pageController.Write("    $('#cboxFooterCenter').html('');");
				pageController.Write("    $('#cboxFooterRight').html('');");
				pageController.Write("  }");
				pageController.Write("  else if (slideViewSectionName == 'QV_ACT' || slideViewSectionName == 'QV_TEAM') {");
				// The hidden _DONE input decides whether the action can still be started. 'N'
				// shows the start button, with the abort button written hidden. Any other value,
				// or a missing input, leaves the footer empty.
				pageController.Write("    if ($('#'+slideViewSectionName+'_'+slideViewItemId+'_DONE').val() == 'N') {");
				pageController.Write("      $('#cboxFooterLeft').html('');");
				// StartAction and AbortAction are swapped by startAction and abortAction, which
				// hide one button and fade in the other.
				pageController.Write("      $('#cboxFooterCenter').html('<input id=\"StartAction\" type=\"button\" value=\"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("QuickViewButtonLaunchAction")) + "\" onclick=\"startAction(\\''+slideViewSectionName+'\\', \\''+slideViewItemId+'\\');\" title=\"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("QuickViewButtonLaunchAction")) + "\" />');");
				pageController.Write("      $('#cboxFooterRight').html('<input id=\"AbortAction\" style=\"display: none\" type=\"button\" value=\"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("QuickViewButtonAbortOperation")) + "\" onclick=\"abortAction(\\''+slideViewSectionName+'\\', \\''+slideViewItemId+'\\');\" title=\"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("QuickViewButtonAbortOperationTooltip")) + "\" />');");
				pageController.Write("    }");
				pageController.Write("    else {");
				pageController.Write("      $('#cboxFooterLeft').html('');");
				pageController.Write("      $('#cboxFooterCenter').html('');");
				pageController.Write("      $('#cboxFooterRight').html('');");
				pageController.Write("    }");
				pageController.Write("  }");
				pageController.Write("  else if (slideViewSectionName == 'QV_ASSIGN') {");
				// Assignment works the same way as actions, but its buttons call assignAction and
				// abortAssign.
				pageController.Write("    if ($('#'+slideViewSectionName+'_'+slideViewItemId+'_DONE').val() == 'N') {");
				pageController.Write("      $('#cboxFooterLeft').html('');");
				pageController.Write("      $('#cboxFooterCenter').html('<input id=\"AssignAction\" type=\"button\" value=\"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("QuickViewButtonAssignAction")) + "\" onclick=\"assignAction(\\''+slideViewSectionName+'\\', \\''+slideViewItemId+'\\');\" title=\"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("QuickViewButtonAssignAction")) + "\" />');");
				pageController.Write("      $('#cboxFooterRight').html('<input id=\"AbortAssign\" style=\"display: none\" type=\"button\" value=\"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("QuickViewButtonAbortOperation")) + "\" onclick=\"abortAssign(\\''+slideViewSectionName+'\\', \\''+slideViewItemId+'\\');\" title=\"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("QuickViewButtonAbortOperationTooltip")) + "\" />');");
				pageController.Write("    }");
				pageController.Write("    else {");
				pageController.Write("      $('#cboxFooterLeft').html('');");
				pageController.Write("      $('#cboxFooterCenter').html('');");
				pageController.Write("      $('#cboxFooterRight').html('');");
				pageController.Write("    }");
				pageController.Write("  }");
				pageController.Write("  else {");
				pageController.Write("    $('#cboxFooterLeft').html('');");
				pageController.Write("    $('#cboxFooterCenter').html('');");
				pageController.Write("    $('#cboxFooterRight').html('');");
				pageController.Write("  }");
				pageController.Write("}");
				pageController.Write("function colorBoxOnOpen(slideViewSectionName, slideViewItemId) {");
				pageController.Write("  if (slideViewSectionName == 'QV_FAV') {");
				pageController.Write("  }");
				pageController.Write("  if (slideViewSectionName == 'QV_NEWREQ') {");
				pageController.Write("  }");
				pageController.Write("  else if (slideViewSectionName == 'QV_REQ') {");
				pageController.Write("  }");
				pageController.Write("  else if (slideViewSectionName == 'QV_ACT') {");
				pageController.Write("  }");
				pageController.Write("  else if (slideViewSectionName == 'QV_TEAM') {");
				pageController.Write("  }");
				pageController.Write("  else if (slideViewSectionName == 'QV_ASSIGN') {");
				pageController.Write("  }");
				pageController.Write("  else if (slideViewSectionName == 'QV_REQ_CLOSED') {");
				pageController.Write("  }");
				pageController.Write("  else {");
				pageController.Write("  }");
				pageController.Write("}");
				// Runs on every Colorbox load, including next and previous navigation. It records
				// the current section and item in the hidden QV_SECTION_NAME and QV_ITEM_ID
				// inputs, makes sure the print icon and time-limit containers are present, then
				// sets the caption, navigation classes, deadline and footer for that section.
				pageController.Write("function colorBoxOnLoad(slideViewSectionName, slideViewItemId) {");
				pageController.Write("  $('#QV_SECTION_NAME').val(slideViewSectionName);");
				pageController.Write("  $('#QV_ITEM_ID').val(slideViewItemId);");
				pageController.Write("  var slideViewItem = $('a[rel='+slideViewSectionName+'][rev='+slideViewItemId+']');");
				pageController.Write("    ensurePrintIconExists();");
				pageController.Write("    ensureTimeLimitExists();");
				pageController.Write("  if (slideViewSectionName == 'QV_NEWREQ' || slideViewSectionName == 'QV_FAV') {");
				// The server picks the caption lookup at render time. With code names on, it takes
				// the text of the titled span three levels above the link; otherwise it takes the
				// text of the neighbouring runProcess link.
				pageController.Write(pageController.PortalDisplayCodeNames ? "    $('#cboxCurrent').html(slideViewItem.parent().parent().parent().find(\"span[title]\").text());" : "    $('#cboxCurrent').html(slideViewItem.parent().find(\"a[href*='runProcess']\").text());");
				// A single launch item has nothing to print or page through, so the nonavigation
				// class is added to all three controls.
				pageController.Write("    $('#cboxPrint').addClass('nonavigation');");
				pageController.Write("    $('#cboxNext').addClass('nonavigation');");
				pageController.Write("    $('#cboxPrevious').addClass('nonavigation');");
				pageController.Write("    $('#cboxTimeLimit').html('');");
				pageController.Write("    setColorBoxActions(slideViewSectionName, slideViewItemId);");
				// Marks the page for a refresh when the popup closes and marks edit mode.
				// colorBoxOnClosed reads QV_REFRESH_PAGE to decide whether to resubmit the filter
				// form.
				pageController.Write("    $('#QV_REFRESH_PAGE').val('Y');");
				pageController.Write("    $('#QV_EDIT_MODE').val('Y');");
				pageController.Write("  }");
				pageController.Write("  else if (slideViewSectionName == 'QV_REQ') {");
				// With exactly one link in the section, the counter is written from the label with
				// both placeholders replaced on the server. A template of "{current} / {total}"
				// becomes "1 / 1" before it reaches the browser.
				pageController.Write("    if ($(\"a[rel='QV_REQ']\").length == 1) {");
				pageController.Write("      $('#cboxCurrent').html('" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("QuickViewMyRequestsInProgressCurrent").Replace("{current}", "1").Replace("{total}", "1")) + "');");
				pageController.Write("      $('#cboxPrint').addClass('nonavigation');");
				pageController.Write("      $('#cboxNext').addClass('nonavigation');");
				pageController.Write("      $('#cboxPrevious').addClass('nonavigation');");
				pageController.Write("    }");
				pageController.Write("    else {");
				// With several items, the nonavigation classes are removed so print, next and
				// previous are usable again after an earlier single-item popup.
				pageController.Write("      $('#cboxPrint').removeClass('nonavigation');");
				pageController.Write("      $('#cboxNext').removeClass('nonavigation');");
				pageController.Write("      $('#cboxPrevious').removeClass('nonavigation');");
				pageController.Write("    }");
				// The deadline is set before the footer buttons, and both come from the row of the
				// anchor matching this section and item.
				pageController.Write("    checkOverdue(slideViewSectionName, slideViewItemId);");
				pageController.Write("    setColorBoxActions(slideViewSectionName, slideViewItemId);");
				pageController.Write("  }");
				pageController.Write("  else if (slideViewSectionName == 'QV_ACT') {");
				pageController.Write("    if ($(\"a[rel='QV_ACT']\").length == 1) {");
				pageController.Write("      $('#cboxCurrent').html('" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("QuickViewMyActionsToDoCurrent").Replace("{current}", "1").Replace("{total}", "1")) + "');");
				pageController.Write("      $('#cboxPrint').addClass('nonavigation');");
				pageController.Write("      $('#cboxNext').addClass('nonavigation');");
				pageController.Write("      $('#cboxPrevious').addClass('nonavigation');");
				pageController.Write("    }");
				pageController.Write("    else {");
				pageController.Write("      $('#cboxPrint').removeClass('nonavigation');");
				pageController.Write("      $('#cboxNext').removeClass('nonavigation');");
				pageController.Write("      $('#cboxPrevious').removeClass('nonavigation');");
				pageController.Write("    }");
				pageController.Write("    checkOverdue(slideViewSectionName, slideViewItemId);");
				pageController.Write("    setColorBoxActions(slideViewSectionName, slideViewItemId);");
				pageController.Write("  }");
				pageController.Write("  else if (slideViewSectionName == 'QV_TEAM') {");
				pageController.Write("    if ($(\"a[rel='QV_TEAM']\").length == 1) {");
				pageController.Write("      $('#cboxCurrent').html('" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("QuickViewTeamActionsToDoCurrent").Replace("{current}", "1").Replace("{total}", "1")) + "');");
				pageController.Write("      $('#cboxPrint').addClass('nonavigation');");
				pageController.Write("      $('#cboxNext').addClass('nonavigation');");
				pageController.Write("      $('#cboxPrevious').addClass('nonavigation');");
				pageController.Write("    }");
				pageController.Write("    else {");
				pageController.Write("      $('#cboxPrint').removeClass('nonavigation');");
				pageController.Write("      $('#cboxNext').removeClass('nonavigation');");
				pageController.Write("      $('#cboxPrevious').removeClass('nonavigation');");
				pageController.Write("    }");
				pageController.Write("    checkOverdue(slideViewSectionName, slideViewItemId);");
				pageController.Write("    setColorBoxActions(slideViewSectionName, slideViewItemId);");
				pageController.Write("  }");
				pageController.Write("  else if (slideViewSectionName == 'QV_ASSIGN') {");
				pageController.Write("    if ($(\"a[rel='QV_ASSIGN']\").length == 1) {");
				pageController.Write("      $('#cboxCurrent').html('" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("QuickViewActionsToAssignCurrent").Replace("{current}", "1").Replace("{total}", "1")) + "');");
				pageController.Write("      $('#cboxPrint').addClass('nonavigation');");
				pageController.Write("      $('#cboxNext').addClass('nonavigation');");
				pageController.Write("      $('#cboxPrevious').addClass('nonavigation');");
				pageController.Write("    }");
				pageController.Write("    else {");
				pageController.Write("      $('#cboxPrint').removeClass('nonavigation');");
				pageController.Write("      $('#cboxNext').removeClass('nonavigation');");
				pageController.Write("      $('#cboxPrevious').removeClass('nonavigation');");
				pageController.Write("    }");
				pageController.Write("    checkOverdue(slideViewSectionName, slideViewItemId);");
				pageController.Write("    setColorBoxActions(slideViewSectionName, slideViewItemId);");
				pageController.Write("  }");
				pageController.Write("  else if (slideViewSectionName == 'QV_REQ_CLOSED') {");
				pageController.Write("    if ($(\"a[rel='QV_REQ_CLOSED']\").length == 1) {");
				pageController.Write("      $('#cboxCurrent').html('" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("QuickViewMyRequestsClosedCurrent").Replace("{current}", "1").Replace("{total}", "1")) + "');");
				pageController.Write("      $('#cboxPrint').addClass('nonavigation');");
				pageController.Write("      $('#cboxNext').addClass('nonavigation');");
				pageController.Write("      $('#cboxPrevious').addClass('nonavigation');");
				pageController.Write("    }");
				pageController.Write("    else {");
				pageController.Write("      $('#cboxPrint').removeClass('nonavigation');");
				pageController.Write("      $('#cboxNext').removeClass('nonavigation');");
				pageController.Write("      $('#cboxPrevious').removeClass('nonavigation');");
				pageController.Write("    }");
				pageController.Write("    checkOverdue(slideViewSectionName, slideViewItemId);");
				pageController.Write("    setColorBoxActions(slideViewSectionName, slideViewItemId);");
				pageController.Write("  }");
				pageController.Write("  else {");
				// For any unknown section the counter is left blank when it has a single item, and
				// the deadline area is cleared instead of being read from the row.
				pageController.Write("    if ($(\"a[rel='\"+slideViewSectionName+\"']\").length == 1) {");
				pageController.Write("      $('#cboxCurrent').html('');");
				pageController.Write("      $('#cboxPrint').addClass('nonavigation');");
				pageController.Write("      $('#cboxNext').addClass('nonavigation');");
				pageController.Write("      $('#cboxPrevious').addClass('nonavigation');");
				pageController.Write("    }");
				pageController.Write("    else {");
				pageController.Write("      $('#cboxPrint').removeClass('nonavigation');");
				pageController.Write("      $('#cboxNext').removeClass('nonavigation');");
				pageController.Write("      $('#cboxPrevious').removeClass('nonavigation');");
				pageController.Write("    }");
				pageController.Write("    $('#cboxTimeLimit').html('');");
				pageController.Write("    setColorBoxActions(slideViewSectionName, slideViewItemId);");
				pageController.Write("  }");
				pageController.Write("}");
				pageController.Write("function colorBoxOnComplete(slideViewSectionName, slideViewItemId) {");
				pageController.Write("  if (slideViewSectionName == 'QV_NEWREQ' || slideViewSectionName == 'QV_FAV') {");
				pageController.Write("  }");
				pageController.Write("  else if (slideViewSectionName == 'QV_REQ') {");
				pageController.Write("  }");
				pageController.Write("  else if (slideViewSectionName == 'QV_ACT') {");
				pageController.Write("  }");
				pageController.Write("  else if (slideViewSectionName == 'QV_TEAM') {");
				pageController.Write("  }");
				pageController.Write("  else if (slideViewSectionName == 'QV_ASSIGN') {");
				pageController.Write("  }");
				pageController.Write("  else if (slideViewSectionName == 'QV_REQ_CLOSED') {");
				pageController.Write("  }");
				pageController.Write("  else {");
				pageController.Write("  }");
				pageController.Write("}");
				pageController.Write("function colorBoxOnClosed(slideViewSectionName, slideViewItemId) {");
				pageController.Write("  if (slideViewSectionName == 'QV_NEWREQ' || slideViewSectionName == 'QV_FAV') {");
				pageController.Write("  }");
				pageController.Write("  else if (slideViewSectionName == 'QV_REQ') {");
				pageController.Write("  }");
				pageController.Write("  else if (slideViewSectionName == 'QV_ACT') {");
				pageController.Write("  }");
				pageController.Write("  else if (slideViewSectionName == 'QV_TEAM') {");
				pageController.Write("  }");
				pageController.Write("  else if (slideViewSectionName == 'QV_ASSIGN') {");
				pageController.Write("  }");
				pageController.Write("  else if (slideViewSectionName == 'QV_REQ_CLOSED') {");
				pageController.Write("  }");
				pageController.Write("  else {");
				pageController.Write("  }");
				// The refresh only happens when onLoad set the flag and no later step cleared it.
				// The current scroll offset and the lists that are open are posted through
				// FORM_FILTER_REFRESH_PAGE, so the reloaded page can restore its layout.
				pageController.Write("  if ($('#QV_REFRESH_PAGE').val()=='Y') {");
				pageController.Write("    var pageY;");
				// Browsers without a numeric window.pageYOffset fall back to the document
				// element's scrollTop.
				pageController.Write("    if (typeof(window.pageYOffset)=='number') {");
				pageController.Write("      pageY=window.pageYOffset;");
				pageController.Write("    }");
				pageController.Write("    else {");
				pageController.Write("      pageY=document.documentElement.scrollTop;");
				pageController.Write("    }");
				pageController.Write("    var listsToExpand = '';");
				// A fixed list of the page's list container ids. The order here sets the order in
				// the result: if only PROCESS_LIST and ACTIVITY_INSTANCE_LIST are visible,
				// LISTS_EXPAND becomes "PROCESS_LIST,ACTIVITY_INSTANCE_LIST". This is the same
				// comma-separated form that init() receives as listsExpand.
				pageController.Write("    var listsArray = 'FAVORITE_LIST,PROCESS_LIST,CUSTOM_VIEWS_LIST,PROCESS_INSTANCE_REQUESTED_LIST,ACTIVITY_INSTANCE_LIST,ACTIVITY_INSTANCE_TEAM_LIST,ACTIVITY_INSTANCE_ASSIGN_LIST,PROCESS_INSTANCE_CLOSED_SINCE_LAST_VISIT'.split(',');");
				pageController.Write("    for (i in listsArray) {");
				// jQuery's css() on a selector that matches nothing returns undefined, which !=
				// null treats like null. Lists absent from the page are therefore skipped, and
				// only displayed ones are collected.
				pageController.Write("      if ($('#'+listsArray[i]).css('display')!=null && $('#'+listsArray[i]).css('display')!='none') {");
				pageController.Write("        if (listsToExpand=='') {");
				pageController.Write("          listsToExpand=listsArray[i];");
				pageController.Write("        }");
				pageController.Write("        else {");
				pageController.Write("          listsToExpand+=','+listsArray[i];");
				pageController.Write("        }");
				pageController.Write("      }");
				pageController.Write("    }");
				pageController.Write("    document.getElementById('FORM_FILTER_REFRESH_PAGE').LISTS_EXPAND.value=listsToExpand;");
				// VERTICAL_SCROLL is read back by init() through GetDoubleHttpParameter, which
				// scrolls to it when it is positive.
				pageController.Write("    document.getElementById('FORM_FILTER_REFRESH_PAGE').VERTICAL_SCROLL.value=pageY;");
				pageController.Write("    document.getElementById('FORM_FILTER_REFRESH_PAGE').submit();");
				pageController.Write("  }");
				pageController.Write("}");
				// Cancels the request after a browser confirm, sending a GET with ACTION=ABORT.
				// The process instance id comes from #QV_ID_PROCESS_INST, not from the arguments.
				// In delegation mode the delegator's user id is added to the URL. On reply, edit
				// mode is cleared and the popup closed; QV_REFRESH_PAGE is still 'Y' from onLoad,
				// so the close handler refreshes the page.
				pageController.Write("function cancelRequest(slideViewSectionName, slideViewItemId) {");
				// The second GetLabel argument is a JavaScript fragment that closes the
				// double-quoted literal, appends the hidden id and reopens it. Wherever the label
				// inserts its argument, the live process instance id therefore appears at run
				// time.
				pageController.Write("  if (confirm(\"" + pageController.GetLabel("QuickViewCancelRequestConfirmMessage", "\" + $('#QV_ID_PROCESS_INST').val() + \"") + "\")) {");
				pageController.Write("    var URL = '" + pageController.ScriptPath + "?QUERY=PROCESS_INSTANCE_CANCEL&ACTION=ABORT" + ((pageController.IsDelegationMode) ? "&ID_USER_DELEGATOR=" + Convert.ToString(pageController.DelegatedUserIdentity.UserId) : String.Empty) + "&ID_PROCESS_INST='+$('#QV_ID_PROCESS_INST').val();");
				pageController.Write("    $.get(URL, function(data){");
				pageController.Write("      alert( ");
				pageController.Write("          \"" + pageController.GetLabel("QuickViewRequestCanceledConfirmMessage", "\" + $('#QV_ID_PROCESS_INST').val() + \"") + "\" , ");
				pageController.Write("          \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogTitleConfirm")) + "\"  ");
				pageController.Write("      );");
				pageController.Write("      $('#QV_EDIT_MODE').val('N');");
				pageController.Write("      $.colorbox.close();");
				pageController.Write("    });");
				pageController.Write("  }");
				pageController.Write("}");
				// Same flow as cancelRequest, but with ACTION=DELETE. It sets QV_REFRESH_PAGE to
				// 'N' before closing, so colorBoxOnClosed does not resubmit the filter form after
				// a deletion.
				pageController.Write("function deleteRequest(slideViewSectionName, slideViewItemId) {");
				pageController.Write("  if (confirm(\"" + pageController.GetLabel("QuickViewDeleteRequestConfirmMessage", "\" + $('#QV_ID_PROCESS_INST').val() + \"") + "\")) {");
				pageController.Write("    var URL = '" + pageController.ScriptPath + "?QUERY=PROCESS_INSTANCE_CANCEL&ACTION=DELETE" + ((pageController.IsDelegationMode) ? "&ID_USER_DELEGATOR=" + Convert.ToString(pageController.DelegatedUserIdentity.UserId) : String.Empty) + "&ID_PROCESS_INST='+$('#QV_ID_PROCESS_INST').val();");
				pageController.Write("    $.get(URL, function(data){");
				pageController.Write("      alert( ");
				pageController.Write("          \"" + pageController.GetLabel("QuickViewRequestDeletedConfirmMessage", "\" + $('#QV_ID_PROCESS_INST').val() + \"") + "\" , ");
				pageController.Write("          \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogTitleConfirmDeletion")) + "\"  ");
				pageController.Write("      );");
				pageController.Write("      $('#QV_REFRESH_PAGE').val('N');");
				pageController.Write("      $('#QV_EDIT_MODE').val('N');");
				pageController.Write("      $.colorbox.close();");
				pageController.Write("    });");
				pageController.Write("  }");
				pageController.Write("}");
				// Points the section link at the APPLICATION_START URL and clicks it, so Colorbox
				// loads the action's application in the current popup. The original href is
				// restored half a second later so later clicks open the normal quick view. Edit
				// mode is set and the start button is swapped for the abort button.
				pageController.Write("function startAction(slideViewSectionName, slideViewItemId) {");
				pageController.Write("  var slideViewItem = $('a[rel='+slideViewSectionName+'][rev='+slideViewItemId+']');");
				pageController.Write("  var processInstId = slideViewItemId.split('_')[0];");
				pageController.Write("  var activityInstId = slideViewItemId.split('_')[1];");
				pageController.Write("  var originalURL = slideViewItem.attr('href');");
				// BACKURL_SUBMIT is a URL-encoded DOWNLOAD_DATA_FILE URL carrying DATA_NAME (empty
				// when PortalQuickViewDataName is null or empty) and, in delegation mode, the
				// delegator id. Its encoded text ends with ID_PROCESS_INST=, and processInstId is
				// appended unencoded on the client. BACKTARGET_SUBMIT is QUICK_VIEW_ACT.
				pageController.Write("  var startActionURL = '" + pageController.ScriptPath + "?QUERY=APPLICATION_START&ID_PROCESS_INST='+processInstId+'&ID_ACTIVITY_INST='+activityInstId+'" + ((pageController.IsDelegationMode) ? "&ID_USER_DELEGATOR=" + Convert.ToString(pageController.DelegatedUserIdentity.UserId) : String.Empty) + "&BACKURL_SUBMIT=" + pageController.Server.UrlEncode(pageController.ScriptPath + "?QUERY=DOWNLOAD_DATA_FILE&DATA_NAME=" + (!String.IsNullOrEmpty(pageController.PortalQuickViewDataName) ? pageController.PortalQuickViewDataName : String.Empty) + ((pageController.IsDelegationMode) ? "&ID_USER_DELEGATOR=" + Convert.ToString(pageController.DelegatedUserIdentity.UserId) : String.Empty) + "&ID_PROCESS_INST=") + "'+processInstId+'&BACKTARGET_SUBMIT=QUICK_VIEW_ACT';");
				pageController.Write("  slideViewItem.attr('href', startActionURL);");
				pageController.Write("  slideViewItem.click();");
				pageController.Write("  setTimeout(function() { slideViewItem.attr('href', originalURL); }, 500);");
				pageController.Write("  $('#QV_EDIT_MODE').val('Y');");
				pageController.Write("  $('#StartAction').hide();");
				pageController.Write("  $('#AbortAction').fadeIn();");
				pageController.Write("}");
				// Clicking the unchanged link reloads the item's normal quick view in the popup.
				// Edit mode is cleared and the start button is shown again.
				pageController.Write("function abortAction(slideViewSectionName, slideViewItemId) {");
				pageController.Write("  var slideViewItem = $('a[rel='+slideViewSectionName+'][rev='+slideViewItemId+']');");
				pageController.Write("  slideViewItem.click();");
				pageController.Write("  $('#QV_EDIT_MODE').val('N');");
				pageController.Write("  $('#AbortAction').hide();");
				pageController.Write("  $('#StartAction').fadeIn();");
				pageController.Write("}");
				// Same href swap as startAction, but it opens the ACTIVITY_INSTANCE_FORM with
				// BACKTARGET_SUBMIT=QUICK_VIEW_ASSIGN. The href is restored right after the click,
				// and QV_EDIT_MODE is not changed here.
				pageController.Write("function assignAction(slideViewSectionName, slideViewItemId) {");
				pageController.Write("  var slideViewItem = $('a[rel='+slideViewSectionName+'][rev='+slideViewItemId+']');");
				pageController.Write("  var processInstId = slideViewItemId.split('_')[0];");
				pageController.Write("  var activityInstId = slideViewItemId.split('_')[1];");
				pageController.Write("  var originalURL = slideViewItem.attr('href');");
				pageController.Write("  var assignActionURL = '" + pageController.ScriptPath + "?QUERY=ACTIVITY_INSTANCE_FORM&ID_PROCESS_INST='+processInstId+'&ID_ACTIVITY_INST='+activityInstId+'" + ((pageController.IsDelegationMode) ? "&ID_USER_DELEGATOR=" + Convert.ToString(pageController.DelegatedUserIdentity.UserId) : String.Empty) + "&BACKURL_SUBMIT=" + pageController.Server.UrlEncode(pageController.ScriptPath + "?QUERY=DOWNLOAD_DATA_FILE&DATA_NAME=" + (!String.IsNullOrEmpty(pageController.PortalQuickViewDataName) ? pageController.PortalQuickViewDataName : String.Empty) + ((pageController.IsDelegationMode) ? "&ID_USER_DELEGATOR=" + Convert.ToString(pageController.DelegatedUserIdentity.UserId) : String.Empty) + "&ID_PROCESS_INST=") + "'+processInstId+'&BACKTARGET_SUBMIT=QUICK_VIEW_ASSIGN';");
				pageController.Write("  slideViewItem.attr('href', assignActionURL);");
				pageController.Write("  slideViewItem.click();");
				pageController.Write("  slideViewItem.attr('href', originalURL);");
				pageController.Write("  $('#AssignAction').hide();");
				pageController.Write("  $('#AbortAssign').fadeIn();");
				pageController.Write("}");
				// Reloads the item's normal quick view and swaps the abort button back to the
				// assign button.
				pageController.Write("function abortAssign(slideViewSectionName, slideViewItemId) {");
				pageController.Write("  var slideViewItem = $('a[rel='+slideViewSectionName+'][rev='+slideViewItemId+']');");
				pageController.Write("  slideViewItem.click();");
				pageController.Write("  $('#AbortAssign').hide();");
				pageController.Write("  $('#AssignAction').fadeIn();");
				pageController.Write("}");
				pageController.Write("</script>");
			}

			// Dashboard auto-refresh interval
			pageController.Write("<script type=\"text/javascript\">");
			// This script block is written whether or not quick view is on. The refresh interval
			// is printed as a bare number and read by client script as the global refreshInterval.
			pageController.Write("var refreshInterval = " + pageController.PortalDashboardAutoRefreshInterval + ";");

			// Input labels for the Save Window
			pageController.Write("var saveWindowLabels = [];");
			// Labels for the save-view window, keyed by the names the client script looks up,
			// written inside double-quoted literals.
			pageController.Write("saveWindowLabels[\"name\"] = \"" + pageController.GetLabel("HomeViewName") + "\";");
			pageController.Write("saveWindowLabels[\"setDefaultHomeView\"] = \"" + pageController.GetLabel("HomeViewSetAsDefault") + "\";");
			pageController.Write("saveWindowLabels[\"displayLinkHomePage\"] = \"" + pageController.GetLabel("HomeViewDisplayHome") + "\";");
			pageController.Write("saveWindowLabels[\"cancel\"] = \"" + pageController.GetLabel("HomeViewCancel") + "\";");
			pageController.Write("saveWindowLabels[\"save\"] = \"" + pageController.GetLabel("HomeViewSaveButton") + "\";");
			pageController.Write("saveWindowLabels[\"replace\"] = \"" + pageController.GetLabel("ReportingSaveView") + "\";");
            pageController.Write("saveWindowLabels[\"createNewView\"] = \"" + pageController.GetLabel("ReportingSaveCreateNewView") + "\";");
            pageController.Write("saveWindowLabels[\"selectAView\"] = \"" + pageController.GetLabel("ReportingSaveSelectAView") + "\";");
			pageController.Write("saveWindowLabels[\"illegalCharsAgainstXSS\"] = \"" + pageController.GetLabel("ReportingNameContainsIllegalChars") + "\";");
			pageController.Write("saveWindowLabels[\"cannotBeEmpty\"] = \"" + pageController.GetLabel("ReportingViewNameCantBeEmpty") + "\";");

			// Input labels for the Save View dialog box
			pageController.Write("var Labels = [];");
			// Only the help label in this table goes through FormatUnicodeStringToHexa; the rest
			// are written as GetLabel returns them.
			pageController.Write("Labels[\"HelperWinHelpHelp\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("HelperWinHelpHelp")) + "\";");
			// The loading-popup image path is built from the images folder path and a fixed file
			// name.
			pageController.Write("Labels[\"popupLoadImagePath\"] = \"" + pageController.ImagesFolderPath + "MyViews_l.svg\";");
			pageController.Write("Labels[\"popupLoadMessage\"] = \"" + pageController.GetLabel("ReportingLoadingView") + "\";");
			pageController.Write("Labels[\"homeDashboardHeaderIconClose\"] = \"" + pageController.GetLabel("HomeDashboardHeaderIconClose") + "\";");
			pageController.Write("Labels[\"homeDashboardHeaderIconFullscreen\"] = \"" + pageController.GetLabel("HomeDashboardHeaderIconFullscreen") + "\";");
			pageController.Write("Labels[\"homeDashboardHeaderIconRefresh\"] = \"" + pageController.GetLabel("HomeDashboardHeaderIconRefresh") + "\";");
			// string.Format puts the refresh interval in place of {0}: with an interval of 60,
			// "{0}" in the label becomes 60. A label with other unmatched braces would make Format
			// throw.
			pageController.Write("Labels[\"homeDashboardHeaderIconEnableAutoRefresh\"] = \"" + string.Format(pageController.GetLabel("HomeDashboardHeaderIconEnableAutoRefresh"), pageController.PortalDashboardAutoRefreshInterval) + "\";");
			pageController.Write("Labels[\"homeDashboardHeaderIconDisableAutoRefresh\"] = \"" + string.Format(pageController.GetLabel("HomeDashboardHeaderIconDisableAutoRefresh"), pageController.PortalDashboardAutoRefreshInterval) + "\";");
			pageController.Write("Labels[\"homeDashboardHeaderIconAutoRefreshDisabledQA\"] = \"" + pageController.GetLabel("HomeDashboardHeaderIconAutoRefreshDisabledQA") + "\";");
			pageController.Write("Labels[\"homeDashboardHeaderIconAutoRefreshDisabledDD\"] = \"" + pageController.GetLabel("HomeDashboardHeaderIconAutoRefreshDisabledDD") + "\";");
			pageController.Write("Labels[\"homeDashboardHeaderIconAutoRefreshDisabledNAV\"] = \"" + pageController.GetLabel("HomeDashboardHeaderIconAutoRefreshDisabledNAV") + "\";");
			pageController.Write("Labels[\"homeDashboardHeaderIconRefreshDisabledDD\"] = \"" + pageController.GetLabel("HomeDashboardHeaderIconRefreshDisabledDD") + "\";");

			// Function to edit a process
			pageController.Write("function editProcess(lngID_PROCESS_INST) {");
			pageController.Write("    document.getElementById('FORM_ACTIVITY').QUERY.value='PROCESS_INSTANCE_FORM';");
			pageController.Write("    document.getElementById('FORM_ACTIVITY').ID_PROCESS_INST.value=lngID_PROCESS_INST;");
			pageController.Write("    document.getElementById('FORM_ACTIVITY').submit();");
			pageController.Write("}");

			// Function to edit process from a comment window
			pageController.Write("function editProcessFromComment(lngID_PROCESS_INST) {");
			pageController.Write("    document.getElementById('FORM_ACTIVITY').QUERY.value='PROCESS_INSTANCE_FORM';");
			pageController.Write("    document.getElementById('FORM_ACTIVITY').ID_PROCESS_INST.value=lngID_PROCESS_INST;");
			pageController.Write("    document.getElementById('FORM_ACTIVITY').QUERY_FROM.value='REQUEST_QUICK_SEARCH';");
			pageController.Write("    if (document.getElementById('CommentsListSortBy') != null) {");
			pageController.Write("      document.getElementById('FORM_ACTIVITY').SORT_BY.value = document.getElementById('CommentsListSortBy').value;");
			pageController.Write("      document.getElementById('FORM_ACTIVITY').SORT_ORDER.value = document.getElementById('CommentsListSortOrder').value;");
			pageController.Write("      document.getElementById('FORM_ACTIVITY').EXPAND_COMMENTS.value = document.getElementById('CommentsListExpandView').value;");
			pageController.Write("    }");
			pageController.Write("    document.getElementById('FORM_ACTIVITY').submit();");
			pageController.Write("}");

			// Function to edit an activity
			pageController.Write("function editActivity(lngID_PROCESS_INST,lngID_ACTIVITY_INST) {");
			pageController.Write("    document.getElementById('FORM_ACTIVITY').QUERY.value='ACTIVITY_INSTANCE_FORM';");
			pageController.Write("    document.getElementById('FORM_ACTIVITY').ID_PROCESS_INST.value=lngID_PROCESS_INST;");
			pageController.Write("    document.getElementById('FORM_ACTIVITY').ID_ACTIVITY_INST.value=lngID_ACTIVITY_INST;");
			pageController.Write("    document.getElementById('FORM_ACTIVITY').submit();");
			pageController.Write("}");

			// Function to run a process activity
			pageController.Write("function runActivity(lngID_PROCESS_INST,lngID_ACTIVITY_INST,lngID_APPLICATION) {");
			pageController.Write("    document.getElementById('FORM_ACTIVITY').ID_PROCESS_INST.value=lngID_PROCESS_INST;");
			pageController.Write("    document.getElementById('FORM_ACTIVITY').ID_ACTIVITY_INST.value=lngID_ACTIVITY_INST;");
			pageController.Write("    if(typeof(lngID_APPLICATION)!='undefined') {");
			pageController.Write((isLaunchToDoApp) ? "   \tdocument.getElementById('FORM_ACTIVITY').QUERY.value='APPLICATION_START';" : "    \tdocument.getElementById('FORM_ACTIVITY').QUERY.value='ACTIVITY_INSTANCE_FORM';");
			pageController.Write("\t} else {");
			pageController.Write("    \tdocument.getElementById('FORM_ACTIVITY').QUERY.value='ACTIVITY_INSTANCE_FORM';");
			pageController.Write("\t}");
			pageController.Write("    document.getElementById('FORM_ACTIVITY').submit();");
			pageController.Write("}");

			// Function to run a process
			pageController.Write("function runProcess(id) {");
			// The server decides at render time whether runProcess asks first. $.confirm receives
			// the message, the title, an accept callback that posts PROCESS_START, and a reject
			// callback that does nothing. Without the setting, the form is posted at once.
			if (pageController.PortalProcessStartConfirmation) {
				pageController.Write("      $.confirm(");
				pageController.Write("          '" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("HomePortalRunProcessConfirmMessage")) + "',");
				pageController.Write("          '" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogTitleConfirm")) + "',");
				pageController.Write("          function() {");
				pageController.Write("              document.getElementById('FORM_ACTIVITY').QUERY.value='PROCESS_START';");
				pageController.Write("              document.getElementById('FORM_ACTIVITY').ID_PROCESS.value=id;");
				pageController.Write("              document.getElementById('FORM_ACTIVITY').submit();");
				pageController.Write("          },");
				pageController.Write("          function() { return false; }");
				pageController.Write("      );");
			} else {
				pageController.Write("  document.getElementById('FORM_ACTIVITY').QUERY.value='PROCESS_START';");
				pageController.Write("  document.getElementById('FORM_ACTIVITY').ID_PROCESS.value=id;");
				pageController.Write("  document.getElementById('FORM_ACTIVITY').submit();");
			}
			pageController.Write("}");

			// Function to show (resp. hide) a layer, or to go to its list
			pageController.Write("function showLayer(strLayerName,bGoToList) {");
			pageController.Write("\tif (!bGoToList) {");
			pageController.Write("\t\tif (typeof(document.getElementById(strLayerName))!='undefined') {");
			pageController.Write("          if (document.getElementById(strLayerName)==null) {");
			pageController.Write("              return;");
			pageController.Write("          }");
			pageController.Write("\t\t\tif ($('#'+strLayerName).css('display')=='none') {");
			pageController.Write("\t\t\t  $('#'+strLayerName).fadeIn('fast');");
			pageController.Write("\t\t\t}");
			pageController.Write("\t\t\telse {");
			pageController.Write("\t\t\t  $('#'+strLayerName).fadeOut('fast');");
			pageController.Write("\t\t\t}");
			pageController.Write("          if (document.getElementById('CommentsViewOpened') != null) {");
			pageController.Write("            resizeCommentsView();");
			pageController.Write("          }");
			pageController.Write("\t\t}");
			pageController.Write("\t} else {");
			pageController.Write("\t\tif (strLayerName=='PROCESS_INSTANCE_CLOSED_SINCE_LAST_VISIT') {");
			// The closed-since-last-visit list has no query of its own. It becomes the
			// requested-list query filtered to the closed state, starting from the user's last
			// visit date, converted to local time, formatted as a short date and URL-encoded. The
			// extra &-parameters ride inside strLayerName after QUERY=.
			pageController.Write("\t\t\tstrLayerName = 'PROCESS_INSTANCE_REQUESTED_LIST&ID_STATE=closed&DATE_DEBUT=" + pageController.Server.UrlEncode(pageController.FormatUtcToLocal(pageController.CurrentUserIdentity.LastVisitDate, pageController.DateTimeFormat.ShortDatePattern)) + "'");
			pageController.Write("\t\t}");
			// filterProcessId and delegatorUserId are ints fixed into the URL at render time, so
			// every list link keeps the page's current filter and delegator.
			pageController.Write("\t\tdocument.location.href='" + pageController.ScriptPath + "?QUERY='+strLayerName+'&FILTER_PROCESSID=" + filterProcessId + "&ID_USER_DELEGATOR=" + delegatorUserId + "';");
			pageController.Write("\t}");
			pageController.Write("}");

			// Function to collapse a category according to its definition
			pageController.Write("function collapseCategory(tabCategory, strCategoryName) {");
			pageController.Write("\tif (typeof(document.getElementsByName(strCategoryName).length)!='undefined') {");
			pageController.Write("\t\tif (document.getElementById(strCategoryName).style.display=='none'){");
			pageController.Write("\t\t  document.getElementById(tabCategory).className='CategoryOpen';");
			pageController.Write("\t\t}else{");
			pageController.Write("\t\t  document.getElementById(tabCategory).className='Category';");
			pageController.Write("\t    }");
			pageController.Write("\t\tfor (i=0; i<document.getElementsByName(strCategoryName).length; i++){");
			pageController.Write("\t\t  if (document.getElementsByName(strCategoryName)[i].style.display=='none'){");
			pageController.Write("\t\t    document.getElementsByName(strCategoryName)[i].style.display='';");
			pageController.Write("\t\t  }else{");
			pageController.Write("\t\t    document.getElementsByName(strCategoryName)[i].style.display='none';");
			pageController.Write("\t      }");
			pageController.Write("\t    }");
			pageController.Write("\t} else {");
			pageController.Write("\t\tif (document.getElementById(strCategoryName).style.display=='none'){");
			pageController.Write("\t\t  document.getElementById(strCategoryName).style.display='block';");
			pageController.Write("\t\t  document.getElementById(tabCategory).className='CategoryOpen';");
			pageController.Write("\t\t}else{");
			pageController.Write("\t\t  document.getElementById(strCategoryName).style.display='none';");
			pageController.Write("\t\t  document.getElementById(tabCategory).className='Category';");
			pageController.Write("\t    }");
			pageController.Write("\t}");
			pageController.Write("}");

			// Function to refresh page data
			pageController.Write("function refreshPage() {");
			pageController.Write("\tdocument.getElementById('FORM_FILTER_REFRESH_PAGE').submit();");
			pageController.Write("}");

			#region Javascript methods to generate the list of displayed items

			// The body of init() is built on the server from the request. It holds one showLayer
			// call per list to open and an optional scroll, so the client function does no
			// decision-making of its own.
			pageController.Write("function init() {");
			// The in-progress requests list is opened when the request carries
			// REQUEST_INPROGRESS_EXPAND=Y.
			if (pageController.GetHttpParameter("REQUEST_INPROGRESS_EXPAND") == "Y") {
				pageController.Write("\tshowLayer('PROCESS_INSTANCE_REQUESTED_LIST', false);");
			}
			// Contains is a substring test on the whole comma-separated string. The to-do list
			// opens either by the flag or because listsExpand names it.
			if (autoExpandTodoList || listsExpand.Contains("ACTIVITY_INSTANCE_LIST")) {
				pageController.Write("\tshowLayer('ACTIVITY_INSTANCE_LIST',false);");
			}
			// showLayer toggles, so a second call for the same list would hide it again. The to-do
			// list is therefore skipped here because the check above already opened it. Split on
			// an empty listsExpand gives one empty entry, which is still written as a call.
			foreach (string list in listsExpand.Split(',')) {
				if (list != "ACTIVITY_INSTANCE_LIST") {
					pageController.Write("\tshowLayer('" + StringsHelper.FormatUnicodeStringToHexa(list) + "',false);");
				}
			}
			// Missing or non-numeric VERTICAL_SCROLL defaults to 0, and only a positive value
			// writes a scroll. Zero needs none because the page already starts at the top.
			if (pageController.GetDoubleHttpParameter("VERTICAL_SCROLL", 0) > 0) {
				pageController.Write("\twindow.scrollTo(0," + pageController.GetDoubleHttpParameter("VERTICAL_SCROLL", 0) + ");");
			}
			pageController.Write("}");

			// Fills FORM_DOWNLOAD's hidden fields and window target from the arguments, then
			// submits it, so the file request goes through that form rather than a link.
			pageController.Write("function downloadFile(idProcess,idReldata,idDataset,numValue,isAttachment,target) {");
			pageController.Write("\tdocument.getElementById('FORM_DOWNLOAD').ID_PROCESS.value=idProcess;");
			pageController.Write("\tdocument.getElementById('FORM_DOWNLOAD').ID_RELDATA.value=idReldata;");
			pageController.Write("\tdocument.getElementById('FORM_DOWNLOAD').ID_DATASET.value=idDataset;");
			pageController.Write("\tdocument.getElementById('FORM_DOWNLOAD').NUM_VALUE.value=numValue;");
			pageController.Write("\tdocument.getElementById('FORM_DOWNLOAD').ATTACHMENT.value=isAttachment;");
			pageController.Write("\tdocument.getElementById('FORM_DOWNLOAD').target=target;");
			pageController.Write("\tdocument.getElementById('FORM_DOWNLOAD').submit();");
			pageController.Write("}");

			#endregion

			#region Input variables for custom views of the Advanced Home Page

			// Home views available to the current user, written as an inline JSON array.

			ViewsListManager viewsListManager = new ViewsListManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
			// Fetches the home views for the current user. The user id, directory id and
			// administrator flag are passed, so the list depends on who is signed in.
			var viewsList = viewsListManager.GetListOfSerializableHomeViews(pageController.CurrentUserIdentity.UserId, pageController.CurrentUserIdentity.DirectoryId, pageController.CurrentUserIdentity.IsAdministrator);
			// The list is serialized with the HtmlEncodeForInlineJson converter and assigned to
			// the global homeViewsOfUsers inside this script block.
			pageController.Write("  var homeViewsOfUsers = " + Newtonsoft.Json.JsonConvert.SerializeObject(viewsList, new HtmlEncodeForInlineJson()) + ";");

			#endregion

			// Add JavaScript variables for the action links
			pageController.Write("  var strUrlRemoveFavorite  = '" + pageController.ScriptPath + "?QUERY=REMOVE_FAVORITE_FROM_DB&WFGEN_CSRF_TOKEN=" + wfgenCsrfToken + "'");
			// Both favorite URLs carry the token passed in as wfgenCsrfToken in their query
			// strings.
			pageController.Write("  var strUrlInsertFavorite  = '" + pageController.ScriptPath + "?QUERY=INSERT_FAVORITE_INTO_DB&WFGEN_CSRF_TOKEN=" + wfgenCsrfToken + "'");
			pageController.Write("  var isProcessingFavorite  = false;"); //On double click, to avoid multiple requests during processing.
			// Favorite tooltips are written as GetLabel returns them, inside single-quoted
			// literals.
			pageController.Write("  var addFavoriteToolTip  = '" + pageController.GetLabel("AddFavoriteToolTip") + "'; ");
			pageController.Write("  var removeFavoriteToolTip  = '" + pageController.GetLabel("RemoveFavoriteToolTip") + "'; ");
			pageController.Write("</script>");
			// favorites.js is loaded after this block has closed, so the favorite URLs, the
			// processing flag and the tooltips are already defined when it runs.
			pageController.Write("<script src=\"" + pageController.JsFolderPath + "favorites.js?v=" + pageController.Version + "\" type=\"text/javascript\"  ></script>");

			// Display comments list
			if (pageController.PortalEnableComments) {
				// The comments list scripts are appended only when the portal has comments
				// enabled, after all the script written above.
				CommentsPages.ShowListJavaScriptsWelcome(pageController, true);
			}
		}
	}
}
