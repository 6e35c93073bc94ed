// Stand-in for SQL Server's transaction: a MariaDB transaction (isolation level passed through) on the stand-in connection.
using System.Data;
using System.Data.Common;
using MySqlConnector;

namespace SqlServerStandIn
{
	public sealed class SqlServerStandInTransaction : DbTransaction
	{
		private readonly SqlServerStandInConnection connection;

		internal SqlServerStandInTransaction(SqlServerStandInConnection connection, MySqlTransaction inner)
		{
			this.connection = connection;
			Inner = inner;
		}

		internal MySqlTransaction Inner { get; private set; }

		public override IsolationLevel IsolationLevel
		{
			get { return Inner.IsolationLevel; }
		}

		/// <summary>
		/// Keeps giving the connection after Commit or Rollback, where SqlTransaction gives null
		/// once the transaction is done.
		/// </summary>
		protected override DbConnection DbConnection
		{
			get { return connection; }
		}

		public override void Commit()
		{
			Inner.Commit();
		}

		public override void Rollback()
		{
			Inner.Rollback();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
				Inner.Dispose();
			base.Dispose(disposing);
		}
	}
}
