/*
 * Serves the global list administration page and the JSON calls its inline script makes. ShowList
 * checks that the user is an administrator or a global list manager, loads the participants and
 * writes the page with a script; that script posts GLOBAL_LIST_* queries, together with the token
 * field from FORM_LIST, back to the same script path. Each JSON call goes through Run, which
 * repeats the access check, builds a new ListsManager for the request, runs a delegate and turns
 * exceptions into an object carrying ErrorMessage, which the script shows with alert. For
 * non-administrators, CheckListAccess limits calls to the lists the manager's own search returns,
 * and CheckAdministrator guards creating, duplicating, binding and XML import. The two exports
 * skip Run and write a file attachment, or an HTML error page, through WriteFile.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;

using Newtonsoft.Json;
using Selnotec.My.Text;
using Selnotec.Workflow.Processes.Design;

namespace Selnotec.Workflow.Web.UI.Administration
{
	/// <summary>
	/// Global lists: the list page and the JSON calls its script makes (GLOBAL_LIST_*).
	/// Administrators manage every list; global list managers only the lists of the global
	/// participants they are mapped to.
	/// </summary>
	public class ListPages
	{
		#region list page

		/// <summary>
		/// Writes the global list page. Rows, the list editor and the imports are filled by the
		/// script through the GLOBAL_LIST_* queries.
		/// </summary>
		public static void ShowList(PageController pageController)
		{
			// A user who is neither an administrator nor a global list manager gets the error page
			// and no script. Every JSON call checks this again in Run, so the page is not the only
			// gate.
			if (!IsAllowed(pageController))
			{
				pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleSecurity"), pageController.GetLabel("ErrorDescriptionUnauthorizedAccess"));
				return;
			}

			// The participants load before anything is written, so a failure yields only the error
			// page. The result is JSON text that is placed unchanged into the script as
			// GL_PARTICIPANTS.
			ListsManager listsManager = GetManager(pageController);
			string participants;
			try
			{
				participants = listsManager.GetParticipants();
			}
			catch (Exception e)
			{
				pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), e);
				return;
			}

			pageController.BuildHtmlHeader(pageController.GetLabel("GlobalListTitle"), false, false, false, "HTML 5", true, true, true, "");

			pageController.Write("<script type=\"text/javascript\">");
			// Every call the script makes goes back to this same path; the QUERY value posted with
			// it selects which method runs.
			pageController.Write("var GL_URL = '" + pageController.ScriptPath + "';");
			pageController.Write("var GL_PARTICIPANTS = " + participants + ";");
			pageController.Write("var GL_IS_ADMIN = " + (pageController.CurrentUserIdentity.IsAdministrator ? "true" : "false") + ";");
			pageController.Write("var GL_LABELS = {");
			// Each key here becomes a property of GL_LABELS under its own name. A label the script
			// reads but that is missing from this array is undefined in the browser. Each value is
			// written through FormatUnicodeStringToHexa inside double quotes.
			string[] labels = { "GlobalListNoListFound", "GlobalListListFound", "GlobalListListsFound", "GlobalListEdit", "GlobalListDelete", "GlobalListDuplicate",
				"GlobalListItemsInListCSV", "GlobalListCompleteListXML", "GlobalListAlertDeleteList", "GlobalListNone", "GlobalListSuccess", "GlobalListFailure",
				"GlobalListNoFileToImportSelected" };
			for (int i = 0; i < labels.Length; i++)
			{
				// A comma goes before every entry but the first. For example, keys a, b and c give
				// a:"…",b:"…",c:"…".
				pageController.Write((i > 0 ? "," : "") + labels[i] + ":\"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel(labels[i])) + "\"");
			}
			pageController.Write("};");
			pageController.Write("function glPost(query, data, done) {");
			// Every post adds QUERY and the token from FORM_LIST, so FORM_LIST and its hidden
			// token field, registered further down, must exist before any call. The reply is read
			// as text and parsed. If it has ErrorMessage, that message is alerted and done is not
			// called, which matches the error object Run writes.
			pageController.Write("  data.QUERY = query; data.WFGEN_CSRF_TOKEN = document.getElementById('FORM_LIST').WFGEN_CSRF_TOKEN.value;");
			pageController.Write("  $.post(GL_URL, data, function (r) { var o = (typeof r === 'string') ? JSON.parse(r) : r; if (o && o.ErrorMessage) { alert(o.ErrorMessage); return; } done(o); }, 'text');");
			pageController.Write("}");
			// Escapes text through jQuery's text and html; null and undefined become an empty
			// string.
			pageController.Write("function glText(s) { return $('<span/>').text(s === null || s === undefined ? '' : s).html(); }");
			pageController.Write("function glSearch() {");
			pageController.Write("  var f = document.getElementById('FORM_LIST');");
			// These keys are the ones FetchAllLists deserializes into its dictionary. The order is
			// fixed to NAME ascending and both date filters are empty.
			pageController.Write("  var search = { filterColumn: f.FILTER_FIELD.value, filterText: f.FILTER_VALUE.value, filterDateFrom: '', filterDateTo: '', orderBy: 'NAME', orderAsc: 'true' };");
			pageController.Write("  glPost('GLOBAL_LIST_FETCH_ALL_LISTS', { jsonObject: JSON.stringify(search) }, function (lists) {");
			pageController.Write("    var h = '';");
			pageController.Write("    for (var i = 0; i < lists.length; i++) { var l = lists[i];");
			// Row classes alternate: row 0 is RowOdd, row 1 is RowEven, row 2 is RowOdd again.
			pageController.Write("      h += '<tr class=\"' + (i % 2 ? 'RowEven' : 'RowOdd') + '\"><td class=\"Cell\"><a class=\"Link\" href=\"javascript:glEdit(' + l.IdList + ');\">' + glText(l.Name) + '</a></td>'");
			pageController.Write("        + '<td class=\"Cell\">' + glText(l.ParticipantName) + '</td><td class=\"Cell Numeric\">' + l.NbItems + '</td><td class=\"Cell\">' + glText(l.DateUpdate) + '</td><td class=\"Cell\">' + glText(l.LastUpdateUserName) + '</td>'");
			pageController.Write("        + '<td class=\"Cell\"><a class=\"Link\" href=\"javascript:glDuplicate(' + l.IdList + ');\">' + GL_LABELS.GlobalListDuplicate + '</a> '");
			pageController.Write("        + '<a class=\"Link\" href=\"' + GL_URL + '?QUERY=GLOBAL_LIST_EXPORT_ITEMS_CSV&listID=' + l.IdList + '\">' + GL_LABELS.GlobalListItemsInListCSV + '</a> '");
			pageController.Write("        + '<a class=\"Link\" href=\"' + GL_URL + '?QUERY=GLOBAL_LIST_EXPORT_LIST_XML&listID=' + l.IdList + '\">' + GL_LABELS.GlobalListCompleteListXML + '</a> '");
			// The delete link appears only for administrators; the server still decides in
			// DeleteGlobalList.
			pageController.Write("        + (GL_IS_ADMIN ? '<a class=\"Link\" href=\"javascript:glDelete(' + l.IdList + ');\">' + GL_LABELS.GlobalListDelete + '</a>' : '') + '</td></tr>';");
			pageController.Write("    }");
			pageController.Write("    $('#GL_ROWS').html(h);");
			// With 0 lists the counter shows GlobalListNoListFound. With 1 it shows "1 " plus
			// GlobalListListFound, and with 5 it shows "5 " plus GlobalListListsFound.
			pageController.Write("    $('#GL_COUNTER').text(lists.length == 0 ? GL_LABELS.GlobalListNoListFound : lists.length + ' ' + (lists.length == 1 ? GL_LABELS.GlobalListListFound : GL_LABELS.GlobalListListsFound));");
			pageController.Write("  });");
			pageController.Write("}");
			pageController.Write("function glEdit(id) {");
			pageController.Write("  var show = function (l) {");
			pageController.Write("    var f = document.getElementById('FORM_EDIT'); f.listID.value = l.IdList; f.NAME.value = l.Name || '';");
			pageController.Write("    var o = '<option value=\"-1\">' + GL_LABELS.GlobalListNone + '</option>';");
			// The first option, value -1, stands for no participant. A participant is preselected
			// when its ID_PARTICIPANT loosely equals the list's ParticipantId.
			pageController.Write("    for (var i = 0; i < GL_PARTICIPANTS.length; i++) o += '<option value=\"' + GL_PARTICIPANTS[i].ID_PARTICIPANT + '\"' + (GL_PARTICIPANTS[i].ID_PARTICIPANT == l.ParticipantId ? ' selected' : '') + '>' + glText(GL_PARTICIPANTS[i].NAME) + '</option>';");
			// glSave reads these fields directly rather than submitting the form, so a
			// non-administrator still sends the unchanged name and participant, which Save
			// compares with the stored list.
			pageController.Write("    $(f.ID_PARTICIPANT).html(o); f.NAME.disabled = f.ID_PARTICIPANT.disabled = !GL_IS_ADMIN; f.input.value = '';");
			pageController.Write("    var t = '';");
			// Columns come from the keys of Header. Each cell shows the 'default' entry of that
			// column's value in the row, or is empty when the value is missing.
			pageController.Write("    if (l.Header) { var cols = Object.keys(l.Header); t += '<tr>'; for (var c = 0; c < cols.length; c++) t += '<th class=\"CellHeader\">' + glText(l.Header[cols[c]].Title) + '</th>'; t += '</tr>';");
			pageController.Write("      for (var r = 0; l.Data && r < l.Data.length; r++) { t += '<tr>'; for (var c = 0; c < cols.length; c++) { var v = l.Data[r][cols[c]]; t += '<td class=\"Cell\">' + glText(v ? v['default'] : '') + '</td>'; } t += '</tr>'; } }");
			pageController.Write("    $('#GL_ITEMS').html(t); $('#GL_EDITOR').show();");
			pageController.Write("  };");
			// A negative id opens an empty editor without calling the server; the -1 it carries is
			// what Save treats as a new list.
			pageController.Write("  if (id < 0) show({ IdList: -1, Name: '', ParticipantId: -1 }); else glPost('GLOBAL_LIST_FETCH_LIST', { listID: id }, show);");
			pageController.Write("}");
			pageController.Write("function glSave() {");
			pageController.Write("  var f = document.getElementById('FORM_EDIT');");
			pageController.Write("  var l = { IdList: parseInt(f.listID.value, 10), Name: f.NAME.value, ParticipantId: parseInt(f.ID_PARTICIPANT.value, 10) };");
			pageController.Write("  glPost('GLOBAL_LIST_SAVE', { jsonObject: JSON.stringify(l) }, function (saved) {");
			// Saving comes first, so a new list has an id before the pasted text is imported into
			// it. The editor then reopens on the returned id and the rows are refreshed.
			pageController.Write("    if (f.input.value != '') glPost('GLOBAL_LIST_IMPORT_TEXT', { listID: saved.IdList, input: f.input.value }, function (imported) { glEdit(imported.IdList); glSearch(); });");
			pageController.Write("    else { glEdit(saved.IdList); glSearch(); }");
			pageController.Write("  });");
			pageController.Write("}");
			pageController.Write("function glImportFile() {");
			pageController.Write("  var f = document.getElementById('FORM_IMPORT');");
			pageController.Write("  if (f.FILE.value == '') { alert(GL_LABELS.GlobalListNoFileToImportSelected); return; }");
			// The file form takes the list id from the editor, or -1 when it is empty. Its target
			// is the hidden iframe, so the page stays in place.
			pageController.Write("  f.listID.value = document.getElementById('FORM_EDIT').listID.value || '-1'; f.submit();");
			pageController.Write("}");
			pageController.Write("function glDuplicate(id) { glPost('GLOBAL_LIST_DUPLICATE', { listID: id }, function (l) { glSearch(); glEdit(l.IdList); }); }");
			// The editor is hidden only after the server has confirmed the delete, because done is
			// not called when an error comes back.
			pageController.Write("function glDelete(id) { if (confirm(GL_LABELS.GlobalListAlertDeleteList)) glPost('GLOBAL_LIST_DELETE', { listID: id }, function () { $('#GL_EDITOR').hide(); glSearch(); }); }");
			pageController.Write("</script>");
			pageController.Write("</head>");

			// Rows are empty until this first search fills them.
			pageController.Write("<body class=\"AdminPage\" onload=\"glSearch();\">");
			pageController.Write("<div class=\"PageHeader\"><span class=\"Title\">" + pageController.GetLabel("GlobalListTitle") + "</span> <span class=\"SubTitle\">" + pageController.GetLabel("GlobalListSubtitle") + "</span></div>");

			// search and menu
			pageController.Write("<form id=\"FORM_LIST\" action=\"" + pageController.ScriptPath + "\" method=\"post\" onsubmit=\"glSearch();return false;\">");
			// Registered inside FORM_LIST because glPost reads the token from that form by field
			// name.
			pageController.RegisterHiddenField("WFGEN_CSRF_TOKEN", pageController.GetDalviVioCsrfToken(true));
			pageController.Write("<table class=\"Menu\" cellspacing=\"0\" cellpadding=\"0\" border=\"0\"><tr class=\"Row\">");
			// Only administrators get the New button; for anyone else, Save rejects a list with a
			// negative id.
			if (pageController.CurrentUserIdentity.IsAdministrator)
			{
				pageController.Write("<td class=\"Item\"><input type=\"button\" class=\"ListHeaderButton\" onclick=\"glEdit(-1);\" value=\"" + pageController.GetLabel("GlobalListNewList") + "\"/></td>");
			}
			pageController.Write("<td class=\"Item\"><input type=\"button\" class=\"ListHeaderButton\" onclick=\"glSearch();\" value=\"" + pageController.GetLabel("GlobalListRefresh") + "\"/></td>");
			pageController.Write("<td class=\"Item\"><select class=\"Select\" name=\"FILTER_FIELD\">");
			// The option values are sent as filterColumn in the search object.
			pageController.Write("<option value=\"name\">" + pageController.GetLabel("GlobalListName") + "</option>");
			pageController.Write("<option value=\"participant\">" + pageController.GetLabel("GlobalListParticipant") + "</option>");
			pageController.Write("<option value=\"update_by\">" + pageController.GetLabel("GlobalListUpdateName") + "</option>");
			pageController.Write("</select> <input type=\"text\" class=\"TextBox\" name=\"FILTER_VALUE\"/> <input type=\"submit\" class=\"Button\" value=\"" + pageController.GetLabel("GlobalListSearch") + "\"/></td>");
			pageController.Write("<td class=\"Counter\"><span class=\"Label\" id=\"GL_COUNTER\"></span></td>");
			pageController.Write("</tr></table>");
			pageController.Write("</form>");

			// lists
			pageController.Write("<table class=\"ListBody\" cellspacing=\"0\" cellpadding=\"0\"><thead><tr>");
			pageController.Write("<th class=\"CellHeader\">" + pageController.GetLabel("GlobalListName") + "</th>");
			pageController.Write("<th class=\"CellHeader\">" + pageController.GetLabel("GlobalListParticipant") + "</th>");
			pageController.Write("<th class=\"CellHeader\">" + pageController.GetLabel("GlobalListItems") + "</th>");
			pageController.Write("<th class=\"CellHeader\">" + pageController.GetLabel("GlobalListUpdateDate") + "</th>");
			pageController.Write("<th class=\"CellHeader\">" + pageController.GetLabel("GlobalListBy") + "</th>");
			pageController.Write("<th class=\"CellHeader\"></th>");
			pageController.Write("</tr></thead><tbody id=\"GL_ROWS\"></tbody></table>");

			// editor: name, participant, items and the imports
			pageController.Write("<div id=\"GL_EDITOR\" style=\"display:none\">");
			// This form has no action: submitting runs glSave and returns false, so the browser
			// does not navigate.
			pageController.Write("<form id=\"FORM_EDIT\" onsubmit=\"glSave();return false;\">");
			pageController.Write("<input type=\"hidden\" name=\"listID\" value=\"-1\"/>");
			pageController.Write("<table class=\"FormBody\" cellspacing=\"0\" cellpadding=\"0\">");
			pageController.Write("<tr class=\"Row\"><td class=\"FieldCaption\"><span class=\"Label\">" + pageController.GetLabel("GlobalListName") + "</span></td><td class=\"FieldValue\"><input type=\"text\" class=\"TextBox\" name=\"NAME\" maxlength=\"255\"/></td></tr>");
			pageController.Write("<tr class=\"Row\"><td class=\"FieldCaption\"><span class=\"Label\">" + pageController.GetLabel("GlobalListParticipant") + "</span></td><td class=\"FieldValue\"><select class=\"Select\" name=\"ID_PARTICIPANT\"></select></td></tr>");
			pageController.Write("<tr class=\"Row\"><td class=\"FieldCaption\"><span class=\"Label\">" + pageController.GetLabel("GlobalListItems") + "</span></td><td class=\"FieldValue\"><table class=\"ListBody\" id=\"GL_ITEMS\"></table></td></tr>");
			pageController.Write("<tr class=\"Row\"><td class=\"FieldCaption\"><span class=\"Label\">" + pageController.GetLabel("GlobalListImportItemsInList") + "</span></td><td class=\"FieldValue\"><textarea class=\"TextArea\" name=\"input\" rows=\"6\" cols=\"60\" placeholder=\"" + pageController.GetLabel("GlobalListCopyPasteTextHere") + "\"></textarea></td></tr>");
			pageController.Write("</table>");
			pageController.Write("<input type=\"submit\" class=\"Button\" value=\"" + pageController.GetLabel("GlobalListSave") + "\"/> ");
			pageController.Write("<input type=\"button\" class=\"Button\" value=\"" + pageController.GetLabel("GlobalListCancel") + "\" onclick=\"$('#GL_EDITOR').hide();\"/>");
			pageController.Write("</form>");
			// A multipart post sends the file to GLOBAL_LIST_IMPORT_FILE. The hidden fields are
			// registered inside this form so they go with the file.
			pageController.Write("<form id=\"FORM_IMPORT\" action=\"" + pageController.ScriptPath + "\" method=\"post\" enctype=\"multipart/form-data\" target=\"GL_IMPORT_FRAME\">");
			pageController.RegisterHiddenField("QUERY", "GLOBAL_LIST_IMPORT_FILE");
			pageController.RegisterHiddenField("listID", "-1");
			pageController.RegisterHiddenField("WFGEN_CSRF_TOKEN", pageController.GetDalviVioCsrfToken(true));
			pageController.Write("<span class=\"Label\">" + pageController.GetLabel("GlobalListChooseFile") + "</span> <input type=\"file\" name=\"FILE\" accept=\".csv,.txt,.xml\"/> ");
			pageController.Write("<input type=\"button\" class=\"Button\" value=\"" + pageController.GetLabel("GlobalListImport") + "\" onclick=\"glImportFile();\"/>");
			pageController.Write("</form>");
			// Skips the iframe's first, blank load and refreshes the rows once a post response has
			// loaded.
			pageController.Write("<iframe name=\"GL_IMPORT_FRAME\" style=\"display:none\" onload=\"if (this.contentWindow.location.href != 'about:blank') glSearch();\"></iframe>");
			pageController.Write("</div>");

			pageController.Write("</body>");
			pageController.Write("</html>");
		}

		#endregion

		#region JSON calls

		/// <summary>
		/// Writes the lists matching the search options (filterColumn, filterText, filterDateFrom,
		/// filterDateTo, orderBy, orderAsc) as JSON.
		/// </summary>
		public static void FetchAllLists(PageController pageController, string jsonObject)
		{
			// Administrators search every list. Others get the overload filtered by their user id
			// and directory id.
			Run(pageController, delegate (ListsManager listsManager)
			{
				Dictionary<string, string> searchOptions = JsonConvert.DeserializeObject<Dictionary<string, string>>(jsonObject);
				// global list managers only see the lists of their own participants
				return pageController.CurrentUserIdentity.IsAdministrator
					? listsManager.FetchAllLists(searchOptions)
					: listsManager.FetchAllLists(searchOptions, pageController.CurrentUserIdentity.UserId, pageController.CurrentUserIdentity.DirectoryId);
			});
		}

		public static void FetchList(PageController pageController, int listId)
		{
			Run(pageController, delegate (ListsManager listsManager)
			{
				// Access is checked before anything is read, so a list outside the manager's reach
				// is never fetched.
				CheckListAccess(pageController, listsManager, listId);
				return listsManager.FetchListWithItemsOrDatabind(listId);
			});
		}

		/// <summary>
		/// Saves the list given as JSON. Only an administrator creates a list, names it, gives it a
		/// participant or binds it to a data source.
		/// </summary>
		public static void Save(PageController pageController, string jsonObject)
		{
			Run(pageController, delegate (ListsManager listsManager)
			{
				WfgList list;
				try
				{
					// Malformed JSON is reported as the forbidden character rule, so the script
					// shows that rule's label instead of a parser message.
					list = JsonConvert.DeserializeObject<WfgList>(jsonObject);
				}
				catch (JsonException)
				{
					throw new ListsManager.BusinessRuleException(ListsManager.BusinessRules.ListContainsAForbiddenCharacter);
				}

				if (!pageController.CurrentUserIdentity.IsAdministrator)
				{
					// For a non-administrator, a null Name or a ParticipantId of 0 counts as not
					// sent and passes. Any other value must equal the stored one. A list that is
					// data-bound either in the request or in storage is refused.
					if (list.IdList < 0)
						throw new ListsManager.BusinessRuleException(ListsManager.BusinessRules.OnlyAdministratorCanCreateANewList);
					CheckListAccess(pageController, listsManager, list.IdList);
					WfgList stored = listsManager.FetchListWithoutItems(list.IdList);
					if (list.Name != null && list.Name != stored.Name)
						throw new ListsManager.BusinessRuleException(ListsManager.BusinessRules.OnlyAdministratorCanSaveAListName);
					if (list.ParticipantId != 0 && list.ParticipantId != stored.ParticipantId)
						throw new ListsManager.BusinessRuleException(ListsManager.BusinessRules.OnlyAdministratorCanSaveAListParticipant);
					if (list.IsListDataBound() || stored.IsListDataBound())
						throw new ListsManager.BusinessRuleException(ListsManager.BusinessRules.OnlyAdministratorCanSaveADataBoundList);
				}

				// A new list posted with an empty name receives the manager's next unique name.
				if (list.IdList < 0 && String.IsNullOrEmpty(list.Name))
				{
					list.Name = listsManager.GetNextUniqueListName();
				}
				// The updating user always comes from the session, overriding whatever the JSON
				// held.
				list.LastUpdateUserId = pageController.CurrentUserIdentity.UserId;
				return listsManager.SaveList(list);
			});
		}

		public static void Delete(PageController pageController, int listId)
		{
			Run(pageController, delegate (ListsManager listsManager)
			{
				// The identity is handed to DeleteGlobalList, which makes the permission decision
				// for this call. Returning the id gives the script an object without ErrorMessage.
				listsManager.DeleteGlobalList(listId, pageController.CurrentUserIdentity);
				return new Hashtable { { "IdList", listId } };
			});
		}

		/// <summary>
		/// Copies a list with its items under the next free name "name - copy n".
		/// </summary>
		public static void Duplicate(PageController pageController, int listId)
		{
			Run(pageController, delegate (ListsManager listsManager)
			{
				// Only administrators duplicate. The copy takes the source's items, a name made
				// from the source name plus " - " and the GlobalListCopy label, and IdList -1 so
				// it is saved as a new list.
				CheckAdministrator(pageController);
				WfgList list = listsManager.FetchListWithItemsOnly(listId);
				list.Name = listsManager.GetNextUniqueListName(list.Name, " - " + pageController.GetLabel("GlobalListCopy"));
				list.IdList = -1;
				list.LastUpdateUserId = pageController.CurrentUserIdentity.UserId;
				return listsManager.SaveList(list);
			});
		}

		/// <summary>
		/// Runs the select of a data-bound list given as JSON and writes the columns and items it
		/// returns.
		/// </summary>
		public static void FetchDataBindItems(PageController pageController, string jsonObject)
		{
			Run(pageController, delegate (ListsManager listsManager)
			{
				CheckAdministrator(pageController);
				return listsManager.FetchDataBindItems(JsonConvert.DeserializeObject<WfgList>(jsonObject));
			});
		}

		/// <summary>
		/// Imports the posted file into the list (-1: a new list): an .xml file holds a whole
		/// exported list, any other file the items as CSV.
		/// </summary>
		public static void ImportFromFile(PageController pageController, int listId)
		{
			Run(pageController, delegate (ListsManager listsManager)
			{
				// Having no file, or an empty file, raises AdministrationException, whose message
				// Run passes on as it is.
				if (pageController.Request.Files.Count == 0 || pageController.Request.Files[0].ContentLength == 0)
					throw new AdministrationException(pageController.GetLabel("GlobalListNoFileToImportSelected"));

				string content;
				// Reads as UTF-8 unless the stream starts with a byte order mark for another
				// encoding, which the reader then follows.
				using (StreamReader reader = new StreamReader(pageController.Request.Files[0].InputStream, Encoding.UTF8, true))
				{
					content = reader.ReadToEnd();
				}

				// The extension test ignores case, so "Items.XML" takes the XML path, while .csv,
				// .txt or no extension go to the CSV import.
				if (Path.GetExtension(pageController.Request.Files[0].FileName).Equals(".xml", StringComparison.OrdinalIgnoreCase))
				{
					// XML import is for administrators only, even into an existing list. The
					// target id overrides whatever id the XML held.
					CheckAdministrator(pageController);
					WfgList list = listsManager.ExtractListFromXml(content, listId);
					list.IdList = listId;
					list.LastUpdateUserId = pageController.CurrentUserIdentity.UserId;
					return listsManager.SaveList(list);
				}
				return ImportCsv(pageController, listsManager, listId, content);
			});
		}

		/// <summary>
		/// Replaces the items of the list (-1: a new list) with the CSV text given.
		/// </summary>
		public static void ImportFromText(PageController pageController, int listId, string input)
		{
			Run(pageController, delegate (ListsManager listsManager)
			{
				return ImportCsv(pageController, listsManager, listId, input);
			});
		}

		/// <summary>
		/// Not run through Run, because the browser navigates to this link; errors therefore come
		/// back as an HTML error page rather than JSON.
		/// </summary>
		public static void ExportItemsToCsv(PageController pageController, int listId)
		{
			ListsManager listsManager = GetManager(pageController);
			try
			{
				CheckListAccess(pageController, listsManager, listId);
				string csv = listsManager.ExportItemsToCsv(listId);
				// The file name is the stored list name plus .csv, so the name is fetched again
				// after the export.
				WriteFile(pageController, listsManager.FetchListWithoutItems(listId).Name + ".csv", "text/csv", csv);
			}
			catch (ListsManager.BusinessRuleException e)
			{
				// The label key is "GlobalList" followed by the rule identifier, the same scheme
				// Run uses.
				pageController.WriteErrorMessage(pageController.GetLabel("GlobalListFailure"), pageController.GetLabel("GlobalList" + e.GetRuleIdentifier()));
			}
			catch (Exception e)
			{
				pageController.WriteErrorMessage(pageController.GetLabel("GlobalListFailure"), e.Message, e);
			}
		}

		public static void ExportListToXml(PageController pageController, int listId)
		{
			ListsManager listsManager = GetManager(pageController);
			try
			{
				// The wrapper takes the list id and the identity in a Hashtable and returns one
				// whose listName and listDefinition entries fill the download.
				Hashtable exported = listsManager.ExportGlobalListWrapper(new Hashtable
				{
					{ "listId", listId },
					{ "currentUserIdentity", pageController.CurrentUserIdentity }
				});
				WriteFile(pageController, exported["listName"] + ".xml", "text/xml", (string)exported["listDefinition"]);
			}
			catch (Exception e)
			{
				pageController.WriteErrorMessage(pageController.GetLabel("GlobalListFailure"), e.Message, e);
			}
		}

		#endregion

		#region helpers

		private static bool IsAllowed(PageController pageController)
		{
			return pageController.CurrentUserIdentity.IsAdministrator || pageController.CurrentUserIdentity.IsGlobalListManager;
		}

		private static ListsManager GetManager(PageController pageController)
		{
			// A new manager is built for every call, so no manager state carries from one request
			// to the next. The default new name and the user's time zone are set before any use.
			ListsManager listsManager = new ListsManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
			listsManager.DefaultNewListName = pageController.GetLabel("GlobalListDefaultNewListName");
			listsManager.SetCurrentUserTimeZone(pageController.CurrentUserIdentity.TimeZoneId);
			return listsManager;
		}

		private static void CheckAdministrator(PageController pageController)
		{
			if (!pageController.CurrentUserIdentity.IsAdministrator)
				throw new ListsManager.BusinessRuleException(ListsManager.BusinessRules.OnlyAdministratorCanPerformThisTask);
		}

		/// <summary>
		/// A global list manager reaches only the lists the manager's search returns for him.
		/// </summary>
		private static void CheckListAccess(PageController pageController, ListsManager listsManager, int listId)
		{
			// Administrators pass at once. For others, the search uses empty filters and is
			// scanned for the id. For example, if the manager sees lists 3 and 7, asking for list
			// 5 raises the rule exception.
			if (pageController.CurrentUserIdentity.IsAdministrator)
				return;
			Dictionary<string, string> searchOptions = new Dictionary<string, string>
			{
				{ "filterColumn", "" }, { "filterText", "" }, { "filterDateFrom", "" }, { "filterDateTo", "" }, { "orderBy", "" }, { "orderAsc", "true" }
			};
			foreach (WfgList list in listsManager.FetchAllLists(searchOptions, pageController.CurrentUserIdentity.UserId, pageController.CurrentUserIdentity.DirectoryId))
			{
				if (list.IdList == listId)
					return;
			}
			throw new ListsManager.BusinessRuleException(ListsManager.BusinessRules.OnlyAdministratorCanPerformThisTask);
		}

		private static WfgList ImportCsv(PageController pageController, ListsManager listsManager, int listId, string csv)
		{
			// Importing into a new list (negative id) needs an administrator; importing into an
			// existing list needs access to it.
			if (listId < 0)
				CheckAdministrator(pageController);
			else
				CheckListAccess(pageController, listsManager, listId);

			WfgList list = listsManager.ExtractListFromCsv(csv);
			list.IdList = listId;
			// the name and participant of an existing list stay as they are
			list.Name = listId < 0 ? listsManager.GetNextUniqueListName() : null;
			// As in Save, the updating user is taken from the session on every import.
			list.LastUpdateUserId = pageController.CurrentUserIdentity.UserId;
			return listsManager.SaveList(list);
		}

		/// <summary>
		/// Runs one JSON call: writes its result, or {"ErrorMessage": …} with the label of the
		/// business rule broken or of the failure.
		/// </summary>
		private static void Run(PageController pageController, Func<ListsManager, object> call)
		{
			object result;
			// Not-allowed users get the same label as the rule check, without the manager being
			// built.
			if (!IsAllowed(pageController))
			{
				result = new Hashtable { { "ErrorMessage", pageController.GetLabel("GlobalListOnlyAdministratorCanPerformThisTask") } };
			}
			else
			{
				try
				{
					result = call(GetManager(pageController));
				}
				catch (ListsManager.BusinessRuleException e)
				{
					// The label key is "GlobalList" plus the rule identifier, so a rule identified
					// as X reads the label GlobalListX.
					result = new Hashtable { { "ErrorMessage", pageController.GetLabel("GlobalList" + e.GetRuleIdentifier()) } };
				}
				catch (AdministrationException e)
				{
					result = new Hashtable { { "ErrorMessage", e.Message } };
				}
				catch (Exception e)
				{
					// Any other failure shows the generic label followed by the exception's own
					// message.
					result = new Hashtable { { "ErrorMessage", pageController.GetLabel("GlobalListListGenericException") + " " + e.Message } };
				}
			}
			// Both results and errors go out as a single JSON object with this content type, which
			// glPost parses.
			pageController.Response.ContentType = "application/json";
			pageController.Write(JsonConvert.SerializeObject(result));
		}

		private static void WriteFile(PageController pageController, string fileName, string contentType, string content)
		{
			// Clear drops anything buffered before the file is written. UrlEncode turns spaces
			// into '+', which is changed to %20, so "My List.csv" is sent as My%20List.csv.
			pageController.Response.Clear();
			pageController.Response.AddHeader("content-disposition", "attachment; filename=\"" + pageController.Server.UrlEncode(fileName).Replace("+", "%20") + "\"");
			pageController.Response.ContentType = contentType;
			pageController.Response.Write(content);
		}

		#endregion
	}
}
