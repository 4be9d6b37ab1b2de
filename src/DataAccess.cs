/*
 * Builds SQL Server connection strings and checks them by opening a connection, confirming the
 * login holds both event-session permissions, and reading the server's major version.
 * GetConnectionString produces the string that TestConnectionString opens. Permissions are checked
 * before the version is read, so a login lacking rights ends in an exception rather than a version
 * number.
 */
using System;
using Microsoft.SqlServer;
using System.Data;
using System.Data.SqlClient;
using TracerX;

namespace StatisticsAggregator
{
    class DataAccess
    {
        public static Logger Log = Logger.GetLogger("DataAccess");

        #region Public methods

        /// <summary>
        /// Build a connection string for SQL or Windows authentication.
        /// </summary>
        public static string GetConnectionString(string authType, string user, string pwd, string serverInstance, string dbName, int timeOut)
        {
            SqlConnectionStringBuilder sb = new SqlConnectionStringBuilder();
            sb.DataSource = serverInstance;
            sb.ConnectTimeout = timeOut;
            sb.InitialCatalog = "master";
            // If authType matches neither constant, neither branch runs and the builder keeps its
            // defaults, with no integrated security and no user ID set.
            if (authType == SessionInfo.WINDOWS_AUTHENTICATION)
            {
                sb.IntegratedSecurity = true;
            }
            else if (authType == SessionInfo.SQL_AUTHENTICATION)
            {
                sb.IntegratedSecurity = false;
                sb.UserID = user;
                sb.Password = pwd;
            }

            sb.ApplicationName = Properties.Resources.FullProductName;
            return sb.ConnectionString;
        }

        //Return the major version number of the connected SQL Server.
        private static int TestServerVersion(SqlConnection conn)
        {
            //Check version information
            string version = conn.ServerVersion;
            // Only the text before the first dot is used, so "13.0.5026.0" yields 13; int.Parse
            // throws if that part is not numeric.
            string[] verArr = version.Split(new string[] { "." }, StringSplitOptions.None);
            int majorVersion = int.Parse(verArr[0]);

            return majorVersion;
        }

        //If user doesn't have permission to run an event session, throw exception.
        private static void TestLoginPermission(SqlConnection conn)
        {
            string strPermitted;
            string strSql = "SELECT count(permission_name) "
                                + "FROM fn_my_permissions(NULL, 'SERVER') "
                                + "WHERE permission_name in ('ALTER ANY EVENT SESSION', 'VIEW SERVER STATE') ";

            using (SqlCommand cmd = new SqlCommand(strSql, conn))
            {
                cmd.CommandType = CommandType.Text;
                cmd.CommandTimeout = 5;
                // The query counts how many of the two named permissions the login holds at server
                // scope, so only the string "2" means both are present.
                strPermitted = cmd.ExecuteScalar().ToString();
            }

            if (strPermitted != "2"){
                throw new Exception("In order to run an event session against SQL Server you "
                    + "must be a member of sysadmin fixed server role "
                    + "or have 'ALTER ANY EVENT SESSION' and 'VIEW SERVER STATE' permissions.");
            }
        }

        //Attempt to connect to the Instance and return its major version number.
        public static int TestConnectionString(string connString)
        {
            int sqlVer;
            using (SqlConnection conn = new SqlConnection(connString))
            {
                conn.Open();
                // A failed permission check throws here, and the using block still disposes the
                // connection.
                TestLoginPermission(conn);
                sqlVer = TestServerVersion(conn);

                conn.Close();


            }

            return sqlVer;
        }
     
  
        #endregion public methods
    }

}
