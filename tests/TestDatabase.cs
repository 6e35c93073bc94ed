using System;

namespace Selnotec.Tests {
	/// <summary>The private MariaDB that scripts/test.sh starts, reached through the SQL Server stand-in.</summary>
	public static class TestDatabase {
		public const string ProviderName = "SqlServerStandIn.SqlClient";

		public static string ConnectionString {
			get {
				return Environment.GetEnvironmentVariable("SELNOTEC_CONNECTION_STRING")
					?? "Data Source=127.0.0.1,3307;Initial Catalog=SELNOTEC;User ID=selnotec;Password=selnotec";
			}
		}
	}
}
