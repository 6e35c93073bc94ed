/*
 * Renders the administrator dialog for picking a user, loaded inside a parent page's jQuery
 * dialog. ChooseUser reads the request parameters and queries the directory for users, sorted by
 * last name then first name. It then writes an HTML page whose inline script copies the chosen
 * user back into a form in the parent document, reached through
 * window.parent.$WFD_SHOW_FORM_USERS_DOC, and closes the dialog. Hidden fields repeat the request
 * parameters, so submitting the filter box reloads the same dialog with the same settings. In
 * read-only mode it instead lists the staff reporting to a manager.
 */
namespace Selnotec.Workflow.Web.UI.Administration
{
    using System;
    using System.Data;
    using System.Web;
    using Selnotec.My.Collections;
    using Selnotec.My.Data;
    using Selnotec.My.Text;
    using Selnotec.Security;
    using Selnotec.Web.UI;
    using Selnotec.Workflow.Directories;

    /// <summary>
    /// Classe regroupant les méthodes permettant de produire les différentes pages relatives à la gestion
    /// des utilisateurs
    ///
    /// Concernant la description des paramètres d'appels de ces pages, se référer à la page "Mise au point d'une action
    /// gérée sous Ativ Studio", section "La gestion de la page", sous section "Les pages utilitaires" où est
    /// recensée cette information
    ///
    /// </summary>
    public partial class UserPages
    {
        /// <summary>
        /// Construit la page HTML permettant à un administrateur de sélectionner un utilisateur parmi ceux qui existent
        /// </summary>
        /// <param name="pageController">
        /// Un objet page controller permettant l'accès aux fonctions de bas niveau système
        /// </param>
        public static void ChooseUser(PageController pageController)
        {
            /*
                Seuls les profils administrateurs sont habilités à utiliser l'écran de sélection des utilisateurs
            */
            if (!pageController.CurrentUserIdentity.IsAdministrator)
            {
                // Non-administrators get only the error page, and the method returns before any
                // query runs or any markup is written.
                pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleSecurity"), pageController.GetLabel("ErrorDescriptionUnauthorizedAccess"));
                return;
            }

            string firstName, lastName, displayName, userName;

            // Both identifiers default to -1 when the parameter is absent. Later steps compare
            // against that sentinel, for example when deciding whether the generated script
            // submits the parent form.
            int userIdentifier = pageController.GetInt32HttpParameter("ID_USER", -1);

            int iDirectoryId = pageController.GetInt32HttpParameter("ID_DIRECTORY", -1);

            string strFilterValue = pageController.GetHttpParameter("FILTER_VALUE");

            string strInputName = pageController.GetHttpParameter("INPUT_NAME");
            string strFormName = pageController.GetHttpParameter("FORM_NAME");
            // The flags below are true only for the exact value "Y". Any other value, or a missing
            // parameter, leaves them false.
            bool blnSubmitForm = (pageController.GetHttpParameter("SUBMIT_FORM") == "Y");
            string strWindowTitle = pageController.GetHttpParameter("WINDOW_TITLE");
            string strHeaderTitle = pageController.GetHttpParameter("HEADER_TITLE");
            bool blnReadOnly = (pageController.GetHttpParameter("READ_ONLY") == "Y");
            bool blnMultiple = (pageController.GetHttpParameter("MULTIPLE") == "Y");
            string strMode = pageController.GetHttpParameter("MODE");
            string strCurrentUserName = pageController.GetHttpParameter("CURRENT_USER_NAME");

            DirectoriesManager objForm = new DirectoriesManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
            FilterCriteriaCollection objCriteriaCollection = new FilterCriteriaCollection();
            KeyedList objSortCollection = new KeyedList();

            // In REPLACE mode a label overrides any WINDOW_TITLE passed in. The replaced title is
            // also what the hidden WINDOW_TITLE field carries on the next round trip.
            if (strMode == "REPLACE")
            {
                strWindowTitle = pageController.GetLabel("UserSelectHeaderTitleReplace");
            }

            objSortCollection.Add("LASTNAME", "ASC");
            objSortCollection.Add("FIRSTNAME", "ASC");

            // The filter text is matched as a substring against both last and first name. An empty
            // but present FILTER_VALUE still adds the two criteria, whereas the too-many-users
            // test further down treats empty the same as missing.
            if (strFilterValue != null)
            {
                objCriteriaCollection.Add(new FilterCriteria("LASTNAME", strFilterValue, ComparisonOperators.Contains));
                objCriteriaCollection.Add(new FilterCriteria("FIRSTNAME", strFilterValue, ComparisonOperators.Contains));
            }

            // Archived users are left out when replacing a user or when picking a manager
            // (INPUT_NAME is ID_USER_MANAGER).
            if ((strMode == "REPLACE") || (strInputName == "ID_USER_MANAGER"))
            {
                objCriteriaCollection.Add(new FilterCriteria("ARCHIVE", "N", ComparisonOperators.Equal));
            }

            /*
                Recherche des utilisateurs en sélectionnant
            */
            DataSet objData;

            // Read-only mode lists the staff of the user given by ID_USER: the criterion keeps
            // users whose ID_USER_MANAGER equals that identifier. It is added only if the
            // collection holds no ID_USER criterion.
            if (blnReadOnly)
            {
                /*
                    Cas spécial pour l'affichage du staff des managers
                */
                if (!objCriteriaCollection.Contains("ID_USER"))
                {
                    objCriteriaCollection.Add(new FilterCriteria("ID_USER_MANAGER", userIdentifier, ComparisonOperators.Equal));
                }

                objData =
                    objForm.GetUsers
                        (
                            0,
                            0,
                            new[] {"ID_USER", "LASTNAME", "FIRSTNAME", "USERNAME"},
                            objSortCollection,
                            objCriteriaCollection
                        );
            }
            else
            {
                // In selection mode the user given by ID_USER is excluded from the candidates. For
                // example, ID_USER=42 lists everyone except user 42.
                if (!objCriteriaCollection.Contains("ID_USER"))
                {
                    objCriteriaCollection.Add(new FilterCriteria("ID_USER", userIdentifier, ComparisonOperators.NotEqual));
                }

                // Replacement candidates are restricted to the directory passed as ID_DIRECTORY.
                if (strMode == "REPLACE")
                {
                    objCriteriaCollection.Add(new FilterCriteria("ID_DIRECTORY", iDirectoryId, ComparisonOperators.Equal));
                }

                objData =
                    objForm.GetUsers
                        (
                            0,
                            0,
                            new[] {"ID_USER", "LASTNAME", "FIRSTNAME", "USERNAME"},
                            objSortCollection,
                            objCriteriaCollection
                        );
            }

            // The list is suppressed when there is no filter, the page is not read-only, and the
            // query returned more rows than AdministrationMaxMapToUsers. For example, with a limit
            // of 500 and 600 users found, the select stays empty and the message shows the
            // zero-found label, prompting the administrator to filter.
            bool blnTooManyUsers = ((string.IsNullOrEmpty(strFilterValue)) && (blnReadOnly == false) && (objData.Tables[0].Rows.Count > pageController.AdministrationMaxMapToUsers));

            // Read-only pages take a fixed staff-view label as title. Otherwise the header uses
            // the window title, which may already have been replaced in REPLACE mode.
            pageController.BuildHtmlHeader(!blnReadOnly ? strWindowTitle : pageController.GetLabel("StaffMembersViewPageTitle"), false, false, false, "HTML 5", true);

            if (strWindowTitle != null)
            {
                pageController.Write("<title>" + pageController.Server.HtmlEncode(strWindowTitle) + "</title>");
            }
            else
            {
                // Without a window title, a label followed by the literal word " user" fills the
                // title element.
                pageController.Write("<title>" + pageController.GetLabel("UsersChooseManagerInformationTitle") + " user</title>");
            }

            pageController.Write("<script src=\"" + pageController.JsCommonFolderPath + "dialog.js?v=" + pageController.Version + "\" type=\"text/javascript\"></script>");
            pageController.Write("<link href=\"" + pageController.CssCommonFolderPath + "dialog.css?v=" + pageController.Version + "\" rel=\"stylesheet\"  type=\"text/css\" />");

            pageController.Write("<script>");

            // Retitles the hosting dialog when the parent exposes it. The header title is
            // JavaScript-string encoded because it sits inside a double-quoted literal.
            pageController.Write("if(window.parent.$WFD_USERS_LVL2 != null) { window.parent.$WFD_USERS_LVL2.dialog('option', 'title', \"" + HttpUtility.JavaScriptStringEncode(strHeaderTitle) + "\"); }");

            // Page-level id is set by validate and is still readable when the confirm callback
            // later calls submitSelected.
            pageController.Write("	var id;");

            /*
                Sélectionne le champ texte de filtrage du contenu de la liste
            */
            pageController.Write("function init()");
            pageController.Write("{");
            pageController.Write("  document.getElementById('FORM_ITEMS').FILTER_VALUE.select();");
            pageController.Write("  document.getElementById('FORM_ITEMS').FILTER_VALUE.focus();");
            pageController.Write("}");

            // Called from validate with the selected option. bNotClose keeps the dialog open after
            // the parent is updated, and submitClose additionally submits the parent form. The
            // parent form is located through FORM_NAME in the generated script.
            pageController.Write("function submitSelected (maptoSelectValue, id, selectedItem, bNotClose, submitClose) {");

            /*
                Etape 2) Dialogue appelant : modif valeur et fermeture
            */
            pageController.Write("	if (maptoSelectValue=='USER') {");
            // For users the option's visible text is used, that is the display name followed by
            // the username in parentheses.
            pageController.Write("          var sTemp = selectedItem.text");
            pageController.Write("	} else if(maptoSelectValue=='GROUP') {");
            pageController.Write("		var sTemp=convertUnicodetoString(selectedItem.groupname);");
            pageController.Write("	} else if(maptoSelectValue=='DIRECTORY') {");
            pageController.Write("		var sTemp=convertUnicodetoString(selectedItem.dirname);");
            pageController.Write("	}");

            // Without a MODE, the picked user becomes a manager: the name goes into SPAN_MANAGER,
            // and the id goes into ID_USER_MANAGER and into the field named by INPUT_NAME.
            if (string.IsNullOrEmpty(strMode))
            {
                pageController.Write("	window.parent.$WFD_SHOW_FORM_USERS_DOC.document.all.SPAN_MANAGER.innerHTML=htmlEncode(sTemp);");
                pageController.Write("	window.parent.$WFD_SHOW_FORM_USERS_DOC.document.getElementById('" + IsSafeForJavascript(strFormName) + "').ID_USER_MANAGER.value=id;");
                pageController.Write("	window.parent.$WFD_SHOW_FORM_USERS_DOC.document.getElementById('" + IsSafeForJavascript(strFormName) + "')." + IsSafeForJavascript(strInputName) + ".value=id;");
            }
            else
            {
                // With a MODE, the id goes into the parent's INPUT_NAME field and QUERY is set to
                // USER_REPLACE for the parent's next submit.
                pageController.Write("	window.parent.$WFD_SHOW_FORM_USERS_DOC.document.getElementById('" + IsSafeForJavascript(strFormName) + "').INPUT_NAME.value=id;");
                pageController.Write("	window.parent.$WFD_SHOW_FORM_USERS_DOC.document.getElementById('" + IsSafeForJavascript(strFormName) + "').QUERY.value='USER_REPLACE';");
            }

            pageController.Write("	if (!bNotClose) window.parent.$WFD_USERS_LVL2.dialog('close');");

            pageController.Write("  if(submitClose) {");

            // userIdentifier still holds the request's ID_USER here, because the option loop that
            // reassigns it runs later. The parent submit is emitted only when an ID_USER was
            // passed in.
            if (userIdentifier != -1)
            {
                pageController.Write("	window.parent.$WFD_SHOW_FORM_USERS_DOC.document.getElementById('" + IsSafeForJavascript(strFormName) + "').submit();");
            }

            // In replace mode the submitClose path leaves the dialog open; only the no-mode path
            // closes it here.
            if (string.IsNullOrEmpty(strMode))
            {
                pageController.Write("	window.parent.$WFD_USERS_LVL2.dialog('close');");
            }
            pageController.Write("  }");

            pageController.Write("}");

            /*
                h) Fonction faisant appel à la fonction de la fonction auquel elle passe l'exécution pour mettre à jour le document appelant
            */
            pageController.Write("function validate(bNotClose, submitClose) {");

            /*
                Récupération de l'id_mapto
            */
            pageController.Write("	var maptoSelectText = '" + pageController.GetLabel("UsersChooseUserUser") + "';");
            // The map-to type is fixed to USER on this page, so submitSelected takes its USER
            // branch when called from here.
            pageController.Write("	var maptoSelectValue = 'USER';");
            pageController.Write("  var mode = '" + IsSafeForJavascript(strMode) + "';");

            /*
                Etape 1) Vérification que une option est pointée
            */
            pageController.Write("	if (document.all.LIST_ITEM.value=='') {");

            pageController.Write("      alert( ");
            pageController.Write("          \"" + pageController.GetLabel("UsersChooseUserUserSelectAlert") + " \"+ maptoSelectText.toLowerCase() +'.' , ");
            // The dialog title label is passed through FormatUnicodeStringToHexa before being
            // placed in the script.
            pageController.Write("          \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogTitleError")) + "\"  ");
            pageController.Write("      );");

