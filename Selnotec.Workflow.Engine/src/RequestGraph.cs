/*
 * Builds an in-memory graph of one workflow process's activities and transitions, then answers
 * path questions about it for a single process instance. The constructor loads every activity of
 * the process, its type and split flag, followed by every transition that has a target activity,
 * into parent, child and transition maps. The path methods walk the parent maps recursively and
 * call GetActionCountByActivity, which queries activity-instance rows for the instance and caches
 * each count, so a graph object keeps whatever counts it first read.
 * GetLastActionExceptionByActivity similarly caches the exception type of an activity's latest
 * instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Selnotec.My.Data;
using Selnotec.My.Diagnostics;

namespace Selnotec.Workflow.Engine
{
    internal class RequestGraph
    {
        private static readonly System.Diagnostics.TraceSource MyTraceSource = new System.Diagnostics.TraceSource("Selnotec.Workflow.Engine.RequestGraph");
        /// <summary>
        /// Passed to every TraceMethod together with the creation time, so trace entries from the
        /// same graph object can be grouped.
        /// </summary>
        private readonly string classInstanceId = Guid.NewGuid().ToString("N");
        private readonly DateTime classInstanceCreatedAt = DateTime.Now;
        private readonly DataAccess myDataAccess;
        private readonly int processInstanceId;
        /// <summary>
        /// Gets a trace method helper instance for this class.
        /// </summary>
        /// <param name="methodName">The name of the method called.</param>
        /// <returns>A new trace method helper instance.</returns>
        private TraceMethod GetTrace(string methodName, List<KeyValuePair<string, object>> parameters = null)
        {
            return new TraceMethod(MyTraceSource, methodName, parameters, classInstanceId, classInstanceCreatedAt);
        }

        /// <summary>
        /// Cache of total activity-instance counts per activity for this process instance, filled
        /// lazily by GetActionCountByActivity and never refreshed.
        /// </summary>
        private Dictionary<int, int> ActionCountByActivity { get; }
        /// <summary>
        /// Cache of the exception type on each activity's most recent instance; activities with no
        /// instance are not stored, so they are queried again on every call.
        /// </summary>
        private Dictionary<int, string> LastActionExceptionsByActivity { get; }


        /// <summary>
        /// Maps a source activity to the targets of its transitions; a target appears once per
        /// transition, so several transitions between the same pair repeat it.
        /// </summary>
        public Dictionary<int, List<int>> ActivityChildren { get; }
        /// <summary>
        /// Inverse of ActivityChildren; a transition from an activity to itself makes the activity
        /// its own parent, which is why the path walks skip self-parents.
        /// </summary>
        public Dictionary<int, List<int>> ActivityParents { get; }
        public Dictionary<int, string> ActivitiesType { get; }
        public List<int> ActivitiesSplit { get; }
        /// <summary>
        /// When set, the path walk in IsActivityParentPathHasNoOpenActions stops climbing at this
        /// activity, so only the part of the graph below it is checked.
        /// </summary>
        private int? ActivityBlockId { get; }
        public Dictionary<int, string> ExceptionsByTransition { get; }
        /// <summary>
        /// Same caching as ActionCountByActivity, but counting only instances whose state is
        /// 'open'.
        /// </summary>
        private Dictionary<int, int> OpenActionCountByActivity { get; }
        /// <summary>
        /// Keyed by "source,target", for example "3,7", holding the ids of every transition between
        /// that pair, since one pair can be joined by several transitions.
        /// </summary>
        public Dictionary<string, List<int>> Transitions { get; }

        public RequestGraph(DataAccess dataAccess, int processInstanceId, int processId, int? activityBlockId = null)
        {
            TraceMethod trace = GetTrace(nameof(RequestGraph), new List<KeyValuePair<string, object>>
            {
                new KeyValuePair<string, object>(nameof(dataAccess), dataAccess),
                new KeyValuePair<string, object>(nameof(processInstanceId), processInstanceId),
                new KeyValuePair<string, object>(nameof(processId), processId),
                new KeyValuePair<string, object>(nameof(activityBlockId), activityBlockId)
            });
            trace.TraceEnter();

            // Checked before any field is set, so a null data access fails before any query runs.
            if (dataAccess == null)
            {
                ArgumentNullException exception = new ArgumentNullException(nameof(dataAccess));
                trace.TraceThrow(exception);
                throw exception;
            }

            myDataAccess = dataAccess;
            this.processInstanceId = processInstanceId;
            ActivityBlockId = activityBlockId;
            ActivityParents = new Dictionary<int, List<int>>();
            ActivityChildren = new Dictionary<int, List<int>>();
            ActivitiesType = new Dictionary<int, string>();
            ActivitiesSplit = new List<int>();
            ActionCountByActivity = new Dictionary<int, int>();
            OpenActionCountByActivity = new Dictionary<int, int>();
            ExceptionsByTransition = new Dictionary<int, string>();
            Transitions = new Dictionary<string, List<int>>();
            LastActionExceptionsByActivity = new Dictionary<int, string>();


            const string activitySql =
                "SELECT A.ID_ACTIVITY, A.ID_ACTIVITY_TYPE, A.SPLIT FROM WFACTIVITY A WHERE A.ID_PROCESS=@processId";
            // The same parameter table is reused for the transition query below; only @processId
            // appears in either statement.
            Hashtable activitySqlParameters = new Hashtable
            {
                {"@processInstanceId", processInstanceId},
                {"@processId", processId}
            };
            DataSet activitiesDataSet = dataAccess.ExecuteQuery(activitySql, activitySqlParameters, "PARENTS");
            foreach (DataRow activityRow in activitiesDataSet.Tables["PARENTS"].Rows)
            {
                int activityId = DataAccess.GetInt32FieldValue(activityRow, "ID_ACTIVITY");
                // Dictionary.Add throws if the query returns the same activity id twice.
                ActivitiesType.Add(activityId, DataAccess.GetStringFieldValue(activityRow, "ID_ACTIVITY_TYPE", string.Empty));
                // Only an explicit "Y" marks a split; the "N" fallback passed for the field keeps
                // any other value out of ActivitiesSplit.
                if (DataAccess.GetStringFieldValue(activityRow, "SPLIT", "N") == "Y")
                {
                    ActivitiesSplit.Add(activityId);
                }
            }


            activitiesDataSet.Dispose();

            const string transitionSql =
                "SELECT T.ID_ACTIVITY_FROM, T.ID_ACTIVITY_TO, T.ID_TRANSITION, T.ID_EXCEPTION_TYPE FROM WFPROCESS_TRANSITION T  WHERE T.ID_PROCESS=@processId " +
                "AND T.ID_ACTIVITY_TO IS NOT NULL ";

            DataSet transitionsDataSet =
                dataAccess.ExecuteQuery(transitionSql, activitySqlParameters, "TRANSITIONS");
            foreach (DataRow transitionRow in transitionsDataSet.Tables["TRANSITIONS"].Rows)
            {
                int sourceActivityId = DataAccess.GetInt32FieldValue(transitionRow, "ID_ACTIVITY_FROM");
                int targetActivityId = DataAccess.GetInt32FieldValue(transitionRow, "ID_ACTIVITY_TO");
                string exceptionType = DataAccess.GetStringFieldValue(transitionRow, "ID_EXCEPTION_TYPE", string.Empty);
                int idTransition = DataAccess.GetInt32FieldValue(transitionRow, "ID_TRANSITION");

                if (!ActivityChildren.ContainsKey(sourceActivityId))
                {
                    ActivityChildren.Add(sourceActivityId, new List<int>());
                }

                ActivityChildren[sourceActivityId].Add(targetActivityId);

                if (!ActivityParents.ContainsKey(targetActivityId))
                {
                    ActivityParents.Add(targetActivityId, new List<int>());
                }

                ActivityParents[targetActivityId].Add(sourceActivityId);

                // Add throws on a repeated transition id, which would abort construction of the
                // whole graph.
                ExceptionsByTransition.Add(idTransition, exceptionType);

                if (!Transitions.ContainsKey(sourceActivityId + "," + targetActivityId))
                {
                    Transitions.Add(sourceActivityId + "," + targetActivityId, new List<int>());
                }

                Transitions[sourceActivityId + "," + targetActivityId].Add(idTransition);
            }


            transitionsDataSet.Dispose();


            // The maps are logged only after both result sets are fully read, so the traced state
            // is the final graph.
            trace.TraceInformation("ActivityParents: { " +
                                   string.Join(", ", ActivityParents.Select(x => $"[{x.Key}, [{string.Join(", ", x.Value.ToArray())}]]")
                                       .ToArray()) + " }");
            trace.TraceInformation("ActivityChildren: { " +
                                   string.Join(", ",
                                       ActivityChildren.Select(x => $"[{x.Key}, [{string.Join(", ", x.Value.ToArray())}]]")
                                           .ToArray()) + " }");
            trace.TraceInformation("ActivitiesType: { " +
                                   string.Join(", ", ActivitiesType.ToArray()) + " }");
            trace.TraceReturn(null);
        }

        /// <summary>
        /// Searches upward from activityId for an ancestor listed in activitiesToCheck, skipping
        /// parents equal to activitySourceId and self-loops. The caller's visitedActivities list is
        /// mutated and shared across the recursion, so a fresh list is needed per search. Each
        /// level's parents are checked directly before any recursion: for parents of 5 = [3, 4],
        /// source 1 and activitiesToCheck [4], the loop returns true at 4 without descending into
        /// 3.
        /// </summary>
        public bool IsActivityInParentPath(int activitySourceId, int activityId, List<int> visitedActivities, List<int> activitiesToCheck)
        {
            TraceMethod trace = GetTrace(nameof(IsActivityInParentPath), new List<KeyValuePair<string, object>>
            {
                new KeyValuePair<string, object>(nameof(activitySourceId), activitySourceId),
                new KeyValuePair<string, object>(nameof(activityId), activityId),
                new KeyValuePair<string, object>(nameof(visitedActivities), visitedActivities),
                new KeyValuePair<string, object>(nameof(activitiesToCheck), activitiesToCheck)
            });
            trace.TraceEnter();

            // Stops cycles; a node reached a second time contributes nothing and reports false.
            if (visitedActivities.Contains(activityId))
            {
                trace.TraceInformation("Activity already visited");
                trace.TraceReturnValue(false);
                return false;
            }

            visitedActivities.Add(activityId);

            List<int> activityParents = new List<int>();

            if (ActivityParents.ContainsKey(activityId))
            {
                foreach (int parentActivityId in ActivityParents[activityId])
                {
                    if (activitySourceId != parentActivityId && activityId != parentActivityId)
                    {
                        // A parent already visited is not reported as a match even when it is in
                        // activitiesToCheck.
                        if (!visitedActivities.Contains(parentActivityId) &&
                            activitiesToCheck.Contains(parentActivityId))
                        {
                            trace.TraceInformation(
                                "An activity is to start in the current activity parent path");
                            trace.TraceReturnValue(true);
                            return true;
                        }


                        // Parents that are not matches are collected for the recursive walk after
                        // this level has been fully scanned.
                        activityParents.Add(parentActivityId);
                    }
                }
            }

            if (activityParents.Count == 0)
            {
                trace.TraceInformation("No activities");
                trace.TraceReturnValue(false);
                return false;
            }

            foreach (int activityParentId in activityParents)
            {
                if (IsActivityInParentPath(activitySourceId, activityParentId, visitedActivities, activitiesToCheck))
                {
                    trace.TraceInformation("Parent activity found");
                    trace.TraceReturnValue(true);

                    return true;
                }
            }

            trace.TraceReturnValue(false);
            return false;
        }

        /// <summary>
        /// Looks only one level up: true as soon as any parent other than the activity itself has
        /// at least one instance of any state for this process instance.
        /// </summary>
        public bool IsActivityParentsHasActions(int activityId)
        {
            TraceMethod trace = GetTrace(nameof(IsActivityParentsHasActions), new List<KeyValuePair<string, object>>
            {
                new KeyValuePair<string, object>(nameof(activityId), activityId)
            });
            trace.TraceEnter();


            // An activity with no incoming transitions has no parents to check, so the answer is
            // false.
            if (!ActivityParents.ContainsKey(activityId))
            {
                trace.TraceReturnValue(false);
                return false;
            }

            foreach (int parentActivityId in ActivityParents[activityId])
            {
                if (activityId == parentActivityId) continue;

                // Goes through the cached count, so the first call per parent hits the database
                // and later calls reuse the stored number.
                if (GetActionCountByActivity(parentActivityId) != 0)
                {
                    trace.TraceReturnValue(true);
                    return true;
                }
            }

            trace.TraceReturnValue(false);
            return false;
        }

        public bool IsActivityParentPathHasNoOpenActions(int activityId)
        {
            TraceMethod trace = GetTrace(nameof(IsActivityParentPathHasNoOpenActions), new List<KeyValuePair<string, object>>
            {
                new KeyValuePair<string, object>(nameof(activityId), activityId)
            });
            trace.TraceEnter();

            
            // Starts the recursive walk with an empty visited list so each public call explores
            // the whole parent graph again.
            bool retVal = IsActivityParentPathHasNoOpenActions(activityId, new List<int>());
            
            trace.TraceReturnValue(retVal);
            return retVal;

        }

        /// <summary>
        /// Returns false if any ancestor reachable through parent links has an open instance,
        /// otherwise true. The open-count test runs before the block and self-loop checks, so the
        /// block activity and the activity itself are still checked for open instances; they are
        /// just not climbed past. Example: parents of 9 = [9, 4] with 4 open returns false; with
        /// neither open, only 4 is walked further.
        /// </summary>
        private bool IsActivityParentPathHasNoOpenActions(int activityId, List<int> visitedActions)
        {
            TraceMethod trace = GetTrace(nameof(IsActivityParentPathHasNoOpenActions), new List<KeyValuePair<string, object>>
            {
                new KeyValuePair<string, object>(nameof(activityId), activityId),
                new KeyValuePair<string, object>(nameof(visitedActions), visitedActions)
            });
            trace.TraceEnter();

            // Revisiting a node counts as a valid path, so cycles end without turning the result
            // false.
            if (visitedActions.Contains(activityId))
            {
                trace.TraceInformation($"Activity already visited | activityId: {activityId}");
                trace.TraceReturnValue(true);
                return true;
            }

            visitedActions.Add(activityId);

            List<int> activityParents = new List<int>();

            if (ActivityParents.ContainsKey(activityId))
            {
                foreach (int parentActivityId in ActivityParents[activityId])
                {
                    // The first open parent ends the whole walk with false, without checking the
                    // remaining parents.
                    if (GetActionCountByActivity(parentActivityId, true) > 0)
                    {
                        trace.TraceInformation($"The parent activity ({parentActivityId}) has an open action in among its parents");
                        trace.TraceReturnValue(false);
                        return false;
                    }


                    // The block activity acts as the upper boundary: its own ancestors are not
                    // inspected.
                    if (ActivityBlockId != null && parentActivityId == ActivityBlockId)
                    {
                        trace.TraceInformation($"Begin block found | parentActivityId: {parentActivityId}");
                        continue;
                    }


                    if (activityId == parentActivityId)
                    {
                        trace.TraceInformation($"Direct loop found | parentActivityId: ({parentActivityId})");
                        continue;
                    }


                    activityParents.Add(parentActivityId);
                }
            }
            else
            {
                trace.TraceInformation($"No parent for activityId: {activityId}");
            }

            // Covers both activities without parents and activities whose parents were all skipped
            // as the block or a self-loop.
            if (activityParents.Count == 0)
            {
                trace.TraceInformation("No parent activity to check");
                trace.TraceReturnValue(true);
                return true;
            }


            // Recursion happens only after every direct parent has passed the open-count test, and
            // any failing branch makes the whole result false.
            foreach (int activityParentId in activityParents)
            {
                if (IsActivityParentPathHasNoOpenActions(activityParentId, visitedActions))
                {
                    trace.TraceInformation($"The path from activity {activityId} is valid");
                }
                else
                {
                    trace.TraceInformation($"The path from activity {activityId} is not valid");
                    trace.TraceReturnValue(false);
                    return false;
                }
            }

            trace.TraceReturnValue(true);
            return true;
        }

        /// <summary>
        /// Returns the number of instances of the activity in this process instance, counting only
        /// 'open' ones when isOpen is set. Each flag value has its own cache, so the total and open
        /// counts for one activity are fetched and stored separately.
        /// </summary>
        internal int GetActionCountByActivity(int activityId, bool isOpen = false)
        {
            TraceMethod trace = GetTrace(nameof(GetActionCountByActivity), new List<KeyValuePair<string, object>>
            {
                new KeyValuePair<string, object>(nameof(activityId), activityId),
                new KeyValuePair<string, object>(nameof(isOpen), isOpen)
            });
            trace.TraceEnter();
            // An isOpen cache miss falls through to the query instead of checking the total-count
            // cache, keeping the two caches apart.
            if (isOpen)
            {
                if (OpenActionCountByActivity.ContainsKey(activityId))
                {
                    trace.TraceReturnValue(OpenActionCountByActivity[activityId]);
                    return OpenActionCountByActivity[activityId];
                }
            }
            else if (ActionCountByActivity.ContainsKey(activityId))
            {
                trace.TraceReturnValue(ActionCountByActivity[activityId]);
                return ActionCountByActivity[activityId];
            }


            // The open filter is appended as a literal condition, so the same parameter set serves
            // both counts.
            const string sql = "SELECT COUNT(*) FROM WFACTIVITY_INST WHERE ID_PROCESS_INST=@processInstanceId AND ID_ACTIVITY=@activityId";

            int result = DataAccess.GetInt32FieldValue(myDataAccess.ExecuteScalar(
                sql + (isOpen ? " AND ID_STATE='open'" : string.Empty),
                new Hashtable
                {
                    {"@processInstanceId", processInstanceId},
                    {"@activityId", activityId}
                }, 0), 0);

            // Adding after a cache miss cannot collide, because the key was checked absent above
            // in the same branch.
            if (isOpen)
            {
                OpenActionCountByActivity.Add(activityId, result);
            }
            else
            {
                ActionCountByActivity.Add(activityId, result);
            }

            trace.TraceReturnValue(result);
            return result;
        }

        /// <summary>
        /// Returns the exception type recorded on the most recent instance of the activity in this
        /// process instance, or null if the activity has no instance. Results are cached per
        /// activity; the null case is not cached.
        /// </summary>
        internal string GetLastActionExceptionByActivity(int activityId)
        {
            TraceMethod trace = GetTrace(nameof(GetLastActionExceptionByActivity), new List<KeyValuePair<string, object>>
            {
                new KeyValuePair<string, object>(nameof(activityId), activityId),
            });
            trace.TraceEnter();

            if (LastActionExceptionsByActivity.ContainsKey(activityId))
            {
                trace.TraceReturnValue(LastActionExceptionsByActivity[activityId]);
                return LastActionExceptionsByActivity[activityId];
            }


            // Ordering by instance id descending with TOP 1 picks the row with the highest
            // instance id as the latest one.
            DataSet ds = myDataAccess.ExecuteQuery("SELECT TOP 1 ID_ACTIVITY_INST, ID_EXCEPTION_TYPE, ID_ACTIVITY FROM WFACTIVITY_INST WHERE ID_PROCESS_INST=@processInstanceId" +
                                                   " AND ID_ACTIVITY=@activityId ORDER BY ID_ACTIVITY_INST DESC",
                new Hashtable
                {
                    {"@processInstanceId", processInstanceId},
                    {"@activityId", activityId}
                }, "WFACTIVITY_INST");

            if (ds.Tables[0].Rows.Count == 0)
            {
                ds.Dispose();
                trace.TraceReturnValue(null);
                return null;
            }

            // The instance id is read only for the trace message below; it is not cached or
            // returned.
            int activityInstanceId = DataAccess.GetInt32FieldValue(ds.Tables[0].Rows[0], "ID_ACTIVITY_INST");
            // string.Empty is passed as the fallback, so an instance that exists is cached and
            // returned with a string rather than null, keeping it distinct from the no-instance
            // case.
            string exceptionId =
                DataAccess.GetStringFieldValue(ds.Tables[0].Rows[0], "ID_EXCEPTION_TYPE", string.Empty);

            ds.Dispose();

            LastActionExceptionsByActivity.Add(activityId, exceptionId);

            trace.TraceInformation($"activityInstanceId: {activityInstanceId} | exceptionTypeId: {exceptionId}");
            trace.TraceReturnValue(exceptionId);
            return exceptionId;
        }
    }
}
