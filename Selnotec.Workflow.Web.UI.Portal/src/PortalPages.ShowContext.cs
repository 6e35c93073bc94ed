/*
 * Renders the portal's entry pages as raw HTML through a PageController. ShowContext checks, in
 * order, an expired login cookie, an expired application session, a query string to move into a
 * POST body, and a missing process instance to send to the archive site. If none of these applies,
 * it writes the frameset that holds the header, main and footer frames. ShowContextStart builds a
 * similar frameset to launch the process named or numbered by parameter P, optionally with back
 * URLs. Each frame points back at ScriptPath with its own QUERY value, so every frame is a
 * separate request. The smaller methods write the footer, the back-URL and session-refresh
 * feedback pages, and the home popup.
 */
using System;

using Selnotec.Web.UI;

using Selnotec.My.Collections;
using Selnotec.My.Text;
using Selnotec.Security;

using Selnotec.Workflow.Processes.Runtime;

namespace Selnotec.Workflow.Web.UI.Portal
{
	/// <summary>
	/// This class contains the actions shared by the Web portal pages.
	/// </summary>
	public partial class PortalPages
	{
		#region == public methods =================================================================

		/// <summary>
		/// This method shows the Web portal.
		/// </summary>
		/// <param name="pageController"></param>
		public static void ShowContext(
			PageController pageController
			)
		{
			// NO_REDIR=Y turns off the query-string-to-POST bounce below. Without it, any request
			// carrying a query string is bounced once. The bounced form posts to ScriptPath with
			// no query string of its own, so the second request skips the bounce as long as
			// ScriptPath carries none.
			bool bDoNotRedirect = pageController.GetHttpParameter("NO_REDIR", "N") == "Y";

			// SESSION_EXPIRES=Y selects the session-closed page. It is tested before the bounce,
			// which returns for every query string.
			bool bApplicationSessionIdExpired = pageController.GetHttpParameter("SESSION_EXPIRES", "N") == "Y";

			// this has to be handle first!
			// an expired session has to be handled before any other page is displayed!
			if (pageController.Request.Cookies["SessionLoginExpiry"] != null &&
				Convert.ToDateTime(pageController.Request.Cookies["SessionLoginExpiry"].Value) < DateTime.UtcNow)
			{
				// The cookie value was parsed with Convert.ToDateTime, which throws on text it
				// cannot read as a date, and compared with the current UTC time. The cookie is
				// deleted in the same response, so a later request does not land in this branch
				// again. The reply is only a script that closes the window, with no header or
				// body.
				pageController.DeleteCookie("SessionLoginExpiry");
				pageController.Write("<script type=\"text/javascript\">");
				pageController.Write("window.close();");
				pageController.Write("</script>");
				return;
			}

			if (bApplicationSessionIdExpired)
			{
				//
				// session closed page
				//
			
				pageController.ExpireCurrentSession();

				// The server session is expired first, so this page is rendered after the session
				// has already ended.
				pageController.BuildHtmlHeader(
					pageController.GetLabel("PageTitle"),
					true
					);

				pageController.Write("<body class=\"Error\">");
				
				pageController.Write("<span class=\"Title\">" + pageController.GetLabel("PortalPagesShowContextSessionClosedTitle") + "</span>");
				pageController.Write("<span class=\"SubTitle\">" + pageController.GetLabel("PortalPagesShowContextSessionClosedSubTitle") + "</span>");
				// The link's href "./" resolves to the current directory of the page, giving the
				// user a way back in.
				pageController.Write("<a class=\"CustomBackButton\" href=\"./\">" + pageController.GetLabel("PortalPagesShowContextSessionClosedLogIn") + "</a>");

				pageController.Write("</body>");
				pageController.Write("</html>");

				return;
			}

			// Each query-string key and value is copied into a hidden field of a form that submits
			// itself by POST to ScriptPath. For example, GET ?REQUEST_QUERY=WELCOME&X=1 becomes a
			// POST carrying the hidden fields REQUEST_QUERY and X.
			if (!bDoNotRedirect && pageController.Request.QueryString.Count > 0)
			{
				// translation bypass URL handling

				pageController.BuildHtmlHeader(
					pageController.GetLabel("PageTitle"),
					true,
					false,
					false,
					"HTML 5",
					false,
					false
					);

				pageController.Write("<body>");
				pageController.Write("<form method=\"POST\" id=\"FORM_REDIR\" action=\"" + pageController.ScriptPath + "\">");

				for (Int32 index = 0; index < pageController.Request.QueryString.Count; index++)
				{
					// QueryString is a NameValueCollection, so a key repeated in the URL appears
					// once here, and Get(index) returns its values joined by commas.
					pageController.RegisterHiddenField(pageController.Request.QueryString.GetKey(index), pageController.Request.QueryString.Get(index));
				}

				pageController.Write("</form>");
				// The script is written after the closing form tag, so the element FORM_REDIR
				// already exists when getElementById runs.
				pageController.Write("<script type=\"text/javascript\">document.getElementById('FORM_REDIR').submit();</script>");
				pageController.Write("</body>");
				pageController.Write("</html>");

				return;
			}

			string requestQuery = pageController.GetHttpParameter("REQUEST_QUERY", "WELCOME");
			// FilterProcessId is only defined if a type of home page is defined NOT managed by process.
			Int32 processId = pageController.GetInt32HttpParameter("FILTER_PROCESSID", -1);
			// Defaults to -1 when absent. It is passed unchanged to the header and footer frames.
			Int32 _idUserDelegator = pageController.GetInt32HttpParameter("ID_USER_DELEGATOR", -1);
			// Tells an absent FILTER_PROCESSID apart from a given one, which processId cannot do
			// because of its -1 default. The header and footer URLs then carry an empty
			// FILTER_PROCESSID instead of -1.
			bool emptProcess = pageController.GetHttpParameter("FILTER_PROCESSID", String.Empty) == String.Empty;


			// The archive redirect needs all four of these: a configured archive URL, a process or
			// activity instance form, a positive ID_PROCESS_INST, and an instance that
			// IsProcessInstanceExists reports as absent from this database.
			if (!String.IsNullOrEmpty(pageController.ApplicationArchiveSiteUrl))
			{
				// Process to redirect in archive site if exist

				if (requestQuery == "PROCESS_INSTANCE_FORM" || requestQuery == "ACTIVITY_INSTANCE_FORM")
				{
					Int32 idProcessInst = pageController.GetInt32HttpParameter("ID_PROCESS_INST", -1);

					if (idProcessInst > 0)
					{
						// A new manager is built for this request from the configured provider
						// name and connection string.
						PortalsManager portalsService = new PortalsManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);

						if (!portalsService.IsProcessInstanceExists(idProcessInst))
						{
							// Tracks the keys already copied, so each key is posted to the archive
							// site once, even when it is present in both the query string and the
							// form.
							KeyedList _httpParameters = new KeyedList();

							pageController.BuildHtmlHeader(
								pageController.GetLabel("PageTitle"),
								true,
								false,
								false,
								"HTML 5",
								false,
								false
								);

							pageController.Write("<body>");
							pageController.Write("<form method=\"POST\" id=\"FORM_REDIR\" action=\"" + pageController.ApplicationArchiveSiteUrl + "/show.aspx\">");

							if (pageController.Request.QueryString.Count > 0)
							{
								for (Int32 index = 0; index < pageController.Request.QueryString.Count; index++)
								{
									// The query string is walked before the form, so its value
									// wins. For example, an ID_PROCESS_INST given in both places
									// is posted with the query-string value.
									if (!_httpParameters.Contains(pageController.Request.QueryString.GetKey(index)))
									{
										_httpParameters.Add(pageController.Request.QueryString.GetKey(index), pageController.Request.QueryString.Get(index));

										pageController.RegisterHiddenField(pageController.Request.QueryString.GetKey(index), pageController.Request.QueryString.Get(index));
									}
								}
							}

							if (pageController.Request.Form.Count > 0)
							{
								for (Int32 index = 0; index < pageController.Request.Form.Count; index++)
								{
									if (!_httpParameters.Contains(pageController.Request.Form.GetKey(index)))
									{
										_httpParameters.Add(pageController.Request.Form.GetKey(index), pageController.Request.Form.Get(index));

										pageController.RegisterHiddenField(pageController.Request.Form.GetKey(index), pageController.Request.Form.Get(index));
									}
								}
							}

							pageController.Write("</form>");

							pageController.Write("<script type=\"text/javascript\">");

							// With confirmation enabled, the user chooses: accepting submits the
							// form to the archive site, and declining closes the window. Without
							// it, the form is submitted at once.
							if (pageController.ApplicationEnableArchiveSiteRedirectConfirmation)
							{
								// The label is formatted with the instance id and then passed
								// through FormatUnicodeStringToHexa before it is placed inside the
								// JavaScript string literal of confirm().
								pageController.Write("  if (confirm(\"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("HomePortalArchiveSiteRedirectRequestConfirmMessage", idProcessInst)) + "\"))");
								pageController.Write("  {");
								pageController.Write("    document.getElementById('FORM_REDIR').submit();");
								pageController.Write("  }");
								pageController.Write("  else");
								pageController.Write("  {");
								pageController.Write("    window.close();");
								pageController.Write("  }");
							}
							else
							{
								pageController.Write("    document.getElementById('FORM_REDIR').submit();");
							}

							pageController.Write("</script>");

							pageController.Write("</body>");
							pageController.Write("</html>");

							return;
						}
					}
				}
			}


