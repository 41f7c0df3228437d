// Stand-in for the maker's data-access library (LZTools.Dal, not served). It runs the SQL for real
// through ADO.NET; the values after the SQL are bound in order as @p0, @p1, ... SQL Server can't be
// had here, so Sqlite goes to Mono's own provider; Web (a remote web service) is not served here.
using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;

namespace LZTools.Dal
{
    public enum DataProviderType
    {
        SqlClient,
        Sqlite,
        Web
    }

    public class ConfigSet
    {
        public ConfigSet(DataProviderType providerType, string connectionString)
        {
            ProviderType = providerType;
            ConnectionString = connectionString;
        }

        public DataProviderType ProviderType { get; private set; }

        public string ConnectionString { get; private set; }
    }

    public interface ICommands
    {
        int ExecuteNonQuery(ConfigSet config, string sql, params object[] values);

        DataSet ExecuteQuery(ConfigSet config, string sql, params object[] values);
    }

    public class Commands : ICommands
    {
        public Commands(ConfigSet config)
        {
        }

        public int ExecuteNonQuery(ConfigSet config, string sql, params object[] values)
        {
            using (DbConnection conn = Open(config))
            using (DbCommand cmd = Prepare(conn, sql, values))
            {
                return cmd.ExecuteNonQuery();
            }
        }

        public DataSet ExecuteQuery(ConfigSet config, string sql, params object[] values)
        {
            DataSet ds = new DataSet();
            using (DbConnection conn = Open(config))
            using (DbCommand cmd = Prepare(conn, sql, values))
            using (DbDataReader reader = cmd.ExecuteReader())
            {
                ds.Load(reader, LoadOption.OverwriteChanges, "Table");
            }
            return ds;
        }

        private static DbConnection Open(ConfigSet config)
        {
            DbProviderFactory factory;
            switch (config.ProviderType)
            {
                case DataProviderType.SqlClient:
                    factory = SqlClientFactory.Instance;
                    break;
                case DataProviderType.Sqlite:
                    factory = DbProviderFactories.GetFactory("Mono.Data.Sqlite");
                    break;
                default:
                    throw new NotSupportedException("No web service is served here: set DbHelperProvider to Sqlite or SqlClient.");
            }
            DbConnection conn = factory.CreateConnection();
            conn.ConnectionString = config.ConnectionString;
            conn.Open();
            return conn;
        }

        private static DbCommand Prepare(DbConnection conn, string sql, object[] values)
        {
            DbCommand cmd = conn.CreateCommand();
            cmd.CommandText = sql;
            for (int i = 0; i < values.Length; i++)
            {
                DbParameter p = cmd.CreateParameter();
                p.ParameterName = "@p" + i;
                p.Value = values[i] ?? DBNull.Value;
                cmd.Parameters.Add(p);
            }
            return cmd;
        }
    }
}
