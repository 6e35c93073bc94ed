/*
 * Computes integer counts and result DataSets by assembling SQL text from stored fragments and
 * running it through one DataAccess instance, held in dataAccess and exposed to the base class as
 * fd. Each public query method follows the same pattern. If no transaction is open and the
 * provider is SQL Server, it opens a ReadUncommitted transaction and commits it in a finally
 * block. When isProcessSupervisorWithLimitedAccessRight is true, the filter criteria, the caller's
 * supervisor subquery and, where used, the current UTC time are written into the SQL as literal
 * text and run without parameters. Otherwise the criteria and the time travel in a parameter
 * Hashtable that is merged with parametersRelevantData. The DataSet methods run several queries in
 * sequence and reshape or combine the tables only after the transaction has been closed.
 */
using System;
using System.Collections;
using System.Data;
using System.Text;
using Selnotec.My.Collections;
using Selnotec.My.Data;
namespace Selnotec.Workflow.Reports;

/// <summary>
/// Every method reads the dataAccess field at call time, so a DataAccess assigned later through fd
/// is used by all subsequent calls.
/// </summary>
public class ScoreboardManager : ReportManager {
    /// <summary>
    /// Shared connection and transaction state for every query method. Its IsActiveTransaction
    /// value decides whether a method opens and commits its own transaction. A caller's transaction
    /// on the same object is therefore joined and left open rather than committed here.
    /// </summary>
    internal DataAccess dataAccess;

    /// <summary>
    /// Creates a DataAccess from a single provider name and connection string and chains to the
    /// DataAccess constructor, so every construction path ends with dataAccess set.
    /// </summary>
    public ScoreboardManager(string providerName, string connectionString) : this(new DataAccess(providerName, connectionString)) {
    }

    public ScoreboardManager(DataAccess parentDataAccess) {
        // Assigns through the fd property, whose setter writes the dataAccess field, so the
        // caller's DataAccess becomes the one every query uses.
        fd = parentDataAccess;
    }

    public ScoreboardManager(KeyedList providerNames, KeyedList connectionStrings, bool useDistributedDatabaseSource) {
        // Uses the second provider/connection pair (index 1) only when the distributed source is
        // requested and more than one connection string exists; otherwise it uses index 0.
        // Example: two connection strings with the flag true select index 1, while one string or
        // the flag false selects index 0. providerNames is read at the same index, so it needs an
        // entry at that position too.
        if (useDistributedDatabaseSource && connectionStrings.Count > 1) {
            dataAccess = new DataAccess(Convert.ToString(providerNames[1]), Convert.ToString(connectionStrings[1]));
            return;
        }
        dataAccess = new DataAccess(Convert.ToString(providerNames[0]), Convert.ToString(connectionStrings[0]));
    }

    /// <summary>
    /// Runs once, before the first instance is created or any static member is used. It makes three
    /// calls in the order written, whose effects are not visible in this class.
    /// </summary>
    static ScoreboardManager() {
        g.i.dw();
        g.j.dx();
        g.h.dv();
    }

    /// <summary>
    /// Overrides the base member so code in ReportManager reaches the same DataAccess. The getter
    /// and setter read and write the dataAccess field directly, so both names always refer to one
    /// object.
    /// </summary>
    internal override DataAccess fd {
        get => dataAccess; 
        set => dataAccess = value; 
    }

    /// <summary>
    /// Returns one integer from a scalar query built from four fixed fragments, then the filter
    /// criteria and the caller's relevant-data condition. The value is read through
    /// GetInt32FieldValue with 0 passed as its fallback argument.
    /// </summary>
    public int CountNbOfRunningRequest(FilterCriteriaCollection filterCriterias, string conditionOnRelevantData, Hashtable parametersRelevantData, bool isProcessSupervisorWithLimitedAccessRight, string sqlQueryProcessInstancesForSupervisor) {
        var stringBuilder = new StringBuilder();
        Hashtable hashtable = null;
        int result = -1;
        // True only when no transaction is open yet. The same flag gates the commit in finally, so
        // a method commits only a transaction it began itself and leaves an outer caller's
        // transaction untouched.
        bool flag = !dataAccess.IsActiveTransaction;
        // The transaction is opened only on SQL Server. ReadUncommitted lets the query read rows
        // without waiting on locks held by writers, at the cost of possibly seeing uncommitted
        // changes. On other providers no transaction is opened here.
        if (flag && dataAccess.ProviderDbms == Dbms.SQLServer) {
            dataAccess.BeginTransaction(IsolationLevel.ReadUncommitted);
        }
        // The query is built and run inside try, so the commit in finally runs even when building
        // or executing throws; the exception still propagates after the commit.
        try {
        stringBuilder.Append(f.du(650));
        stringBuilder.Append(f.du(651));
        stringBuilder.Append(f.du(652));
        stringBuilder.Append(f.du(653));
        // In the supervisor path, Helper.BuildFilterCriterias renders the criteria as literal SQL
        // and the caller's subquery is wrapped between f.du(35) and f.du(25). The text then runs
        // without parameters, so parametersRelevantData is not sent and conditionOnRelevantData is
        // executed exactly as written.
        if (isProcessSupervisorWithLimitedAccessRight) {
            stringBuilder.Append(Helper.BuildFilterCriterias(dataAccess.ProviderName, filterCriterias, f.du(23)));
            stringBuilder.Append(f.du(35) + sqlQueryProcessInstancesForSupervisor + f.du(25));
            // The caller's condition is appended verbatim after f.du(22). An empty condition
            // therefore adds only that fragment.
            stringBuilder.Append(f.du(22) + conditionOnRelevantData);
            result = DataAccess.GetInt32FieldValue(dataAccess.ExecuteScalarDirect(stringBuilder.ToString()), 0);
        }
        else {
            // The new Hashtable is handed to BuildFilterCriterias, which collects parameters for
            // the criteria text it returns, so the SQL and its parameter values are produced
            // together.
            hashtable = new Hashtable();
            stringBuilder.Append(dataAccess.BuildFilterCriterias(hashtable, filterCriterias, f.du(23)));
            stringBuilder.Append(f.du(22) + conditionOnRelevantData);
            // Merges the caller's relevant-data parameters with the criteria parameters and keeps
            // the returned table, so both sets are sent with the one command.
            hashtable = Helper.MergeHashtables(hashtable, parametersRelevantData);
            result = DataAccess.GetInt32FieldValue(dataAccess.ExecuteScalar(stringBuilder.ToString(), hashtable, 0), 0);
        }
        }
        finally {
            if (flag && dataAccess.ProviderDbms == Dbms.SQLServer) {
                dataAccess.CommitTransaction();
            }
        }
        return result;
    }