			//
			// main layout (HTML FRAMESET)
			//

			pageController.BuildHtmlHeader(pageController.GetLabel("PageTitle"), false, false, false, "HTML 5", false, false);

			pageController.Write("<script>");
			// Sets the title on the top document, so the outermost window shows the portal title
			// even when this page is loaded inside a frame.
			pageController.Write("top.document.title='" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("PageTitle")) + "';");
			pageController.Write("</script>");

			// The header was requested with false as its second argument, and the head is closed
			// here by hand, after the title script. The calls in this document that pass true
			// write no </head> of their own.
			pageController.Write("</head>");

			// The main frame is reloaded by GET. QUERY is taken from REQUEST_QUERY, and every
			// other form field and then every query parameter is appended URL-encoded. QUERY and
			// REQUEST_QUERY themselves are left out. For example, a posted
			// REQUEST_QUERY=PROCESS_INSTANCE_FORM with ID_PROCESS_INST=42 gives
			// ScriptPath?QUERY=PROCESS_INSTANCE_FORM&ID_PROCESS_INST=42. A key present in both the
			// form and the query string is appended twice.
			String sPageUrl = pageController.ScriptPath + "?QUERY=" + pageController.Server.UrlEncode(requestQuery);

			for (Int32 index = 0; index < pageController.Request.Form.Count; index++)
			{
				if (pageController.Request.Form.GetKey(index) != "QUERY" && pageController.Request.Form.GetKey(index) != "REQUEST_QUERY")
				{
					sPageUrl += "&" + pageController.Server.UrlEncode(pageController.Request.Form.GetKey(index)) + "=" + pageController.Server.UrlEncode(pageController.Request.Form.Get(index));
				}
			}

