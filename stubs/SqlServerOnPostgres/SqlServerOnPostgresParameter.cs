// Stands in for SqlParameter and SqlParameterCollection (SQL Server): LINQ to SQL sets SqlDbType,
// Precision and Scale by name on the parameters it makes, which tells the command the column type.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

namespace SqlServerOnPostgres
{
    /// <summary>
    /// DbType and SqlDbType are kept apart in this stub: setting one leaves the other unchanged,
    /// while in SqlParameter both set one shared type. HasDbType and HasSqlDbType show which one
    /// was given.
    /// </summary>
    public sealed class SqlServerOnPostgresParameter : DbParameter
    {
        private DbType dbType = DbType.String;
        private SqlDbType sqlDbType = SqlDbType.NVarChar;

        public SqlServerOnPostgresParameter()
        {
            Direction = ParameterDirection.Input;
            SourceVersion = DataRowVersion.Current;
        }

        internal bool HasDbType { get; private set; }
        internal bool HasSqlDbType { get; private set; }

        public override DbType DbType
        {
            get { return dbType; }
            set { dbType = value; HasDbType = true; }
        }

        public SqlDbType SqlDbType
        {
            get { return sqlDbType; }
            set { sqlDbType = value; HasSqlDbType = true; }
        }

        public override byte Precision { get; set; }
        public override byte Scale { get; set; }
        public override ParameterDirection Direction { get; set; }
        public override bool IsNullable { get; set; }
        public override string ParameterName { get; set; }
        public override int Size { get; set; }
        public override string SourceColumn { get; set; }
        public override bool SourceColumnNullMapping { get; set; }
        public override DataRowVersion SourceVersion { get; set; }
        public override object Value { get; set; }

        public override void ResetDbType()
        {
            dbType = DbType.String;
            HasDbType = false;
        }
    }

    public sealed class SqlServerOnPostgresParameterCollection : DbParameterCollection
    {
        private readonly List<SqlServerOnPostgresParameter> items = new List<SqlServerOnPostgresParameter>();

        public override int Count
        {
            get { return items.Count; }
        }

        public override object SyncRoot
        {
            get { return ((ICollection)items).SyncRoot; }
        }

        public override bool IsFixedSize
        {
            get { return false; }
        }

        public override bool IsReadOnly
        {
            get { return false; }
        }

        public override bool IsSynchronized
        {
            get { return false; }
        }

        public override int Add(object value)
        {
            // Adding null is accepted here and stores a null entry, while SqlParameterCollection
            // throws ArgumentNullException.
            items.Add((SqlServerOnPostgresParameter)value);
            return items.Count - 1;
        }

        public override void AddRange(Array values)
        {
            foreach (var value in values) Add(value);
        }

        public override void Clear()
        {
            items.Clear();
        }

        public override bool Contains(object value)
        {
            return items.Contains(value as SqlServerOnPostgresParameter);
        }

        public override bool Contains(string value)
        {
            return IndexOf(value) >= 0;
        }

        public override void CopyTo(Array array, int index)
        {
            ((ICollection)items).CopyTo(array, index);
        }

        public override IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }

        public override int IndexOf(object value)
        {
            return items.IndexOf(value as SqlServerOnPostgresParameter);
        }

        public override int IndexOf(string parameterName)
        {
            return items.FindIndex(p => string.Equals(p.ParameterName, parameterName, StringComparison.OrdinalIgnoreCase));
        }

        public override void Insert(int index, object value)
        {
            items.Insert(index, (SqlServerOnPostgresParameter)value);
        }

        public override void Remove(object value)
        {
            items.Remove(value as SqlServerOnPostgresParameter);
        }

        public override void RemoveAt(int index)
        {
            items.RemoveAt(index);
        }

        public override void RemoveAt(string parameterName)
        {
            items.RemoveAt(IndexOf(parameterName));
        }

        protected override DbParameter GetParameter(int index)
        {
            return items[index];
        }

        protected override DbParameter GetParameter(string parameterName)
        {
            // An unknown name gives index -1 here, so lookup, RemoveAt and SetParameter by name
            // throw the list's ArgumentOutOfRangeException, while SqlParameterCollection throws
            // IndexOutOfRangeException.
            return items[IndexOf(parameterName)];
        }

        protected override void SetParameter(int index, DbParameter value)
        {
            items[index] = (SqlServerOnPostgresParameter)value;
        }

        protected override void SetParameter(string parameterName, DbParameter value)
        {
            items[IndexOf(parameterName)] = (SqlServerOnPostgresParameter)value;
        }
    }
}
