// Stands in for SqlCommand (SQL Server): runs the T-SQL LINQ to SQL writes on PostgreSQL, rewritten
// by TSqlRewriter, with parameter values made to fit the PostgreSQL columns.
using System;
using System.Data;
using System.Data.Common;
using Npgsql;
using NpgsqlTypes;

namespace SqlServerOnPostgres
{
    public sealed class SqlServerOnPostgresCommand : DbCommand
    {
        private readonly SqlServerOnPostgresParameterCollection parameters = new SqlServerOnPostgresParameterCollection();
        private SqlServerOnPostgresConnection connection;
        private NpgsqlCommand running;

        public SqlServerOnPostgresCommand()
        {
            CommandTimeout = 30;
            CommandType = CommandType.Text;
            // UpdatedRowSource starts as None here, whereas SqlCommand defaults to Both.
            UpdatedRowSource = UpdateRowSource.None;
        }

        public override string CommandText { get; set; }
        public override int CommandTimeout { get; set; }
        public override CommandType CommandType { get; set; }
        public override bool DesignTimeVisible { get; set; }
        public override UpdateRowSource UpdatedRowSource { get; set; }

        protected override DbConnection DbConnection
        {
            get { return connection; }
            set { connection = (SqlServerOnPostgresConnection)value; }
        }

        protected override DbTransaction DbTransaction { get; set; }

        protected override DbParameterCollection DbParameterCollection
        {
            get { return parameters; }
        }

        protected override DbParameter CreateDbParameter()
        {
            return new SqlServerOnPostgresParameter();
        }

        /// <summary>
        /// Prepare does nothing here, whereas SqlCommand.Prepare prepares the statement on the
        /// server.
        /// </summary>
        public override void Prepare()
        {
        }

        public override void Cancel()
        {
            var cmd = running;
            if (cmd != null) cmd.Cancel();
        }

        public override int ExecuteNonQuery()
        {
            using (var cmd = Build())
            {
                return cmd.ExecuteNonQuery();
            }
        }

        public override object ExecuteScalar()
        {
            using (var cmd = Build())
            {
                return cmd.ExecuteScalar();
            }
        }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            var cmd = Build();
            var reader = new SqlServerOnPostgresDataReader(connection,
                cmd.ExecuteReader(behavior & ~CommandBehavior.CloseConnection),
                (behavior & CommandBehavior.CloseConnection) != 0);
            connection.SetActiveReader(reader);
            return reader;
        }

        private NpgsqlCommand Build()
        {
            if (connection == null) throw new InvalidOperationException("The command has no connection.");
            connection.ReleaseActiveReader();
            string sql = TSqlRewriter.Rewrite(CommandText);
            var cmd = connection.Inner.CreateCommand();
            cmd.CommandText = sql;
            cmd.CommandTimeout = CommandTimeout;
            cmd.CommandType = CommandType;
            // A transaction that is not this stub's type, or no transaction at all, is passed over
            // without a check, whereas SqlCommand throws when its connection has a pending local
            // transaction that the command does not carry.
            var tx = DbTransaction as SqlServerOnPostgresTransaction;
            if (tx != null) cmd.Transaction = tx.Inner;
            foreach (SqlServerOnPostgresParameter p in parameters)
            {
                cmd.Parameters.Add(ToNpgsql(p));
            }
            running = cmd;
            return cmd;
        }

        private static NpgsqlParameter ToNpgsql(SqlServerOnPostgresParameter p)
        {
            object v = p.Value ?? DBNull.Value;
            if (v is bool) v = (short)((bool)v ? 1 : 0);                  // Bit columns are smallint
            else if (v is decimal) v = Math.Round((decimal)v, Scale(p), MidpointRounding.AwayFromZero);
            else if (v is DateTime) v = DateTime.SpecifyKind((DateTime)v, DateTimeKind.Unspecified);
            else if (v is char) v = v.ToString();
            else if (v is byte) v = (short)(byte)v;
            else if (v is sbyte) v = (short)(sbyte)v;
            else if (v is ushort) v = (int)(ushort)v;
            else if (v is uint) v = (long)(uint)v;
            else if (v is ulong) v = (decimal)(ulong)v;
            var np = new NpgsqlParameter(p.ParameterName, v) { Direction = p.Direction };
            if (v == DBNull.Value)
            {
                NpgsqlDbType type;
                if (TypeOf(p, out type)) np.NpgsqlDbType = type;
            }
            return np;
        }

