// Stand-in for SQL Server's connection: reads a SQL Server connection string
// (Data Source=host,port;Initial Catalog=...;User ID=...;Password=...) and opens MariaDB with it.
using System;
using System.Data;
using System.Data.Common;
using MySqlConnector;

namespace SqlServerStandIn
{
	public sealed class SqlServerStandInConnection : DbConnection
	{
		private string connectionString = "";

		public SqlServerStandInConnection()
		{
			Inner = new MySqlConnection();
		}

		public SqlServerStandInConnection(string connectionString) : this()
		{
			ConnectionString = connectionString;
		}

		internal MySqlConnection Inner { get; private set; }

		public override string ConnectionString
		{
			// Gives back the string as it was set, password included even after Open, unlike
			// SqlConnection, which drops the password once open unless Persist Security Info is
			// true.
			get { return connectionString; }
			set
			{
				connectionString = value ?? "";
				Inner.ConnectionString = ToMariaDb(connectionString);
			}
		}

		public override string Database
		{
			get { return Inner.Database; }
		}

		public override string DataSource
		{
			get { return Inner.DataSource; }
		}

		public override string ServerVersion
		{
			get { return Inner.ServerVersion; }
		}

		public override ConnectionState State
		{
			get { return Inner.State; }
		}

		public override int ConnectionTimeout
		{
			get { return Inner.ConnectionTimeout; }
		}

		protected override DbProviderFactory DbProviderFactory
		{
			get { return SqlServerStandInFactory.Instance; }
		}

		/// <summary>Opens MariaDB with SQL Server's ways: backslash is a plain character in literals,
		/// and AVG of a decimal(18,0) keeps 6 decimals.</summary>
		public override void Open()
		{
			Inner.Open();
			using (MySqlCommand command = new MySqlCommand("SET SESSION sql_mode = CONCAT(@@sql_mode, ',NO_BACKSLASH_ESCAPES'), div_precision_increment = 6", Inner))
				command.ExecuteNonQuery();
		}

		public override void Close()
		{
			Inner.Close();
		}

		public override void ChangeDatabase(string databaseName)
		{
			Inner.ChangeDatabase(databaseName);
		}

		protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
		{
			return new SqlServerStandInTransaction(this, Inner.BeginTransaction(isolationLevel));
		}

		protected override DbCommand CreateDbCommand()
		{
			return new SqlServerStandInCommand { Connection = this };
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
				Inner.Dispose();
			base.Dispose(disposing);
		}

		/// <summary>Maps the SQL Server keywords of a connection string onto MySqlConnector's.</summary>
		internal static string ToMariaDb(string sqlServerConnectionString)
		{
			DbConnectionStringBuilder source = new DbConnectionStringBuilder { ConnectionString = sqlServerConnectionString };
			MySqlConnectionStringBuilder target = new MySqlConnectionStringBuilder();
			foreach (string key in source.Keys)
			{
				string value = Convert.ToString(source[key]);
				// Keywords not listed below, such as Integrated Security or Encrypt, are dropped
				// without a word, where SqlConnection would apply them or reject an unknown one.
				switch (key.ToLowerInvariant())
				{
					case "data source":
					case "server":
					case "address":
					case "addr":
					case "network address":
						// Only host,port is split; a tcp: prefix or a \instance name stays in the
						// host as written, where SqlConnection would read them.
						string[] hostAndPort = value.Split(',');
						target.Server = hostAndPort[0].Trim();
						if (hostAndPort.Length > 1)
							target.Port = uint.Parse(hostAndPort[1].Trim());
						break;
					case "initial catalog":
					case "database":
						target.Database = value;
						break;
					case "user id":
					case "uid":
					case "user":
						target.UserID = value;
						break;
					case "password":
					case "pwd":
						target.Password = value;
						break;
					case "connect timeout":
					case "connection timeout":
					case "timeout":
						target.ConnectionTimeout = uint.Parse(value);
						break;
					case "pooling":
						target.Pooling = bool.Parse(value);
						break;
					case "max pool size":
						target.MaximumPoolSize = uint.Parse(value);
						break;
					case "min pool size":
						target.MinimumPoolSize = uint.Parse(value);
						break;
				}
			}
			target.SslMode = MySqlSslMode.None;
			target.AllowPublicKeyRetrieval = true;
			target.GuidFormat = MySqlGuidFormat.None;
			return target.ConnectionString;
		}
	}
}