			for (Int32 index = 0; index < pageController.Request.QueryString.Count; index++)
			{
				if (pageController.Request.QueryString.GetKey(index) != "QUERY" && pageController.Request.QueryString.GetKey(index) != "REQUEST_QUERY")
				{
					sPageUrl += "&" + pageController.Server.UrlEncode(pageController.Request.QueryString.GetKey(index)) + "=" + pageController.Server.UrlEncode(pageController.Request.QueryString.Get(index));
				}
			}

			if (!String.IsNullOrEmpty(pageController.ApplicationHostUrl))
			{
				// Drops the first entry of the row list up to and including the first comma. For
				// example, "0,30,*,20" becomes "30,*,20", which matches the three frames written
				// below. Without a comma, IndexOf gives -1, so Remove(0, 0) leaves the list
				// unchanged.
				String _topFrameHeight = pageController.PortalFrameSetHeight.Remove(0, pageController.PortalFrameSetHeight.IndexOf(',')+1);
				pageController.Write("<frameset rows=\"" + _topFrameHeight + "\" frameborder=\"no\" border=\"0\" framespacing=\"0\">");
			}
			else
			{
				//
				//	THIS CODE IS MODIFIED FOR CUSTOMIZATION
				//
				pageController.Write("<frameset rows=\"" + pageController.PortalFrameSetHeight + "\" frameborder=\"no\" border=\"0\" framespacing=\"0\">");
				// Every row beyond the last three gets a custom frame. For example, "40,30,*,20"
				// has four entries, so one WFGEN_CUSTOM frame is written before the header, using
				// the first URL of PortalCustomHeaderURL.
				String[] _frameSetHeights = pageController.PortalFrameSetHeight.Split(new char[] { ',' });
				String[] _customHeaderURLs = pageController.PortalCustomHeaderURL.Split(new char[] { ',' });
				if (_frameSetHeights.Length > 3)
				{
					for (Int32 index = 0; index < (_frameSetHeights.Length - 3); index++)
					{
						if (index <= (_customHeaderURLs.Length-1))
						{
							pageController.Write("<frame src=\"" + _customHeaderURLs[index] + "\" noresize style=\"overflow-x:hidden; overflow-y:hidden;\" marginheight=\"1\" marginwidth=\"0\" name=\"WFGEN_CUSTOM\">");
						}
						else
						{
							// Rows that have no matching custom URL still get an about:blank
							// frame, so the number of frames stays equal to the number of rows.
							pageController.Write("<frame src=\"about:blank\" noresize style=\"overflow-x:hidden; overflow-y:hidden;\" marginheight=\"1\" marginwidth=\"0\" name=\"WFGEN_CUSTOM\">");
						}
					}
				}
			}
			// The header frame gets the delegator id and either the process filter or an empty
			// FILTER_PROCESSID.
			pageController.Write("<frame src=\"" + pageController.ScriptPath + "?QUERY=HEADER&ID_USER_DELEGATOR=" + _idUserDelegator + "&FILTER_PROCESSID=" + (emptProcess ? "" : processId.ToString()) + "\" noresize marginheight=\"1\" marginwidth=\"0\" name=\"WFGEN_TOP\">");
			pageController.Write("<frame src=\"" + sPageUrl + "\" noresize scrolling=\"auto\" marginheight=\"6\" marginwidth=\"6\" name=\"WFGEN_MAIN\">");
            // The footer frame takes the same two parameters as the header frame.
            pageController.Write("<frame src=\"" + pageController.ScriptPath + "?QUERY=FOOTER&ID_USER_DELEGATOR=" + _idUserDelegator + "&FILTER_PROCESSID=" + (emptProcess ? "" : processId.ToString()) + "\" noresize style=\"overflow-x:hidden; overflow-y:hidden;\" marginheight=\"2\" marginwidth=\"5\" name=\"WFGEN_BOTTOM\">");
			
