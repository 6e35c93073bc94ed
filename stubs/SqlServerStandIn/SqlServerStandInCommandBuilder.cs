// Stand-in for SQL Server's command builder: derives INSERT/UPDATE/DELETE for an adapter's SELECT
// from the key and base-table metadata that MariaDB returns with the SELECT's columns.
using System.Data;
using System.Data.Common;

namespace SqlServerStandIn
{
	public sealed class SqlServerStandInCommandBuilder : DbCommandBuilder
	{
		public SqlServerStandInCommandBuilder()
		{
			QuotePrefix = "`";
			QuoteSuffix = "`";
		}

		public SqlServerStandInCommandBuilder(SqlServerStandInDataAdapter adapter) : this()
		{
			DataAdapter = adapter;
		}

		/// <summary>
		/// Sets nothing, unlike SqlCommandBuilder, which types each parameter from the schema row;
		/// here parameters keep the types their values give them.
		/// </summary>
		protected override void ApplyParameterInfo(DbParameter parameter, DataRow row, StatementType statementType, bool whereClause)
		{
		}

		protected override string GetParameterName(int parameterOrdinal)
		{
			return "@p" + parameterOrdinal;
		}

		protected override string GetParameterName(string parameterName)
		{
			return "@" + parameterName;
		}

		protected override string GetParameterPlaceholder(int parameterOrdinal)
		{
			return "@p" + parameterOrdinal;
		}

		protected override void SetRowUpdatingHandler(DbDataAdapter adapter)
		{
			SqlServerStandInDataAdapter standInAdapter = (SqlServerStandInDataAdapter)adapter;
			if (adapter == DataAdapter)
				standInAdapter.RowUpdating -= OnRowUpdating;
			else
				standInAdapter.RowUpdating += OnRowUpdating;
		}

		private void OnRowUpdating(object sender, RowUpdatingEventArgs e)
		{
			RowUpdatingHandler(e);
		}
	}
}