            pageController.Write("		return false;");
            pageController.Write("	}");

            // The id comes from the option value, which was written as the user's ID_USER.
            pageController.Write("	id=document.all.LIST_ITEM[document.all.LIST_ITEM.selectedIndex].value;");
            pageController.Write("	var selectedItem = document.all.LIST_ITEM[document.all.LIST_ITEM.selectedIndex];");

            /*
                2) Ouverture d'un écran de confirmation pour confirmer l'utilisateur sélectionné dans le mode replace
            */
            pageController.Write("	if (mode=='REPLACE') { ");

            pageController.Write("      $.confirm(");

            // The confirmation text is formatted with the current user's name, passed through
            // NameIsSafe. Single quotes are backslash-escaped because the text sits in a
            // single-quoted literal; O'Brien becomes O\'Brien.
            pageController.Write("          '" + pageController.GetLabel("UserConfirmationReplace", NameIsSafe(strCurrentUserName)).Replace(@"'", @"\'") + " ' , ");
            pageController.Write("          \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogTitleConfirm")) + "\", ");
            // Confirming runs submitSelected with the arguments captured here. The cancel callback
            // does nothing, so the parent form is left unchanged.
            pageController.Write("          function(){ submitSelected(maptoSelectValue, id, selectedItem, bNotClose, submitClose);  ");
            pageController.Write("          },");
            pageController.Write("          function(){ } ");
            pageController.Write("      ); ");

            /*
                3) Soumission du formulaire si demandé
            */
            pageController.Write("	}");
            pageController.Write("	else {");
            pageController.Write("      submitSelected(maptoSelectValue, id, selectedItem, bNotClose, submitClose); ");
            pageController.Write("	}");
            pageController.Write("}");

            /*
                Fonction permettant de mettre à jour la valeur sélectionnée dans le document maître
            */
            pageController.Write("function validateAndSubmit() {");

            // Keeps the dialog open after the update (bNotClose true) but asks for the submit path
            // (submitClose true). That path submits the parent form when ID_USER was given, and
            // closes the dialog only when no MODE was given.
            pageController.Write("  validate(true, true);");

            pageController.Write("}");

            /*
                i) Fonction permettant la sélection de tous les éléments de la liste (si la liste est à choix multiple)
            */
            pageController.Write("function selectAll()");
            pageController.Write("{");

            // Selects every option in LIST_ITEM. This is meaningful only when the list was
            // rendered with the multiple attribute.
            pageController.Write("  var myList  = document.getElementById('LIST_ITEM');");

            pageController.Write("  if(myList != null && myList !== undefined){");

            pageController.Write("  var nbItems = myList.options.length;");
            pageController.Write("      for(var i = 0; i < nbItems; i++){");
            pageController.Write("          myList.options[i].selected = true;");
            pageController.Write("      }");
            pageController.Write("  }");
            pageController.Write("}");

            pageController.Write("function getSelectedUser() {");
            // Returns the value of the option at selectedIndex, that is a user id.
            pageController.Write("	return document.all.LIST_ITEM[document.all.LIST_ITEM.selectedIndex].value;");
            pageController.Write("}");


            pageController.Write("function setSelectedUser(id) {");
            // Stores an id in the hidden ID_MAPTO_SELECTED field, which is posted back with the
            // form.
            pageController.Write("	document.getElementById('FORM_ITEMS').ID_MAPTO_SELECTED.value=id;");
            pageController.Write("}");

            /*
                Récupération par programme des éléments sélectionnés
            */
            pageController.Write("function getSelectedId() {");
            pageController.Write("	return getSelectedProperty('ID');");
            pageController.Write("}");

            pageController.Write("function getSelectedName() {");
            pageController.Write("	return getSelectedProperty('NAME');");
            pageController.Write("}");

            /*
                Fonction d'accès aux propriétés de l'élément sélectionné
            */
            pageController.Write("function getSelectedRadio(oRadio) {");
            // Returns the index of the first checked radio button, or undefined when none is
            // checked.
            pageController.Write("		for (var i=0; i<oRadio.length; i++) {");
            pageController.Write("			if (oRadio[i].checked) return i;");
            pageController.Write("		}");
            pageController.Write("}");

            pageController.Write("function getSelectedProperty(sProp) {");

            pageController.Write(" console.log('Before start of method add_group');");

            // A single-choice list yields one property value. A multiple list yields the values of
            // all selected options joined by commas; selecting users 12 and 45 with sProp 'ID'
            // gives "12,45".
            pageController.Write("	var blnMULTIPLE = document.all.LIST_ITEM.multiple;");
            pageController.Write("	if (!blnMULTIPLE) {");
            pageController.Write("		return getSelectedItemProperty(document.all.LIST_ITEM.selectedIndex,sProp);");
            pageController.Write("	} else {");
            pageController.Write("		var tabResult = new Array();");
            pageController.Write("		var tabOptions = document.all.LIST_ITEM.options;");
            pageController.Write("		for (var i=0; i<tabOptions.length; i++) {");
            pageController.Write("			if (tabOptions[i].selected) tabResult[tabResult.length] = getSelectedItemProperty(i,sProp);");
            pageController.Write("		}");
            pageController.Write("		return tabResult.join(',');");
            pageController.Write("	}");

            pageController.Write(" console.log('after start of method add_group');");

            pageController.Write("}");

            /*
                Fonction de type ToString rendant un utilisateur sous une forme texte
            */
            pageController.Write("function getSelectedItemProperty(id,sProp) {");
            // An index of -1, which is what selectedIndex gives when nothing is selected, yields
            // an empty string.
            pageController.Write("	if (id==-1) return '';");
            pageController.Write("	var maptoSelectValue = 'USER';");
            pageController.Write("	var selectedItem = document.all.LIST_ITEM[id];");
            pageController.Write("	switch (sProp) {");
            pageController.Write("		case 'ID' :");
            pageController.Write("			return selectedItem.value");
            pageController.Write("			break;");
            pageController.Write("		case 'NAME' :");
            pageController.Write("			switch (maptoSelectValue) {");
            pageController.Write("				case 'USER' :");
            // NAME reads the lastname and firstname attributes of the option. These attributes are
            // written only on the options of the editable list.
            pageController.Write("					return unescape(selectedItem.lastname+' '+selectedItem.firstname);");
            pageController.Write("					break;");
            pageController.Write("				case 'GROUP' :");
            pageController.Write("					return unescape(selectedItem.groupname);");
            pageController.Write("					break;");
            pageController.Write("				case 'DIRECTORY' :");
            pageController.Write("					return unescape(selectedItem.dirname);");
            pageController.Write("					break;");
            pageController.Write("			}");
            pageController.Write("			break;");
            pageController.Write("	}");
            pageController.Write("}");

            pageController.Write("</script>");

            pageController.Write("</head>");

            /*
                Si la page doit produire un popup avec champs de filtrage, on place le focus du côté du champ de filtrage
            */
            pageController.Write("<body class=\"AdminDialogPage DialogWithHeaderBodyFooter\"" + ((!blnReadOnly) ? " onload=\"init()\"" : "") + ">");

            /*
                Bloc de formulaire
            */
            pageController.Write("<form style=\"margin:0px;\" id=\"FORM_ITEMS\" action=\"" + pageController.ScriptPath + "\" onsubmit=\"return getSelectedItems();\">", false);

            // These hidden fields replay the incoming parameters so the reloaded page keeps the
            // same mode, target form and titles. They are registered before the option loop, so
            // ID_USER here is still the request value.
            pageController.RegisterHiddenField("QUERY", pageController.GetHttpParameter("QUERY"));
            pageController.RegisterHiddenField("SAVE_REQUEST");
            pageController.RegisterHiddenField("ID_USER", userIdentifier);
            pageController.RegisterHiddenField("ID_DIRECTORY", iDirectoryId);
            pageController.RegisterHiddenField("INPUT_NAME", strInputName);
            pageController.RegisterHiddenField("FORM_NAME", strFormName);
            // When SUBMIT_FORM is absent, it defaults to N on the round trip, matching the false
            // value blnSubmitForm took on this request.
            pageController.RegisterHiddenField("SUBMIT_FORM", pageController.GetHttpParameter("SUBMIT_FORM", "N"));
            pageController.RegisterHiddenField("HEADER_TITLE", strHeaderTitle);
            // Carries the title as it stands after any REPLACE override, not necessarily the
            // WINDOW_TITLE that arrived.
            pageController.RegisterHiddenField("WINDOW_TITLE", strWindowTitle);
            pageController.RegisterHiddenField("ID_SPACE", pageController.GetHttpParameter("ID_SPACE", ""));
            pageController.RegisterHiddenField("ID_MAPTO_SELECTED", pageController.GetHttpParameter("ID_MAPTO_SELECTED", ""));
            pageController.RegisterHiddenField("ROLE", pageController.GetHttpParameter("ROLE"));
            pageController.RegisterHiddenField("POTENTIAL", pageController.GetHttpParameter("POTENTIAL"));
            pageController.RegisterHiddenField("MULTIPLE", pageController.GetHttpParameter("MULTIPLE"));
            pageController.RegisterHiddenField("MODE", pageController.GetHttpParameter("MODE"));
            pageController.RegisterHiddenField("CURRENT_USER_NAME", pageController.GetHttpParameter("CURRENT_USER_NAME"));

            pageController.Write("<div class=\"DivContentBodyWrapper NoHeader DynamicHeight\">");
            pageController.Write("<div class=\"DivContentBody DynamicHeight\">");

            /*
                Boîte de filtre si nécessaire
            */
            if (!blnReadOnly)
            {
                /*
                    Construction de la boîte de saisie du filtre

                    Le mode lecture seule ne permet évidemment pas de filtrer la liste des éléments sur un critère de désignation
                */
                pageController.Write("<table class=\"ContentFilter smallInput\" cellpadding=\"0\" cellspacing=\"0\">");

                pageController.Write("<tr class=\"Row\">");

                pageController.Write("<td class=\"Cell\">", false);
                // The current filter text is HTML-encoded back into the box so the administrator
                // can refine it.
                pageController.Write("<input class=\"InputText\" type=\"text\" name=\"FILTER_VALUE\" value=\"" + pageController.Server.HtmlEncode(strFilterValue) + "\"></input>", false);
                pageController.Write("<input class=\"Button\" type=\"submit\" name=\"DISPLAY\" value=\"" + pageController.GetLabel("UserSelectChooseUserButtonOk") + "\"></input>", false);
                pageController.Write("</td>");

                pageController.Write("</tr>");

                pageController.Write("</table>");
            }

            /*
                Avant la liste construite
            */
            pageController.Write(!blnReadOnly ? "<div class=\"ContentBodyNoBorder DynamicHeight OneFilter\">" : "<div class=\"ContentBodyNoBorder DynamicHeight\">");

            pageController.Write("<table cellpadding=\"0\" cellspacing=\"0\">");

            /*
                Message panel si nécessaire
            */
            if (!blnReadOnly)
            {
                pageController.Write("<tr class=\"Row\">");
                pageController.Write("<td class=\"CellLabel CellLabelPaddingBottom\">", false);
                // Zero rows, or a list suppressed as too long, shows the zero-found label.
                // Otherwise the count is prefixed to a singular or plural label: 1 gives
                // UserSelectChooseUserUserFound, and 3 gives "3 " plus
                // UserSelectChooseUserUsersFound.
                int nbUsers = objData.Tables["USERS"].Rows.Count;
                if ((nbUsers == 0) || (blnTooManyUsers))
                {
                    pageController.Write(pageController.GetLabel("UserSelectChooseUserUsersFound_0"), false);
                }
                else
                {
                    pageController.Write(nbUsers + " " + pageController.GetLabel("UserSelectChooseUserUser" + ((nbUsers > 1) ? "sFound" : "Found")));
                }

                pageController.Write("</td>");
                pageController.Write("</tr>");
            }

            pageController.Write("<tr class=\"Row\">");

            /*
                Listbox des users trouvés
            */
            pageController.Write("<td class=\"CellLabel WithSelectBox DynamicHeight\">");

            /*
                Construction du SELECT de sélection des users
            */
            if (!blnReadOnly)
            {
                // The multiple attribute follows MULTIPLE. A double-click submits the parent form
                // when SUBMIT_FORM is Y; otherwise it updates the parent and closes the dialog.
                pageController.Write("<select class=\"SelectAvailable DynamicHeight\" size=\"12\" id=\"LIST_ITEM\" name=\"LIST_ITEM\" " + ((blnMultiple) ? " multiple " : "") + "ondblclick=\"" + ((blnSubmitForm) ? "validateAndSubmit();" : "validate(false, false)") + "\">", false);

                if (!blnTooManyUsers)
                {
                    // Rows come out in the LASTNAME, FIRSTNAME order requested from GetUsers. Each
                    // option carries name attributes for the inline script, all HTML-encoded.
                    foreach (DataRowView drv in objData.Tables["USERS"].DefaultView)
                    {
                        firstName = DataAccess.GetStringFieldValue(drv, "FIRSTNAME");
                        lastName = DataAccess.GetStringFieldValue(drv, "LASTNAME");
                        displayName = pageController.GetLabel("FullNamePattern", firstName, lastName);
                        userName = DataAccess.GetStringFieldValue(drv, "USERNAME");
                        // A missing ID_USER column value becomes -1 in the option value.
                        userIdentifier = DataAccess.GetInt32FieldValue(drv, "ID_USER", -1);

                        pageController.Write("<option value=\"" + userIdentifier.ToString() + "\" firstname=\"" + pageController.Server.HtmlEncode(firstName) + "\" displayname=\"" + pageController.Server.HtmlEncode(displayName) + "\" lastname=\"" + pageController.Server.HtmlEncode(lastName) + "\">" + pageController.Server.HtmlEncode(displayName) + " (" + pageController.Server.HtmlEncode(userName) + ")</option>");
                    }
                }

                pageController.Write("</select>", false);
            }
            else
            {
                // The staff list is always multi-select and has no double-click handler, because
                // there is nothing to pick back into the parent.
                pageController.Write("<select class=\"SelectAvailable DynamicHeight\" multiple=\"multiple\" size=\"12\" id=\"LIST_ITEM\" name=\"LIST_ITEM\">", false);


                foreach (DataRowView drv in objData.Tables["USERS"].DefaultView)
                {
                    firstName = DataAccess.GetStringFieldValue(drv, "FIRSTNAME");
                    lastName = DataAccess.GetStringFieldValue(drv, "LASTNAME");
                    displayName = pageController.GetLabel("FullNamePattern", firstName, lastName);
                    userName = DataAccess.GetStringFieldValue(drv, "USERNAME");
                    userIdentifier = DataAccess.GetInt32FieldValue(drv, "ID_USER", -1);

                    pageController.Write("<option value=\"" + userIdentifier.ToString() + "\">" + pageController.Server.HtmlEncode(displayName) + " (" + pageController.Server.HtmlEncode(userName) + ")</option>");
                }

                pageController.Write("</select>", false);
            }

            // The DataSet is released once both rendering branches have finished reading its USERS
            // table. Only footer markup follows.
            objData.Dispose();

            pageController.Write("</td>");

            pageController.Write("</tr>");

            pageController.Write("</table>");

            pageController.Write("</div>");
            pageController.Write("</div>");
            pageController.Write("</div>");

            /*
                Pied de page comportant les boutons d'action (valider, annuler, etc...)
            */
            pageController.Write("<table class=\"Footer\" cellspacing=\"0\" cellpadding=\"0\">");

            pageController.Write("<tr class=\"Row\">");

            pageController.Write("<td class=\"Cell\">", false);

            if (!blnReadOnly)
            {
                // Close dismisses the hosting dialog directly and leaves the parent form as it
                // was.
                pageController.Write("<input class=\"Button\" type=\"button\" value=\"" + pageController.GetLabel("UsersChooseUserFooterCloseButton") + "\" onclick=\"window.parent.$WFD_USERS_LVL2.dialog('close');\"></input>", false);

                // validate() with no arguments behaves like validate(false, false): both flags are
                // undefined and therefore falsy, so the dialog closes and the parent form is not
                // submitted.
                pageController.Write("<input class=\"Button\" type=\"button\" value=\"" + pageController.GetLabel("UsersChooseUserFooterSaveButton") + "\" onclick=\"" + ((blnSubmitForm) ? "validateAndSubmit();" : "validate()") + "\"></input>", false);
            }
            else
            {
                // Read-only pages offer only Close.
                pageController.Write("<input class=\"Button\" type=\"button\" value=\"" + pageController.GetLabel("UsersChooseUserFooterCloseButton") + "\" onclick=\"window.parent.$WFD_USERS_LVL2.dialog('close');\"></input>", false);
            }

            pageController.Write("</td>");

            pageController.Write("</tr>");

            pageController.Write("</table>");

            pageController.Write("</form>");

            pageController.Write("</body>");
            pageController.Write("</html>");
        }
    }

}
