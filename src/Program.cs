using System;

namespace StatisticsAggregator
{
    class Program
    {
        //Usage: <server> [<user> <password>]; prints the server's major version.
        static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.WriteLine("Usage: StatisticsAggregator <server> [<user> <password>]");
                return 1;
            }

            // A second argument selects SQL authentication; given the server alone, Windows
            // authentication with null user and password.
            string authType = args.Length > 1 ? SessionInfo.SQL_AUTHENTICATION : SessionInfo.WINDOWS_AUTHENTICATION;
            string user = args.Length > 1 ? args[1] : null;
            string pwd = args.Length > 2 ? args[2] : null;
            try
            {
                string connString = DataAccess.GetConnectionString(authType, user, pwd, args[0], "master", 15);
                Console.WriteLine("SQL Server major version: " + DataAccess.TestConnectionString(connString));
            }
            catch (Exception ex)
            {
                // Any failure, a refused login included, prints only its message and exits 1.
                Console.WriteLine(ex.Message);
                return 1;
            }

            return 0;
        }
    }
}