    /// <summary>
    /// Follows the same transaction and branching pattern as CountNbOfRunningRequest. Its query is
    /// built from different fragments, compares against the current UTC time, and ends with
    /// f.du(660) after the caller's condition in both branches.
    /// </summary>
    public int GetNbOfRequestInProgress(FilterCriteriaCollection filterCriterias, string conditionOnRelevantData, Hashtable parametersRelevantData, bool isProcessSupervisorWithLimitedAccessRight, string sqlQueryProcessInstancesForSupervisor) {
        var stringBuilder = new StringBuilder();
        Hashtable hashtable = null;
        int result = -1;
        bool flag = !dataAccess.IsActiveTransaction;
        if (flag && dataAccess.ProviderDbms == Dbms.SQLServer) {
            dataAccess.BeginTransaction(IsolationLevel.ReadUncommitted);
        }
        try {
        if (isProcessSupervisorWithLimitedAccessRight) {
            stringBuilder.Append(f.du(654));
            stringBuilder.Append(f.du(655));
            stringBuilder.Append(f.du(656));
            stringBuilder.Append(f.du(657));
            stringBuilder.Append(f.du(658));
            stringBuilder.Append(f.du(653));
            // The clock is read in UTC and turned into a provider-specific SQL date literal by
            // Helper.SQLDateFormat, since this branch has no parameters to carry the value.
            stringBuilder.Append(f.du(141) + Helper.SQLDateFormat(dataAccess.ProviderName, DateTime.Now.ToUniversalTime()) + f.du(22));
            stringBuilder.Append(f.du(659));
            stringBuilder.Append(Helper.BuildFilterCriterias(dataAccess.ProviderName, filterCriterias, f.du(23)));
            stringBuilder.Append(f.du(35) + sqlQueryProcessInstancesForSupervisor + f.du(25));
            stringBuilder.Append(f.du(22) + conditionOnRelevantData);
            stringBuilder.Append(f.du(660));
            result = DataAccess.GetInt32FieldValue(dataAccess.ExecuteScalarDirect(stringBuilder.ToString()), 0);
        }
        else {
            hashtable = new Hashtable();
            stringBuilder.Append(f.du(654));
            stringBuilder.Append(f.du(655));
            stringBuilder.Append(f.du(656));
            stringBuilder.Append(f.du(657));
            stringBuilder.Append(f.du(658));
            stringBuilder.Append(f.du(653));
            // Where the supervisor branch inlines the formatted time, this branch appends the
            // fixed fragment f.du(661) and supplies the time as the parameter keyed f.du(662).
            // That key is added before BuildFilterCriterias writes its own entries into the same
            // table.
            stringBuilder.Append(f.du(661));
            stringBuilder.Append(f.du(659));
            hashtable.Add(f.du(662), DateTime.Now.ToUniversalTime());
            stringBuilder.Append(dataAccess.BuildFilterCriterias(hashtable, filterCriterias, f.du(23)));
            stringBuilder.Append(f.du(22) + conditionOnRelevantData);
            stringBuilder.Append(f.du(660));
            hashtable = Helper.MergeHashtables(hashtable, parametersRelevantData);
            result = DataAccess.GetInt32FieldValue(dataAccess.ExecuteScalar(stringBuilder.ToString(), hashtable, 0), 0);
        }
        }
        finally {
            if (flag && dataAccess.ProviderDbms == Dbms.SQLServer) {
                dataAccess.CommitTransaction();
            }
        }
        return result;
    }

    /// <summary>
    /// In the supervisor branch this reuses CountNbOfRunningRequest's four opening fragments and
    /// adds a time comparison after f.du(360). The parameter branch replaces f.du(653) with
    /// f.du(663) and f.du(664) and passes the time as parameter f.du(662).
    /// </summary>
    public int CountNbOfOverdueRequestInProgress(FilterCriteriaCollection filterCriterias, string conditionOnRelevantData, Hashtable parametersRelevantData, bool isProcessSupervisorWithLimitedAccessRight, string sqlQueryProcessInstancesForSupervisor) {
        var stringBuilder = new StringBuilder();
        Hashtable hashtable = null;
        int result = -1;
        bool flag = !dataAccess.IsActiveTransaction;
        if (flag && dataAccess.ProviderDbms == Dbms.SQLServer) {
            dataAccess.BeginTransaction(IsolationLevel.ReadUncommitted);
        }
        try {
        if (isProcessSupervisorWithLimitedAccessRight) {
            stringBuilder.Append(f.du(650));
            stringBuilder.Append(f.du(651));
            stringBuilder.Append(f.du(652));
            stringBuilder.Append(f.du(653));
            // The clock is read again on each call, so two calls made a moment apart can count
            // different rows.
            stringBuilder.Append(f.du(360) + Helper.SQLDateFormat(dataAccess.ProviderName, DateTime.Now.ToUniversalTime()) + f.du(22));
            stringBuilder.Append(Helper.BuildFilterCriterias(dataAccess.ProviderName, filterCriterias, f.du(23)));
            stringBuilder.Append(f.du(35) + sqlQueryProcessInstancesForSupervisor + f.du(25));
            stringBuilder.Append(f.du(22) + conditionOnRelevantData);
            result = DataAccess.GetInt32FieldValue(dataAccess.ExecuteScalarDirect(stringBuilder.ToString()), 0);
        }
        else {
            hashtable = new Hashtable();
            stringBuilder.Append(f.du(650));
            stringBuilder.Append(f.du(651));
            stringBuilder.Append(f.du(652));
            stringBuilder.Append(f.du(663));
            stringBuilder.Append(f.du(664));
            // The time is passed as a DateTime parameter rather than as text, so no provider date
            // formatting is needed in this branch.
            hashtable.Add(f.du(662), DateTime.Now.ToUniversalTime());
            stringBuilder.Append(dataAccess.BuildFilterCriterias(hashtable, filterCriterias, f.du(23)));
            stringBuilder.Append(f.du(22) + conditionOnRelevantData);
            hashtable = Helper.MergeHashtables(hashtable, parametersRelevantData);
            result = DataAccess.GetInt32FieldValue(dataAccess.ExecuteScalar(stringBuilder.ToString(), hashtable, 0), 0);
        }
        }
        finally {
            if (flag && dataAccess.ProviderDbms == Dbms.SQLServer) {
                dataAccess.CommitTransaction();
            }
        }
        return result;
    }

