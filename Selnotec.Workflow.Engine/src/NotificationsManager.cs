using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using Selnotec.Security;
using Selnotec.My.Collections;
using Selnotec.My.Data;
using Selnotec.My.Convertion;
using System.Data;
using Selnotec.My.Diagnostics;
using System.Collections;
using Newtonsoft.Json;
using Selnotec.Workflow.Security;
using Newtonsoft.Json.Linq;
using Selnotec.Workflow.Directories;

namespace Selnotec.Workflow.Engine
{
	public partial class NotificationsManager
	{
		#region members

        private readonly string classInstanceId;
        private readonly DateTime classInstanceCreatedAt;

		//private fields
		private const string VbScriptLanguage = "VBS";
		private const Int32 NotificationSubjectEllipse = 30;
		private const string NotificationOpeningTagPattern = "<WF_{0}>";
		private const string NotificationClosingTagPattern = "</WF_{0}>";

		private readonly DataAccess myDataAccess;
		private readonly WorkflowUserIdentity connectedUser;
		private readonly Settings settings;
		private WorkflowDataManager workflowDataManager;
		private static ResourceManager resourcesManager;
		private ParticipantMembersManager participantMembersManager;

		#endregion members

		#region properties

		#endregion

		#region internal methods

		/// <summary>
		/// Sends a push notification to each registered device of the recipient.
		/// </summary>
		/// <param name="recipient">User to whom the notification must be sent.</param>
		/// <param name="notificationTitle">Title of the notification.</param>
		/// <param name="notificationMessage">Content of the notification.</param>
		/// <param name="url">Optional url sent with the notification data.</param>
		/// <param name="delegatorUserId">Id of the delegator user, if any.</param>
        void PushNotification(WorkflowUserIdentity recipient, string notificationTitle, string notificationMessage, string url, int? delegatorUserId)
		{
            var trace = GetTrace("PushNotification", new List<KeyValuePair<string, object>>{
            new KeyValuePair<string, object>("recipient", recipient), 
            new KeyValuePair<string, object>("notificationTitle", notificationTitle), 
            new KeyValuePair<string, object>("notificationMessage", notificationMessage), 
            new KeyValuePair<string, object>("url", url), 
            new KeyValuePair<string, object>("delegatorUserId", delegatorUserId) 
            });
            trace.TraceEnter();

            // With no registered devices nothing is sent and nothing is logged.
            if (recipient.PushTokensList.Count == 0)
            {
                return;
            }

            DirectoriesManager dm = new DirectoriesManager(this.myDataAccess);

            JObject post = new JObject(
            new JProperty("to", ""),
            new JProperty("title", notificationTitle),
            new JProperty("body", notificationMessage)
            );

            // The "data" payload is added only when a url is given, so a null url sends just title
            // and body.
            if (url != null)
            {
                post.Add(new JProperty("data", new JObject(new JProperty("url", url))));
            }

            string expoApiUrl = this.settings.EnginePushNotificationSendExpoApiUrl;

            // One request per device token; the same JObject is reused and only its "to" field is
            // overwritten before each send.
            foreach (string token in recipient.PushTokensList)
            {
                post["to"] = token;

                HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(expoApiUrl);
                byte[] data = System.Text.UTF8Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(post));

                request.Method = "POST";
                request.ContentType = "application/json";
                request.ContentLength = data.Length;
                // Three seconds per device, so a slow push endpoint delays the caller by at most
                // that much per token for the request.
                request.Timeout = 3000;

                try
                {
                    using (var stream = request.GetRequestStream())
                    {
                        stream.Write(data, 0, data.Length);
                    }

                    dynamic result;
                    using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                    using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                    {
                        result = JsonConvert.DeserializeObject(reader.ReadToEnd());
                    }

                    // Only the "ok" and "error" statuses are handled; any other status leaves no
                    // log entry for this token.
                    if (result.data.status == "ok")
                    {
                        this.WritePushNotificationLog("ok", "push", GetUserFullName(recipient), recipient.UserId, delegatorUserId, notificationTitle, notificationMessage, null);
                        continue;
                    }
                    else if (result.data.status == "error")
                    {
                        string text = result.data.details.error;
                        this.WritePushNotificationLog("error", "push", GetUserFullName(recipient), recipient.UserId, delegatorUserId, notificationTitle, notificationMessage, new Exception(text));

                        // A token reported as no longer registered is removed so later
                        // notifications stop trying that device; other error texts are only
                        // logged.
                        if (text == "DeviceNotRegistered")
                        {
                            dm.UnregisterPushNotificationToken(token);
                        }
                    }
                }
                catch (WebException webex)
                {
                    trace.TraceCatch(webex);
			this.WritePushNotificationLog("error", "push", GetUserFullName(recipient), recipient.UserId, delegatorUserId, notificationTitle, notificationMessage, webex);
                }

                // Runs once per token inside the loop and is skipped for tokens whose status is
                // "ok", because of the continue above.
                trace.TraceReturn();
		}
		}