			pageController.Write("</frameset>");

			pageController.Write("</html>");
		}

		/// <summary>
		/// This method shows the Web portal.
		/// </summary>
		/// <param name="pageController"></param>
		public static void ShowContextStart(
			PageController pageController
			)
		{
			String sPageUrl;
			String sProcessName = null;
			// Unlike ShowContext, the -1 defaults here are kept and written into the header,
			// footer and main frame URLs as they are.
			Int32 processId = pageController.GetInt32HttpParameter("FILTER_PROCESSID", -1);
			Int32 _idUserDelegator = pageController.GetInt32HttpParameter("ID_USER_DELEGATOR", -1);
			String urlBackSubmit= pageController.GetHttpParameter("BACKURL_SUBMIT", String.Empty);
			String urlBackCancel= pageController.GetHttpParameter("BACKURL_CANCEL", String.Empty);
			String test= pageController.GetHttpParameter("TEST", String.Empty);
			String frmBgColor = pageController.GetHttpParameter("FORM_BGCOLOR", String.Empty);
			String BackTarget_Submit= pageController.GetHttpParameter("BACKTARGET_SUBMIT", String.Empty);
			String BackTarget_Cancel= pageController.GetHttpParameter("BACKTARGET_CANCEL", String.Empty);
			// Appended to the header, main and footer URLs. For example, with neither parameter
			// given, it is "&ID_USER_DELEGATOR=-1&FILTER_PROCESSID=-1".
			String sPageUrlOptionalsParameters = "&ID_USER_DELEGATOR=" + _idUserDelegator + "&FILTER_PROCESSID=" + processId;

			pageController.BuildHtmlHeader(
				pageController.PortalDisplayName + " - " + pageController.GetLabel("HeaderPortalTitleWorkflowPortal"),
				false,
				false,
				false,
				"HTML 5",
				false,
				false
				);
			pageController.Write("<script>this.focus();</script>");
			pageController.Write("</head>");
			
			// A missing or empty P ends the page with an error message. The head has already been
			// written by then.
			if (pageController.GetHttpParameter("P", String.Empty) == String.Empty)
			{
				pageController.WriteErrorMessage(pageController.GetLabel("ShowContextStartErrorTitleRequestLaunch"), pageController.GetLabel("ShowContextStartErrorMessageRequestIdRequired"));
				return;
			}

			Int32 processID;
			// A numeric P is sent as ID_PROCESS; any other P is URL-encoded and sent as PROCESS.
			// For example, P=12 gives ID_PROCESS=12, and P=Leave Request gives
			// PROCESS=Leave+Request. When P parses, sProcessName stays null, which selects the
			// ID_PROCESS form below.
			if (!Int32.TryParse(pageController.GetHttpParameter("P"), out processID))
			{
				sProcessName = pageController.Server.UrlEncode(pageController.GetHttpParameter("P"));
			}

			if (String.IsNullOrEmpty(sProcessName))
			{
				sPageUrl = pageController.ScriptPath + "?QUERY=PROCESS_START&ID_PROCESS=" + processID + sPageUrlOptionalsParameters;
			}
			else
			{
				sPageUrl = pageController.ScriptPath + "?QUERY=PROCESS_START&PROCESS=" + sProcessName + sPageUrlOptionalsParameters;
			}

			// TEST is appended, URL-encoded, only when it is given.
			sPageUrl += (String.IsNullOrEmpty(test)) ? String.Empty : "&TEST=" + pageController.Server.UrlEncode(test);

			// The back-URL layout has just two rows. The top row is 30 pixels high when a cancel
			// URL is also given, and 0 otherwise.
			if (!String.IsNullOrEmpty(urlBackSubmit))
			{
				if (!String.IsNullOrEmpty(urlBackCancel))
				{
					
					pageController.Write("<FRAMESET ROWS=\"30,*\" frameborder=\"no\" border=\"0\" framespacing=\"0\">");
				}
				else
				{
				
					pageController.Write("<FRAMESET ROWS=\"0,*\" frameborder=\"no\" border=\"0\" framespacing=\"0\">");
				}
				
                pageController.Write("<FRAME SRC=\"about:blank\" NORESIZE SCROLLING=\"no\" MARGINHEIGHT=\"10\" MARGINWIDTH=\"10\" NAME=\"WFGEN_TOP\">");
				// The main frame gets AUTO_LAUNCH_ACTIVITY=Y and all four back parameters, each
				// URL-encoded. Empty ones are still appended with an empty value. FORM_BGCOLOR is
				// appended only when given.
				pageController.Write("<FRAME SRC=\"" + sPageUrl +
					((String.IsNullOrEmpty(frmBgColor)) ? String.Empty : "&FORM_BGCOLOR=" + pageController.Server.UrlEncode(frmBgColor))+
					"&AUTO_LAUNCH_ACTIVITY=Y" +
					"&BACKURL_SUBMIT=" + pageController.Server.UrlEncode(urlBackSubmit) +
					"&BACKURL_CANCEL=" + pageController.Server.UrlEncode(urlBackCancel) +
					"&BACKTARGET_SUBMIT=" + pageController.Server.UrlEncode(BackTarget_Submit) +
					"&BACKTARGET_CANCEL=" + pageController.Server.UrlEncode(BackTarget_Cancel) +					
					"\" NORESIZE SCROLLING=\"auto\" MARGINHEIGHT=\"6\" MARGINWIDTH=\"6\" NAME=\"WFGEN_MAIN\">");
				pageController.Write("</FRAMESET>");
			}
			else
			{
				// Without a back URL, the frameset follows the same rule as ShowContext's branch
				// for no host URL. Custom frames fill every row beyond the last three, and the
				// header and footer carry the optional parameters.
				pageController.Write("<FRAMESET ROWS=\"" + pageController.PortalFrameSetHeight + "\" frameborder=no border=0 framespacing=0>");
				//
				//	THIS CODE IS MODIFIED FOR CUSTOMIZATION
				//
				String[] _frameSetHeights = pageController.PortalFrameSetHeight.Split(new char[] { ',' });
				String[] _customHeaderURLs = pageController.PortalCustomHeaderURL.Split(new char[] { ',' });
				if (_frameSetHeights.Length > 3)
				{
					for (Int32 index = 0; index < (_frameSetHeights.Length - 3); index++)
					{
						if (index <= (_customHeaderURLs.Length - 1))
						{
							pageController.Write("<FRAME SRC=\"" + _customHeaderURLs[index] + "\" NORESIZE SCROLLING=\"no\" MARGINHEIGHT=\"1\" MARGINWIDTH=\"0\" NAME=\"WFGEN_CUSTOM\">");
						}
						else
						{
							pageController.Write("<FRAME SRC=\"about:blank\" NORESIZE SCROLLING=\"no\" MARGINHEIGHT=\"1\" MARGINWIDTH=\"0\" NAME=\"WFGEN_CUSTOM\">");
						}
					}
				}
				pageController.Write("<FRAME SRC=\"" + pageController.ScriptPath + "?QUERY=HEADER" + sPageUrlOptionalsParameters + "\" NORESIZE SCROLLING=\"no\" MARGINHEIGHT=\"1\" MARGINWIDTH=\"0\" NAME=\"WFGEN_TOP\">");
				pageController.Write("<FRAME SRC=\"" + sPageUrl + "\" NORESIZE SCROLLING=\"auto\" MARGINHEIGHT=\"6\" MARGINWIDTH=\"6\" NAME=\"WFGEN_MAIN\" >");
				pageController.Write("<FRAME SRC=\"" + pageController.ScriptPath + "?QUERY=FOOTER" + sPageUrlOptionalsParameters + "\" NORESIZE SCROLLING=\"no\" MARGINHEIGHT=\"2\" MARGINWIDTH=\"5\" NAME=\"WFGEN_BOTTOM\">");
				pageController.Write("</FRAMESET>");
			}
			
			pageController.Write("</HTML>");
		}
		#endregion

		#region == internal methods ===============================================================
		/// <summary>
		/// This method shows the footer.
		/// </summary>
		/// <param name="pageController"></param>
		public static void ShowFooter(
			PageController pageController
			)
		{
			// The page is an empty body with the Footer class, so its look comes only from the
			// stylesheet.
			pageController.BuildHtmlHeader(
				pageController.GetLabel("PageTitle"),
				true,
				false,
				false
				);

			pageController.Write("<body class=\"Footer\">");
			pageController.Write("</body>");
			pageController.Write("</html>");
		}

		/// <summary>
		/// This method shows the feedback that the URL to redirect the user when launching a process has been properly recorded.
		/// </summary>
		/// <param name="pageController"></param>
		public static void ShowBackUrlSubmit(
			  PageController pageController
			)
		{
			pageController.BuildHtmlHeader(
				pageController.GetLabel("PageTitle"),
				true,
				false,
				false,
                null,
                false,
                false
				);

			// The page holds only a title and a subtitle taken from labels, with no controls.
			pageController.Write("<body class=\"BackUrl\">");

			pageController.Write("<span class=\"Title\">", true);
			pageController.Write(pageController.GetLabel("BackurlSubmitTitle"), true);
			pageController.Write("</span><br/>");

			pageController.Write("<span class=\"SubTitle\">", true);
			pageController.Write(pageController.GetLabel("BackurlSubmitMessage"), true);
			pageController.Write("</span><br/>");		
			pageController.Write("</body>");
			pageController.Write("</html>");
		}

		/// <summary>
		/// This method shows the feedback that the URL to redirect the user when launching a process has been properly recorded.
		/// </summary>
		/// <param name="pageController"></param>
		public static void ShowBackUrlCancel(
			  PageController pageController
			)
		{
			pageController.BuildHtmlHeader(
				pageController.GetLabel("PageTitle"),
				true,
				false,
                false,
                null,
                false,
                false
				);

			// Same structure as ShowBackUrlSubmit, using the cancel labels.
			pageController.Write("<body class=\"BackUrl\">");

			pageController.Write("<span class=\"Title\">", true);
			pageController.Write(pageController.GetLabel("BackurlCancelTitle"), true);
			pageController.Write("</span><br/>");

			pageController.Write("<span class=\"SubTitle\">", true);
			pageController.Write(pageController.GetLabel("BackurlCancelMessage"), true);
			pageController.Write("</span><br/>");		
			pageController.Write("</body>");
			pageController.Write("</html>");
		}


        /// <summary>
        /// This method shows the feedback that the session has been refreshed.
        /// </summary>
        /// <param name="pageController"></param>
        public static void ShowSessionRefreshSuccess(
              PageController pageController
            )
        {
            pageController.BuildHtmlHeader(
                pageController.GetLabel("PageTitle"),
                false,
                false,
                false,
                null,
                false,
                false
                );
            // Auto close, since the user doesn't do anything with this page directly - just a feedback.
            pageController.Write("<script type=\"text/javascript\">");
            // The first call fires after 10000 ms, that is 10 seconds. Because setInterval
            // repeats, close is tried again every 10 seconds if the browser refuses to close the
            // window.
            pageController.Write("  setInterval(function(){ window.close(); }, 10000);");
            pageController.Write("</script>");
            pageController.Write("</head>");

            pageController.Write("<body class=\"SessionRefreshSuccess\">");
            pageController.Write("<span class=\"Title\">", true);
            pageController.Write(pageController.GetLabel("SessionRefreshSuccessTitle"), true);
            pageController.Write("</span><br/>");

            pageController.Write("<span class=\"SubTitle\">", true);
            pageController.Write(pageController.GetLabel("SessionRefreshSuccessMessage"), true);
            pageController.Write("</span><br/>");

            // The expiry is read from the current request's Items and unboxed to long. A missing
            // entry throws NullReferenceException, and a value of another type throws
            // InvalidCastException. The value is placed in the page under the id exp-input.
            pageController.Write($@"
                <form>
                    <input type=""hidden"" id=""exp-input"" value=""{(long)System.Web.HttpContext.Current.Items["session-token-exp"]}"" />
                </form>
            ");
            pageController.Write("</body>");
            pageController.Write("</html>");
        }

		/// <summary>
		/// Writes the default home popup of the current user.
		/// </summary>
		/// <param name="pageController"></param>
		public static void LoadHomePopup(PageController pageController)
		{
			// The token check runs before any database work. On failure, only the error message is
			// written.
			if (!pageController.IsDalviVioCsrfTokenValid())
			{
				pageController.WriteErrorMessage("Security CSRF Detection", "The DalviVio CSRF token is missing or invalid!");
				return;
			}

			// The popup is chosen by the user id of the current identity.
			Int32 userID = pageController.CurrentUserIdentity.UserId;
			PortalsManager portalsManager = new PortalsManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);

			// The markup returned by the manager is written directly, without an HTML header, so
			// the response is only that fragment.
			pageController.Write(portalsManager.GetDefaultHomePopup(userID));
		}

        #endregion

		/// <summary>
		/// The display modes of the home page.
		/// </summary>
		public enum HomePageDisplayModeList : int
		{
			/// <summary>
			/// Each value is a distinct power of two, so values can be combined with bitwise OR.
			/// For example, MyCurrentRequests | MyActionsToDo gives 3.
			/// </summary>
			MyCurrentRequests = 1,
			MyActionsToDo = 2,
			TeamToDoList = 4,
			ActionsToAssignToAPerson = 8,
			MyRequestsClosedSinceMyLastVisit = 16,
			FollowUpOfTheCurrentRequests = 32,
			FollowUpOfTheCurrentActions = 64,
		}
    }
}
