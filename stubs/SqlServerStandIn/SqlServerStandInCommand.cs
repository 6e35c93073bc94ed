// Stand-in for SQL Server's command: rewrites the command's T-SQL (TSqlRewriter) and runs it on MariaDB.
// Parameters keep the product's @NAME markers, which MySqlConnector reads as they are.
using System.Data;
using System.Data.Common;
using MySqlConnector;

namespace SqlServerStandIn
{
	public sealed class SqlServerStandInCommand : DbCommand
	{
		private readonly MySqlCommand inner = new MySqlCommand();
		private SqlServerStandInConnection connection;
		private SqlServerStandInTransaction transaction;

		public SqlServerStandInCommand()
		{
		}

		public SqlServerStandInCommand(string commandText, SqlServerStandInConnection connection)
		{
			CommandText = commandText;
			Connection = connection;
		}

		public override string CommandText { get; set; }

		public override int CommandTimeout
		{
			get { return inner.CommandTimeout; }
			set { inner.CommandTimeout = value; }
		}

		public override CommandType CommandType
		{
			get { return inner.CommandType; }
			set { inner.CommandType = value; }
		}

		public override bool DesignTimeVisible { get; set; }

		public override UpdateRowSource UpdatedRowSource
		{
			get { return inner.UpdatedRowSource; }
			set { inner.UpdatedRowSource = value; }
		}

		protected override DbConnection DbConnection
		{
			get { return connection; }
			set
			{
				connection = (SqlServerStandInConnection)value;
				inner.Connection = connection == null ? null : connection.Inner;
			}
		}

		protected override DbTransaction DbTransaction
		{
			get { return transaction; }
			set
			{
				transaction = (SqlServerStandInTransaction)value;
				inner.Transaction = transaction == null ? null : transaction.Inner;
			}
		}

		protected override DbParameterCollection DbParameterCollection
		{
			get { return inner.Parameters; }
		}

		/// <summary>
		/// Gives a MySqlParameter, not SqlClient's SqlParameter, so a cast of the result to
		/// SqlParameter fails.
		/// </summary>
		protected override DbParameter CreateDbParameter()
		{
			return inner.CreateParameter();
		}

		public override void Cancel()
		{
			inner.Cancel();
		}

		/// <summary>
		/// Does nothing here, unlike SqlCommand, whose Prepare readies the statement on the server;
		/// the text is rewritten and sent only when the command runs.
		/// </summary>
		public override void Prepare()
		{
		}

		public override int ExecuteNonQuery()
		{
			Rewrite();
			return inner.ExecuteNonQuery();
		}

		public override object ExecuteScalar()
		{
			Rewrite();
			return SqlServerStandInDataReader.ToSqlServerValue(inner.ExecuteScalar());
		}

		protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
		{
			Rewrite();
			return new SqlServerStandInDataReader(inner.ExecuteReader(behavior));
		}

		private void Rewrite()
		{
			inner.CommandText = CommandType == CommandType.Text ? TSqlRewriter.Rewrite(CommandText) : CommandText;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
				inner.Dispose();
			base.Dispose(disposing);
		}
	}
}
