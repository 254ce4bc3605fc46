// Stands in for SqlDataReader (SQL Server): reads PostgreSQL rows for LINQ to SQL and hands each
// value over as the type LINQ to SQL asks for (smallint Bit columns as bool, bigint counts as int,
// ...). When its connection needs to run another command, it reads the rest into memory.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;

namespace SqlServerOnPostgres
{
    public sealed class SqlServerOnPostgresDataReader : DbDataReader
    {
        private sealed class ResultSet
        {
            public string[] Names;
            public Type[] Types;
            public string[] TypeNames;
            public readonly List<object[]> Rows = new List<object[]>();
        }

        private readonly SqlServerOnPostgresConnection connection;
        private readonly bool closeConnection;
        private DbDataReader inner;
        private bool onRow;
        private bool closed;
        private int recordsAffected = -1;
        private List<ResultSet> sets;
        private int setIndex;
        private int rowIndex;

        internal SqlServerOnPostgresDataReader(SqlServerOnPostgresConnection connection, DbDataReader inner, bool closeConnection)
        {
            this.connection = connection;
            this.inner = inner;
            this.closeConnection = closeConnection;
        }

        // Reads the remaining rows and result sets into memory and frees the connection; the
        // current row stays current.
        internal void Buffer()
        {
            if (inner == null || closed) return;
            sets = new List<ResultSet>();
            bool first = true;
            do
            {
                var set = new ResultSet
                {
                    Names = new string[inner.FieldCount],
                    Types = new Type[inner.FieldCount],
                    TypeNames = new string[inner.FieldCount]
                };
                for (int i = 0; i < inner.FieldCount; i++)
                {
                    set.Names[i] = inner.GetName(i);
                    set.Types[i] = inner.GetFieldType(i);
                    set.TypeNames[i] = inner.GetDataTypeName(i);
                }
                if (first && onRow) set.Rows.Add(CurrentValues());
                while (inner.Read()) set.Rows.Add(CurrentValues());
                sets.Add(set);
                first = false;
            } while (inner.NextResult());
            recordsAffected = inner.RecordsAffected;
            inner.Dispose();
            inner = null;
            setIndex = 0;
            rowIndex = onRow ? 0 : -1;
        }

        private object[] CurrentValues()
        {
            var values = new object[inner.FieldCount];
            inner.GetValues(values);
            return values;
        }

        private ResultSet Set
        {
            get { return setIndex < sets.Count ? sets[setIndex] : null; }
        }

        private object Raw(int ordinal)
        {
            if (inner != null) return inner.GetValue(ordinal);
            if (Set == null || rowIndex < 0 || rowIndex >= Set.Rows.Count) throw new InvalidOperationException("No current row.");
            return Set.Rows[rowIndex][ordinal];
        }

        private object Value(int ordinal)
        {
            object v = Raw(ordinal);
            // A NULL throws InvalidCastException here, whereas SqlDataReader's typed getters throw
            // SqlNullValueException.
            if (v is DBNull) throw new InvalidCastException("Column " + ordinal + " is NULL.");
            return v;
        }

        public override bool Read()
        {
            if (inner != null) return onRow = inner.Read();
            if (Set == null) return onRow = false;
            rowIndex++;
            return onRow = rowIndex < Set.Rows.Count;
        }

        public override bool NextResult()
        {
            onRow = false;
            if (inner != null) return inner.NextResult();
            setIndex++;
            rowIndex = -1;
            return Set != null;
        }

        public override void Close()
        {
            if (closed) return;
            closed = true;
            if (inner != null) inner.Dispose();
            inner = null;
            connection.ReaderClosed(this);
            if (closeConnection) connection.Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) Close();
            base.Dispose(disposing);
        }

        public override int Depth
        {
            get { return 0; }
        }

        public override int FieldCount
        {
            get { return inner != null ? inner.FieldCount : (Set != null ? Set.Names.Length : 0); }
        }

        public override bool HasRows
        {
            get { return inner != null ? inner.HasRows : (Set != null && Set.Rows.Count > 0); }
        }

        public override bool IsClosed
        {
            get { return closed; }
        }

        public override int RecordsAffected
        {
            get { return inner != null ? inner.RecordsAffected : recordsAffected; }
        }

        public override object this[int ordinal]
        {
            get { return GetValue(ordinal); }
        }

        public override object this[string name]
        {
            get { return GetValue(GetOrdinal(name)); }
        }

        public override string GetName(int ordinal)
        {
            return inner != null ? inner.GetName(ordinal) : Set.Names[ordinal];
        }

