// Stand-in for SQL Server's data reader: reads MariaDB's rows, giving integer results as SQL Server types them
// (COUNT(*), MAX(ID)+1 and other int arithmetic are int there, BIGINT in MariaDB; the schema has no BIGINT column).
using System;
using System.Collections;
using System.Data;
using System.Data.Common;
using MySqlConnector;

namespace SqlServerStandIn
{
	public sealed class SqlServerStandInDataReader : DbDataReader
	{
		private readonly MySqlDataReader inner;

		internal SqlServerStandInDataReader(MySqlDataReader inner)
		{
			this.inner = inner;
		}

		internal static object ToSqlServerValue(object value)
		{
			return value is long ? (object)checked((int)(long)value) : value;
		}

		private static Type ToSqlServerType(Type type)
		{
			return type == typeof(long) ? typeof(int) : type;
		}

		public override int Depth { get { return inner.Depth; } }
		public override int FieldCount { get { return inner.FieldCount; } }
		public override bool HasRows { get { return inner.HasRows; } }
		public override bool IsClosed { get { return inner.IsClosed; } }
		public override int RecordsAffected { get { return inner.RecordsAffected; } }
		public override object this[int ordinal] { get { return GetValue(ordinal); } }
		public override object this[string name] { get { return GetValue(GetOrdinal(name)); } }

		public override bool Read() { return inner.Read(); }
		public override bool NextResult() { return inner.NextResult(); }
		public override void Close() { inner.Close(); }
		public override string GetName(int ordinal) { return inner.GetName(ordinal); }
		public override int GetOrdinal(string name) { return inner.GetOrdinal(name); }
		/// <summary>
		/// Gives MariaDB's type names as MySqlConnector reports them, not SQL Server's such as int
		/// or nvarchar; a BIGINT that GetFieldType reports as int keeps its BIGINT name here.
		/// </summary>
		public override string GetDataTypeName(int ordinal) { return inner.GetDataTypeName(ordinal); }
		public override Type GetFieldType(int ordinal) { return ToSqlServerType(inner.GetFieldType(ordinal)); }
		public override object GetValue(int ordinal) { return ToSqlServerValue(inner.GetValue(ordinal)); }
		public override bool IsDBNull(int ordinal) { return inner.IsDBNull(ordinal); }
		public override bool GetBoolean(int ordinal) { return inner.GetBoolean(ordinal); }
		public override byte GetByte(int ordinal) { return inner.GetByte(ordinal); }
		public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length) { return inner.GetBytes(ordinal, dataOffset, buffer, bufferOffset, length); }
		public override char GetChar(int ordinal) { return inner.GetChar(ordinal); }
		public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length) { return inner.GetChars(ordinal, dataOffset, buffer, bufferOffset, length); }
		public override DateTime GetDateTime(int ordinal) { return inner.GetDateTime(ordinal); }
		public override decimal GetDecimal(int ordinal) { return inner.GetDecimal(ordinal); }
		public override double GetDouble(int ordinal) { return inner.GetDouble(ordinal); }
		public override float GetFloat(int ordinal) { return inner.GetFloat(ordinal); }
		public override Guid GetGuid(int ordinal) { return inner.GetGuid(ordinal); }
		public override short GetInt16(int ordinal) { return inner.GetInt16(ordinal); }
		public override int GetInt32(int ordinal) { return inner.GetInt32(ordinal); }
		/// <summary>
		/// Reads a COUNT(*) or other int-typed result as a long without complaint, whereas
		/// SqlDataReader, where such a column is int, throws InvalidCastException.
		/// </summary>
		public override long GetInt64(int ordinal) { return inner.GetInt64(ordinal); }
		public override string GetString(int ordinal) { return inner.GetString(ordinal); }
		/// <summary>
		/// Always closes the reader when enumeration ends, where SqlDataReader does so only when
		/// opened with CommandBehavior.CloseConnection.
		/// </summary>
		public override IEnumerator GetEnumerator() { return new DbEnumerator(this, true); }

		public override int GetValues(object[] values)
		{
			int count = inner.GetValues(values);
			for (int i = 0; i < count; i++)
				values[i] = ToSqlServerValue(values[i]);
			return count;
		}

		public override DataTable GetSchemaTable()
		{
			DataTable schema = inner.GetSchemaTable();
			if (schema != null && schema.Columns.Contains("DataType"))
				foreach (DataRow row in schema.Rows)
					if (row["DataType"] is Type)
						row["DataType"] = ToSqlServerType((Type)row["DataType"]);
			return schema;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
				inner.Dispose();
			base.Dispose(disposing);
		}
	}
}
