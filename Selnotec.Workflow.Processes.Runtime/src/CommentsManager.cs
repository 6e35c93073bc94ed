using System;
using System.Collections;
using System.Data;
using System.Data.Common;
using Selnotec.My.Collections;
using Selnotec.My.Data;
using Selnotec.Security;
using Selnotec.Workflow.Engine;

namespace Selnotec.Workflow.Processes.Runtime
{
    /// <summary>
    /// The comments of a request (WFPROCESS_INST_COMMENT, numbered per request) and who may read
    /// or write them: the participants of the request's process whose comment permission is R or
    /// RW (RW to write, on an open request).
    /// </summary>
    public class CommentsManager : RuntimeListManager
    {
        #region Constants

        private const string CommentTable = "WFPROCESS_INST_COMMENT";

        private const string Member =
            " AND (M.ID_USER=@ID_USER OR M.ID_DIRECTORY=@ID_DIRECTORY OR EXISTS (SELECT UG.ID_GROUP FROM USERS_GROUPS UG WHERE UG.ID_USER=@ID_USER AND UG.ID_GROUP=M.ID_GROUP))";

        #endregion

        #region Constructors

        public CommentsManager(string providerName, string connectionString) : base(providerName, connectionString) { }

        public CommentsManager(DataAccess dataAccess) : base(dataAccess) { }

        public CommentsManager(KeyedList providerNames, KeyedList connectionStrings, bool useDistributedDatabaseSource) : base(providerNames, connectionStrings, useDistributedDatabaseSource) { }

        #endregion

        #region Comments

        /// <summary>
        /// One comment, in a table whose rows UpdateComment writes back; (-1, -1) gives the empty
        /// table to add a new comment to. With the author, the author's names are added
        /// (AUTHOR_FIRSTNAME, AUTHOR_LASTNAME) and the table is for reading only.
        /// </summary>
        public DataSet Comment(int processInstanceId, int commentNumber)
        {
            return dataAccess.ExecuteQuery("SELECT ID_PROCESS_INST, NUM_COMMENT, ID_USER_AUTHOR, DATE_POST, MESSAGE FROM WFPROCESS_INST_COMMENT WHERE ID_PROCESS_INST=@ID_PROCESS_INST AND NUM_COMMENT=@NUM_COMMENT",
                new Hashtable { { "@ID_PROCESS_INST", processInstanceId }, { "@NUM_COMMENT", commentNumber } }, CommentTable);
        }

        public DataSet Comment(int processInstanceId, int commentNumber, bool withAuthor)
        {
            if (!withAuthor)
                return Comment(processInstanceId, commentNumber);
            return dataAccess.ExecuteQuery(WithAuthor + " WHERE C.ID_PROCESS_INST=@ID_PROCESS_INST AND C.NUM_COMMENT=@NUM_COMMENT",
                new Hashtable { { "@ID_PROCESS_INST", processInstanceId }, { "@NUM_COMMENT", commentNumber } }, CommentTable);
        }

        private const string WithAuthor = "SELECT C.ID_PROCESS_INST, C.NUM_COMMENT, C.ID_USER_AUTHOR, C.DATE_POST, C.MESSAGE, U.USERNAME AS AUTHOR_USERNAME," +
            " U.FIRSTNAME AS AUTHOR_FIRSTNAME, U.LASTNAME AS AUTHOR_LASTNAME, U.EMAIL AS AUTHOR_EMAIL, U.COMPANY AS AUTHOR_COMPANY, U.DEPARTMENT AS AUTHOR_DEPARTMENT FROM WFPROCESS_INST_COMMENT C LEFT JOIN USERS U ON U.ID_USER=C.ID_USER_AUTHOR";

        /// <summary>
        /// The comments of the request with their authors, sorted on a column of the comment (by
        /// post date when none is given).
        /// </summary>
        public DataSet Comments(int processInstanceId, string sortBy, string sortOrder)
        {
            return dataAccess.ExecuteQuery(WithAuthor + " WHERE C.ID_PROCESS_INST=@ID_PROCESS_INST ORDER BY " + OrderBy(sortBy, sortOrder, "DATE_POST") + ", C.NUM_COMMENT",
                new Hashtable { { "@ID_PROCESS_INST", processInstanceId } }, CommentTable);
        }

        public int CommentsCount(int processInstanceId)
        {
            return Count("FROM WFPROCESS_INST_COMMENT WHERE ID_PROCESS_INST=@ID_PROCESS_INST", new Hashtable { { "@ID_PROCESS_INST", processInstanceId } });
        }