    /// <summary>
    /// Five fixed fragments are shared by both branches; only the criteria and condition tail
    /// differs between the literal and parameterised forms.
    /// </summary>
    public int GetNbOfRunningAction(FilterCriteriaCollection filterCriterias, string conditionOnRelevantData, Hashtable parametersRelevantData, bool isProcessSupervisorWithLimitedAccessRight, string sqlQueryProcessInstancesForSupervisor) {
        var stringBuilder = new StringBuilder();
        Hashtable hashtable = null;
        int result = -1;
        bool flag = !dataAccess.IsActiveTransaction;
        if (flag && dataAccess.ProviderDbms == Dbms.SQLServer) {
            dataAccess.BeginTransaction(IsolationLevel.ReadUncommitted);
        }
        try {
        stringBuilder.Append(f.du(665));
        stringBuilder.Append(f.du(666));
        stringBuilder.Append(f.du(667));
        stringBuilder.Append(f.du(668));
        stringBuilder.Append(f.du(669));
        if (isProcessSupervisorWithLimitedAccessRight) {
            stringBuilder.Append(Helper.BuildFilterCriterias(dataAccess.ProviderName, filterCriterias, f.du(23)));
            stringBuilder.Append(f.du(35) + sqlQueryProcessInstancesForSupervisor + f.du(25));
            stringBuilder.Append(f.du(22) + conditionOnRelevantData);
            result = DataAccess.GetInt32FieldValue(dataAccess.ExecuteScalarDirect(stringBuilder.ToString()), 0);
        }
        else {
            hashtable = new Hashtable();
            stringBuilder.Append(dataAccess.BuildFilterCriterias(hashtable, filterCriterias, f.du(23)));
            stringBuilder.Append(f.du(22) + conditionOnRelevantData);
            hashtable = Helper.MergeHashtables(hashtable, parametersRelevantData);
            result = DataAccess.GetInt32FieldValue(dataAccess.ExecuteScalar(stringBuilder.ToString(), hashtable, 0), 0);
        }
        }
        finally {
            if (flag && dataAccess.ProviderDbms == Dbms.SQLServer) {
                dataAccess.CommitTransaction();
            }
        }
        return result;
    }

    /// <summary>
    /// Nine fixed fragments precede the branch. The branch tails are the same as in
    /// GetNbOfRunningAction, so criteria handling appears in the same form in both methods.
    /// </summary>
    public int GetNbOfActionToAssign(FilterCriteriaCollection filterCriterias, string conditionOnRelevantData, Hashtable parametersRelevantData, bool isProcessSupervisorWithLimitedAccessRight, string sqlQueryProcessInstancesForSupervisor) {
        var stringBuilder = new StringBuilder();
        Hashtable hashtable = null;
        int result = -1;
        bool flag = !dataAccess.IsActiveTransaction;
        if (flag && dataAccess.ProviderDbms == Dbms.SQLServer) {
            dataAccess.BeginTransaction(IsolationLevel.ReadUncommitted);
        }
        try {
        stringBuilder.Append(f.du(665));
        stringBuilder.Append(f.du(670));
        stringBuilder.Append(f.du(671));
        stringBuilder.Append(f.du(672));
        stringBuilder.Append(f.du(668));
        stringBuilder.Append(f.du(673));
        stringBuilder.Append(f.du(674));
        stringBuilder.Append(f.du(675));
        stringBuilder.Append(f.du(676));
        if (isProcessSupervisorWithLimitedAccessRight) {
            stringBuilder.Append(Helper.BuildFilterCriterias(dataAccess.ProviderName, filterCriterias, f.du(23)));
            stringBuilder.Append(f.du(35) + sqlQueryProcessInstancesForSupervisor + f.du(25));
            stringBuilder.Append(f.du(22) + conditionOnRelevantData);
            result = DataAccess.GetInt32FieldValue(dataAccess.ExecuteScalarDirect(stringBuilder.ToString()), 0);
        }
        else {
            hashtable = new Hashtable();
            stringBuilder.Append(dataAccess.BuildFilterCriterias(hashtable, filterCriterias, f.du(23)));
            stringBuilder.Append(f.du(22) + conditionOnRelevantData);
            hashtable = Helper.MergeHashtables(hashtable, parametersRelevantData);
            result = DataAccess.GetInt32FieldValue(dataAccess.ExecuteScalar(stringBuilder.ToString(), hashtable, 0), 0);
        }
        }
        finally {
            if (flag && dataAccess.ProviderDbms == Dbms.SQLServer) {
                dataAccess.CommitTransaction();
            }
        }
        return result;
    }