        public override int GetOrdinal(string name)
        {
            if (inner != null) return inner.GetOrdinal(name);
            int i = Array.FindIndex(Set.Names, n => string.Equals(n, name, StringComparison.OrdinalIgnoreCase));
            if (i < 0) throw new IndexOutOfRangeException(name);
            return i;
        }

        public override Type GetFieldType(int ordinal)
        {
            return inner != null ? inner.GetFieldType(ordinal) : Set.Types[ordinal];
        }

        public override string GetDataTypeName(int ordinal)
        {
            return inner != null ? inner.GetDataTypeName(ordinal) : Set.TypeNames[ordinal];
        }

        public override DataTable GetSchemaTable()
        {
            // Once the rows are buffered this gives null, whereas SqlDataReader still returns the
            // schema table.
            return inner != null ? inner.GetSchemaTable() : null;
        }

        public override IEnumerator GetEnumerator()
        {
            return new DbEnumerator(this);
        }

        public override bool IsDBNull(int ordinal)
        {
            return Raw(ordinal) is DBNull;
        }

        public override object GetValue(int ordinal)
        {
            return Raw(ordinal);
        }

        public override int GetValues(object[] values)
        {
            int n = Math.Min(values.Length, FieldCount);
            for (int i = 0; i < n; i++) values[i] = Raw(i);
            return n;
        }

        public override bool GetBoolean(int ordinal)
        {
            // Numbers and strings are accepted as well (a smallint 1 gives true), whereas
            // SqlDataReader throws InvalidCastException unless the column is bit.
            object v = Value(ordinal);
            if (v is bool) return (bool)v;
            if (v is string) return bool.Parse((string)v);
            return Convert.ToInt64(v, CultureInfo.InvariantCulture) != 0;
        }

        public override byte GetByte(int ordinal)
        {
            return Convert.ToByte(Value(ordinal), CultureInfo.InvariantCulture);
        }

        public override short GetInt16(int ordinal)
        {
            return Convert.ToInt16(Value(ordinal), CultureInfo.InvariantCulture);
        }

        public override int GetInt32(int ordinal)
        {
            // This converts rather than casts, so a bigint count of 5 gives 5, and one past
            // Int32.MaxValue throws OverflowException; SqlDataReader throws InvalidCastException
            // for a column that is not int, and the other number getters differ from it in the
            // same way.
            return Convert.ToInt32(Value(ordinal), CultureInfo.InvariantCulture);
        }

        public override long GetInt64(int ordinal)
        {
            return Convert.ToInt64(Value(ordinal), CultureInfo.InvariantCulture);
        }

        public override decimal GetDecimal(int ordinal)
        {
            return Convert.ToDecimal(Value(ordinal), CultureInfo.InvariantCulture);
        }

        public override double GetDouble(int ordinal)
        {
            return Convert.ToDouble(Value(ordinal), CultureInfo.InvariantCulture);
        }

        public override float GetFloat(int ordinal)
        {
            return Convert.ToSingle(Value(ordinal), CultureInfo.InvariantCulture);
        }

        public override string GetString(int ordinal)
        {
            object v = Value(ordinal);
            return v as string ?? Convert.ToString(v, CultureInfo.InvariantCulture);
        }

        public override char GetChar(int ordinal)
        {
            // SqlDataReader does not support GetChar and throws NotSupportedException; here a
            // string gives its first character, or '\0' when it is empty.
            object v = Value(ordinal);
            if (v is string) return ((string)v).Length > 0 ? ((string)v)[0] : '\0';
            return Convert.ToChar(v, CultureInfo.InvariantCulture);
        }

        public override DateTime GetDateTime(int ordinal)
        {
            object v = Value(ordinal);
            if (v is DateTimeOffset) return ((DateTimeOffset)v).DateTime;
            return Convert.ToDateTime(v, CultureInfo.InvariantCulture);
        }

        public override Guid GetGuid(int ordinal)
        {
            object v = Value(ordinal);
            return v is Guid ? (Guid)v : new Guid(Convert.ToString(v, CultureInfo.InvariantCulture));
        }

        public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length)
        {
            var data = (byte[])Value(ordinal);
            if (buffer == null) return data.Length;
            int n = (int)Math.Max(0, Math.Min(length, data.Length - dataOffset));
            Array.Copy(data, dataOffset, buffer, bufferOffset, n);
            return n;
        }

        public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length)
        {
            string data = GetString(ordinal);
            if (buffer == null) return data.Length;
            int n = (int)Math.Max(0, Math.Min(length, data.Length - dataOffset));
            data.CopyTo((int)dataOffset, buffer, bufferOffset, n);
            return n;
        }
    }
}
