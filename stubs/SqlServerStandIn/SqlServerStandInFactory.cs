// Stand-in for SQL Server's ADO.NET provider: a DbProviderFactory (registered as SqlServerStandIn.SqlClient)
// whose objects take SQL Server connection strings and T-SQL and hand them to MariaDB through MySqlConnector.
using System.Data.Common;
using MySqlConnector;

namespace SqlServerStandIn
{
	public sealed class SqlServerStandInFactory : DbProviderFactory
	{
		public static readonly SqlServerStandInFactory Instance = new SqlServerStandInFactory();

		public override bool CanCreateDataSourceEnumerator
		{
			get { return false; }
		}

		public override DbConnection CreateConnection()
		{
			return new SqlServerStandInConnection();
		}

		public override DbCommand CreateCommand()
		{
			return new SqlServerStandInCommand();
		}

		public override DbParameter CreateParameter()
		{
			return new MySqlParameter();
		}

		public override DbDataAdapter CreateDataAdapter()
		{
			return new SqlServerStandInDataAdapter();
		}

		public override DbCommandBuilder CreateCommandBuilder()
		{
			return new SqlServerStandInCommandBuilder();
		}

		public override DbConnectionStringBuilder CreateConnectionStringBuilder()
		{
			return new DbConnectionStringBuilder();
		}
	}
}