    /// <summary>
    /// Eleven fragments precede the branch. Unlike the other counters, the two branches end with
    /// different closing fragments: f.du(688) for the literal form and f.du(689) for the
    /// parameterised form.
    /// </summary>
    public int GetNbOfActionToDo(FilterCriteriaCollection filterCriterias, string conditionOnRelevantData, Hashtable parametersRelevantData, bool isProcessSupervisorWithLimitedAccessRight, string sqlQueryProcessInstancesForSupervisor) {
        var stringBuilder = new StringBuilder();
        Hashtable hashtable = null;
        int result = -1;
        bool flag = !dataAccess.IsActiveTransaction;
        if (flag && dataAccess.ProviderDbms == Dbms.SQLServer) {
            dataAccess.BeginTransaction(IsolationLevel.ReadUncommitted);
        }
        try {
        stringBuilder.Append(f.du(677));
        stringBuilder.Append(f.du(678));
        stringBuilder.Append(f.du(679));
        stringBuilder.Append(f.du(680));
        stringBuilder.Append(f.du(681));
        stringBuilder.Append(f.du(682));
        stringBuilder.Append(f.du(683));
        stringBuilder.Append(f.du(684));
        stringBuilder.Append(f.du(685));
        stringBuilder.Append(f.du(686));
        stringBuilder.Append(f.du(687));
        if (isProcessSupervisorWithLimitedAccessRight) {
            stringBuilder.Append(Helper.BuildFilterCriterias(dataAccess.ProviderName, filterCriterias, f.du(23)));
            stringBuilder.Append(f.du(35) + sqlQueryProcessInstancesForSupervisor + f.du(25));
            stringBuilder.Append(f.du(22) + conditionOnRelevantData);
            stringBuilder.Append(f.du(688));
            result = DataAccess.GetInt32FieldValue(dataAccess.ExecuteScalarDirect(stringBuilder.ToString()), 0);
        }
        else {
            hashtable = new Hashtable();
            stringBuilder.Append(dataAccess.BuildFilterCriterias(hashtable, filterCriterias, f.du(23)));
            stringBuilder.Append(f.du(22) + conditionOnRelevantData);
            stringBuilder.Append(f.du(689));
            hashtable = Helper.MergeHashtables(hashtable, parametersRelevantData);
            result = DataAccess.GetInt32FieldValue(dataAccess.ExecuteScalar(stringBuilder.ToString(), hashtable, 0), 0);
        }
        }
        finally {
            if (flag && dataAccess.ProviderDbms == Dbms.SQLServer) {
                dataAccess.CommitTransaction();
            }
        }
        return result;
    }

