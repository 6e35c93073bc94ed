// Stand-in for SQL Server's data adapter: fills and updates DataSets through the stand-in commands.
using System.Data.Common;

namespace SqlServerStandIn
{
	public sealed class SqlServerStandInDataAdapter : DbDataAdapter
	{
		public event System.EventHandler<RowUpdatingEventArgs> RowUpdating;

		public SqlServerStandInDataAdapter()
		{
		}

		public SqlServerStandInDataAdapter(SqlServerStandInCommand selectCommand)
		{
			SelectCommand = selectCommand;
		}

		protected override void OnRowUpdating(RowUpdatingEventArgs value)
		{
			if (RowUpdating != null)
				RowUpdating(this, value);
		}
	}
}
