namespace StatisticsAggregator
{
    /// <summary>
    /// The authentication types that DataAccess.GetConnectionString tells apart.
    /// </summary>
    public class SessionInfo
    {
        public const string WINDOWS_AUTHENTICATION = "Windows Authentication";
        public const string SQL_AUTHENTICATION = "SQL Server Authentication";
    }
}
