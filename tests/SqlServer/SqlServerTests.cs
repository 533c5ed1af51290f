/*
 * Checks the add-in's connection validation, database name and collation lookups, and table
 * listing against one database reached through a connection string built from the environment.
 * Each test only reads from the server.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using DradeTec;
using IxroTro;
using Xunit;

namespace Tests.SqlServer
{
    /// <summary>
    /// The add-in's database steps against the SQL Server stand-in (stubs/SqlServer), seeded with
    /// stubs/SqlServer/seed.sql; its address is the BACKEND_SQL_SERVER setting.
    /// </summary>
    public class SqlServerTests
    {
        static string SampleConnectString()
        {
            // If BACKEND_SQL_SERVER is unset the data source is empty and every test fails to
            // connect.
            return "Data Source=" + Environment.GetEnvironmentVariable("BACKEND_SQL_SERVER") + ";Initial Catalog=Sample;User ID=sa;Password=sa";
        }

        [Fact]
        public void ValidateConnectString_AcceptsTheServerAsSql2008()
        {
            var cs = SampleConnectString();
            string persistable;
            bool persist;
            DBServerVersion version;
            bool valid;
            // A failed connection opens the modal password prompt: the timer cancels it, so the test fails instead of waiting.
            using (var timer = new Timer { Interval = 20000 })
            {
                // Closes every open form, which cancels the modal prompt so the call returns.
                timer.Tick += (s, e) => { foreach (var f in Application.OpenForms.Cast<Form>().ToList()) f.Close(); };
                timer.Start();
                valid = IxroTro.DBTools.ValidateConnectString(ref cs, out persistable, out persist, out version, "/tmp/Shop/Shop.csproj", null);
            }
            Assert.True(valid);
            Assert.Equal(DBServerVersion.SQL2008, version);
            // The persistable string equals the one passed in, so validation did not rewrite it.
            Assert.Equal(SampleConnectString(), persistable);
        }

        [Fact]
        public void GetDBNameAndCollation_ReadTheConnectedDatabase()
        {
            string serverName;
            Assert.Equal("Sample", IxroTro.DBTools.GetDBName(SampleConnectString(), out serverName));
            Assert.False(string.IsNullOrEmpty(serverName));
            Assert.Equal("SQL_Latin1_General_CP1_CI_AS", IxroTro.DBTools.GetDBCollation(SampleConnectString()));
        }

        [Fact]
        public void GetDBTables_ListsTablesAndViewsWithColumnCounts()
        {
            // U and V are SQL Server's object type codes for a user table and a view; sorting
            // ignoring case makes the assertion independent of the server's listing order.
            var tables = DBTable.GetDBTables(SampleConnectString(), DBServerVersion.SQL2008, true, true)
                .Select(t => t.SchemaName + "." + t.TableName + " " + t.DBType + " " + t.ColumnCount)
                .OrderBy(t => t, StringComparer.OrdinalIgnoreCase);
            Assert.Equal(new[]
            {
                "dbo.Customer U 5",
                "dbo.CustomerOrders V 3",
                "Sales.Order U 4"
            }, tables);
        }
    }
}
