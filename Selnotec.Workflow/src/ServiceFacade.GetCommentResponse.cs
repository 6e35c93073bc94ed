    /*
     * Turns one comment data row into the anonymous response object, converting row IDs into
     * global IDs and copying two optional arguments from the payload.
     */
    namespace Selnotec.Workflow
    {
        public partial class ServiceFacade
        {
            #region GetCommentResponse
            private static object GetCommentResponse(System.Data.DataRowView row, dynamic payload)
            {
                // The comment's global ID combines the process instance and the comment number
                // from the row.
                var commentId = RelativeIdToGlobalId(WorkflowSchemaTypes.Comment, row["ID_PROCESS_INST"], row["NUM_COMMENT"]);
                var body = Selnotec.My.Data.DataAccess.GetStringFieldValue(row["MESSAGE"]);
                var date = ToIsoDate(row["DATE_POST"]);
                var author = ToGlobalId(WorkflowSchemaTypes.User, row["ID_USER_AUTHOR"]);
                // This uses the same process instance column as the comment ID, this time as a
                // request ID.
                var request = ToGlobalId(WorkflowSchemaTypes.Request, row["ID_PROCESS_INST"]);
                // Arguments absent from payload.args become null here and below.
                string onBehalfOf = HasProperty(payload.args, "onBehalfOf") ? (string)payload.args.onBehalfOf : null;
                string userId = HasProperty(payload.args, "userId") ? (string)payload.args.userId : null;
                
                return new 
                {
                    id = commentId,
                    body = body, 
                    date = date,
                    author = author,
                    request = request,
                    onBehalfOf = onBehalfOf,
                    userId = userId,
                };
            }
            #endregion
        }
    }
