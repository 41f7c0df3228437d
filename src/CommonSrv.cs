/*
 * Static gateway to the database. A static constructor builds one shared configuration and command
 * object from AppSettings, and four static methods pass SQL text and parameter values through
 * them. DelRecord, AddRecord and ModifyRecord all make the same non-query call, and GetRecord
 * returns a DataSet.
 */
using System;
using System.Configuration;
using LZTools.Dal;
using System.Data;

namespace SJZD
{
    /// <summary>
    ///CommonSrv 的摘要说明
    /// </summary>
    class CommonSrv
    {
        /// <summary>
        /// Dao层操作接口
        /// </summary>
        private static ICommands cmd = null;
        /// <summary>
        /// 配置对象
        /// </summary>
        private static ConfigSet config = null;
        /// <summary>
        /// Runs once, before the first use of the class. An exception thrown here reaches callers
        /// wrapped in a TypeInitializationException, and every later call to the class fails the
        /// same way.
        /// </summary>
        static CommonSrv()
        {
            //读取配置文件为连接类型string的连接方式
            string daType = ConfigurationManager.AppSettings["DbHelperProvider"];
            if (string.IsNullOrEmpty(daType))
            {
                daType = "SqlClient";
            }
            DataProviderType dp = DataProviderType.SqlClient;
            try
            {
                // The parse ignores case, so "sqlclient" gives SqlClient. Any name that is not a
                // DataProviderType is rethrown with a message naming the setting.
                dp = (DataProviderType)Enum.Parse(typeof(DataProviderType), daType, true);
            }
            catch
            {
                throw new System.NullReferenceException("配置文件中AppSettings中DbHelperProvider连接类型配置错误！\r\n请检查配置文件。");
            }
            //数据库连接字符串
            string mcs = ConfigurationManager.AppSettings["MainConnectionString"];
            // The Web provider reads MainConnectionStringWSDL instead, and an empty value from
            // either key stops initialization.
            if (dp == DataProviderType.Web)
            {//如果是Web类型则使用WSDL的连接字符串；
                mcs = ConfigurationManager.AppSettings["MainConnectionStringWSDL"];
            }
            if (string.IsNullOrEmpty(mcs))
            {
                throw new System.NullReferenceException("配置文件中AppSettings中MainConnectionString连接字符串配置错误！\r\n请检查配置文件。");
            }
            //配置Dao配置对象
            config = new ConfigSet(dp, mcs);
            //建立Dao层实例
            cmd = new Commands(config);
        }
        public static void DelRecord(string sql, params object[] values)
        {
            cmd.ExecuteNonQuery(config, sql, values);
        }
        public static void AddRecord(string sql, params object[] values)
        {
            cmd.ExecuteNonQuery(config, sql, values);
        }
        public static DataSet GetRecord(string sql, params object[] values)
        {
            return cmd.ExecuteQuery(config, sql, values);
        }
        public static void ModifyRecord(string sql, params object[] values)
        {
            cmd.ExecuteNonQuery(config, sql, values);
        }
    }
}
