/*
 * Reads workflow process definitions, their versions, declared data fields and activity settings
 * from the workflow database, and checks incoming context data against the fields a process
 * declares. Each query method builds a SQL string with named @ parameters held in a Hashtable and
 * runs it through the shared DataAccess object. Results come back as a DataSet, a single DataRow,
 * a list of ids or a flag. Every query method opens a TraceMethod from GetTrace, calls TraceEnter,
 * and records its return value or thrown exception before leaving. Lookups that need exactly one
 * process throw InvalidOperationException when nothing matches. GetProcessIdList and
 * GetLatestProcessVersion build on GetProcessVersions, and ValidateProcessDataToUpdate builds on
 * GetProcessDataset.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using Selnotec.My.Data;
using Selnotec.My.Diagnostics;
using Selnotec.Workflow.Security;

namespace Selnotec.Workflow.Engine
{
    /// <summary>
    /// Apart from the data access object and its trace identity, an instance keeps no state, so
    /// each method issues its query again on every call.
    /// </summary>
    public class ProcessesManager
    {
        /// <summary>
        /// Set once in the constructor, either injected by the caller or built from the settings;
        /// every query in the class goes through it.
        /// </summary>
        private readonly DataAccess dataAccess;
        /// <summary>
        /// A new GUID in "N" format (32 hex digits, no hyphens), passed into every trace so entries
        /// from different instances can be told apart.
        /// </summary>
        private readonly string classInstanceId;
        /// <summary>
        /// Local creation time of this instance, passed to every trace together with the instance
        /// id.
        /// </summary>
        private readonly DateTime classInstanceCreatedAt;
        /// <summary>
        /// Checks the user's access before any query runs and returns null when access is denied
        /// rather than throwing, so callers must tell a null result apart from an empty DataSet.
        /// </summary>
        public DataSet GetActivityQuickApprovalParameters(int processId, int activityId, WorkflowUserIdentity user)
        {
            TraceMethod tracer = this.GetTrace("GetActivityQuickApprovalParameters", new List<KeyValuePair<string, object>>
            {
                new KeyValuePair<string, object>("processId", processId),
                new KeyValuePair<string, object>("activityId", activityId),
                new KeyValuePair<string, object>("user", user)
            });
            tracer.TraceEnter();
            if (!user.HasActivityQuickApprovalParametersAccess(processId, activityId))
            {
                tracer.TraceReturnValue(null);
                return null;
            }
            // Delegates to the overload without a user, which performs no access check of its own.
            DataSet dataSet = this.GetActivityQuickApprovalParameters(processId, activityId);
            tracer.TraceReturnValue(dataSet);
            return dataSet;
        }

        /// <summary>
        /// Performs no permission check; the user overload calls this only after the user has
        /// passed HasActivityQuickApprovalParametersAccess.
        /// </summary>
        public DataSet GetActivityQuickApprovalParameters(int processId, int activityId)
        {
            TraceMethod tracer = this.GetTrace("GetActivityQuickApprovalParameters", new List<KeyValuePair<string, object>>
            {
                new KeyValuePair<string, object>("processId", processId),
                new KeyValuePair<string, object>("activityId", activityId)
            });
            tracer.TraceEnter();
            // The LEFT JOIN keeps parameters that have no related data row, with ID_DATATYPE null.
            // The bracket patterns match a single digit 1 to 9 on databases whose LIKE supports
            // character classes, so Q1_RESULT_3 matches but Q1_RESULT_10 does not. The two
            // subqueries also pull in the field whose name is stored in a setting: if the
            // Q1_RETURN_FIELDNAME row has VALUE_TEXT 'DECISION', the row with PARAM 'DECISION' is
            // returned too. When a setting row is absent, its subquery yields no value and that
            // branch adds nothing.
            string query = "SELECT AP.PARAM, AP.DIRECTION, AP.MAPTO,  AP.VALUE_TEXT, AP.ID_RELDATA, R1.ID_DATATYPE " + "FROM WFACTIVITY_PARAM AP " + " LEFT JOIN WFRELDATA R1 on (AP.ID_RELDATA=R1.ID_RELDATA) " + " WHERE AP.ID_PROCESS=@ID_PROCESS " + "   AND AP.ID_ACTIVITY=@ID_ACTIVITY " + "   AND (AP.PARAM LIKE 'Q1_KEYWORDS_[1-9]' " + "           OR AP.PARAM LIKE 'Q1_RESULT_[1-9]' " + "           OR AP.PARAM='Q1_RETURN_FIELDNAME' " + "           OR AP.PARAM='COMMENT_FIELDNAME' " + "           OR AP.PARAM=(SELECT AP1.VALUE_TEXT " + "                         FROM WFACTIVITY_PARAM AP1 " + "                        WHERE AP1.PARAM='Q1_RETURN_FIELDNAME' " + "                        AND AP1.ID_PROCESS=@ID_PROCESS " + "                        AND AP1.ID_ACTIVITY=@ID_ACTIVITY ) " + "           OR AP.PARAM=(SELECT AP2.VALUE_TEXT " + "                         FROM WFACTIVITY_PARAM AP2 " + "                        WHERE AP2.PARAM='COMMENT_FIELDNAME' " + "                        AND AP2.ID_PROCESS=@ID_PROCESS " + "                        AND AP2.ID_ACTIVITY=@ID_ACTIVITY ) " + "       )";
            // The same two named values serve the outer query and both subqueries.
            Hashtable parameters = new Hashtable
            {
                {
                    "@ID_PROCESS",
                    processId
                },
                {
                    "@ID_ACTIVITY",
                    activityId
                }
            };
            DataSet dataSet = this.dataAccess.ExecuteQuery(query, parameters, "WFACTIVITY_PARAM");
            tracer.TraceReturnValue(dataSet);
            return dataSet;
        }

        /// <summary>
        /// Returns each parameter's name, direction and data type for one activity. The plain join
        /// on WFRELDATA drops parameters without a related data row, unlike the LEFT JOIN in the
        /// quick approval query.
        /// </summary>
        public DataSet GetActivityParameters(int processId, int activityId, ActivityParameterDirection[] directions)
        {
            TraceMethod tracer = this.GetTrace("GetActivityParameters", new List<KeyValuePair<string, object>>
            {
                new KeyValuePair<string, object>("processId", processId),
                new KeyValuePair<string, object>("activityId", activityId),
                new KeyValuePair<string, object>("directions", directions)
            });
            tracer.TraceEnter();
            string query = "SELECT AP.PARAM as NAME, AP.DIRECTION, REL.ID_DATATYPE " + "FROM WFACTIVITY_PARAM AP, WFRELDATA REL " + "where REL.ID_RELDATA = AP.ID_RELDATA " + "AND AP.ID_PROCESS = @ID_PROCESS " + "AND AP.ID_ACTIVITY = @ID_ACTIVITY";
            FilterCriteriaCollection filters = new FilterCriteriaCollection();
            // A null or empty directions array adds no filter, so parameters of every direction
            // are returned.
            if (directions != null && directions.Length > 0)
            {
                // Each direction becomes its enum ToString() name wrapped in single quotes, and
                // the names are comma-joined into one value for an IN comparison on DIRECTION.
                filters.Add(new FilterCriteria("DIRECTION", string.Join(",", Array.ConvertAll(directions, (Converter<ActivityParameterDirection, string>)(direction => "'" + direction.ToString() + "'"))), ComparisonOperators.In));
            }
            Hashtable parameters = new Hashtable();
            // The filter builder writes into the same Hashtable before the two fixed ids are
            // added; Hashtable.Add throws ArgumentException on a duplicate key, so filter criteria
            // must not produce @ID_PROCESS or @ID_ACTIVITY entries.
            query += this.dataAccess.BuildFilterCriterias(parameters, filters, "AND");
            parameters.Add("@ID_PROCESS", processId);
            parameters.Add("@ID_ACTIVITY", activityId);
            DataSet dataSet = this.dataAccess.ExecuteQuery(query, parameters, "WFACTIVITY_PARAM");
            tracer.TraceReturnValue(dataSet);
            return dataSet;
        }

        /// <summary>
        /// Resolves which process definition a sub-process activity runs, and returns its row with
        /// the same columns as GetProcess.
        /// </summary>
        internal DataRow GetSubProcessActivityProcess(int processId, int activityId)
        {
            TraceMethod tracer = this.GetTrace("GetSubProcessActivityProcess", new List<KeyValuePair<string, object>>
            {
                new KeyValuePair<string, object>("processId", processId),
                new KeyValuePair<string, object>("activityId", activityId)
            });
            tracer.TraceEnter();
            // First reads only the activity's SUBPROCESS_VERSION to decide between a pinned
            // version and the fallback search.
            string query = "SELECT A.SUBPROCESS_VERSION " + "FROM WFACTIVITY A " + "WHERE A.ID_PROCESS=@ID_PROCESS " + "AND A.ID_ACTIVITY=@ID_ACTIVITY";
            Hashtable parameters = new Hashtable
            {
                {
                    "@ID_PROCESS",
                    processId
                },
                {
                    "@ID_ACTIVITY",
                    activityId
                }
            };
            DataSet dataSet;
            // Same column list as GetProcess, so every returned row has the same shape whichever
            // query produced it.
            string selectClause = "SELECT P.ID_PROCESS, P.NAME, P.DESCRIPTION, P.LIMIT, P.ID_DURATION_UNIT, P.DURATION_WORKHOUR, P.ID_PROCESS_STATUS, P.SUBFLOW, P.ACCESSLEVEL, P.NOTIFY_COMPLETE, P.ARCHIVE_ACTIVITY_RESULT ";
            // -1 is passed as the fallback to both the scalar call and the conversion, so any
            // result equal to -1 takes the fallback branch.
            if (DataAccess.GetInt32FieldValue(this.dataAccess.ExecuteScalar(query, parameters, -1), -1) != -1)
            {
                // Sub-process associated with a particular version
                query = selectClause + " FROM WFPROCESS P, WFACTIVITY A WHERE A.SUBPROCESS=P.NAME" + " AND A.SUBPROCESS_VERSION=P.VERSION " + "  AND A.ID_PROCESS=@ID_PROCESS " + "AND A.ID_ACTIVITY=@ID_ACTIVITY";
                // Matches the sub-process by both name and pinned version; when no such process
                // exists, the empty-result check further down throws.
                dataSet = this.dataAccess.ExecuteQuery(query, parameters, "PROCESS");
            }
            else
            {
                // Sub-process associated with the latest production version,
                // otherwise the latest test version
                query = selectClause + " FROM WFPROCESS P, WFACTIVITY A WHERE A.SUBPROCESS=P.NAME" + " " + "  AND P.ID_PROCESS=@ID_PROCESS" + " " + "  AND A.ID_PROCESS=@ID_PROCESS" + " " + "  AND A.ID_ACTIVITY=@ID_ACTIVITY";
                // The query just built also requires P.ID_PROCESS to equal the calling process id,
                // so it matches only when the calling process's own name is the activity's
                // SUBPROCESS.
                dataSet = this.dataAccess.ExecuteQuery(query, parameters, "PROCESS");
                // A match here returns at once and never reaches the empty-result check below.
                if (dataSet.Tables[0].Rows.Count > 0)
                {
                    DataRow dataRow = dataSet.Tables[0].Rows[0];
                    tracer.TraceReturnValue(dataRow);
                    return dataRow;
                }
                // Ranks every process with the sub-process name by status (ACTIVE, then TEST,
                // ARCHIVE, DEV), then by highest ID_PROCESS first. For example, ids 10 ACTIVE, 12
                // TEST and 14 ACTIVE rank as 14, 10, 12, so 14 is chosen. Any other status gives a
                // NULL sort key, whose position depends on the database.
                query = selectClause + "FROM WFPROCESS P, WFACTIVITY A " + "WHERE A.SUBPROCESS=P.NAME" + " " + "  AND A.ID_PROCESS=@ID_PROCESS" + " " + "  AND A.ID_ACTIVITY=@ID_ACTIVITY " + "ORDER BY" + "   CASE" + "     WHEN P.ID_PROCESS_STATUS='ACTIVE' THEN 1" + "     WHEN P.ID_PROCESS_STATUS='TEST' THEN 2" + "     WHEN P.ID_PROCESS_STATUS='ARCHIVE' THEN 3" + "     WHEN P.ID_PROCESS_STATUS='DEV' THEN 4" + "   END ASC," + "   P.ID_PROCESS DESC";
                dataSet = this.dataAccess.ExecuteQuery(query, parameters, "PROCESS");
            }
            // Reached from either the pinned-version query or the ranked search; the DataSet is
            // disposed before the exception is traced and thrown.
            if (dataSet.Tables[0].Rows.Count == 0)
            {
                dataSet.Dispose();
                InvalidOperationException invalidOperationException = new InvalidOperationException("The sub-process does not exist.");
                tracer.TraceThrow(invalidOperationException);
                throw invalidOperationException;
            }
            // Only the first row is used: the single pinned match or the top-ranked candidate.
            DataRow subProcess = dataSet.Tables[0].Rows[0];
            tracer.TraceReturnValue(subProcess);
            return subProcess;
        }

        /// <summary>
        /// An activity begins a block when at least one ROUTE activity in the same process names it
        /// in ID_ACTIVITY_BLOCK. The check looks for references to the activity, not at the
        /// activity's own row.
        /// </summary>
        internal bool IsActivityBeginBlock(int processId, int activityId)
        {
            TraceMethod tracer = this.GetTrace("IsActivityBeginBlock", new List<KeyValuePair<string, object>>
            {
                new KeyValuePair<string, object>("processId", processId),
                new KeyValuePair<string, object>("activityId", activityId)
            });
            tracer.TraceEnter();
            string query = "SELECT COUNT(*) FROM WFACTIVITY WHERE ID_PROCESS=@ID_PROCESS AND ID_ACTIVITY_BLOCK=@ID_ACTIVITY_BLOCK AND ID_ACTIVITY_TYPE='ROUTE'";
            Hashtable parameters = new Hashtable
            {
                {
                    "@ID_PROCESS",
                    processId
                },
                {
                    "@ID_ACTIVITY_BLOCK",
                    activityId
                }
            };
            // 0 is the fallback for both calls, so a missing count reads as "not a begin block".
            bool isBeginBlock = DataAccess.GetInt32FieldValue(this.dataAccess.ExecuteScalar(query, parameters, 0), 0) > 0;
            tracer.TraceReturnValue(isBeginBlock);
            return isBeginBlock;
        }

        /// <summary>
        /// The reverse of IsActivityBeginBlock: true only when this activity itself is a ROUTE
        /// whose ID_ACTIVITY_BLOCK is set, meaning it closes the block it points back to.
        /// </summary>
        internal bool IsActivityRouteEndBlock(int processId, int activityId)
        {
            TraceMethod tracer = this.GetTrace("IsActivityRouteEndBlock", new List<KeyValuePair<string, object>>
            {
                new KeyValuePair<string, object>("processId", processId),
                new KeyValuePair<string, object>("activityId", activityId)
            });
            tracer.TraceEnter();
            // Filtering on the activity's own id means the count is 0 or 1 for a unique activity
            // key.
            string query = "SELECT COUNT(*) FROM WFACTIVITY WHERE ID_PROCESS=@ID_PROCESS AND ID_ACTIVITY=@ID_ACTIVITY AND ID_ACTIVITY_TYPE='ROUTE' AND ID_ACTIVITY_BLOCK IS NOT NULL";
            Hashtable parameters = new Hashtable
            {
                {
                    "@ID_PROCESS",
                    processId
                },
                {
                    "@ID_ACTIVITY",
                    activityId
                }
            };
            bool isEndBlock = DataAccess.GetInt32FieldValue(this.dataAccess.ExecuteScalar(query, parameters, 0), 0) > 0;
            tracer.TraceReturnValue(isEndBlock);
            return isEndBlock;
        }

        /// <summary>
        /// Works on runtime instance tables rather than definitions, and returns the parent block
        /// instance id of one activity instance.
        /// </summary>
        internal int? GetParentBlockId(int processInstanceId, int activityInstanceId)
        {
            TraceMethod tracer = this.GetTrace("GetParentBlockId", new List<KeyValuePair<string, object>>
            {
                new KeyValuePair<string, object>("processInstanceId", processInstanceId),
                new KeyValuePair<string, object>("activityInstanceId", activityInstanceId)
            });
            tracer.TraceEnter();
            // ID_ACTIVITY_INST_PBLOCK holds the parent block instance for this activity instance.
            string query = "SELECT ID_ACTIVITY_INST_PBLOCK FROM WFACTIVITY_INST WHERE ID_PROCESS_INST=@ID_PROCESS_INST AND ID_ACTIVITY_INST=@ID_ACTIVITY_INST";
            Hashtable parameters = new Hashtable
            {
                {
                    "@ID_PROCESS_INST",
                    processInstanceId
                },
                {
                    "@ID_ACTIVITY_INST",
                    activityInstanceId
                }
            };
            DataSet dataSet = this.dataAccess.ExecuteQuery(query, parameters, "WFACTIVITY_INST");
            // A missing instance row returns null instead of throwing, so callers cannot tell "no
            // such instance" apart from a null column value.
            if (dataSet.Tables[0].Rows.Count == 0)
            {
                tracer.TraceReturnValue(null);
                return new int?();
            }
            // The column is read as a nullable int, so the value of the first row is passed
            // through as is.
            int? parentBlockId = DataAccess.GetNullableInt32FieldValue(dataSet.Tables[0].Rows[0], "ID_ACTIVITY_INST_PBLOCK");
            tracer.TraceReturnValue(parentBlockId);
            return parentBlockId;
        }

        /// <summary>
        /// Static and shared by every instance; TraceSource picks up its listeners and switch level
        /// from configuration under this name.
        /// </summary>
        private readonly static TraceSource MyTraceSource = new TraceSource("Selnotec.Workflow.Engine.ProcessesManager");

        /// <summary>
        /// The dataAccess argument is optional; when it is supplied, the settings' connection
        /// values are not used to open a connection.
        /// </summary>
        public ProcessesManager(Settings settings, DataAccess dataAccess = null)
        {
            // The instance id and timestamp must be set before GetTrace runs, because every trace,
            // including the constructor's own, reads them.
            Guid guid = Guid.NewGuid();
            this.classInstanceId = guid.ToString("N");
            this.classInstanceCreatedAt = DateTime.Now;
            TraceMethod tracer = this.GetTrace("ProcessesManager", new List<KeyValuePair<string, object>>
            {
                new KeyValuePair<string, object>("settings", settings),
                new KeyValuePair<string, object>("dataAccess", dataAccess)
            });
            tracer.TraceEnter();
            // Settings are required even when a dataAccess instance is supplied, so a null
            // settings argument always throws here.
            if (settings == null)
            {
                ArgumentNullException argumentNullException = new ArgumentNullException("settings");
                tracer.TraceThrow(argumentNullException);
                throw argumentNullException;
            }
            else
            {
                // Builds a new DataAccess from the provider name and connection string only when
                // none was injected.
                this.dataAccess = dataAccess ?? new DataAccess(settings.DatabaseProviderName, settings.DatabaseConnectionString);
                tracer.TraceReturn();
            }
        }

        /// <summary>
        /// Creates a fresh tracer per call, tagged with this instance's id and creation time;
        /// parameters may be null for methods with nothing to log.
        /// </summary>
        private TraceMethod GetTrace(string methodName, List<KeyValuePair<string, object>> parameters = null)
        {
            return new TraceMethod(MyTraceSource, methodName, parameters, this.classInstanceId, this.classInstanceCreatedAt);
        }

        /// <summary>
        /// Looks up one process by its primary key; the row's DataSet is left open for the caller,
        /// who receives only the row.
        /// </summary>
        public DataRow GetProcess(int processId)
        {
            TraceMethod tracer = this.GetTrace("GetProcess", new List<KeyValuePair<string, object>>
            {
                new KeyValuePair<string, object>("processId", processId)
            });
            tracer.TraceEnter();
            string query = "SELECT ID_PROCESS, NAME, DESCRIPTION, LIMIT, ID_DURATION_UNIT, DURATION_WORKHOUR, ID_PROCESS_STATUS, SUBFLOW, ACCESSLEVEL, NOTIFY_COMPLETE, ARCHIVE_ACTIVITY_RESULT FROM WFPROCESS WHERE ID_PROCESS=@ID_PROCESS";
            Hashtable parameters = new Hashtable
            {
                {
                    "@ID_PROCESS",
                    processId
                }
            };
            DataSet dataSet = this.dataAccess.ExecuteQuery(query, parameters, "WFPROCESS");
            // Disposes the empty DataSet before throwing, so a missing id surfaces as
            // InvalidOperationException rather than a null row.
            if (dataSet.Tables[0].Rows.Count == 0)
            {
                dataSet.Dispose();
                InvalidOperationException invalidOperationException = new InvalidOperationException("The process does not exist.");
                tracer.TraceThrow(invalidOperationException);
                throw invalidOperationException;
            }
            DataRow dataRow = dataSet.Tables[0].Rows[0];
            tracer.TraceReturnValue(dataRow);
            return dataRow;
        }

        /// <summary>
        /// Looks up the exact version of a named process and returns the same columns as the id
        /// overload.
        /// </summary>
        public DataRow GetProcess(string name, int version)
        {
            TraceMethod tracer = this.GetTrace("GetProcess", new List<KeyValuePair<string, object>>
            {
                new KeyValuePair<string, object>("name", name),
                new KeyValuePair<string, object>("version", version)
            });
            tracer.TraceEnter();
            if (name == null)
            {
                ArgumentNullException argumentNullException = new ArgumentNullException("name");
                tracer.TraceThrow(argumentNullException);
                throw argumentNullException;
            }
            else
            {
                string query = "SELECT ID_PROCESS, NAME, DESCRIPTION, LIMIT, ID_DURATION_UNIT, DURATION_WORKHOUR, ID_PROCESS_STATUS, SUBFLOW, ACCESSLEVEL, NOTIFY_COMPLETE, ARCHIVE_ACTIVITY_RESULT FROM WFPROCESS WHERE NAME=@NAME AND VERSION=@VERSION ";
                Hashtable parameters = new Hashtable
                {
                    {
                        "@NAME",
                        name
                    },
                    {
                        "@VERSION",
                        version
                    }
                };
                DataSet dataSet = this.dataAccess.ExecuteQuery(query, parameters, "WFPROCESS");
                // Reads the table by the name given to ExecuteQuery instead of by index; a missing
                // match throws after disposing the DataSet.
                if (dataSet.Tables["WFPROCESS"].Rows.Count == 0)
                {
                    dataSet.Dispose();
                    InvalidOperationException invalidOperationException = new InvalidOperationException("The process does not exist.");
                    tracer.TraceThrow(invalidOperationException);
                    throw invalidOperationException;
                }
                else
                {
                    DataRow dataRow = dataSet.Tables["WFPROCESS"].Rows[0];
                    tracer.TraceReturnValue(dataRow);
                    return dataRow;
                }
            }
        }

        /// <summary>
        /// Only the name is passed to the trace; the version is not recorded in the trace
        /// parameters.
        /// </summary>
        public int GetProcessId(string name, int version)
        {
            TraceMethod tracer = this.GetTrace("GetProcessId", new List<KeyValuePair<string, object>>
            {
                new KeyValuePair<string, object>("name", name)
            });
            tracer.TraceEnter();
            string query = "SELECT ID_PROCESS FROM WFPROCESS WHERE NAME = @NAME and VERSION = @VERSION";
            Hashtable parameters = new Hashtable
            {
                {
                    "@NAME",
                    name
                },
                {
                    "@VERSION",
                    version
                }
            };
            // -1 is passed as the fallback to both the scalar call and the conversion.
            int processId = DataAccess.GetInt32FieldValue(this.dataAccess.ExecuteScalar(query, parameters, -1), -1);
            tracer.TraceReturnValue(processId);
            return processId;
        }

        /// <summary>
        /// Collects process ids for a name, either one exact version or every version.
        /// </summary>
        public List<int> GetProcessIdList(string name, int? version = null)
        {
            TraceMethod tracer = this.GetTrace("GetProcessIdList", new List<KeyValuePair<string, object>>
            {
                new KeyValuePair<string, object>("name", name),
                new KeyValuePair<string, object>("version", version)
            });
            tracer.TraceEnter();
            List<int> intList = new List<int>();
            // A null or empty name raises ArgumentException rather than ArgumentNullException.
            if (string.IsNullOrEmpty(name))
            {
                ArgumentException argumentException = new ArgumentException("The process name cannot be null or empty");
                tracer.TraceThrow(argumentException);
                throw argumentException;
            }
            else
            {
                // Only a positive version selects one exact version; null, 0 or a negative number
                // all mean "every version". For example, version 3 returns one id, while version 0
                // returns the ids of all versions.
                if (version.HasValue && version.Value > 0)
                {
                    // GetProcess throws InvalidOperationException when this version does not
                    // exist, so an unknown version never yields an empty list.
                    intList.Add(DataAccess.GetInt32FieldValue(this.GetProcess(name, version.Value), "ID_PROCESS", -1));
                }
                else
                {
                    // A null isTest lists versions of every status, newest VERSION first, so the
                    // list order follows the version number descending; an unknown name gives an
                    // empty list.
                    foreach (DataRow row in this.GetProcessVersions(name, new bool?()).Tables["WFPROCESS"].Rows)
                        intList.Add(DataAccess.GetInt32FieldValue(row, "ID_PROCESS", -1));
                }
                tracer.TraceReturnValue(intList);
                return intList;
            }
        }

        /// <summary>
        /// Lists the processes a participant may start, that is those where the participant is
        /// linked with the REQUESTER role.
        /// </summary>
        public List<int> GetProcessIdListByRequesterParticipant(int participantId)
        {
            TraceMethod tracer = this.GetTrace("GetProcessIdListByRequesterParticipant", new List<KeyValuePair<string, object>>
            {
                new KeyValuePair<string, object>("participantId", participantId)
            });
            tracer.TraceEnter();
            List<int> intList = new List<int>();
            // DISTINCT keeps a process from appearing twice when the participant holds several
            // REQUESTER rows for it; no rows give an empty list.
            string query = "SELECT DISTINCT ID_PROCESS FROM WFPROCESS_PARTICIPANT WHERE ID_PARTICIPANT=@ID_PARTICIPANT AND ID_PARTICIPANT_ROLE='REQUESTER'";
            Hashtable parameters = new Hashtable();
            parameters.Add("@ID_PARTICIPANT", participantId);
            foreach (DataRow row in this.dataAccess.ExecuteQuery(query, parameters, "WFPROCESS_PARTICIPANT").Tables["WFPROCESS_PARTICIPANT"].Rows)
                intList.Add(DataAccess.GetInt32FieldValue(row, "ID_PROCESS", -1));
            tracer.TraceReturnValue(intList);
            return intList;
        }

        /// <summary>
        /// Returns the name and data type of each data field a caller may supply when starting the
        /// process.
        /// </summary>
        public DataSet GetProcessInputParameters(int processId)
        {
            TraceMethod tracer = this.GetTrace("GetProcessInputParameters", new List<KeyValuePair<string, object>>
            {
                new KeyValuePair<string, object>("processId", processId)
            });
            tracer.TraceEnter();
            // DIRECTION<>'OUT' keeps every direction except OUT; rows whose DIRECTION is NULL are
            // also left out, because a comparison with NULL is not true in SQL.
            string query = "SELECT R.NAME, R.ID_DATATYPE FROM WFRELDATA R,WFPROCESS_RELDATA PR WHERE PR.ID_PROCESS=@PROCESS_ID AND PR.ID_RELDATA=R.ID_RELDATA AND PR.DIRECTION<>'OUT'";
            Hashtable parameters = new Hashtable
            {
                {
                    "@PROCESS_ID",
                    processId
                }
            };
            DataSet dataSet = this.dataAccess.ExecuteQuery(query, parameters, "WFRELDATA");
            tracer.TraceReturnValue(dataSet);
            return dataSet;
        }

        /// <summary>
        /// Unlike GetProcessInputParameters, this returns fields of every direction together with
        /// the DIRECTION column; ValidateProcessDataToUpdate checks context data against it.
        /// </summary>
        public DataSet GetProcessDataset(int processId)
        {
            TraceMethod tracer = this.GetTrace("GetProcessDataset", new List<KeyValuePair<string, object>>
            {
                new KeyValuePair<string, object>("processId", processId)
            });
            tracer.TraceEnter();
            string query = "SELECT R.NAME, R.ID_DATATYPE, PR.DIRECTION FROM WFRELDATA R,WFPROCESS_RELDATA PR WHERE PR.ID_PROCESS=@PROCESS_ID AND PR.ID_RELDATA=R.ID_RELDATA";
            Hashtable parameters = new Hashtable
            {
                {
                    "@PROCESS_ID",
                    processId
                }
            };
            DataSet dataSet = this.dataAccess.ExecuteQuery(query, parameters, "WFRELDATA");
            tracer.TraceReturnValue(dataSet);
            return dataSet;
        }

        /// <summary>
        /// isTest chooses the status filter: null means any status, false means ACTIVE only and
        /// true means TEST only.
        /// </summary>
        private DataSet GetProcessVersions(string name, bool? isTest)
        {
            TraceMethod tracer = this.GetTrace("GetProcessVersions", new List<KeyValuePair<string, object>>
            {
                new KeyValuePair<string, object>("name", name),
                new KeyValuePair<string, object>("isTest", isTest)
            });
            tracer.TraceEnter();
            if (name == null)
            {
                ArgumentNullException argumentNullException = new ArgumentNullException("name");
                tracer.TraceThrow(argumentNullException);
                throw argumentNullException;
            }
            else
            {
                // The status clause is added under the same HasValue test as its parameter below;
                // the two must stay in step, or the query would reference a parameter that was
                // never supplied.
                string query = "SELECT ID_PROCESS, NAME, DESCRIPTION, LIMIT, ID_DURATION_UNIT, DURATION_WORKHOUR, ID_PROCESS_STATUS, SUBFLOW, ACCESSLEVEL, NOTIFY_COMPLETE, ARCHIVE_ACTIVITY_RESULT FROM WFPROCESS WHERE NAME=@NAME" + (isTest.HasValue ? " AND ID_PROCESS_STATUS=@ID_PROCESS_STATUS " : string.Empty);
                Hashtable parameters = new Hashtable
                {
                    {
                        "@NAME",
                        name
                    }
                };
                if (isTest.HasValue)
                    parameters.Add("@ID_PROCESS_STATUS", !isTest.Value ? "ACTIVE" : "TEST");
                // Sorting by VERSION descending puts the newest version in row 0, which
                // GetLatestProcessVersion relies on.
                DataSet processVersions = this.dataAccess.ExecuteQuery(query + " ORDER BY VERSION DESC", parameters, "WFPROCESS");
                tracer.TraceReturnValue(processVersions);
                return processVersions;
            }
        }

        /// <summary>
        /// Returns the highest VERSION of a named process, limited to ACTIVE or TEST when isTest
        /// has a value. With a null isTest, ARCHIVE and DEV versions can also be returned.
        /// </summary>
        public DataRow GetLatestProcessVersion(string name, bool? isTest)
        {
            TraceMethod tracer = this.GetTrace("GetLatestProcessVersion", new List<KeyValuePair<string, object>>
            {
                new KeyValuePair<string, object>("name", name),
                new KeyValuePair<string, object>("isTest", isTest)
            });
            tracer.TraceEnter();
            DataSet processVersions = this.GetProcessVersions(name, isTest);
            // An unknown name, or one with no version in the requested status, throws after the
            // DataSet is disposed.
            if (processVersions.Tables["WFPROCESS"].Rows.Count == 0)
            {
                processVersions.Dispose();
                InvalidOperationException invalidOperationException = new InvalidOperationException("The process does not exist.");
                tracer.TraceThrow(invalidOperationException);
                throw invalidOperationException;
            }
            else
            {
                DataRow dataRow = processVersions.Tables["WFPROCESS"].Rows[0];
                tracer.TraceReturnValue(dataRow);
                return dataRow;
            }
        }

        /// <summary>
        /// True when at least one WFPROCESS row has this id.
        /// </summary>
        public bool ProcessExists(int processId)
        {
            TraceMethod tracer = this.GetTrace("ProcessExists", new List<KeyValuePair<string, object>>
            {
                new KeyValuePair<string, object>("processId", processId)
            });
            tracer.TraceEnter();
            string query = "SELECT COUNT(ID_PROCESS) FROM WFPROCESS WHERE ID_PROCESS=@ID_PROCESS";
            Hashtable parameters = new Hashtable();
            parameters.Add("@ID_PROCESS", processId);
            // The count is reduced to 1 or 0; a fallback of -1 also counts as "does not exist".
            int exists = DataAccess.GetInt32FieldValue(this.dataAccess.ExecuteScalar(query, parameters, -1), -1) > 0 ? 1 : 0;
            tracer.TraceReturnValue(exists != 0);
            return exists != 0;
        }

        /// <summary>
        /// True when the exact name and version pair is present; a null name throws instead of
        /// returning false.
        /// </summary>
        public bool ProcessExists(string name, int version)
        {
            TraceMethod tracer = this.GetTrace("ProcessExists", new List<KeyValuePair<string, object>>
            {
                new KeyValuePair<string, object>("name", name),
                new KeyValuePair<string, object>("version", version)
            });
            tracer.TraceEnter();
            if (name == null)
            {
                ArgumentNullException argumentNullException = new ArgumentNullException("name");
                tracer.TraceThrow(argumentNullException);
                throw argumentNullException;
            }
            else
            {
                string query = "SELECT COUNT(ID_PROCESS) FROM WFPROCESS WHERE NAME=@NAME AND VERSION=@VERSION ";
                Hashtable parameters = new Hashtable
                {
                    {
                        "@NAME",
                        name
                    },
                    {
                        "@VERSION",
                        version
                    }
                };
                int processCount = DataAccess.GetInt32FieldValue(this.dataAccess.ExecuteScalar(query, parameters, -1), -1);
                tracer.TraceReturnValue(processCount > 0);
                return processCount > 0;
            }
        }

        /// <summary>
        /// True when any version of the named process exists, whatever its status.
        /// </summary>
        public bool ProcessExists(string name)
        {
            TraceMethod tracer = this.GetTrace("ProcessExists", new List<KeyValuePair<string, object>>
            {
                new KeyValuePair<string, object>("name", name)
            });
            tracer.TraceEnter();
            if (name == null)
            {
                ArgumentNullException argumentNullException = new ArgumentNullException("name");
                tracer.TraceThrow(argumentNullException);
                throw argumentNullException;
            }
            else
            {
                string query = "SELECT COUNT(ID_PROCESS) FROM WFPROCESS WHERE NAME=@NAME";
                Hashtable parameters = new Hashtable
                {
                    {
                        "@NAME",
                        name
                    }
                };
                int processCount = DataAccess.GetInt32FieldValue(this.dataAccess.ExecuteScalar(query, parameters, -1), -1);
                tracer.TraceReturnValue(processCount > 0);
                return processCount > 0;
            }
        }

        /// <summary>
        /// Throws on the first context parameter that is unknown to the process or has the wrong
        /// data type, and returns normally only when every row passes. The context must contain a
        /// table named "parameter" with NAME and dataType columns.
        /// </summary>
        public void ValidateProcessDataToUpdate(int processId, DataSet context)
        {
            TraceMethod tracer = this.GetTrace("ValidateProcessDataToUpdate", new List<KeyValuePair<string, object>>
            {
                new KeyValuePair<string, object>("processId", processId),
                new KeyValuePair<string, object>("context", context)
            });
            tracer.TraceEnter();
            DataSet processDataset = this.GetProcessDataset(processId);
            foreach (DataRow row in context.Tables["parameter"].Rows)
            {
                string parameterName = DataAccess.GetStringFieldValue(row, "NAME");
                // Single quotes in the name are doubled for the DataTable.Select expression, so
                // O'Brien becomes NAME='O''Brien'; a null name is looked up as an empty string.
                DataRow[] dataRowArray = processDataset.Tables[0].Select("NAME='" + (parameterName ?? string.Empty).Replace("'", "''") + "'");
                if (dataRowArray.Length == 0)
                {
                    InvalidOperationException invalidOperationException = new InvalidOperationException("Workflow context parameter '" + parameterName + "' does not exist.");
                    tracer.TraceThrow(invalidOperationException);
                    throw invalidOperationException;
                }
                else
                {
                    // When several process fields share the name, only the first match's type is
                    // checked.
                    string processDataType = DataAccess.GetStringFieldValue(dataRowArray[0], "ID_DATATYPE");
                    // An exact, case-sensitive comparison between the context's dataType and the
                    // process field's ID_DATATYPE.
                    if (!(DataAccess.GetStringFieldValue(row, "dataType") == processDataType))
                    {
                        InvalidOperationException invalidOperationException;
                        // The message names the type the process expects, not the type the context
                        // supplied.
                        switch (processDataType)
                        {
                            case "DATETIME":
                                invalidOperationException = new InvalidOperationException("Workflow context parameter '" + parameterName + "' must have a datetime value.");
                                break;
                            case "FILE":
                                invalidOperationException = new InvalidOperationException("Workflow context parameter '" + parameterName + "' must have a file value.");
                                break;
                            case "NUMERIC":
                                invalidOperationException = new InvalidOperationException("Workflow context parameter '" + parameterName + "' must have a numeric value.");
                                break;
                            case "TEXT":
                                invalidOperationException = new InvalidOperationException("Workflow context parameter '" + parameterName + "' must have a string value.");
                                break;
                            // A declared type outside the four known names is reported as an
                            // invalid data type instead of a type mismatch.
                            default:
                                invalidOperationException = new InvalidOperationException("Invalid workflow data type '" + processDataType + "'.");
                                break;
                        }
                        tracer.TraceThrow(invalidOperationException);
                        throw invalidOperationException;
                    }
                }
            }
            tracer.TraceReturn();
        }
    }
}
