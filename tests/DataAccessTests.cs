using System;
using System.Data.SqlClient;
using SqlServerStandIn;
using Xunit;

namespace StatisticsAggregator.Tests
{
    public class DataAccessTests
    {
        private static readonly int Port = Server.Start(0, "11.0.2100", new[] {
            "admin:secret:ALTER ANY EVENT SESSION,VIEW SERVER STATE",
            "viewer:secret:VIEW SERVER STATE" });

        [Fact]
        public void SqlAuthenticationConnectsToMasterWithTheProductName()
        {
            // The catalog passed is sales, yet master is expected.
            var sb = new SqlConnectionStringBuilder(DataAccess.GetConnectionString(
                SessionInfo.SQL_AUTHENTICATION, "sa", "secret", "db1", "sales", 30));

            Assert.Equal("db1", sb.DataSource);
            Assert.Equal("sa", sb.UserID);
            Assert.Equal("secret", sb.Password);
            Assert.Equal("master", sb.InitialCatalog);
            Assert.Equal("Back end", sb.ApplicationName);
            Assert.Equal(30, sb.ConnectTimeout);
        }

        [Fact]
        public void OtherAuthenticationTypesSetNoUser()
        {
            var windows = new SqlConnectionStringBuilder(DataAccess.GetConnectionString(
                SessionInfo.WINDOWS_AUTHENTICATION, "sa", "secret", "db1", "master", 15));
            // Any type other than the two constants must give neither integrated security nor
            // credentials.
            var neither = new SqlConnectionStringBuilder(DataAccess.GetConnectionString(
                "Other", "sa", "secret", "db1", "master", 15));

            Assert.True(windows.IntegratedSecurity);
            Assert.Equal("", windows.UserID);
            Assert.False(neither.IntegratedSecurity);
            Assert.Equal("", neither.UserID);
            Assert.Equal("", neither.Password);
        }

        [Fact]
        public void LoginWithBothPermissionsGetsTheMajorVersion()
        {
            Assert.Equal(11, DataAccess.TestConnectionString(DataAccess.GetConnectionString(
                SessionInfo.SQL_AUTHENTICATION, "admin", "secret", "localhost," + Port, "master", 15)));
        }

        [Fact]
        public void LoginLackingAPermissionIsRefused()
        {
            // viewer lacks ALTER ANY EVENT SESSION; Assert.Throws demands exactly Exception, not a
            // subclass.
            var ex = Assert.Throws<Exception>(() => DataAccess.TestConnectionString(DataAccess.GetConnectionString(
                SessionInfo.SQL_AUTHENTICATION, "viewer", "secret", "localhost," + Port, "master", 15)));
            Assert.StartsWith("In order to run an event session", ex.Message);
        }
    }
}
