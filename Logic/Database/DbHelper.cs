/*
 * Opens provider-specific connections from named connection strings and runs parameterized SQL on
 * them. GetConnection picks a registered factory by the entry's providerName. CreateCommand turns
 * the public properties of an object into @-named parameters. GetTable, Execute, Scalar and the
 * name-based Insert each open their own connection and dispose it before returning. CreateCommand
 * and the connection-based Insert work on a connection and optional transaction that the caller
 * owns.
 */
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using Npgsql;

namespace Logic.Database
{
    /// <summary>
    /// Abre las conexiones de Logic con el proveedor que indica providerName en la cadena de conexión
    /// (System.Data.SqlClient o Npgsql).
    /// </summary>
    public static class DbHelper
    {
        /// <summary>
        /// Names of connection string entries in the application configuration; AgroExport is the
        /// default for every method that takes a name.
        /// </summary>
        public const string AgroExport = "AgroExportConnection";
        public const string Compras = "ComprasConnection";

        /// <summary>
        /// The static constructor runs before the first use of any DbHelper member, so both
        /// provider names can be resolved by GetFactory from then on.
        /// </summary>
        static DbHelper()
        {
            DbProviderFactories.RegisterFactory("System.Data.SqlClient", SqlClientFactory.Instance);
            DbProviderFactories.RegisterFactory("Npgsql", NpgsqlFactory.Instance);
        }

        /// <summary>
        /// Returns an already opened connection that the caller must dispose. An unknown name gives
        /// a null settings entry, so the next line throws instead of returning null.
        /// </summary>
        public static DbConnection GetConnection(string name = AgroExport)
        {
            var settings = ConfigurationManager.ConnectionStrings[name];
            var connection = DbProviderFactories.GetFactory(settings.ProviderName).CreateConnection();
            connection.ConnectionString = settings.ConnectionString;
            connection.Open();
            return connection;
        }

        public static DbCommand CreateCommand(DbConnection connection, string sql, object parameters = null, DbTransaction transaction = null)
        {
            var command = connection.CreateCommand();
            command.CommandText = sql;
            command.Transaction = transaction;
            if (parameters != null)
            {
                // Each public property becomes one parameter named "@" plus the property name, so
                // new { idUser = 5 } binds @idUser to 5. The names must match the placeholders in
                // sql, and a null property value is sent as DBNull.
                foreach (var property in parameters.GetType().GetProperties())
                {
                    var parameter = command.CreateParameter();
                    parameter.ParameterName = "@" + property.Name;
                    parameter.Value = property.GetValue(parameters) ?? DBNull.Value;
                    command.Parameters.Add(parameter);
                }
            }
            return command;
        }

        public static DataTable GetTable(string sql, object parameters = null, string name = AgroExport)
        {
            using var connection = GetConnection(name);
            // The reader and the connection are disposed when the method returns, after Load has
            // copied every row, so the returned table stays usable.
            using var reader = CreateCommand(connection, sql, parameters).ExecuteReader();
            var table = new DataTable();
            table.Load(reader);
            return table;
        }

        public static int Execute(string sql, object parameters = null, string name = AgroExport)
        {
            using var connection = GetConnection(name);
            return CreateCommand(connection, sql, parameters).ExecuteNonQuery();
        }

        public static object Scalar(string sql, object parameters = null, string name = AgroExport)
        {
            using var connection = GetConnection(name);
            // Gives the first column of the first row, or null when the query returns no rows.
            return CreateCommand(connection, sql, parameters).ExecuteScalar();
        }

        /// <summary>
        /// Ejecuta un INSERT y devuelve el id generado en la misma conexión: en SQL Server con SCOPE_IDENTITY()
        /// en el mismo lote (un comando con parámetros es su propio ámbito), en PostgreSQL con lastval().
        /// </summary>
        public static int Insert(DbConnection connection, string sql, object parameters = null, DbTransaction transaction = null)
        {
            // Any connection that is not an NpgsqlConnection takes the SQL Server path below.
            // lastval() reads the last sequence value produced in this session, so both commands
            // must run on the same connection.
            if (connection is NpgsqlConnection)
            {
                CreateCommand(connection, sql, parameters, transaction).ExecuteNonQuery();
                return Convert.ToInt32(CreateCommand(connection, "SELECT lastval()", null, transaction).ExecuteScalar());
            }
            return Convert.ToInt32(CreateCommand(connection, sql + "; SELECT CAST(SCOPE_IDENTITY() AS int)", parameters, transaction).ExecuteScalar());
        }

        public static int Insert(string sql, object parameters = null, string name = AgroExport)
        {
            // Without a transaction, the insert is committed on its own before the id is returned.
            using var connection = GetConnection(name);
            return Insert(connection, sql, parameters);
        }
    }
}