        /// <summary>
        /// A page of the request's comments (page number from 1 and its size); filters on the
        /// comment (C) may be null.
        /// </summary>
        public DataSet Comments(int processInstanceId, FilterCriteriaCollection filters, string sortBy, string sortOrder, int startRecordIndex, int requestedRecordsCount)
        {
            Hashtable parameters = new Hashtable { { "@ID_PROCESS_INST", processInstanceId } };
            return Records(WithAuthor + " WHERE C.ID_PROCESS_INST=@ID_PROCESS_INST" + Where(filters, parameters, "C", null) + " ORDER BY " + CommentOrder(sortBy, sortOrder),
                parameters, startRecordIndex, requestedRecordsCount);
        }

        public int CommentsCount(int processInstanceId, FilterCriteriaCollection filters)
        {
            Hashtable parameters = new Hashtable { { "@ID_PROCESS_INST", processInstanceId } };
            return Count("FROM WFPROCESS_INST_COMMENT C WHERE C.ID_PROCESS_INST=@ID_PROCESS_INST" + Where(filters, parameters, "C", null), parameters);
        }

        /// <summary>
        /// The comments of the request posted after the date; with excludeAuthor, those of others
        /// than the user.
        /// </summary>
        public int CommentsCount(int processInstanceId, DateTime postedSince, bool excludeAuthor, int userId)
        {
            return Count("FROM WFPROCESS_INST_COMMENT WHERE ID_PROCESS_INST=@ID_PROCESS_INST AND DATE_POST>@DATE_POST" + (excludeAuthor ? " AND (ID_USER_AUTHOR IS NULL OR ID_USER_AUTHOR<>@ID_USER)" : string.Empty),
                new Hashtable { { "@ID_PROCESS_INST", processInstanceId }, { "@DATE_POST", postedSince }, { "@ID_USER", userId } });
        }

        /// <summary>
        /// A page (startRecordIndex is the page number, from 1, of requestedRecordsCount rows) of the comments posted since the date on
        /// the requests whose comments the user reads, with each request's name and description.
        /// </summary>
        public DataSet Comments(UserIdentity user, Settings settings, DateTime postedSince, string sortBy, string sortOrder, int startRecordIndex, int requestedRecordsCount)
        {
            return Comments(user, user, false, settings, postedSince, sortBy, sortOrder, startRecordIndex, requestedRecordsCount);
        }

        public int CommentsCount(UserIdentity user, Settings settings, DateTime postedSince)
        {
            return CommentsCount(user, user, false, settings, postedSince);
        }

        /// <summary>
        /// The same for the viewer; in administrative mode, on every request.
        /// </summary>
        public DataSet Comments(UserIdentity viewer, UserIdentity user, bool isAdministrativeMode, Settings settings, DateTime cutOffDate, string filterBy, string order, int startRecordIndex, int requestedRecordsCount)
        {
            Hashtable parameters = new Hashtable();
            return Records(WithAuthor.Replace(" FROM WFPROCESS_INST_COMMENT C", ", PI.NAME AS PROCESS_INST_NAME, PI.DESCRIPTION AS PROCESS_INST_DESCRIPTION, PI.ID_PROCESS FROM WFPROCESS_INST_COMMENT C") +
                ReadableFrom(viewer, isAdministrativeMode, cutOffDate, parameters) + " ORDER BY " + CommentOrder(filterBy, order), parameters, startRecordIndex, requestedRecordsCount);
        }

        public int CommentsCount(UserIdentity viewer, UserIdentity user, bool isAdministrativeMode, Settings settings, DateTime cutOffDate)
        {
            Hashtable parameters = new Hashtable();
            return Count("FROM WFPROCESS_INST_COMMENT C" + ReadableFrom(viewer, isAdministrativeMode, cutOffDate, parameters), parameters);
        }

        private static string ReadableFrom(UserIdentity viewer, bool isAdministrativeMode, DateTime postedSince, Hashtable parameters)
        {
            parameters["@DATE_POST"] = postedSince;
            parameters["@ID_USER"] = viewer.UserId;
            parameters["@ID_DIRECTORY"] = viewer.DirectoryId;
            return " INNER JOIN WFPROCESS_INST PI ON PI.ID_PROCESS_INST=C.ID_PROCESS_INST WHERE C.DATE_POST>=@DATE_POST" + (isAdministrativeMode ? string.Empty :
                " AND EXISTS (SELECT PP.ID_PROCESS FROM WFPARTICIPANT_MAPTO M, WFPROCESS_PARTICIPANT PP WHERE M.ID_PARTICIPANT=PP.ID_PARTICIPANT AND PP.ID_PROCESS=PI.ID_PROCESS" +
                " AND PP.COMMENTS_PERMISSIONS IN ('R','RW')" + Member + ")");
        }

