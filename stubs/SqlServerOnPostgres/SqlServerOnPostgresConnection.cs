// Stands in for SqlConnection (SQL Server) under LINQ to SQL: an Npgsql connection to PostgreSQL
// that reports itself as SQL Server 2008 R2, rewrites T-SQL in its commands and lets several
// readers be open at once (as SQL Server's MultipleActiveResultSets does) by buffering the open
// reader when another command runs.
using System;
using System.Data;
using System.Data.Common;
using Npgsql;

namespace SqlServerOnPostgres
{
    public sealed class SqlServerOnPostgresConnection : DbConnection
    {
        private const string Mars = "MultipleActiveResultSets";
        private readonly NpgsqlConnection inner = new NpgsqlConnection();
        private SqlServerOnPostgresDataReader activeReader;

        public SqlServerOnPostgresConnection()
        {
            inner.StateChange += (sender, e) => OnStateChange(e);
        }

        internal NpgsqlConnection Inner
        {
            get { return inner; }
        }

        // LINQ to SQL reads MultipleActiveResultSets from here; Npgsql must not see it.
        public override string ConnectionString
        {
            get
            {
                string s = inner.ConnectionString ?? "";
                return s.Length == 0 ? s : s.TrimEnd(';') + ";" + Mars + "=True";
            }
            set
            {
                var builder = new DbConnectionStringBuilder { ConnectionString = value ?? "" };
                builder.Remove(Mars);
                inner.ConnectionString = builder.ConnectionString;
            }
        }

        public override string Database
        {
            get { return inner.Database; }
        }

        public override string DataSource
        {
            get { return inner.DataSource; }
        }

        // SQL Server 2008 R2, so that LINQ to SQL writes its SQL 2005/2008 forms.
        public override string ServerVersion
        {
            get { return "10.50.1600.1"; }
        }

        public override ConnectionState State
        {
            get { return inner.State; }
        }

        public override int ConnectionTimeout
        {
            get { return inner.ConnectionTimeout; }
        }

        protected override DbProviderFactory DbProviderFactory
        {
            get { return SqlServerOnPostgresFactory.Instance; }
        }

        public override void ChangeDatabase(string databaseName)
        {
            inner.ChangeDatabase(databaseName);
        }

        public override void Open()
        {
            inner.Open();
        }

        public override void Close()
        {
            ReleaseActiveReader();
            inner.Close();
        }

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            ReleaseActiveReader();
            if (isolationLevel == IsolationLevel.Unspecified) isolationLevel = IsolationLevel.ReadCommitted;
            return new SqlServerOnPostgresTransaction(this, inner.BeginTransaction(isolationLevel));
        }

        protected override DbCommand CreateDbCommand()
        {
            return new SqlServerOnPostgresCommand { Connection = this };
        }

        // PostgreSQL runs one command at a time per connection: read the open reader to its end
        // into memory before the next command goes out.
        internal void ReleaseActiveReader()
        {
            var reader = activeReader;
            activeReader = null;
            if (reader != null) reader.Buffer();
        }

        internal void SetActiveReader(SqlServerOnPostgresDataReader reader)
        {
            activeReader = reader;
        }

        internal void ReaderClosed(SqlServerOnPostgresDataReader reader)
        {
            if (activeReader == reader) activeReader = null;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                activeReader = null;
                inner.Dispose();
            }
            base.Dispose(disposing);
        }
    }

    // Stands in for SqlTransaction: Npgsql's transaction, tied to the wrapping connection (LINQ to
    // SQL checks that DataContext.Transaction belongs to its connection).
    public sealed class SqlServerOnPostgresTransaction : DbTransaction
    {
        private readonly SqlServerOnPostgresConnection connection;

        internal SqlServerOnPostgresTransaction(SqlServerOnPostgresConnection connection, NpgsqlTransaction inner)
        {
            this.connection = connection;
            Inner = inner;
        }

        internal NpgsqlTransaction Inner { get; private set; }

        protected override DbConnection DbConnection
        {
            get { return connection; }
        }

        public override IsolationLevel IsolationLevel
        {
            get { return Inner.IsolationLevel; }
        }

        public override void Commit()
        {
            connection.ReleaseActiveReader();
            Inner.Commit();
        }

        public override void Rollback()
        {
            connection.ReleaseActiveReader();
            Inner.Rollback();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                connection.ReleaseActiveReader();
                Inner.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