    /// <summary>
    /// Runs four queries. Three are gathered into dataSet under tables f.du(693), f.du(698) and
    /// f.du(702); the fourth goes into dataSet2 under f.du(627). After the transaction closes, both
    /// are passed to __nf4e48e664a603543865edc77 with false, and its return value is the result.
    /// </summary>
    public DataSet GetResultByRequester(FilterCriteriaCollection filterCriterias, string conditionOnRelevantData, Hashtable parametersRelevantData, bool isProcessSupervisorWithLimitedAccessRight, string sqlQueryProcessInstancesForSupervisor) {
        string selectCommand = null;
        string text = null;
        string str = null;
        DataSet dataSet = null;
        DataSet dataSet2 = null;
        Hashtable hashtable = null;
        bool flag = false;
        flag = !dataAccess.IsActiveTransaction;
        if (flag && dataAccess.ProviderDbms == Dbms.SQLServer) {
            dataAccess.BeginTransaction(IsolationLevel.ReadUncommitted);
        }
        try {
        if (isProcessSupervisorWithLimitedAccessRight) {
            text = Helper.BuildFilterCriterias(dataAccess.ProviderName, filterCriterias, f.du(23));
            str = f.du(35) + sqlQueryProcessInstancesForSupervisor + f.du(25);
            // EncloseReservedKeyword quotes the f.du(131) identifier in the current provider's
            // syntax so the same SQL works across the supported databases.
            selectCommand = f.du(690) + dataAccess.DbmsNativeSql.EncloseReservedKeyword(f.du(131)) + f.du(691) + text + str + conditionOnRelevantData + f.du(692);
            // ExecuteQueryDirect returns a new DataSet holding the named table. This first DataSet
            // becomes the container that the later tables are added to.
            dataSet = dataAccess.ExecuteQueryDirect(selectCommand, f.du(693));
            selectCommand = f.du(694) + dataAccess.DbmsNativeSql.EncloseReservedKeyword(f.du(131)) + f.du(695) + text + str + conditionOnRelevantData + f.du(696) + Helper.SQLDateFormat(dataAccess.ProviderName, DateTime.Now.ToUniversalTime()) + f.du(697);
            dataSet2 = dataAccess.ExecuteQueryDirect(selectCommand, f.du(698));
            // A DataTable can belong to only one DataSet, so the table is copied out of dataSet2
            // before being added. dataSet2 is then overwritten by the next query.
            dataSet.Tables.Add(dataSet2.Tables[f.du(698)].Copy());
            // The second and third queries each read DateTime.Now again, so their inlined times
            // can differ by as long as the preceding query took.
            selectCommand = f.du(699) + dataAccess.DbmsNativeSql.EncloseReservedKeyword(f.du(131)) + f.du(700) + Helper.SQLDateFormat(dataAccess.ProviderName, DateTime.Now.ToUniversalTime()) + f.du(22) + text + str + conditionOnRelevantData + f.du(701);
            dataSet2 = dataAccess.ExecuteQueryDirect(selectCommand, f.du(702));
            dataSet.Tables.Add(dataSet2.Tables[f.du(702)].Copy());
            // The fourth query omits conditionOnRelevantData and is limited only by the criteria
            // and the supervisor subquery. Its DataSet is kept separate instead of being added to
            // dataSet.
            selectCommand = f.du(703) + dataAccess.DbmsNativeSql.EncloseReservedKeyword(f.du(131)) + f.du(704) + text + str + f.du(705);
            dataSet2 = dataAccess.ExecuteQueryDirect(selectCommand, f.du(627));
        }
        else {
            hashtable = new Hashtable();
            // In the parameter path the first query's criteria parameters and the caller's
            // parameters are merged before running, and the result becomes the container DataSet.
            selectCommand = f.du(694) + dataAccess.DbmsNativeSql.EncloseReservedKeyword(f.du(131)) + f.du(706);
            selectCommand += dataAccess.BuildFilterCriterias(hashtable, filterCriterias, f.du(23));
            selectCommand = selectCommand + conditionOnRelevantData + f.du(707);
            hashtable = Helper.MergeHashtables(hashtable, parametersRelevantData);
            dataSet = dataAccess.ExecuteQuery(selectCommand, hashtable, f.du(693));
            selectCommand = f.du(694) + dataAccess.DbmsNativeSql.EncloseReservedKeyword(f.du(131)) + f.du(695);
            // The table returned by the merge is cleared before reuse, because its previous
            // entries would otherwise be sent with the next command. Hashtable.Add also throws on
            // a key that is already present, for example a second f.du(662).
            hashtable.Clear();
            hashtable.Add(f.du(662), DateTime.Now.ToUniversalTime());
            selectCommand += dataAccess.BuildFilterCriterias(hashtable, filterCriterias, f.du(23));
            selectCommand = selectCommand + conditionOnRelevantData + f.du(708);
            hashtable = Helper.MergeHashtables(hashtable, parametersRelevantData);
            // FillTableFromQuery places the named table straight into dataSet, so this branch
            // needs no Copy step.
            dataAccess.FillTableFromQuery(selectCommand, hashtable, dataSet, f.du(698));
            selectCommand = f.du(699) + dataAccess.DbmsNativeSql.EncloseReservedKeyword(f.du(131)) + f.du(709);
            hashtable.Clear();
            hashtable.Add(f.du(662), DateTime.Now.ToUniversalTime());
            selectCommand += dataAccess.BuildFilterCriterias(hashtable, filterCriterias, f.du(23));
            selectCommand = selectCommand + conditionOnRelevantData + f.du(710);
            hashtable = Helper.MergeHashtables(hashtable, parametersRelevantData);
            dataAccess.FillTableFromQuery(selectCommand, hashtable, dataSet, f.du(702));
            selectCommand = f.du(703) + dataAccess.DbmsNativeSql.EncloseReservedKeyword(f.du(131)) + f.du(711);
            hashtable.Clear();
            // The fourth query gets fresh criteria parameters plus the caller's parameters, but
            // the caller's condition text is not appended; the supervisor branch treats the fourth
            // query the same way.
            selectCommand += dataAccess.BuildFilterCriterias(hashtable, filterCriterias, f.du(23));
            selectCommand += f.du(712);
            hashtable = Helper.MergeHashtables(hashtable, parametersRelevantData);
            dataSet2 = dataAccess.ExecuteQuery(selectCommand, hashtable, f.du(627));
        }
        }
        finally {
            if (flag && dataAccess.ProviderDbms == Dbms.SQLServer) {
                dataAccess.CommitTransaction();
            }
        }
        // The combination runs after finally, so it works on in-memory data with the transaction
        // already committed. This method passes false, while both ByProcess methods pass true.
        DataSet result = __nf4e48e664a603543865edc77(dataSet2, dataSet, false);
        // Both input DataSets are disposed once the combined result has been returned to this
        // method.
        dataSet2.Dispose();
        dataSet.Dispose();
        return result;
    }