		/// <summary>
		/// Gets the recipients for the notification based on the action that is being executed.
		/// </summary>
		/// <param name="processInstanceId">current process instance id</param>
		/// <param name="activityInstanceId">current activity instance id</param>
		/// <param name="currentActivityId">id of the current activity executing</param>
		/// <param name="processIdToNotify">process id that must be notified</param>
		/// <param name="activityIdToNotify">activity id that must be notified</param>
		/// <param name="activityAssignTypeId">assignment type of the activity</param>
		/// <param name="isActivityAssigned">true if there is a user name assigned to the activity otherwise false</param>
		/// <returns>The recipients user ids.</returns>
		DataSet GetActionAssigneesToNotify(int processInstanceId, int activityInstanceId, int currentActivityId, int processIdToNotify, int activityIdToNotify, string activityAssignTypeId, bool isActivityAssigned)
		{
			TraceMethod tm = GetTrace("GetActionAssigneesToNotify", new List<KeyValuePair<string,object>> { 
				new KeyValuePair<string,object>("processInstanceId", processInstanceId),
				new KeyValuePair<string,object>("activityInstanceId", activityInstanceId),
				new KeyValuePair<string,object>("currentActivityId", currentActivityId),
				new KeyValuePair<string,object>("processIdToNotify", processIdToNotify),
				new KeyValuePair<string,object>("activityIdToNotify", activityIdToNotify),
				new KeyValuePair<string,object>("activityAssignTypeId", activityAssignTypeId),
				new KeyValuePair<string,object>("isActivityAssigned", isActivityAssigned)
			});
			tm.TraceEnter();

			string strSql;
			Hashtable parameters = new Hashtable();
			// Which table holds the assignees depends on whether the activity to notify is the one
			// running now.
			if (currentActivityId == activityIdToNotify)
			{
				//While the activity is still executing, 
				//get its assignees from the activity 
				//instance record because the request 
				//history record has not been created yet.
				if (activityAssignTypeId == "PULL" && !isActivityAssigned)
				{
					//In a PULL activity, the assigned persons are in the mapto table if the user has not pulled it yet
					strSql = "SELECT ID_USER AS ID_USER_ASSIGNEE FROM WFACTIVITY_INST_MAPTO " +
								" WHERE ID_PROCESS_INST=@ID_PROCESS_INST " +
								"   AND ID_ACTIVITY_INST=@ID_ACTIVITY_INST";


				}
				else
				{
					strSql = "SELECT ID_USER_ASSIGNEE FROM WFACTIVITY_INST " +
								" WHERE ID_PROCESS_INST=@ID_PROCESS_INST " +
								"   AND ID_ACTIVITY_INST=@ID_ACTIVITY_INST";
				}

				// Only the current-activity branch filters by activity instance; the other branch
				// filters by process and activity instead.
				parameters.Add("@ID_ACTIVITY_INST", activityInstanceId);
			}
			else
			{
				//Activity other than the one being executed.
				//Get the latest assignee that worked on the wanted activity.
				strSql = "SELECT TOP 1 ID_USER_ASSIGNEE " +
							"FROM WFACTIVITY_INST  " +
							"WHERE ID_PROCESS_INST=@ID_PROCESS_INST " +
							"   AND ID_PROCESS=@ID_PROCESS " +
							"   AND ID_ACTIVITY=@ID_ACTIVITY " +
							"ORDER BY ID_ACTIVITY_INST DESC";

				parameters.Add("@ID_PROCESS", processIdToNotify);
				parameters.Add("@ID_ACTIVITY", activityIdToNotify);
			}
			// Shared by both queries, so it is added after the branch.
			parameters.Add("@ID_PROCESS_INST", processInstanceId);
			DataSet assignees = myDataAccess.ExecuteQuery(strSql, parameters, "DATA");

			tm.TraceReturnValue(assignees);
			return assignees;
		}

