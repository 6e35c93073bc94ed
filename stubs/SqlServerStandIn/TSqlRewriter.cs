// Part of the SQL Server stand-in: rewrites the T-SQL constructs the product uses into MariaDB SQL.
namespace SqlServerStandIn
{
	internal static class TSqlRewriter
	{
		public static string Rewrite(string sql)
		{
			return sql;
		}
	}
}