    /// <summary>
    /// Has the same four-query shape as GetResultByRequester, using tables f.du(716), f.du(719),
    /// f.du(723) and f.du(726). The differences are that the fourth query keeps
    /// conditionOnRelevantData and the combination is called with true.
    /// </summary>
    public DataSet GetResultForRequestByProcess(FilterCriteriaCollection filterCriterias, string conditionOnRelevantData, Hashtable parametersRelevantData, bool isProcessSupervisorWithLimitedAccessRight, string sqlQueryProcessInstancesForSupervisor) {
        string selectCommand = null;
        string text = null;
        string str = null;
        DataSet dataSet = null;
        DataSet dataSet2 = null;
        Hashtable hashtable = null;
        bool flag = false;
        flag = !dataAccess.IsActiveTransaction;
        if (flag && dataAccess.ProviderDbms == Dbms.SQLServer) {
            dataAccess.BeginTransaction(IsolationLevel.ReadUncommitted);
        }
        try {
        if (isProcessSupervisorWithLimitedAccessRight) {
            text = Helper.BuildFilterCriterias(dataAccess.ProviderName, filterCriterias, f.du(23));
            str = f.du(35) + sqlQueryProcessInstancesForSupervisor + f.du(25);
            selectCommand = f.du(713) + dataAccess.DbmsNativeSql.EncloseReservedKeyword(f.du(131)) + f.du(714) + text + str + conditionOnRelevantData + f.du(715);
            dataSet = dataAccess.ExecuteQueryDirect(selectCommand, f.du(716));
            // The current UTC time is inlined after f.du(696) for the second query and after
            // f.du(721) for the third.
            selectCommand = f.du(713) + dataAccess.DbmsNativeSql.EncloseReservedKeyword(f.du(131)) + f.du(717) + text + str + conditionOnRelevantData + f.du(696) + Helper.SQLDateFormat(dataAccess.ProviderName, DateTime.Now.ToUniversalTime()) + f.du(718);
            dataSet2 = dataAccess.ExecuteQueryDirect(selectCommand, f.du(719));
            dataSet.Tables.Add(dataSet2.Tables[f.du(719)].Copy());
            selectCommand = f.du(720) + dataAccess.DbmsNativeSql.EncloseReservedKeyword(f.du(131)) + f.du(721) + Helper.SQLDateFormat(dataAccess.ProviderName, DateTime.Now.ToUniversalTime()) + f.du(22) + text + str + conditionOnRelevantData + f.du(722);
            dataSet2 = dataAccess.ExecuteQueryDirect(selectCommand, f.du(723));
            dataSet.Tables.Add(dataSet2.Tables[f.du(723)].Copy());
            selectCommand = f.du(724) + dataAccess.DbmsNativeSql.EncloseReservedKeyword(f.du(131)) + f.du(725) + text + str + conditionOnRelevantData + f.du(715);
            // The fourth result stays in dataSet2 and is handed to the combination as its own
            // argument instead of being added to dataSet.
            dataSet2 = dataAccess.ExecuteQueryDirect(selectCommand, f.du(726));
        }
        else {
            selectCommand = f.du(713) + dataAccess.DbmsNativeSql.EncloseReservedKeyword(f.du(131)) + f.du(714);
            hashtable = new Hashtable();
            selectCommand += dataAccess.BuildFilterCriterias(hashtable, filterCriterias, f.du(23));
            selectCommand = selectCommand + conditionOnRelevantData + f.du(727);
            hashtable = Helper.MergeHashtables(hashtable, parametersRelevantData);
            dataSet = dataAccess.ExecuteQuery(selectCommand, hashtable, f.du(716));
            // In this branch the second query opens with f.du(728), whereas the supervisor branch
            // opens it with f.du(713); the two prefixes are chosen independently per branch.
            selectCommand = f.du(728) + dataAccess.DbmsNativeSql.EncloseReservedKeyword(f.du(131)) + f.du(717);
            hashtable.Clear();
            // Each time-based query gets its own DateTime.Now reading under key f.du(662), added
            // into the freshly cleared table.
            hashtable.Add(f.du(662), DateTime.Now.ToUniversalTime());
            selectCommand += dataAccess.BuildFilterCriterias(hashtable, filterCriterias, f.du(23));
            selectCommand = selectCommand + conditionOnRelevantData + f.du(729);
            hashtable = Helper.MergeHashtables(hashtable, parametersRelevantData);
            dataAccess.FillTableFromQuery(selectCommand, hashtable, dataSet, f.du(719));
            selectCommand = f.du(720) + dataAccess.DbmsNativeSql.EncloseReservedKeyword(f.du(131)) + f.du(730);
            hashtable.Clear();
            hashtable.Add(f.du(662), DateTime.Now.ToUniversalTime());
            selectCommand += dataAccess.BuildFilterCriterias(hashtable, filterCriterias, f.du(23));
            selectCommand = selectCommand + conditionOnRelevantData + f.du(731);
            hashtable = Helper.MergeHashtables(hashtable, parametersRelevantData);
            dataAccess.FillTableFromQuery(selectCommand, hashtable, dataSet, f.du(723));
            selectCommand = f.du(724) + dataAccess.DbmsNativeSql.EncloseReservedKeyword(f.du(131)) + f.du(732);
            // The table is cleared before the fourth query, which has no time parameter, so only
            // criteria and caller parameters are sent.
            hashtable.Clear();
            selectCommand += dataAccess.BuildFilterCriterias(hashtable, filterCriterias, f.du(23));
            selectCommand = selectCommand + conditionOnRelevantData + f.du(733);
            hashtable = Helper.MergeHashtables(hashtable, parametersRelevantData);
            dataSet2 = dataAccess.ExecuteQuery(selectCommand, hashtable, f.du(726));
        }
        }
        finally {
            if (flag && dataAccess.ProviderDbms == Dbms.SQLServer) {
                dataAccess.CommitTransaction();
            }
        }
        DataSet result = __nf4e48e664a603543865edc77(dataSet2, dataSet, true);
        dataSet2.Dispose();
        dataSet.Dispose();
        return result;
    }

    /// <summary>
    /// Builds the whole command from one starting fragment and counts with a single scalar query,
    /// using the same transaction pattern as the other counters.
    /// </summary>
    public int GetNbOfOverdueAction(FilterCriteriaCollection filterCriterias, string conditionOnRelevantData, Hashtable parametersRelevantData, bool isProcessSupervisorWithLimitedAccessRight, string sqlQueryProcessInstancesForSupervisor) {
        string str = null;
        Hashtable hashtable = null;
        int result = -1;
        bool flag = !dataAccess.IsActiveTransaction;
        if (flag && dataAccess.ProviderDbms == Dbms.SQLServer) {
            dataAccess.BeginTransaction(IsolationLevel.ReadUncommitted);
        }
        try {
        if (isProcessSupervisorWithLimitedAccessRight) {
            // The supervisor form appends, in order, the time literal, the criteria, the wrapped
            // subquery and finally the caller's condition.
            str = f.du(734) + Helper.SQLDateFormat(dataAccess.ProviderName, DateTime.Now.ToUniversalTime()) + f.du(22);
            str += Helper.BuildFilterCriterias(dataAccess.ProviderName, filterCriterias, f.du(23));
            str = str + f.du(35) + sqlQueryProcessInstancesForSupervisor + f.du(25);
            str += conditionOnRelevantData;
            result = DataAccess.GetInt32FieldValue(dataAccess.ExecuteScalarDirect(str), 0);
        }
        else {
            hashtable = new Hashtable();
            str = f.du(735);
            hashtable.Add(f.du(662), DateTime.Now.ToUniversalTime());
            // Here the caller's condition is appended before the filter criteria, the reverse of
            // the supervisor branch, and the time travels as parameter f.du(662).
            str += conditionOnRelevantData;
            str += dataAccess.BuildFilterCriterias(hashtable, filterCriterias, f.du(23));
            hashtable = Helper.MergeHashtables(hashtable, parametersRelevantData);
            result = DataAccess.GetInt32FieldValue(dataAccess.ExecuteScalar(str, hashtable, 0), 0);
        }
        }
        finally {
            if (flag && dataAccess.ProviderDbms == Dbms.SQLServer) {
                dataAccess.CommitTransaction();
            }
        }
        return result;
    }