        /// <summary>
        /// Sort columns of the comment or its author, several separated by commas.
        /// </summary>
        private static string CommentOrder(string sortBy, string sortOrder)
        {
            string result = string.Empty;
            foreach (string column in (sortBy ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                result += OrderBy(column.Trim(), sortOrder, "DATE_POST") + ", ";
            return (result.Length == 0 ? OrderBy(null, sortOrder, "DATE_POST") + ", " : result) + "C.ID_PROCESS_INST, C.NUM_COMMENT";
        }

        private DataSet Records(string sql, Hashtable parameters, int pageNumber, int pageSize)
        {
            return dataAccess.ExecuteQuery(sql, parameters, CommentTable, pageNumber, pageSize);
        }

        /// <summary>
        /// The next comment number of the request.
        /// </summary>
        public int CommentNewIdentifier(int processInstanceId)
        {
            return DataAccess.GetInt32FieldValue(dataAccess.ExecuteScalar("SELECT MAX(NUM_COMMENT) FROM WFPROCESS_INST_COMMENT WHERE ID_PROCESS_INST=@ID_PROCESS_INST",
                new Hashtable { { "@ID_PROCESS_INST", processInstanceId } }), 0) + 1;
        }

        /// <summary>
        /// Writes the added, changed and deleted rows of the table that Comment returned.
        /// </summary>
        public void UpdateComment(DataSet comment)
        {
            DbDataAdapter adapter = dataAccess.CreateAdapter("SELECT ID_PROCESS_INST, NUM_COMMENT, ID_USER_AUTHOR, DATE_POST, MESSAGE FROM WFPROCESS_INST_COMMENT", true);
            dataAccess.ExecuteUpdates(adapter, comment, CommentTable);
        }

        public void DeleteComment(int processInstanceId, int commentNumber)
        {
            dataAccess.ExecuteNonQuery("DELETE FROM WFPROCESS_INST_COMMENT WHERE ID_PROCESS_INST=@ID_PROCESS_INST AND NUM_COMMENT=@NUM_COMMENT",
                new Hashtable { { "@ID_PROCESS_INST", processInstanceId }, { "@NUM_COMMENT", commentNumber } });
        }

        #endregion

        #region Request

        public int GetProcessId(int processInstanceId)
        {
            return DataAccess.GetInt32FieldValue(dataAccess.ExecuteScalar("SELECT ID_PROCESS FROM WFPROCESS_INST WHERE ID_PROCESS_INST=@ID_PROCESS_INST", new Hashtable { { "@ID_PROCESS_INST", processInstanceId } }), -1);
        }

        /// <summary>
        /// The request with its process (table WFPROCESS_INST).
        /// </summary>
        public DataSet GetProcessInstInfo(int processInstanceId)
        {
            return dataAccess.ExecuteQuery("SELECT PI.ID_PROCESS_INST, PI.ID_PROCESS, PI.NAME, PI.DESCRIPTION, PI.ID_STATE, PI.ID_USER_REQUESTER, PI.DATE_OPEN, PI.DATE_CLOSE, P.NAME AS PROCESS_NAME," +
                " P.DESCRIPTION AS PDESCRIPTION, P.VERSION FROM WFPROCESS_INST PI, WFPROCESS P WHERE PI.ID_PROCESS=P.ID_PROCESS AND PI.ID_PROCESS_INST=@ID_PROCESS_INST",
                new Hashtable { { "@ID_PROCESS_INST", processInstanceId } }, "WFPROCESS_INST");
        }

        #endregion

        #region Rights

        /// <summary>
        /// True when the user reads comments in some process.
        /// </summary>
        public bool CanReadComment(int userId, int directoryId)
        {
            return Count("FROM WFPARTICIPANT_MAPTO M, WFPROCESS_PARTICIPANT PP WHERE M.ID_PARTICIPANT=PP.ID_PARTICIPANT AND PP.COMMENTS_PERMISSIONS IN ('R','RW')" + Member,
                new Hashtable { { "@ID_USER", userId }, { "@ID_DIRECTORY", directoryId } }) > 0;
        }

        public bool CanReadComment(int processInstanceId, int userId, int directoryId)
        {
            return HasPermission(processInstanceId, userId, directoryId, " AND PP.COMMENTS_PERMISSIONS IN ('R','RW')");
        }

        /// <summary>
        /// True when the user writes comments in the request's process and the request is open.
        /// </summary>
        public bool CanWriteComment(int processInstanceId, int userId, int directoryId)
        {
            return HasPermission(processInstanceId, userId, directoryId, " AND PP.COMMENTS_PERMISSIONS='RW' AND PI.ID_STATE='open'");
        }

        private bool HasPermission(int processInstanceId, int userId, int directoryId, string condition)
        {
            return Count("FROM WFPARTICIPANT_MAPTO M, WFPROCESS_PARTICIPANT PP, WFPROCESS_INST PI WHERE M.ID_PARTICIPANT=PP.ID_PARTICIPANT AND PP.ID_PROCESS=PI.ID_PROCESS" +
                " AND PI.ID_PROCESS_INST=@ID_PROCESS_INST" + condition + Member,
                new Hashtable { { "@ID_PROCESS_INST", processInstanceId }, { "@ID_USER", userId }, { "@ID_DIRECTORY", directoryId } }) > 0;
        }

        #endregion
    }
}
