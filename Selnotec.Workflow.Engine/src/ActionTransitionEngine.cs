/*
 * Works out where a workflow process instance goes after one action (activity instance) completes.
 * The constructor reads the outgoing transitions of the completed activity from
 * WFPROCESS_TRANSITION. When the action row has no ID_EXCEPTION_TYPE, it takes the condition path:
 * scripted conditions, with OTHERWISE as the fallback. Otherwise it takes the exception path:
 * matching exception types, with DEFAULTEXCEPTION as the fallback. Targets are sorted into
 * validated and rejected lists, and ROUTE targets without SPLIT are held back and only flagged.
 * EvaluateRoutes, called afterwards, builds a RequestGraph and walks forward from the completed
 * activity, using the rejected list to prune the walk. It returns the non-split route activities
 * whose incoming transitions still hold and whose parent paths have no open action.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using Selnotec.My.Data;
using Selnotec.My.Diagnostics;
using Selnotec.Workflow.Security;

namespace Selnotec.Workflow.Engine
{
    /// <summary>
    /// Each instance serves a single action row and keeps its ids for every later query.
    /// ValidatedChildActivities and RejectedChildActivities are fixed once construction ends.
    /// EvaluateRoutes may be called afterwards and builds a new requestGraph on each call.
    /// </summary>
    internal class ActionTransitionEngine
    {
        /// <summary>
        /// Default condition language used when a transition row leaves CONDITION_LANG null; it is
        /// passed unchanged to the scripting engine.
        /// </summary>
        private const string VbScriptLanguage = "VBS";
        private readonly Settings settings;
        private readonly DataAccess myDataAccess;
        private readonly WorkflowUserIdentity connectedUser;
        private readonly int processInstanceId;
        private readonly int activityInstanceId;
        private readonly int processId;
        private readonly int activityId;
        /// <summary>
        /// Null when the action completed normally. A non-null value sends the constructor down the
        /// exception path and is compared with each transition's ID_EXCEPTION_TYPE.
        /// </summary>
        private readonly string exceptionTypeId;

        //Id activityInstance of the block of the current route (if any)
        private readonly int? activityInstanceBlockId;

        //Id activity of the block of the current route (if any)
        private int? activityBlockId;

        /// <summary>
        /// Set by the constructor when a validated target is a ROUTE without SPLIT. When it is
        /// true, EvaluateRoutes skips the IsActivityRouteExists query it would otherwise run to
        /// decide whether any route work is needed.
        /// </summary>
        private readonly bool isRouteDetected;

        /// <summary>
        /// Maps each non-end target seen by the transition evaluations to its ID_ACTIVITY_TYPE, and
        /// a later row for the same target overwrites the entry. The constructor looks up every
        /// validated child here, which works because each id it gets back was recorded while
        /// reading the same rows.
        /// </summary>
        private readonly Dictionary<int, string> activitiesType;

        /// <summary>
        /// Targets whose WFACTIVITY.SPLIT is 'Y', stored without duplicates. A ROUTE listed here is
        /// treated like an ordinary activity and stays in ValidatedChildActivities.
        /// </summary>
        private readonly List<int> splitActivities;
        /// <summary>
        /// Built by EvaluateRoutes before it calls GetImpactedRoutes. GetImpactedRoutes and
        /// EvaluateRouteIncomingTransitions read it without a null check, so they only work within
        /// that call.
        /// </summary>
        private RequestGraph requestGraph;

        /// <summary>
        /// Shared by all instances; GetTrace hands it to each TraceMethod together with this
        /// instance's id and creation time.
        /// </summary>
        private static readonly System.Diagnostics.TraceSource MyTraceSource = new System.Diagnostics.TraceSource("Selnotec.Workflow.Engine.ActionTransitionEngine");

        #region Class Instantiation/Destruction

        /// <summary>
        /// settings, action and dataAccess must not be null; connectedUser is not checked here and
        /// is only passed on to the scripting engine. The ids are read before any evaluation
        /// because both evaluation methods query by processInstanceId and activityId. Constructing
        /// an instance therefore already runs the transition queries and any scripted conditions.
        /// </summary>
        public ActionTransitionEngine(Settings settings, WorkflowUserIdentity connectedUser, DataRow action,
            int? activityInstanceBlockId, DataAccess dataAccess)
            : base()
        {
            this.activitiesType = new Dictionary<int, string>();
            this.splitActivities = new List<int>();

            //ClassInstance 
            this.classInstanceId = Guid.NewGuid().ToString("N");
            this.classInstanceCreatedAt = DateTime.Now;

            var trace = this.GetTrace("ActionTransitionEngine", new List<KeyValuePair<string, object>>
            {
                new KeyValuePair<string, object>("settings", settings),
                new KeyValuePair<string, object>("connectedUser", connectedUser),
                new KeyValuePair<string, object>("action", action),
                new KeyValuePair<string, object>("activityInstanceBlockId", activityInstanceBlockId),
                new KeyValuePair<string, object>("dataAccess", dataAccess)
            });

            trace.TraceEnter();

            // The checks run after the trace is created so that each ArgumentNullException can be
            // passed to TraceThrow before it leaves the constructor.
            if (settings == null)
            {
                var ex = new ArgumentNullException("settings");
                trace.TraceThrow(ex);
                throw ex;
            }

            if (action == null)
            {
                var ex = new ArgumentNullException("action");
                trace.TraceThrow(ex);
                throw ex;
            }

            if (dataAccess == null)
            {
                var ex =  new ArgumentNullException("dataAccess");
                trace.TraceThrow(ex);
                throw ex;
            }

            this.settings = settings;
            this.myDataAccess = dataAccess;
            this.connectedUser = connectedUser;
            // The four ids are read with the overload that takes no default; ID_EXCEPTION_TYPE
            // falls back to null, which selects the condition path below.
            this.processInstanceId = DataAccess.GetInt32FieldValue(action, "ID_PROCESS_INST");
            this.activityInstanceId = DataAccess.GetInt32FieldValue(action, "ID_ACTIVITY_INST");
            this.processId = DataAccess.GetInt32FieldValue(action, "ID_PROCESS");
            this.activityId = DataAccess.GetInt32FieldValue(action, "ID_ACTIVITY");
            this.exceptionTypeId = DataAccess.GetStringFieldValue(action, "ID_EXCEPTION_TYPE", null);
            this.activityInstanceBlockId = activityInstanceBlockId;
            // Resolved lazily through GetActivityBlockId, and only when activityInstanceBlockId
            // has a value, the first time EvaluateRoutes or GetImpactedRoutes needs it.
            this.activityBlockId = null;

            // Chooses the evaluation path. Both paths fill activitiesType and splitActivities as a
            // side effect, and the loop below depends on those being filled.
            var childActivities = this.exceptionTypeId == null ? this.EvaluateTransitionsConditions(out var rejectedChildActivities) : this.EvaluateTransitionsExceptions(out rejectedChildActivities);


            this.ValidatedChildActivities = new List<int>();

            // Keeps every target except a ROUTE without SPLIT; the condition reduces to "not a
            // ROUTE, or a split one". A non-split ROUTE goes into neither output list and only
            // raises isRouteDetected. Example: validated targets 5 (not a ROUTE), 7 (ROUTE, SPLIT
            // 'Y') and 9 (ROUTE, no split) give ValidatedChildActivities [5, 7] and
            // isRouteDetected true.
            foreach (var childActivityId in childActivities)
            {
                if (!this.activitiesType[childActivityId].Equals("ROUTE") ||
                    (this.activitiesType[childActivityId].Equals("ROUTE") &&
                     this.splitActivities.Contains(childActivityId)))
                {
                    this.ValidatedChildActivities.Add(childActivityId);
                }
                else
                {
                    this.isRouteDetected = true;
                }
            }

            // The rejected list is kept exactly as the evaluation returned it. Held-back ROUTE
            // targets are not added to it, so GetImpactedRoutes can still walk into them.
            this.RejectedChildActivities = rejectedChildActivities;

            trace.TraceReturn();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Entry point of the condition path: starts an empty rejected list and evaluates the
        /// transitions leaving the completed activity.
        /// </summary>
        private List<int> EvaluateTransitionsConditions(out List<int> rejectedActivities)
        {
            var trace = this.GetTrace("EvaluateTransitionsConditions", new List<KeyValuePair<string, object>>
            {
                new KeyValuePair<string, object>("rejectedActivities", null)
            });

            trace.TraceEnter();

            rejectedActivities = new List<int>();

            var validatedActivities = this.EvaluateTransitionsConditions(this.activityInstanceId, this.activityId, rejectedActivities);

            trace.TraceReturnValue(validatedActivities);
            return validatedActivities;
        }

        /// <summary>
        /// Reads the outgoing transitions of activityFromId in this instance's process, limited to
        /// CONDITION, OTHERWISE or untyped rows. It returns the validated targets and appends
        /// rejected ones to the caller's rejectedActivities list. EvaluateTransitionCondition also
        /// calls it again in route impact mode. Each run refreshes activitiesType and
        /// splitActivities from the rows it reads.
        /// </summary>
        private List<int> EvaluateTransitionsConditions(int activityInstanceFromId, int activityFromId, List<int> rejectedActivities)
        {
            var trace = this.GetTrace("EvaluateTransitionsConditions", new List<KeyValuePair<string, object>>
            {
                new KeyValuePair<string, object>("activityInstanceFromId", activityInstanceFromId),
                new KeyValuePair<string, object>("activityFromId", activityFromId),
                new KeyValuePair<string, object>("rejectedActivities", rejectedActivities)
            });

            trace.TraceEnter();

            // Evaluate the transitions of an action (activity instance) and construct the activities type dictionary
            string sql = "SELECT PT.ID_TRANSITION,PT.ID_ACTIVITY_FROM, PT.ID_ACTIVITY_TO, PT.ID_CONDITION_TYPE," +
                "PT.CONDITION, PT.CONDITION_LANG, (SELECT ID_ACTIVITY_TYPE FROM WFACTIVITY WHERE ID_ACTIVITY=PT.ID_ACTIVITY_TO AND ID_PROCESS=PT.ID_PROCESS)" +
                " ID_ACTIVITY_TYPE, (SELECT SPLIT FROM WFACTIVITY WHERE ID_ACTIVITY=PT.ID_ACTIVITY_TO AND ID_PROCESS=PT.ID_PROCESS) SPLIT" +
                " FROM WFPROCESS_TRANSITION PT,WFPROCESS_INST PI " +
                "WHERE PT.ID_PROCESS=PI.ID_PROCESS AND PI.ID_PROCESS_INST=@processInstanceId AND PT.ID_ACTIVITY_FROM=@activityFromId" +
                " AND ( " +
                " PT.ID_CONDITION_TYPE IN ('CONDITION','OTHERWISE') " +
                " OR PT.ID_CONDITION_TYPE IS NULL " +
                ")";
            // Both values are bound as parameters. The join with WFPROCESS_INST restricts the
            // transitions to the process definition of this instance.
            var ht = new Hashtable { { "@processInstanceId", this.processInstanceId }, { "@activityFromId", activityFromId } };
            var ds = this.myDataAccess.ExecuteQuery(sql, ht, "WFPROCESS_TRANSITION");

            // otherwiseToEnd holds the target of the OTHERWISE transition, and 0 when that
            // transition leads to the end; with several OTHERWISE rows the last one read wins.
            // getEnd records that a conditional transition to the end held.
            var otherwiseToEnd = 0;
            var getOtherwise = false;
            var getEnd = false;
            var validatedActivities = new List<int>();

            // For each transition evaluate the associated condition
            foreach (DataRow transitionRow in ds.Tables[0].Rows)
            {
                // -1 is the fallback for a null ID_ACTIVITY_TO, so isEnd marks a transition into
                // the process end. Such a target is never added to any list or dictionary.
                var activityToId = DataAccess.GetInt32FieldValue(transitionRow, "ID_ACTIVITY_TO", -1);
                var isEnd = activityToId == -1;
                trace.TraceInformation($"Transition from {activityFromId} to {activityToId}");

                if (!isEnd)
                {
                    //Keep track of the activity type
                    var activityTypeId = DataAccess.GetStringFieldValue(transitionRow, "ID_ACTIVITY_TYPE", string.Empty);
                    if (!this.activitiesType.ContainsKey(activityToId))
                        this.activitiesType.Add(activityToId, activityTypeId);
                    else
                        this.activitiesType[activityToId] = activityTypeId;

                    // Only the literal 'Y' counts as a split; a null SPLIT reads as 'N'.
                    if (DataAccess.GetStringFieldValue(transitionRow, "SPLIT", "N") == "Y")
                        if (!this.splitActivities.Contains(activityToId))
                            this.splitActivities.Add(activityToId);
                }

                // OTHERWISE rows are only noted here and settled after the loop, because whether
                // they apply depends on all the other transitions. On this path they never reach
                // EvaluateTransitionCondition.
                if (DataAccess.GetStringFieldValue(transitionRow, "ID_CONDITION_TYPE", string.Empty) == "OTHERWISE")
                {
                    trace.TraceInformation($"Transition from {activityFromId} to {activityToId} has an OTHERWISE condition");

                    getOtherwise = true;
                    otherwiseToEnd = isEnd ? 0 : activityToId;
                }
                else if (this.EvaluateTransitionCondition(transitionRow, false))
                {
                    // A passing condition validates its target, or sets getEnd when it leads to
                    // the end. The same target is added again if several transitions to it pass.
                    if (!isEnd)
                    {
                        trace.TraceInformation($"Transition from {activityFromId} to {activityToId} is valid");
                        validatedActivities.Add(activityToId);
                    }
                    else
                    {
                        trace.TraceInformation($"Transition from {activityFromId} to the end is valid");
                        getEnd = true;
                    }
                }
                else if (isEnd)
                    trace.TraceInformation($"Transition from {activityFromId} to the end is not valid");
                else
                {
                    // A failing condition to a real activity rejects that target; a failing
                    // transition to the end is only traced.
                    trace.TraceInformation($"Transition from {activityFromId} to {activityToId} is rejected");
                    rejectedActivities.Add(activityToId);
                }

            }

            // If there is at least one valid transition and an OTHERWISE transition then the OTHERWISE has to be rejected
            // otherwise it is validated
            if (getOtherwise && otherwiseToEnd != 0)
            {
                // The OTHERWISE target is validated only when no other transition held, and a
                // passing transition to the end counts as one. Example: A→B true, A→C false and
                // A→D OTHERWISE give validated [B] and rejected [C, D]; if B also fails, the
                // result is validated [D] and rejected [B, C]. An OTHERWISE that leads to the end
                // is ignored entirely.
                if (validatedActivities.Count == 0 && !getEnd)
                {
                    trace.TraceInformation($"Transition from {activityFromId} has no valid transitions, the OTHERWISE is valid");
                    validatedActivities.Add(otherwiseToEnd);
                }
                else
                {
                    trace.TraceInformation($"Transition from {activityFromId} has valid transitions, the OTHERWISE is rejected");
                    rejectedActivities.Add(otherwiseToEnd);
                }
            }

            // The valid activities should not be in the rejected activities list
            foreach (var validatedActivity in validatedActivities)
                while (rejectedActivities.Contains(validatedActivity))
                {
                    // The while loop removes every copy, because a target reached by both a
                    // failing and a passing transition sits in both lists, possibly more than
                    // once. Validation always wins over rejection.
                    trace.TraceInformation(
                        $"Transition from {activityFromId}: activity {validatedActivity} is removed from the rejected activities");
                    rejectedActivities.Remove(validatedActivity);
                }

            trace.TraceReturnValue(validatedActivities);
            return validatedActivities;
        }

        /// <summary>
        /// Exception counterpart of the condition path. It runs the same query without the
        /// condition-type filter and always starts from this.activityId. A transition is valid when
        /// its ID_EXCEPTION_TYPE equals exceptionTypeId, and DEFAULTEXCEPTION plays the role of
        /// OTHERWISE. No condition scripts are evaluated here.
        /// </summary>
        private List<int> EvaluateTransitionsExceptions(out List<int> rejectedActivities)
        {

            var trace = this.GetTrace("EvaluateTransitionsExceptions", new List<KeyValuePair<string, object>>
            {
                new KeyValuePair<string, object>("rejectedActivities", null)
            });

            trace.TraceEnter();

            // Evaluate the transitions of an action (activity instance) and construct the activities type dictionary
            var sql = "SELECT PT.ID_ACTIVITY_TO,PT.ID_CONDITION_TYPE,PT.ID_EXCEPTION_TYPE, " +
                "(SELECT ID_ACTIVITY_TYPE FROM WFACTIVITY WHERE ID_ACTIVITY=PT.ID_ACTIVITY_TO AND ID_PROCESS=PT.ID_PROCESS) ID_ACTIVITY_TYPE," +
                " (SELECT SPLIT FROM WFACTIVITY WHERE ID_ACTIVITY=PT.ID_ACTIVITY_TO AND ID_PROCESS=PT.ID_PROCESS) SPLIT " +
                "FROM WFPROCESS_TRANSITION PT,WFPROCESS_INST PI " +
                " WHERE PT.ID_PROCESS=PI.ID_PROCESS AND PI.ID_PROCESS_INST=@processInstanceId AND PT.ID_ACTIVITY_FROM=@activityFromId";

            // activityFromId is bound to the completed activity itself; unlike the condition path,
            // this method never starts from another source.
            var ht = new Hashtable { { "@processInstanceId", this.processInstanceId }, { "@activityFromId", this.activityId } };
            var ds = this.myDataAccess.ExecuteQuery(sql, ht, "WFPROCESS_TRANSITION");

            var otherwiseToEnd = 0;
            var getOtherwise = false;
            var getEnd = false;
            var validatedActivities = new List<int>();
            rejectedActivities = new List<int>();

            // For each transition evaluate the associated exceptions
            foreach (DataRow transitionRow in ds.Tables[0].Rows)
            {
                var activityToId = DataAccess.GetInt32FieldValue(transitionRow, "ID_ACTIVITY_TO", -1);
                var isEnd = activityToId == -1;
                trace.TraceInformation($"Transition from {this.activityId} to {activityToId}");

                if (!isEnd)
                {
                    // Same type and split bookkeeping as the condition path. The overwrite
                    // re-reads ID_ACTIVITY_TO, which equals activityToId here because the row is
                    // not an end.
                    if (!this.activitiesType.ContainsKey(activityToId))
                        this.activitiesType.Add(activityToId, DataAccess.GetStringFieldValue(transitionRow, "ID_ACTIVITY_TYPE", ""));
                    else
                        this.activitiesType[DataAccess.GetInt32FieldValue(transitionRow, "ID_ACTIVITY_TO", -1)] = DataAccess.GetStringFieldValue(transitionRow, "ID_ACTIVITY_TYPE", "");

                    if (DataAccess.GetStringFieldValue(transitionRow, "SPLIT", "N") == "Y")
                        if (!this.splitActivities.Contains(activityToId))
                            this.splitActivities.Add(activityToId);
                }

                // DEFAULTEXCEPTION rows are set aside like OTHERWISE and settled after the loop.
                // Other rows are matched by exact, case-sensitive string equality, and a row
                // without an exception type reads as an empty string.
                if (DataAccess.GetStringFieldValue(transitionRow, "ID_CONDITION_TYPE", "").Equals("DEFAULTEXCEPTION"))
                {
                    trace.TraceInformation($"Transition from {this.activityId} to {activityToId} has a DEFAULTEXCEPTION");

                    getOtherwise = true;
                    otherwiseToEnd = isEnd ? 0 : activityToId;
                }
                else if (DataAccess.GetStringFieldValue(transitionRow, "ID_EXCEPTION_TYPE", "").Equals(this.exceptionTypeId))
                {
                    if (!isEnd)
                    {
                        trace.TraceInformation($"Transition from {this.activityId} to {activityToId} exception is valid");
                        validatedActivities.Add(activityToId);
                    }
                    else
                    {

                        trace.TraceInformation($"Transition from {this.activityId} to end exception is valid");
                        getEnd = true;
                    }
                }
                else if (isEnd)
                    trace.TraceInformation($"Transition from {this.activityId} to end exception is not valid");
                else
                {
                    trace.TraceInformation($"Transition from {this.activityId} to {activityToId} exception is rejected");
                    rejectedActivities.Add(activityToId);
                }

            }

            // If there is at least one valid transition and an DEFAULTEXCEPTION transition then the DEFAULTEXCEPTION has to be rejected
            // otherwise it is validated
            var isDefaultExceptionActif = otherwiseToEnd != 0;

            // isDefaultExceptionActif is false when the DEFAULTEXCEPTION leads to the end, and
            // such a transition is then neither validated nor rejected. Example: with
            // exceptionTypeId X and rows typed X to B, Y to C and DEFAULTEXCEPTION to D, the
            // result is validated [B] and rejected [C, D].
            if (getOtherwise && isDefaultExceptionActif)
            {
                if (validatedActivities.Count == 0 && !getEnd)
                {
                    trace.TraceInformation($"Transition from {this.activityId}: no exception are valid, the default exception is valid");
                    validatedActivities.Add(otherwiseToEnd);
                }
                else
                {
                    trace.TraceInformation($"Transition from {this.activityId}: an exception is valid, the default exception is rejected");
                    rejectedActivities.Add(otherwiseToEnd);
                }
            }

            // The valid activities should not be in the rejected activities list
            foreach (var validatedActivity in validatedActivities)
                while (rejectedActivities.Contains(validatedActivity))
                {
                    // As on the condition path, validation overrides every rejection of the same
                    // target, including repeated entries.
                    trace.TraceInformation(
                        $"Transition from {this.activityId}: activity {validatedActivity} is removed from the rejected activities");
                    rejectedActivities.Remove(validatedActivity);
                }

            trace.TraceReturnValue(validatedActivities);
            return validatedActivities;
        }

        /// <summary>
        /// Returns whether one transition row may be taken. An OTHERWISE is accepted outright in
        /// normal mode. In route impact mode, used when checking the transitions into a route, it
        /// holds only if a full re-evaluation of its source activity would choose it. An empty
        /// condition counts as true. Any other condition goes to ActionScriptingEngine, and a
        /// failed evaluation counts as false.
        /// </summary>
        private bool EvaluateTransitionCondition(DataRow transition, bool isRouteImpactMode = false)
        {
            // Get the transition condition parameters
            var trace = this.GetTrace("EvaluateTransitionCondition", new List<KeyValuePair<string, object>>
            {
                new KeyValuePair<string, object>("transition", transition),
                new KeyValuePair<string, object>("isRouteImpactMode", isRouteImpactMode)
            });
            trace.TraceEnter();

            var fromActivityId = DataAccess.GetInt32FieldValue(transition, "ID_ACTIVITY_FROM", -1);
            var toActivityId = DataAccess.GetInt32FieldValue(transition, "ID_ACTIVITY_TO", -1);
            var conditionType = DataAccess.GetStringFieldValue(transition, "ID_CONDITION_TYPE");
            var condition = DataAccess.GetStringFieldValue(transition, "CONDITION");
            // CONDITION_LANG falls back to VBS when the row leaves it null.
            var conditionLanguage = DataAccess.GetStringFieldValue(transition, "CONDITION_LANG", VbScriptLanguage);

            if (conditionType == "OTHERWISE")
            {
                trace.TraceInformation(
                    $"Transition from {fromActivityId} to {toActivityId} condition is an OTHERWISE");

                if (!isRouteImpactMode)
                {
                    trace.TraceReturnValue(true);
                    return true;
                }

                trace.TraceInformation(
                    $"Transition from {fromActivityId} to {toActivityId} has an OTHERWISE condition in route impact mode");

                // The OTHERWISE is valid only if it is validated among the transitions of its source activity
                var otherwiseRejectedActivities = new List<int>();
                // The whole source evaluation is re-run because an OTHERWISE depends on its
                // sibling transitions. Those siblings are evaluated with isRouteImpactMode false,
                // so this cannot recurse further. The separate rejected list keeps
                // RejectedChildActivities untouched, but activitiesType and splitActivities are
                // refreshed. Example: from P, a true condition to Q and an OTHERWISE to R leave R
                // out of the result, so the transition P→R returns false.
                if (this.EvaluateTransitionsConditions(this.activityInstanceId, fromActivityId, otherwiseRejectedActivities).Contains(toActivityId))
                {
                    trace.TraceInformation(
                        $"Transition from {fromActivityId} to {toActivityId} has an OTHERWISE condition to a route activity and is valid");
                    trace.TraceReturnValue(true);
                    return true;
                }

                trace.TraceInformation(
                    $"Transition from {fromActivityId} to {toActivityId} has an OTHERWISE condition to a route activity and is rejected");
                trace.TraceReturnValue(false);
                return false;
            }

            // if there is no condition => the condition is true
            if (string.IsNullOrEmpty(condition))
            {
                trace.TraceInformation(
                    $"Transition from {fromActivityId} to {toActivityId} has a null or empty condition");

                trace.TraceReturnValue(true);

                return true;
            }

            // evaluate the condition
            var se = new ActionScriptingEngine(this.settings, this.myDataAccess, this.connectedUser, this.processInstanceId,
                this.activityInstanceId,false);

            // A condition the engine cannot evaluate is traced as an error and counted as false,
            // so the transition is rejected.
            if (!se.TryEvaluateCondition(condition, conditionLanguage, out var checkResult))
            {
                trace.TraceError(
                    $"Transition from {fromActivityId} to {toActivityId} has a condition with an invalid syntax");

                checkResult = false;
            }

            trace.TraceReturnValue(checkResult);
            return checkResult;
        }

        /// <summary>
        /// Returns the route activities that GetImpactedRoutes collects from the completed
        /// activity. It leaves out the completed activity itself, any route for which
        /// requestGraph.IsActivityInParentPath answers true, and any block-ending route that
        /// already has an instance in the current block. RejectedChildActivities from the
        /// constructor prunes the walk.
        /// </summary>
        public List<int> EvaluateRoutes()
        {
            var trace = this.GetTrace("EvaluateRoutes");
            trace.TraceEnter();

            var validatedRoutes = new List<int>();
            var visitedActivities = new List<int>();
            var routes = new List<int>();

            // If the route does not exist (test done at the constructor) do nothing
            if (!this.isRouteDetected)
            {
                // When the constructor found no non-split ROUTE target, the process definition is
                // queried. A process without any non-split ROUTE returns an empty list before any
                // graph is built.
                if (!this.IsActivityRouteExists())
                {
                    trace.TraceInformation("No route activities in the process");

                    trace.TraceReturnValue(validatedRoutes);

                    return validatedRoutes;
                }
            }

            // The block activity is passed to the RequestGraph and used by the begin-block test in
            // GetImpactedRoutes. It stays null when the action has no block instance or the lookup
            // finds nothing.
            if (this.activityInstanceBlockId.HasValue && !this.activityBlockId.HasValue)
                this.activityBlockId = this.GetActivityBlockId();

            this.requestGraph = new RequestGraph(this.myDataAccess, this.processInstanceId, processId, this.activityBlockId);
            // The walk starts at the completed activity with an empty visited list and fills
            // routes in discovery order, without duplicates.
            this.GetImpactedRoutes(this.activityId, visitedActivities, routes);

            foreach (var routeActivityId in routes)
            {
                if (routeActivityId == this.activityId)
                {
                    trace.TraceInformation("The route is the activity that has been completed");
                    continue;
                }

                // The visited list is reset for each route, so the parent-path check for one route
                // starts from the completed activity alone.
                visitedActivities = new List<int> { this.activityId };

                if (routes.Count == 0)
                {
                    if (!this.IsActionRouteEndBlockExists(routeActivityId))
                        validatedRoutes.Add(routeActivityId);
                }
                else
                {
                    // Each route is checked against the whole routes list. It is dropped if the
                    // parent-path check answers true or if an instance of it already exists in the
                    // current block instance.
                    if (this.requestGraph.IsActivityInParentPath(routeActivityId, routeActivityId, visitedActivities, routes) ||
                        this.IsActionRouteEndBlockExists(routeActivityId))
                        continue;
                    validatedRoutes.Add(routeActivityId);
                }
            }
            trace.TraceReturnValue(validatedRoutes);

            return validatedRoutes;
        }

        /// <summary>
        /// Returns false as soon as any parent activity of the route has an open action. Otherwise
        /// it returns true unless every parent is settled, meaning the parent has no action at all
        /// or every transition from it to the route fails. evaluatedParentActionCounter sums
        /// GetActionCountByActivity(parent, false) over the parents examined, so 0 tells
        /// GetImpactedRoutes that none of them had any.
        /// </summary>
        private bool EvaluateRouteIncomingTransitions(int routeActivityId, out int evaluatedParentActionCounter)
        {
            var trace = this.GetTrace("EvaluateRouteIncomingTransitions", new List<KeyValuePair<string, object>>
            {
                new KeyValuePair<string, object>("routeActivityId", routeActivityId),
                new KeyValuePair<string, object>("evaluatedParentActionCounter", null)
            });

            trace.TraceEnter();

            var validatedParentActions = 0;
            evaluatedParentActionCounter = 0;

            // Parents come from requestGraph.ActivityParents. A self-loop parent is skipped here
            // but still counted in the total below, so its presence alone keeps the result true
            // whenever no open action is found.
            foreach (var parentActivityId in this.requestGraph.ActivityParents[routeActivityId])
            {
                // For each activity instance that has an open action, see if are still be used
                // by any incoming transition
                //if the route == routeActivityId => skip, direct loop => impact
                if (routeActivityId == parentActivityId)
                {
                    trace.TraceInformation($"From {parentActivityId} to {routeActivityId} is a direct loop");
                    continue;
                }

                // An open action on any parent ends the evaluation with false. The counter then
                // holds the sum for the parents examined before it.
                if (this.requestGraph.GetActionCountByActivity(parentActivityId, true) > 0)
                {
                    trace.TraceInformation($"From {parentActivityId} to {routeActivityId}: The parent activity has an open action");
                    trace.TraceReturnValue(false);
                    return false;
                }

                var actionCount = this.requestGraph.GetActionCountByActivity(parentActivityId, false);
                if (actionCount > 0)
                {
                    // The exception type of the parent's last action is compared below with the
                    // exception-typed transitions.
                    var lastExceptionTypeId = this.requestGraph.GetLastActionExceptionByActivity(parentActivityId);

                    // Get the list of incoming flows from this parent activity
                    var transitionsCount =
                        this.requestGraph.Transitions[parentActivityId + "," + routeActivityId.ToString()].Count;

                    // Transitions are looked up by the key "parent,route", for example "4,9". A
                    // parent is settled only when the failure count reaches the number of
                    // transitions under that key.
                    var conditionEvaluationFailCount = 0;

                    foreach (var transitionId in this.requestGraph.Transitions[parentActivityId + "," + routeActivityId.ToString()])
                    {
                        trace.TraceInformation($"From {parentActivityId} to {routeActivityId}: Evaluate transition {transitionId}");

                        // flow have an exception test
                        if (!this.requestGraph.ExceptionsByTransition[transitionId].Equals(""))
                        {
                            // A transition carrying an exception type is judged without scripts.
                            // DEFAULTEXCEPTION is skipped and never counts as failing, a different
                            // exception type fails, and the same type passes.
                            if (this.requestGraph.ExceptionsByTransition[transitionId].Equals("DEFAULTEXCEPTION"))
                            {
                                trace.TraceInformation($"From {parentActivityId} to {routeActivityId}: Transition {transitionId} is a DEFAULTEXCEPTION");
                                continue;
                            }


                            if (!lastExceptionTypeId.Equals(this.requestGraph.ExceptionsByTransition[transitionId]))
                            {
                                trace.TraceInformation($"From {parentActivityId} to {routeActivityId}: Transition {transitionId} is a different exception");
                                conditionEvaluationFailCount++;
                            }
                            else
                            {
                                trace.TraceInformation($"From {parentActivityId} to {routeActivityId}: Transition {transitionId} is the same exception");
                            }
                            continue;
                        }


                        // flow have a condition test
                        // Evaluate each flow condition
                        if (!this.EvaluateTransitionCondition(this.GetTransition(transitionId), true))
                        {
                            // Reaching this point means the re-read transition failed in route
                            // impact mode, where an OTHERWISE passes only if its source evaluation
                            // would choose it.
                            trace.TraceInformation($"From {parentActivityId} to {routeActivityId}: Transition {transitionId} condition is rejected");
                            conditionEvaluationFailCount++; // There is something to evaluate
                        }
                        else
                        {
                            trace.TraceInformation($"From {parentActivityId} to {routeActivityId}: Transition {transitionId} condition is valid");
                        }

                    }


                    // If all transitions conditions evaluation are failing
                    if (conditionEvaluationFailCount == transitionsCount)
                        validatedParentActions++;
                }
                else // no action
                {
                    // A parent with no action counts as settled, just like a parent whose
                    // transitions to the route all failed.
                    trace.TraceInformation($"From {parentActivityId} to {routeActivityId}: the parent activity has no action");
                    validatedParentActions++;
                }

                // actionCount is 0 for a parent without actions, so only parents that had actions
                // raise the counter.
                evaluatedParentActionCounter += actionCount;
            }

            var activityParents = this.requestGraph.ActivityParents[routeActivityId].Count;

            // Example: parent P1 has no action, and P2 has actions, none open, with one passing
            // transition. That gives 1 settled parent out of 2, so the result is true. If P2's
            // transition also failed, 2 of 2 would be settled and the result would be false. A
            // parent whose only transition is DEFAULTEXCEPTION records no failure and is never
            // settled.
            var routeResult = validatedParentActions != activityParents;

            trace.TraceReturnValue(routeResult);

            return routeResult;
        }

        #region Some utilities

        // return { ID_TRANSITION, ID_ACTIVITY_FROM, ID_ACTIVITY_TO, ID_CONDITION_TYPE ,CONDITION, CONDITION_LANG}
        private DataRow GetTransition(int transitionId)
        {
            var trace = this.GetTrace("GetTransition", new List<KeyValuePair<string, object>>
            {
                new KeyValuePair<string, object>("transitionId", transitionId)
            });
            trace.TraceEnter();


            var sql = "SELECT PT.ID_TRANSITION,PT.ID_ACTIVITY_FROM, PT.ID_ACTIVITY_TO, PT.ID_CONDITION_TYPE,PT.CONDITION, PT.CONDITION_LANG" +
                " FROM WFPROCESS_TRANSITION PT,WFPROCESS_INST PI WHERE PT.ID_PROCESS=PI.ID_PROCESS AND PI.ID_PROCESS_INST=@processInstanceId AND PT.ID_TRANSITION=@transitionId";
            var ht = new Hashtable { { "@processInstanceId", processInstanceId }, { "@transitionId", transitionId } };

            var ds = this.myDataAccess.ExecuteQuery(sql, ht, "WFPROCESS_TRANSITION");

            // A transition id not found in this instance's process raises
            // InvalidOperationException instead of returning null; otherwise only the first row is
            // returned.
            if (ds.Tables[0].Rows.Count == 0)
            {
                var ex = new InvalidOperationException("The transition does not exist.");
                trace.TraceThrow(ex);
                throw ex;
            }

            var conditionRow = ds.Tables[0].Rows[0];

            trace.TraceReturnValue(conditionRow);

            return conditionRow;
        }

        /// <summary>
        /// Depth-first walk over requestGraph.ActivityChildren starting from activityFromId. It
        /// collects every non-split ROUTE whose incoming transitions still hold and whose parent
        /// paths have no open action. It does not walk past a route it has collected. It skips
        /// rejected children and activities that open another block. A child with no actions on its
        /// parents ends the current level at once.
        /// </summary>
        private void GetImpactedRoutes(int activityFromId, List<int> visitedActivities, List<int> impactedRouteActivities)
        {
            var trace = this.GetTrace("GetImpactedRoutes", new List<KeyValuePair<string, object>>
            {
                new KeyValuePair<string, object>("activityFromId", activityFromId),
                new KeyValuePair<string, object>("visitedActivities", visitedActivities),
                new KeyValuePair<string, object>("impactedRouteActivities", impactedRouteActivities)
            });

            trace.TraceEnter();

            // Avoid to enter in an infinite loop
            if (visitedActivities.Contains(activityFromId))
            {
                trace.TraceInformation($"Activity {activityFromId} already been visited");

                trace.TraceReturnValue(impactedRouteActivities);

                return;
            }

            // The activity is marked before its children are explored, so a cycle leading back to
            // it stops at the visited check.
            visitedActivities.Add(activityFromId);

            // An activity missing from ActivityChildren has no outgoing transitions in the graph
            // and ends this branch.
            if (!this.requestGraph.ActivityChildren.ContainsKey(activityFromId))
            {
                trace.TraceInformation($"Activity {activityFromId} has no child");

                trace.TraceReturnValue(impactedRouteActivities);
                return;
            }

            // RejectedChildActivities comes from the completed activity's own evaluation but is
            // applied at every depth. An id rejected there is also skipped when it is reached from
            // other activities.
            foreach (var childActivityId in this.requestGraph.ActivityChildren[activityFromId])
            {
                // Rejected activities (or transitions to)are ignored
                if (this.RejectedChildActivities.Contains(childActivityId))
                {
                    trace.TraceInformation($"Child activity {childActivityId} has been rejected");
                    continue;
                }


                // Self-loops are skipped, which also keeps a self-looping route out of the route
                // checks below.
                if (childActivityId == activityFromId)
                {
                    trace.TraceInformation($"Child activity {childActivityId} is a direct loop");
                    continue;
                }

                // Retain also routes that do not been evaluated
                var impact = false;

                // Only non-split ROUTE children are evaluated as routes. Split routes and other
                // activities fall to the branch that checks their parents for actions.
                if (this.requestGraph.ActivitiesType[childActivityId].Equals("ROUTE") &&
                    !this.requestGraph.ActivitiesSplit.Contains(childActivityId))
                {
                    // If there is a route that is not a SPLIT then we can skip
                    // all the other route activities because their states have no
                    // node to be consumed

                    trace.TraceInformation($"Child activity {childActivityId} is a route");

                    // Evaluate this route if the incoming flows could be evaluated
                    if (this.EvaluateRouteIncomingTransitions(childActivityId, out var evalActionCount))
                    {
                        // The incoming transitions still hold. The route is collected only if
                        // requestGraph finds no open action along its parent paths, and it is not
                        // added twice.
                        trace.TraceInformation($"Child activity {childActivityId} is a route with valid transition to it");

                        // The route check is ok
                        // Now, evaluate if one of the parent has an open action in its path
                        impact = this.requestGraph.IsActivityParentPathHasNoOpenActions(childActivityId);

                        trace.TraceInformation(impact ? $"Child activity {childActivityId} is a route impacted" : $"Child activity {childActivityId} is a route not impacted");

                        if (impact)
                            if (!impactedRouteActivities.Contains(childActivityId))
                                impactedRouteActivities.Add(childActivityId);
                    }
                    else if (evalActionCount == 0) // there are no incoming activity instances
                    {
                        // Nothing to consume => stop the investigation
                        visitedActivities.Add(childActivityId);

                        // None of the route's parents had any action. The child is marked visited,
                        // and the return ends this whole level, so later children of
                        // activityFromId are not explored.
                        trace.TraceInformation($"Child activity {childActivityId} is a route that has no evaluated incoming activity instances");

                        trace.TraceReturnValue(impactedRouteActivities);

                        return;
                    }
                }
                else if (!this.requestGraph.IsActivityParentsHasActions(childActivityId))
                {
                    // All incoming actions are consumed => stop the investigation
                    visitedActivities.Add(childActivityId);

                    // A child that is not a non-split route ends the level in the same way when
                    // requestGraph reports no actions on its parents.
                    trace.TraceInformation($"Child activity {childActivityId} has no incoming activity instances");

                    trace.TraceReturnValue(impactedRouteActivities);
                    return;
                }

                // A child reaching this point is either an activity whose parents have actions or
                // a non-split route that was not collected. A collected route is never walked
                // past.
                if (impact)
                    continue;

                // Same lazy lookup as in EvaluateRoutes. While activityInstanceBlockId has a value
                // and the lookup keeps returning null, the query is repeated here on each pass.
                if (this.activityInstanceBlockId.HasValue && !this.activityBlockId.HasValue)
                    this.activityBlockId = this.GetActivityBlockId();

                // The block of the route of the activity instance being executed is not the current block
                if (this.activityBlockId != childActivityId && this.IsActivityBeginBlock(childActivityId))
                {
                    // A child that opens a block is not entered unless it is the current block's
                    // activity. A null activityBlockId never equals an int, so with no block every
                    // begin-block child is skipped.
                    trace.TraceInformation($"Child activity {childActivityId} is a begin block that is not in the current block {this.activityBlockId}");
                    continue;
                }

                // Recurse to explore the child activity path
                trace.TraceInformation($"Recurse to explore the child activity {childActivityId} sub path");

                // The same two list objects are passed down the recursion, so visits and collected
                // routes from deeper levels build up in the caller's lists.
                this.GetImpactedRoutes(childActivityId, visitedActivities, impactedRouteActivities);
            }



            trace.TraceReturnValue(impactedRouteActivities);
        }

        /// <summary>
        /// True when the process has at least one ROUTE whose ID_ACTIVITY_BLOCK is the given
        /// activity.
        /// </summary>
        private bool IsActivityBeginBlock(int beginBlockActivityId)
        {
            var trace = this.GetTrace("IsActivityBeginBlock", new List<KeyValuePair<string, object>>
            {
                new KeyValuePair<string, object>("beginBlockActivityId", beginBlockActivityId)
            });

            trace.TraceEnter();

            var routeCounter = DataAccess.GetInt32FieldValue(
                this.myDataAccess.ExecuteScalar("SELECT COUNT(*) FROM WFACTIVITY WHERE ID_PROCESS=@ID_PROCESS" +
                " AND ID_ACTIVITY_BLOCK=@ID_ACTIVITY_BLOCK AND ID_ACTIVITY_TYPE='ROUTE'", new Hashtable
                {
                    {"@ID_PROCESS", this.processId},
                    {"@ID_ACTIVITY_BLOCK", beginBlockActivityId}
                }, 0), 0) > 0;

            trace.TraceReturnValue(routeCounter);

            return routeCounter;
        }

        /// <summary>
        /// True when the given activity is itself a ROUTE with a non-null ID_ACTIVITY_BLOCK, the
        /// same link IsActivityBeginBlock looks for from the block's side.
        /// </summary>
        private bool IsActivityRouteEndBlock(int routeActivityId)
        {
            var trace = this.GetTrace("IsActivityRouteEndBlock", new List<KeyValuePair<string, object>>
            {
                new KeyValuePair<string, object>("routeActivityId", routeActivityId)
            });

            trace.TraceEnter();

            var result = DataAccess.GetInt32FieldValue(
                this.myDataAccess.ExecuteScalar("SELECT COUNT(*) FROM WFACTIVITY WHERE ID_PROCESS=@ID_PROCESS" +
                                                " AND ID_ACTIVITY=@ID_ACTIVITY AND ID_ACTIVITY_TYPE='ROUTE' AND ID_ACTIVITY_BLOCK IS NOT NULL", new Hashtable
                                                {
                                                    {"@ID_PROCESS", this.processId},
                                                    {"@ID_ACTIVITY", routeActivityId}
                                                }, 0), 0) > 0;

            trace.TraceReturnValue(result);

            return result;
        }

        /// <summary>
        /// Returns false for any activity that is not such a block-bound route. Otherwise it
        /// returns true when this process instance already has an instance of it whose
        /// ID_ACTIVITY_INST_BLOCK is activityInstanceBlockId. EvaluateRoutes uses it to drop routes
        /// already instantiated in this block.
        /// </summary>
        private bool IsActionRouteEndBlockExists(int routeActivityId)
        {
            var trace = this.GetTrace("IsActionRouteEndBlockExists", new List<KeyValuePair<string, object>>
            {
                new KeyValuePair<string, object>("routeActivityId", routeActivityId)
            });

            trace.TraceEnter();

            if (!this.IsActivityRouteEndBlock(routeActivityId))
            {
                trace.TraceReturnValue(false);
                return false;
            }

            var result = DataAccess.GetInt32FieldValue(this.myDataAccess.ExecuteScalar("SELECT COUNT(*) FROM WFACTIVITY_INST" +
                " WHERE ID_PROCESS_INST=@ID_PROCESS_INST AND ID_PROCESS=@ID_PROCESS AND ID_ACTIVITY=@ID_ACTIVITY AND ID_ACTIVITY_INST_BLOCK=@ID_ACTIVITY_INST_BLOCK", new Hashtable
                {
                    {"@ID_PROCESS_INST", this.processInstanceId},
                    {"@ID_PROCESS", this.processId},
                    {"@ID_ACTIVITY", routeActivityId},
                    {"@ID_ACTIVITY_INST_BLOCK", this.activityInstanceBlockId}
                }, 0), 0) > 0;

            trace.TraceReturnValue(result);

            return result;
        }

        /// <summary>
        /// True when the process definition contains a ROUTE whose SPLIT is null or anything other
        /// than 'Y'. Split routes are left out, matching the constructor, which treats them as
        /// ordinary targets.
        /// </summary>
        public bool IsActivityRouteExists()
        {
            var trace = this.GetTrace("IsActivityRouteExists");

            trace.TraceEnter();

            // SPLIT should be managed in order to avoid deadlocks
            var sql = "SELECT COUNT(WFA.ID_ACTIVITY) FROM WFPROCESS WFP, WFACTIVITY WFA WHERE WFP.ID_PROCESS=@ID_PROCESS" +
                " AND WFA.ID_PROCESS=WFP.ID_PROCESS AND WFA.ID_ACTIVITY_TYPE='ROUTE' AND (WFA.SPLIT IS NULL OR WFA.SPLIT<>'Y')";

            var ht = new Hashtable { { "@ID_PROCESS", this.processId } };
            var result = DataAccess.GetInt32FieldValue(this.myDataAccess.ExecuteScalar(sql, ht), 0) > 0;

            trace.TraceReturnValue(result);
            return result;
        }

        /// <summary>
        /// Resolves the activity definition id of the block instance activityInstanceBlockId. It
        /// returns null when that instance does not exist in this process instance or its
        /// ID_ACTIVITY is null. Callers invoke it only when activityInstanceBlockId has a value.
        /// </summary>
        private int? GetActivityBlockId()
        {
            var trace = this.GetTrace("GetActivityBlockId");
            trace.TraceEnter();

            var sql = $"SELECT ID_ACTIVITY FROM WFACTIVITY_INST WHERE ID_PROCESS_INST=@ID_PROCESS_INST AND ID_ACTIVITY_INST=@ID_ACTIVITY_INST";
            var ht = new Hashtable { { "@ID_PROCESS_INST", this.processInstanceId }, { "@ID_ACTIVITY_INST", this.activityInstanceBlockId } };

            var ds = this.myDataAccess.ExecuteQuery(sql, ht, "WFACTIVITY_INST");

            if (ds.Tables[0].Rows.Count == 0)
            {
                trace.TraceReturnValue(null);
                return null;
            }

            var result = DataAccess.GetNullableInt32FieldValue(ds.Tables[0].Rows[0], "ID_ACTIVITY");

            trace.TraceReturnValue(result);

            return result;
        }
        #endregion

        #endregion Methods

        #region Properties

        /// <summary>
        /// Targets of the completed activity that passed evaluation, without non-split ROUTE
        /// targets. An id can repeat when several transitions to it passed.
        /// </summary>
        public List<int> ValidatedChildActivities { get; }

        /// <summary>
        /// Targets that failed evaluation, with every validated id removed; ids can repeat, and
        /// non-split ROUTE targets can appear. GetImpactedRoutes skips every id listed here.
        /// </summary>
        public List<int> RejectedChildActivities { get; }

        #endregion Properties

        #region ClassInstance

        /// <summary>
        /// Fixed for each instance and handed to every TraceMethod it creates, so all trace calls
        /// of one engine carry the same values.
        /// </summary>
        private readonly string classInstanceId;
        private readonly DateTime classInstanceCreatedAt;

        /// <summary>
        /// Creates a new TraceMethod on each call; parameters may be null for methods that pass
        /// none.
        /// </summary>
        private TraceMethod GetTrace(string methodName, List<KeyValuePair<string, object>> parameters = null)
        {
            return new TraceMethod(
                MyTraceSource
                , methodName
                , parameters
                , this.classInstanceId
                , this.classInstanceCreatedAt
            );
        }

        #endregion

    }
}