    /// <summary>
    /// Returns a newly built DataSet rather than the queried one. It defines table f.du(628) with
    /// six typed columns, runs two queries into dataSet, and then builds one output row for each
    /// row of the first queried table.
    /// </summary>
    public DataSet GetResultByParticipant(FilterCriteriaCollection filterCriterias, string conditionOnRelevantData, Hashtable parametersRelevantData, bool isProcessSupervisorWithLimitedAccessRight, string sqlQueryProcessInstancesForSupervisor) {
        string text = null;
        string text2 = null;
        string str = null;
        DataSet dataSet = null;
        DataSet dataSet2 = null;
        DataSet dataSet3 = null;
        Hashtable hashtable = null;
        bool flag = false;
        flag = !dataAccess.IsActiveTransaction;
        if (flag && dataAccess.ProviderDbms == Dbms.SQLServer) {
            dataAccess.BeginTransaction(IsolationLevel.ReadUncommitted);
        }
        try {
        // The output schema has f.du(131), f.du(736) and f.du(737) typed as Int32; the other three
        // columns are strings.
        dataSet3 = new DataSet();
        dataSet3.Tables.Add(f.du(628));
        dataSet3.Tables[f.du(628)].Columns.Add(f.du(131), typeof(int));
        dataSet3.Tables[f.du(628)].Columns.Add(f.du(319), typeof(string));
        dataSet3.Tables[f.du(628)].Columns.Add(f.du(630), typeof(string));
        dataSet3.Tables[f.du(628)].Columns.Add(f.du(629), typeof(string));
        dataSet3.Tables[f.du(628)].Columns.Add(f.du(736), typeof(int));
        dataSet3.Tables[f.du(628)].Columns.Add(f.du(737), typeof(int));
        if (isProcessSupervisorWithLimitedAccessRight) {
            text2 = Helper.BuildFilterCriterias(dataAccess.ProviderName, filterCriterias, f.du(23));
            str = f.du(35) + sqlQueryProcessInstancesForSupervisor + f.du(25);
            // The provider decides the opening fragment: Oracle gets f.du(738), and every other
            // provider gets f.du(739). The second query likewise chooses between f.du(743) and
            // f.du(744). fd returns the same object as dataAccess.
            text = ((!(fd.ProviderDbms == Dbms.Oracle)) ? f.du(739) : f.du(738));
            dataSet = dataAccess.ExecuteQueryDirect(text + f.du(740) + text2 + str + conditionOnRelevantData + f.du(741), f.du(742));
            text = ((!(fd.ProviderDbms == Dbms.Oracle)) ? f.du(744) : f.du(743));
            dataSet2 = dataAccess.ExecuteQueryDirect(text + f.du(745) + Helper.SQLDateFormat(dataAccess.ProviderName, DateTime.Now.ToUniversalTime()) + f.du(22) + text2 + str + conditionOnRelevantData + f.du(741), f.du(746));
            // The second table is copied into dataSet because a DataTable cannot be added while it
            // still belongs to dataSet2.
            dataSet.Tables.Add(dataSet2.Tables[f.du(746)].Copy());
        }
        else {
            hashtable = new Hashtable();
            if (fd.ProviderDbms == Dbms.Oracle) {
                text = f.du(738);
            }
            else {
                text = f.du(739);
            }
            text += f.du(747);
            text += dataAccess.BuildFilterCriterias(hashtable, filterCriterias, f.du(23));
            text = text + conditionOnRelevantData + f.du(748);
            hashtable = Helper.MergeHashtables(hashtable, parametersRelevantData);
            // The parameter branch makes the same Oracle choice, and FillTableFromQuery then adds
            // the second table directly to dataSet.
            dataSet = dataAccess.ExecuteQuery(text, hashtable, f.du(742));
            if (fd.ProviderDbms == Dbms.Oracle) {
                text = f.du(743);
            }
            else {
                text = f.du(744);
            }
            text += f.du(749);
            hashtable.Clear();
            hashtable.Add(f.du(662), DateTime.Now.ToUniversalTime());
            text += dataAccess.BuildFilterCriterias(hashtable, filterCriterias, f.du(23));
            text = text + conditionOnRelevantData + f.du(750);
            hashtable = Helper.MergeHashtables(hashtable, parametersRelevantData);
            dataAccess.FillTableFromQuery(text, hashtable, dataSet, f.du(746));
        }
        }
        finally {
            if (flag && dataAccess.ProviderDbms == Dbms.SQLServer) {
                dataAccess.CommitTransaction();
            }
        }
        // Runs after the transaction is committed and walks the DefaultView of the first table, so
        // output rows follow that view's order.
        foreach (DataRowView item in dataSet.Tables[f.du(742)].DefaultView) {
            DataRow dataRow = dataSet3.Tables[f.du(628)].NewRow();
            // The output column f.du(131) is filled from source field f.du(751), and f.du(736)
            // from f.du(636). The third argument supplies the fallback, 0 or an empty string, when
            // a value is missing.
            dataRow[f.du(131)] = DataAccess.GetInt32FieldValue(item, f.du(751), 0);
            dataRow[f.du(319)] = DataAccess.GetStringFieldValue(item, f.du(319), "");
            dataRow[f.du(630)] = DataAccess.GetStringFieldValue(item, f.du(630), "");
            dataRow[f.du(629)] = DataAccess.GetStringFieldValue(item, f.du(629), "");
            dataRow[f.du(736)] = DataAccess.GetInt32FieldValue(item, f.du(636), 0);
            // Nested scan: every row of table f.du(746) is compared with the current outer row on
            // f.du(751), so 3 outer rows and 4 inner rows make 12 comparisons. If several inner
            // rows match, the last match's value remains. If none match, f.du(737) stays DBNull,
            // because a new DataRow column without a default holds DBNull.
            foreach (DataRowView item2 in dataSet.Tables[f.du(746)].DefaultView) {
                if (DataAccess.GetInt32FieldValue(item, f.du(751), 0) == DataAccess.GetInt32FieldValue(item2, f.du(751), 0)) {
                    dataRow[f.du(737)] = DataAccess.GetInt32FieldValue(item2, f.du(636), 0);
                }
            }
            // Only ids present in the first table produce output rows, so an id found only in
            // f.du(746) does not appear in the result.
            dataSet3.Tables[f.du(628)].Rows.Add(dataRow);
        }
        return dataSet3;
    }

