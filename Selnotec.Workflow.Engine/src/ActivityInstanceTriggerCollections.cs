/*
 * Loads the activity graph and activity-instance data for one process and one of its instances,
 * all inside a single constructor that runs up to three queries through DataAccess. The first
 * query gives each activity's type, its instance count and its open instance count within the
 * process instance. If no activity has type ROUTE, the constructor stops there and leaves the
 * transition and instance maps empty. Otherwise it reads the process transitions into predecessor,
 * successor, exception-type and pair-to-transition maps, and then reads the instance's activity
 * instances. Callers read the results through getter-only properties that return the dictionaries
 * themselves.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

using Selnotec.My.Data;

using Selnotec.Workflow.Security;

namespace Selnotec.Workflow.Engine
{
    /// <summary>
    /// The maps are filled only in the constructor, and no member of this class changes them
    /// afterwards, but a caller holding a property value can change it.
    /// </summary>
    internal class ActivityInstanceTriggerCollections
    {
        #region Attributes
        /// <summary>
        /// Keyed by target activity id, with one entry per transition into it, so a source linked
        /// by two transitions is listed twice.
        /// </summary>
        private Dictionary<int, List<int>> allSupActivities;
        /// <summary>
        /// Keyed by source activity id, listing target activity ids with one entry per transition,
        /// the mirror of allSupActivities.
        /// </summary>
        private Dictionary<int, List<int>> allInfActivities;
        /// <summary>
        /// Keyed by the text "from,to" of two activity ids, for example "12,15", and listing every
        /// transition id between that ordered pair.
        /// </summary>
        private Dictionary<string, List<int>> allTransitionIDs;
        /// <summary>
        /// Filled for every activity of the process, even when no ROUTE activity is found.
        /// </summary>
        private Dictionary<int, string> allActivityType;
        /// <summary>
        /// Maps a transition id to its ID_EXCEPTION_TYPE, or to an empty string when the column
        /// yields no value.
        /// </summary>
        private Dictionary<int, string> allExceptionTypes;
        /// <summary>
        /// Maps an activity instance id to its exception type.
        /// </summary>
        private Dictionary<int, string> allActivityInstException;
        /// <summary>
        /// Instance counts per activity within the process instance, or -1 when the column yields
        /// no value.
        /// </summary>
        private Dictionary<int, int> allParentCounts;
        /// <summary>
        /// Counts only the instances whose ID_STATE is 'open'.
        /// </summary>
        private Dictionary<int, int> allParentOpenCounts;
        /// <summary>
        /// Holds the last row the third query returns for each activity; that query has no ORDER
        /// BY, so which instance is last depends on the database.
        /// </summary>
        private Dictionary<int, int> allActivityInst;
        public Dictionary<int, List<int>> AllSupActivities
        {
            get
            {
                return allSupActivities;
            }
        }

        public Dictionary<int, List<int>> AllInfActivities
        {
            get
            {
                return allInfActivities;
            }
        }
        public Dictionary<int, string> AllActivityType
        {
            get
            {
                return allActivityType;
            }
        }
        public Dictionary<int, int> AllParentCounts
        {
            get
            {
                return allParentCounts;
            }
        }
        public Dictionary<int, int> AllParentOpenCounts
        {
            get
            {
                return allParentOpenCounts;
            }
        }

        public Dictionary<int, string> AllExceptionTypes
        {
            get
            {
                return allExceptionTypes;
            }
        }

        public Dictionary<string, List<int>> AllTransitionIDs
        {
            get
            {
                return allTransitionIDs;
            }
        }

        public Dictionary<int, int> AllActivityInst
        {
            get
            {
                return allActivityInst;
            }
        }

        public Dictionary<int, string> AllActivityInstException
        {
            get
            {
                return allActivityInstException;
            }
        }
        #endregion Attributes
        #region Constructors
        /// <summary>
        /// isRoute is reset to false and then set true when any activity of the process has type
        /// ROUTE. Dictionary.Add throws ArgumentException on a repeated key, so a repeated
        /// activity, transition or activity instance id stops construction.
        /// </summary>
        public ActivityInstanceTriggerCollections(int processId, int processInstanceId, int activityInstanceId,
                                                    ref bool isRoute, DataAccess myDataAccess,
                                                    WorkflowUserIdentity connectedUserIdentity,
                                                    WorkflowUserIdentity requesterUserIdentity)
        {

            string theSqlQuery = null;
            string exceptionType;
            int transitionId;
            int activityIdFrom;
            int activityIdTo;
            int activityTypeIdFrom;
            int activityInstId;

            DataSet theInstancesSet = null;
            Hashtable sqlParameters = null;

            isRoute = false;
            allSupActivities = new Dictionary<int, List<int>>();
            allInfActivities = new Dictionary<int, List<int>>();
            allActivityType = new Dictionary<int, string>();
            allParentCounts = new Dictionary<int, int>();
            allParentOpenCounts = new Dictionary<int, int>();
            allExceptionTypes = new Dictionary<int, string>();
            allTransitionIDs = new Dictionary<string, List<int>>();
            allActivityInst = new Dictionary<int, int>();
            allActivityInstException = new Dictionary<int, string>();

            // One parameter table serves all three queries: the transitions query reads only
            // @processId, and the instances query reads only @processInstanceId.
            sqlParameters = new Hashtable();
            //Get the activity from,will determine the trigger logic
            theSqlQuery = "SELECT A.ID_ACTIVITY, A.ID_ACTIVITY_TYPE, " +
                             "	(SELECT COUNT(*) FROM WFACTIVITY_INST AI " +
                             "	 WHERE AI.ID_PROCESS_INST=@processInstanceId" +
                             "	 AND AI.ID_ACTIVITY = A.ID_ACTIVITY) AS NBINST, " +
                                 "	(SELECT COUNT(*) FROM WFACTIVITY_INST AIO " +
                             "	 WHERE AIO.ID_PROCESS_INST=@processInstanceId" +
                             "	 AND AIO.ID_ACTIVITY = A.ID_ACTIVITY" +
                             "	 AND AIO.ID_STATE = 'open') AS NBINST_OPEN" +
                         "	 FROM " +
                         "	WFACTIVITY A" +
                         "	 WHERE" +
                         "	A.ID_PROCESS=@processId";


            sqlParameters.Add("@processInstanceId", processInstanceId);
            sqlParameters.Add("@processId", processId);
            theInstancesSet = myDataAccess.ExecuteQuery(theSqlQuery, sqlParameters, "PARENTS");
            //Get all the activities from which the current activity might come 
            foreach (DataRow theInstanceRow in theInstancesSet.Tables["PARENTS"].Rows)
            {
                // Missing values read as -1 for integers or as an empty string, and a -1 id would
                // become a key.
                activityTypeIdFrom = DataAccess.GetInt32FieldValue(theInstanceRow, "ID_ACTIVITY", -1);
                allParentOpenCounts.Add(activityTypeIdFrom, DataAccess.GetInt32FieldValue(theInstanceRow, "NBINST_OPEN", -1));
                allParentCounts.Add(activityTypeIdFrom, DataAccess.GetInt32FieldValue(theInstanceRow, "NBINST", -1));
                allActivityType.Add(activityTypeIdFrom, DataAccess.GetStringFieldValue(theInstanceRow, "ID_ACTIVITY_TYPE", string.Empty));
                // The match against "ROUTE" is case-sensitive, and once a row matches the flag
                // stays set, so it describes the whole process rather than one activity.
                if (DataAccess.GetStringFieldValue(theInstanceRow, "ID_ACTIVITY_TYPE", string.Empty).Equals("ROUTE"))
                {
                    isRoute = true;
                }
            }
            // Without a ROUTE activity, the transition and instance maps stay empty but non-null.
            if (!isRoute)
            {
                theInstancesSet.Dispose();
                return;
            }
            // Transitions with a null target are excluded, so every entry names both ends.
            theSqlQuery = "SELECT T.ID_ACTIVITY_FROM, T.ID_ACTIVITY_TO, T.ID_TRANSITION, T.ID_EXCEPTION_TYPE FROM WFPROCESS_TRANSITION T  WHERE T.ID_PROCESS=@processId AND T.ID_ACTIVITY_TO IS NOT NULL ";
            if (theInstancesSet != null)
            {
                theInstancesSet.Dispose();
            }
            theInstancesSet = myDataAccess.ExecuteQuery(theSqlQuery, sqlParameters, "TRANSITIONS");
            foreach (DataRow theInstanceRow in theInstancesSet.Tables["TRANSITIONS"].Rows)
            {
                activityIdFrom = DataAccess.GetInt32FieldValue(theInstanceRow, "ID_ACTIVITY_FROM", -1);
                activityIdTo = DataAccess.GetInt32FieldValue(theInstanceRow, "ID_ACTIVITY_TO", -1);
                exceptionType = DataAccess.GetStringFieldValue(theInstanceRow, "ID_EXCEPTION_TYPE", string.Empty);
                transitionId = DataAccess.GetInt32FieldValue(theInstanceRow, "ID_TRANSITION", -1);
                // Example: transitions 7 and 8, both from 12 to 15, give allInfActivities[12] =
                // [15, 15], allSupActivities[15] = [12, 12] and allTransitionIDs["12,15"] = [7,
                // 8].
                if (!allInfActivities.ContainsKey(activityIdFrom))
                {
                    allInfActivities.Add(activityIdFrom, new List<int>());
                }
                allInfActivities[activityIdFrom].Add(activityIdTo);

                if (!allSupActivities.ContainsKey(activityIdTo))
                {
                    allSupActivities.Add(activityIdTo, new List<int>());
                }
                allSupActivities[activityIdTo].Add(activityIdFrom);


                // Throws if the query returns the same transition id twice.
                allExceptionTypes.Add(transitionId, exceptionType);

                if (!allTransitionIDs.ContainsKey(activityIdFrom.ToString() + "," + activityIdTo.ToString()))
                {
                    allTransitionIDs.Add(activityIdFrom.ToString() + "," + activityIdTo.ToString(), new List<int>());
                }
                allTransitionIDs[activityIdFrom.ToString() + "," + activityIdTo.ToString()].Add(transitionId);
            }

            //Now to the activity instances
            theSqlQuery = " SELECT ID_ACTIVITY_INST, ID_EXCEPTION_TYPE, ID_ACTIVITY " +
                    " FROM WFACTIVITY_INST WHERE ID_PROCESS_INST=@processInstanceId";
            if (theInstancesSet != null)
            {
                theInstancesSet.Dispose();
            }
            theInstancesSet = myDataAccess.ExecuteQuery(theSqlQuery, sqlParameters, "ACTIVITY_INST");
            foreach (DataRow theInstanceRow in theInstancesSet.Tables["ACTIVITY_INST"].Rows)
            {
                activityTypeIdFrom = DataAccess.GetInt32FieldValue(theInstanceRow, "ID_ACTIVITY", -1);
                activityInstId = DataAccess.GetInt32FieldValue(theInstanceRow, "ID_ACTIVITY_INST", -1);
                exceptionType = DataAccess.GetStringFieldValue(theInstanceRow, "ID_EXCEPTION_TYPE", string.Empty);
                // The entry is overwritten rather than added, so an activity with several
                // instances keeps only the last one read.
                if (allActivityInst.ContainsKey(activityTypeIdFrom))
                {
                    allActivityInst[activityTypeIdFrom] = activityInstId;
                }
                else
                {
                    allActivityInst.Add(activityTypeIdFrom, activityInstId);
                }

                // Every instance gets an entry here, not only the last one kept for each activity.
                allActivityInstException.Add(activityInstId, exceptionType);
            }

            // Each dataset is disposed before the next query and after the last one; only the int
            // and string values read from it stay in the maps.
            if (theInstancesSet != null)
            {
                theInstancesSet.Dispose();
            }
            sqlParameters = null;
        }
        #endregion Constructors
    }
}