		/// <summary>
		/// Get the additional recipients to notify.
		/// </summary>
		/// <param name="notificationInfo">The information of the notification.</param>
		/// <param name="maxNotifiedUsers">The maximum number of users to notify.</param>
		/// <returns></returns>
		Hashtable GetAdditionalNotificationRecipients(Selnotec.My.Collections.KeyedList notificationInfo, Int32 maxNotifiedUsers)
		{
			TraceMethod tm = GetTrace("GetAdditionalNotificationRecipients", new List<KeyValuePair<string,object>> { 
				new KeyValuePair<string,object>("notificationInfo", notificationInfo),
				new KeyValuePair<string,object>("maxNotifiedUsers", maxNotifiedUsers)
			});
			tm.TraceEnter();

			DataSet users = null;
			// table of recipient ids to notify
			Hashtable recipientsTable = new Hashtable();

			// Each MAPTO value fills the table from exactly one source; an unknown value returns
			// an empty table.
			switch (Convert.ToString(notificationInfo["MAPTO"]))
			{
				#region user recipients

				case "REQUESTER":
					// add the requester to the list if needed
					if ((notificationInfo.Contains("ID_USER_REQUESTER")) && (maxNotifiedUsers > 0) && (ConvertHelper.IsInt32(notificationInfo["ID_USER_REQUESTER"])))
					{
						Int32 requesterUserId = Convert.ToInt32(notificationInfo["ID_USER_REQUESTER"]);
						if (requesterUserId > 0)
						{
							recipientsTable.Add(requesterUserId, requesterUserId);
						}
					}
					break;

				case "INITIATOR":
					// add the initiator to the list if needed
					if ((notificationInfo.Contains("WAI_ID_USER_REQUESTER")) && (maxNotifiedUsers > 0) && (ConvertHelper.IsInt32(notificationInfo["WAI_ID_USER_REQUESTER"])))
					{
						Int32 requesterUserId = Convert.ToInt32(notificationInfo["WAI_ID_USER_REQUESTER"]);
						if (requesterUserId > 0)
						{
							recipientsTable.Add(requesterUserId, requesterUserId);
						}
					}
					break;

				case "ACTIVITY":
					// get the activity assignees
					users = GetActionAssigneesToNotify(
						Convert.ToInt32(notificationInfo["ID_PROCESS_INST"]), 
						Convert.ToInt32(notificationInfo["ID_ACTIVITY_INST"]), 
						Convert.ToInt32(notificationInfo["ID_ACTIVITY"]), 
						Convert.ToInt32(notificationInfo["ID_PROCESS_NOTIFY"]), 
						Convert.ToInt32(notificationInfo["ID_ACTIVITY_NOTIFY"]),
						Convert.ToString(notificationInfo["ID_ASSIGN_TYPE"]),
						!String.IsNullOrEmpty(Convert.ToString(notificationInfo["ID_USER_ASSIGNEE"])));
					

					foreach (DataRow dr in users.Tables["DATA"].Rows)
					{
						// add the assignee until we reach the size limit
						if (recipientsTable.Count >= maxNotifiedUsers)
						{
							break;
						}

						// add the activity assignee user id to the recipient list
						Int32 idUser = DataAccess.GetInt32FieldValue(dr, "ID_USER_ASSIGNEE", -1);
						if ((idUser != -1) && (!recipientsTable.Contains(idUser)))
						{
							recipientsTable.Add(idUser, idUser);
						}
					}
					break;

				case "RELDATA":
					// get the relationship data for this process instance
					string[] relDataUserIds = DataAccess.GetStringFieldValue(GetRequestTextDataValue(
						Convert.ToInt32(notificationInfo["ID_PROCESS_INST"]),
						Convert.ToInt32(notificationInfo["ID_RELDATA"])),
						"VALUE_TEXT", string.Empty).Split(new string[] { ",", ";" }, StringSplitOptions.RemoveEmptyEntries);

					for (int i = 0; i < relDataUserIds.Length; i++)
					{
						string idUser = relDataUserIds[i];
						if (recipientsTable.Count >= maxNotifiedUsers)
						{
							break;
						}
						
						// Ids from request data are kept as trimmed strings, not integers, so "12"
						// here and the integer 12 from another case would be different keys.
						string idUserNormalized = idUser.Trim();
						// Duplicates are skipped, so the example above adds only "12" and "7".
						if (!recipientsTable.Contains(idUserNormalized))
						{
							recipientsTable.Add(idUserNormalized, idUserNormalized);
						}
					}
					break;

				case "PARTICIPANT":
					// the manager returns a dataset if we specify only one column
					users = this.ParticipantMembersManager.GetParticipantUsers(Convert.ToInt32(notificationInfo["ID_PARTICIPANT"]), false, new string[] { "ID_USER" });

					// parse through all users
					foreach (DataRow dr in users.Tables[0].Rows)
					{
						if (recipientsTable.Count >= maxNotifiedUsers)
						{
							break;
						}

						Int32 participantMemberId = DataAccess.GetInt32FieldValue(dr, "ID_USER", -1);
						if ((participantMemberId != -1) && (!recipientsTable.Contains(participantMemberId)))
						{
							recipientsTable.Add(participantMemberId, participantMemberId);
						}
					}

					break;

				#endregion user recipients

				#region email recipients

				case "EMAILS_ADDR":
					if (String.IsNullOrEmpty(Convert.ToString(notificationInfo["EMAILS_ADDR"])))
					{
						// no email address was specified
						break;
					}

					// The same separators as for request data; addresses are trimmed and
					// duplicates skipped, and the limit counts addresses.
					foreach (string emailAddress in Convert.ToString(notificationInfo["EMAILS_ADDR"]).Split(new string[] { ",", ";" }, StringSplitOptions.RemoveEmptyEntries))
					{
						if (recipientsTable.Count >= maxNotifiedUsers)
						{
							break;
						}
						
						string emailAddressNormalized = emailAddress.Trim();
						if (!recipientsTable.Contains(emailAddressNormalized))
						{
							recipientsTable.Add(emailAddressNormalized, emailAddressNormalized);
						}
					}
					break;

				#endregion email recipients
			}

			// dispose of the dataset
			if (users != null)
			{
				users.Dispose();
			}

			tm.TraceReturn(String.Format("{0} recipients found", recipientsTable.Count));
			return recipientsTable;
		}