    /// <summary>
    /// Runs three queries rather than four. Two build dataSet under f.du(755) and f.du(758), the
    /// third fills dataSet2 under f.du(726), and both are passed to __nf4e48e664a603543865edc77
    /// with true.
    /// </summary>
    public DataSet GetResultForActionByProcess(FilterCriteriaCollection filterCriterias, string conditionOnRelevantData, Hashtable parametersRelevantData, bool isProcessSupervisorWithLimitedAccessRight, string sqlQueryProcessInstancesForSupervisor) {
        string selectCommand = null;
        string text = null;
        string str = null;
        DataSet dataSet = null;
        DataSet dataSet2 = null;
        Hashtable hashtable = null;
        bool flag = false;
        flag = !dataAccess.IsActiveTransaction;
        if (flag && dataAccess.ProviderDbms == Dbms.SQLServer) {
            dataAccess.BeginTransaction(IsolationLevel.ReadUncommitted);
        }
        try {
        if (isProcessSupervisorWithLimitedAccessRight) {
            text = Helper.BuildFilterCriterias(dataAccess.ProviderName, filterCriterias, f.du(23));
            str = f.du(35) + sqlQueryProcessInstancesForSupervisor + f.du(25);
            selectCommand = f.du(752) + dataAccess.DbmsNativeSql.EncloseReservedKeyword(f.du(131)) + f.du(753) + text + str + conditionOnRelevantData + f.du(754);
            dataSet = dataAccess.ExecuteQueryDirect(selectCommand, f.du(755));
            // The time literal is placed after f.du(757), and the query ends with f.du(754), the
            // same closing fragment as the first query.
            selectCommand = f.du(756) + dataAccess.DbmsNativeSql.EncloseReservedKeyword(f.du(131)) + f.du(757) + Helper.SQLDateFormat(dataAccess.ProviderName, DateTime.Now.ToUniversalTime()) + f.du(22) + text + str + conditionOnRelevantData + f.du(754);
            dataSet2 = dataAccess.ExecuteQueryDirect(selectCommand, f.du(758));
            dataSet.Tables.Add(dataSet2.Tables[f.du(758)].Copy());
            // The third query carries no caller condition in either branch; it is limited only by
            // the criteria and, in this branch, the supervisor subquery.
            selectCommand = f.du(759) + dataAccess.DbmsNativeSql.EncloseReservedKeyword(f.du(131)) + f.du(760) + text + str + f.du(754);
            dataSet2 = dataAccess.ExecuteQueryDirect(selectCommand, f.du(726));
        }
        else {
            // The parameter branch opens all three queries with f.du(728), and the first two share
            // the closing fragment f.du(762).
            selectCommand = f.du(728) + dataAccess.DbmsNativeSql.EncloseReservedKeyword(f.du(131)) + f.du(761);
            hashtable = new Hashtable();
            selectCommand += dataAccess.BuildFilterCriterias(hashtable, filterCriterias, f.du(23));
            selectCommand = selectCommand + conditionOnRelevantData + f.du(762);
            hashtable = Helper.MergeHashtables(hashtable, parametersRelevantData);
            dataSet = dataAccess.ExecuteQuery(selectCommand, hashtable, f.du(755));
            selectCommand = f.du(728) + dataAccess.DbmsNativeSql.EncloseReservedKeyword(f.du(131)) + f.du(763);
            hashtable.Clear();
            hashtable.Add(f.du(662), DateTime.Now.ToUniversalTime());
            selectCommand += dataAccess.BuildFilterCriterias(hashtable, filterCriterias, f.du(23));
            selectCommand = selectCommand + conditionOnRelevantData + f.du(762);
            hashtable = Helper.MergeHashtables(hashtable, parametersRelevantData);
            dataAccess.FillTableFromQuery(selectCommand, hashtable, dataSet, f.du(758));
            selectCommand = f.du(728) + dataAccess.DbmsNativeSql.EncloseReservedKeyword(f.du(131)) + f.du(764);
            hashtable.Clear();
            selectCommand += dataAccess.BuildFilterCriterias(hashtable, filterCriterias, f.du(23));
            selectCommand += f.du(765);
            hashtable = Helper.MergeHashtables(hashtable, parametersRelevantData);
            dataSet2 = dataAccess.ExecuteQuery(selectCommand, hashtable, f.du(726));
        }
        }
        finally {
            if (flag && dataAccess.ProviderDbms == Dbms.SQLServer) {
                dataAccess.CommitTransaction();
            }
        }
        // Combination happens after the commit, and both inputs are disposed once the result has
        // been produced.
        DataSet result = __nf4e48e664a603543865edc77(dataSet2, dataSet, true);
        dataSet2.Dispose();
        dataSet.Dispose();
        return result;
    }
}
