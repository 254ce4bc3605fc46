// Stands in for SQL Server's ADO.NET provider (System.Data.SqlClient) for LINQ to SQL: a provider
// factory whose connections talk to PostgreSQL through Npgsql and rewrite the T-SQL they are given.
//
// Registered by its invariant name in app.config / Web.config:
//   <system.data>
//     <DbProviderFactories>
//       <remove invariant="SqlServerOnPostgres" />
//       <add name="SQL Server on PostgreSQL" invariant="SqlServerOnPostgres"
//            description="SQL Server stand-in on PostgreSQL"
//            type="SqlServerOnPostgres.SqlServerOnPostgresFactory, SqlServerOnPostgres" />
//     </DbProviderFactories>
//   </system.data>
// and a connection string (Npgsql keywords) naming it:
//   <add name="TelnorenCommerceConnectionString" providerName="SqlServerOnPostgres"
//        connectionString="Host=127.0.0.1;Port=5544;Database=telnoren;Username=postgres" />
// A DataContext is then made on a connection of this factory:
//   var factory = DbProviderFactories.GetFactory(settings.ProviderName);
//   var connection = factory.CreateConnection();
//   connection.ConnectionString = settings.ConnectionString;
//   var context = new DataContext(connection);
using System.Data.Common;

namespace SqlServerOnPostgres
{
    public sealed class SqlServerOnPostgresFactory : DbProviderFactory
    {
        public static readonly SqlServerOnPostgresFactory Instance = new SqlServerOnPostgresFactory();

        public override DbConnection CreateConnection()
        {
            return new SqlServerOnPostgresConnection();
        }
    }
}