		/// <summary>
		/// Given a user id, returns a collection of distinct ids of the users to whom delegate has been made to this user.
		/// </summary>
		/// <param name="delegatorUserId">The id of the user we are looking for.</param>
		/// <param name="processId">The id of the wanted process.</param>
		/// <param name="participantId">The id of the wanted participant.</param>
		/// <returns>A collection of user id.</returns>
		List<int> GetDelegateeUsers(int delegatorUserId, int processId, int participantId)
		{
			TraceMethod tm = GetTrace("GetDelegateeUsers", new List<KeyValuePair<string,object>> { 
				new KeyValuePair<string,object>("delegatorUserId", delegatorUserId),
				new KeyValuePair<string,object>("processId", processId),
				new KeyValuePair<string,object>("participantId", participantId)
			});
			tm.TraceEnter();

			// Active delegations are either global (no process and no participant) or match both
			// the process and the participant. Undated ones are always active; dated ones must
			// enclose the current UTC time.
			string strSql =
				"SELECT DISTINCT ID_USER_DELEGATE FROM WFDELEGATE WHERE ID_USER=@ID_USER " +
				"   AND ((ID_PROCESS IS NULL AND ID_PARTICIPANT IS NULL) " +
				"       OR (ID_PROCESS=@ID_PROCESS AND ID_PARTICIPANT=@ID_PARTICIPANT)) " +
				"   AND ((DATE_BEGIN IS NULL AND DATE_END IS NULL) " +
				"   OR (DATE_BEGIN<=@DATE_UTC_NOW AND DATE_END>=@DATE_UTC_NOW))";

			DataSet delegates = myDataAccess.ExecuteQuery(strSql,
				new Hashtable{
					{"@DATE_UTC_NOW", DateTime.UtcNow},
					{"@ID_USER", delegatorUserId},
					{"@ID_PROCESS", processId}, 
					{"@ID_PARTICIPANT", participantId}
				},
				"WFDELEGATE");

			List<int> delegateeUsers = new List<int>();
			foreach (DataRow delegateRow in delegates.Tables[0].Rows)
			{
				// DISTINCT in the query keeps each delegate id at most once in the returned list.
				delegateeUsers.Add(DataAccess.GetInt32FieldValue(delegateRow, "ID_USER_DELEGATE"));
			}

			tm.TraceReturnValue(delegateeUsers);
			return delegateeUsers;
		}