        // The column's scale, as SQL Server would round the value to it (else an UpdateCheck
        // compares the unrounded value with the stored one and finds no row).
        private static int Scale(SqlServerOnPostgresParameter p)
        {
            // With no precision set, a Money or SmallMoney value rounds to 4 places (1.23456 gives
            // 1.2346), and any other decimal rounds to 28 places, the most a System.Decimal holds,
            // which leaves it unchanged.
            if (p.Precision > 0) return p.Scale;
            if (p.HasSqlDbType && (p.SqlDbType == SqlDbType.Money || p.SqlDbType == SqlDbType.SmallMoney)) return 4;
            return 28;
        }

        // A NULL value still needs its type (e.g. "@p0 IS NULL"); take it from the SQL Server type
        // LINQ to SQL gave, else from DbType.
        private static bool TypeOf(SqlServerOnPostgresParameter p, out NpgsqlDbType type)
        {
            type = NpgsqlDbType.Text;
            if (p.HasSqlDbType)
            {
                switch (p.SqlDbType)
                {
                    case SqlDbType.BigInt: type = NpgsqlDbType.Bigint; return true;
                    case SqlDbType.Int: type = NpgsqlDbType.Integer; return true;
                    case SqlDbType.SmallInt: case SqlDbType.TinyInt: case SqlDbType.Bit: type = NpgsqlDbType.Smallint; return true;
                    case SqlDbType.Decimal: case SqlDbType.Money: case SqlDbType.SmallMoney: type = NpgsqlDbType.Numeric; return true;
                    case SqlDbType.Float: type = NpgsqlDbType.Double; return true;
                    case SqlDbType.Real: type = NpgsqlDbType.Real; return true;
                    case SqlDbType.DateTime: case SqlDbType.DateTime2: case SqlDbType.SmallDateTime: type = NpgsqlDbType.Timestamp; return true;
                    case SqlDbType.Date: type = NpgsqlDbType.Date; return true;
                    case SqlDbType.Time: type = NpgsqlDbType.Time; return true;
                    case SqlDbType.DateTimeOffset: type = NpgsqlDbType.TimestampTz; return true;
                    case SqlDbType.UniqueIdentifier: type = NpgsqlDbType.Uuid; return true;
                    case SqlDbType.Binary: case SqlDbType.VarBinary: case SqlDbType.Image: case SqlDbType.Timestamp: type = NpgsqlDbType.Bytea; return true;
                    case SqlDbType.Variant: return false;
                    // Any other SQL Server type, such as NVarChar, keeps the Text type set above.
                    default: return true;
                }
            }
            if (!p.HasDbType) return false;
            switch (p.DbType)
            {
                case DbType.Int64: type = NpgsqlDbType.Bigint; return true;
                case DbType.Int32: case DbType.UInt16: type = NpgsqlDbType.Integer; return true;
                case DbType.Int16: case DbType.Byte: case DbType.SByte: case DbType.Boolean: type = NpgsqlDbType.Smallint; return true;
                case DbType.Decimal: case DbType.Currency: case DbType.VarNumeric: type = NpgsqlDbType.Numeric; return true;
                case DbType.Double: type = NpgsqlDbType.Double; return true;
                case DbType.Single: type = NpgsqlDbType.Real; return true;
                case DbType.DateTime: case DbType.DateTime2: type = NpgsqlDbType.Timestamp; return true;
                case DbType.Date: type = NpgsqlDbType.Date; return true;
                case DbType.Time: type = NpgsqlDbType.Time; return true;
                case DbType.DateTimeOffset: type = NpgsqlDbType.TimestampTz; return true;
                case DbType.Guid: type = NpgsqlDbType.Uuid; return true;
                case DbType.Binary: type = NpgsqlDbType.Bytea; return true;
                case DbType.Object: return false;
                default: return true;
            }
        }

        protected override void Dispose(bool disposing)
        {
            running = null;
            base.Dispose(disposing);
        }
    }
}