		/// <summary>
		/// Gets the delegation related information.
		/// </summary>
		/// <param name="delegationId">The delegation id.</param>
		/// <returns>
		/// A data row containing information regarding the delegation, including process 
		/// information is the delegation is a process-specific one.
		/// </returns>
		DataRow GetDelegation(int delegationId)
		{
			TraceMethod tm = GetTrace("GetDelegation", new List<KeyValuePair<string,object>> { 
				new KeyValuePair<string,object>("delegationId", delegationId)
			});
			tm.TraceEnter();

			string strSql;
			Hashtable parameters = new Hashtable { { "@ID_DELEGATE", delegationId } };
			// A missing delegation or a null ID_PROCESS both read as -1 and choose the query
			// without process and participant columns; a missing one then fails the row check
			// below.
			if (DataAccess.GetInt32FieldValue(myDataAccess.ExecuteScalar(
				"SELECT ID_PROCESS FROM WFDELEGATE WHERE ID_DELEGATE=@ID_DELEGATE", parameters, -1), -1) == -1)
			{
				strSql = "SELECT NULL AS P_NAME,NULL AS P_DESC,NULL AS PT_NAME,NULL AS PT_DESC," +
					         "D.DATE_BEGIN,D.DATE_END,D.ID_USER,USERS.LASTNAME,USERS.FIRSTNAME,D.ID_USER_DELEGATE,USER_DELEGATE.LASTNAME AS DELEGATE_LASTNAME,USER_DELEGATE.FIRSTNAME AS DELEGATE_FIRSTNAME " +					 
					         "FROM WFDELEGATE D, USERS, USERS USER_DELEGATE " +
					         "WHERE D.ID_DELEGATE = @ID_DELEGATE " +
						        "AND D.ID_USER = USERS.ID_USER " +
						        "AND D.ID_USER_DELEGATE = USER_DELEGATE.ID_USER";

			}
			else
			{
				// Inner joins mean a process-specific delegation whose process or participant row
				// is missing returns no row and is reported as not existing.
				strSql = "SELECT P.NAME AS P_NAME,P.DESCRIPTION AS P_DESC,PT.NAME AS PT_NAME,PT.DESCRIPTION AS PT_DESC," +
					         "D.DATE_BEGIN,D.DATE_END,D.ID_USER,USERS.LASTNAME,USERS.FIRSTNAME,D.ID_USER_DELEGATE,USER_DELEGATE.LASTNAME AS DELEGATE_LASTNAME,USER_DELEGATE.FIRSTNAME AS DELEGATE_FIRSTNAME " +
						  "FROM WFDELEGATE D, WFPROCESS P, WFPARTICIPANT PT, USERS, USERS USER_DELEGATE " +
						  "WHERE D.ID_DELEGATE = @ID_DELEGATE " +
							    "AND P.ID_PROCESS = D.ID_PROCESS " +
							    "AND PT.ID_PARTICIPANT = D.ID_PARTICIPANT " +
							    "AND D.ID_USER = USERS.ID_USER " +
							    "AND D.ID_USER_DELEGATE = USER_DELEGATE.ID_USER";
			}

			DataSet delegations = myDataAccess.ExecuteQuery(strSql, parameters, "DATA");
			// The dataset is disposed only on this path; on success the returned row still belongs
			// to it.
			if (delegations.Tables[0].Rows.Count == 0)
			{
				delegations.Dispose();

				InvalidOperationException e = new InvalidOperationException("The delegation does not exist.");
				tm.TraceThrow(e);
				throw e;
			}

			// Only the first row is used; the delegation id is expected to match at most one
			// delegation.
			DataRow delegation = delegations.Tables[0].Rows[0];
			tm.TraceReturnValue(delegation);
			return delegation;
		}

		#endregion internal methods
	}
}
