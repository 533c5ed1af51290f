/*
 * Checks the UpdateDBSchema extension on LINQ to SQL contexts against a SQL Server reached through
 * the BACKEND_SQL_SERVER variable. The attributed classes describe the target tables, and the
 * DataContext subclasses group them. Each test creates a fresh database with NewDatabase and
 * sometimes seeds it with Execute. It then runs UpdateDBSchema and compares ReadSchema's flat
 * catalog snapshot with expected strings. Repeated runs on the same database check that a later
 * update leaves the schema unchanged.
 */
using System;
using System.Collections.Generic;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Data.SqlClient;
using Garbelio.DBMLTools.Runtime;
using Xunit;

namespace Tests.Runtime
{
    [Table(Name = "dbo.RtCustomer")]
    public class RtCustomer
    {
        /// <summary>
        /// The column is IDENTITY through DbType, and the expected snapshot lists ID as not
        /// nullable.
        /// </summary>
        [Column(IsPrimaryKey = true, IsDbGenerated = true, DbType = "Int NOT NULL IDENTITY")] public int ID;
        [Column(DbType = "NVarChar(50) NOT NULL", CanBeNull = false)] public string Name;
    }

    [Table(Name = "dbo.RtPurchase")]
    public class RtPurchase
    {
        [Column(IsPrimaryKey = true, DbType = "Int NOT NULL")] public int ID;
        [Column(DbType = "Int NOT NULL")] public int CustomerID;
        [Column(DbType = "DateTime")] public DateTime? Shipped;
        private EntityRef<RtCustomer> _customer;
        /// <summary>
        /// There are two associations from this table to RtCustomer, and the expected foreign keys
        /// differ only by their column suffix, with an index created for each ThisKey column.
        /// </summary>
        [Association(Storage = "_customer", ThisKey = "CustomerID", OtherKey = "ID", IsForeignKey = true)]
        public RtCustomer Customer { get { return _customer.Entity; } set { _customer.Entity = value; } }
        /// <summary>
        /// An int? without NOT NULL in DbType yields a nullable column, listed as
        /// RtPurchase.ShipToID True.
        /// </summary>
        [Column(DbType = "Int")] public int? ShipToID;
        private EntityRef<RtCustomer> _shipTo;
        [Association(Storage = "_shipTo", ThisKey = "ShipToID", OtherKey = "ID", IsForeignKey = true)]
        public RtCustomer ShipTo { get { return _shipTo.Entity; } set { _shipTo.Entity = value; } }
    }

    /// <summary>The customer table with one more column, whose member name is not its column name.</summary>
    [Table(Name = "dbo.RtCustomer")]
    public class RtCustomerV2
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true, DbType = "Int NOT NULL IDENTITY")] public int ID;
        [Column(DbType = "NVarChar(50) NOT NULL", CanBeNull = false)] public string Name;
        /// <summary>
        /// The Column Name overrides the member name, so the database gets phone_no and not Phone.
        /// </summary>
        [Column(Name = "phone_no", DbType = "NVarChar(20)")] public string Phone;
    }

    [Table(Name = "dbo.RtKeyed")]
    public class RtKeyed
    {
        /// <summary>
        /// Only A is the mapped key, while the second test seeds the table with its primary key on
        /// B.
        /// </summary>
        [Column(IsPrimaryKey = true, DbType = "Int NOT NULL")] public int A;
        [Column(DbType = "Int NOT NULL")] public int B;
    }

    /// <summary>A key named as a keyword, one column that exists and one that is missing, both mapped with brackets.</summary>
    [Table(Name = "dbo.RtSetting")]
    public class RtSetting
    {
        /// <summary>
        /// Key is a T-SQL keyword, so the seed script brackets the column as [Key], and the
        /// expected snapshot keeps the existing primary key on it.
        /// </summary>
        [Column(IsPrimaryKey = true, DbType = "NVarChar(20) NOT NULL", CanBeNull = false)] public string Key;
        /// <summary>
        /// The brackets are part of the mapped Name but not of the column, which the catalog lists
        /// as Order Date.
        /// </summary>
        [Column(Name = "[Order Date]", DbType = "DateTime")] public DateTime? OrderDate;
        [Column(Name = "[Ship Date]", DbType = "DateTime")] public DateTime? ShipDate;
    }

    /// <summary>
    /// The schema name needs brackets, and the test creates [Sales-2010].Orders itself and expects
    /// only Total to be added.
    /// </summary>
    [Table(Name = "[Sales-2010].Orders")]
    public class RtSalesOrder
    {
        [Column(IsPrimaryKey = true, DbType = "Int NOT NULL")] public int ID;
        [Column(DbType = "Int")] public int? Total;
    }

    /// <summary>
    /// ShopV1 and ShopV2 map the same dbo.RtCustomer table, so running ShopV2 after ShopV1 models a
    /// column added to the mapping.
    /// </summary>
    public class ShopV1 : DataContext
    {
        public Table<RtCustomer> Customers;
        public Table<RtPurchase> Purchases;
        public ShopV1(string connection) : base(connection) { }
    }

    public class ShopV2 : DataContext
    {
        public Table<RtCustomerV2> Customers;
        public ShopV2(string connection) : base(connection) { }
    }

    public class SalesDb : DataContext
    {
        public Table<RtSalesOrder> Orders;
        public SalesDb(string connection) : base(connection) { }
    }

    public class KeyedDb : DataContext
    {
        public Table<RtKeyed> Rows;
        public Table<RtSetting> Settings;
        public KeyedDb(string connection) : base(connection) { }
    }

    public class UpdateDBSchemaTests
    {
        /// <summary>
        /// Makes an empty database on the SQL Server stand-in, found through the BACKEND_SQL_SERVER
        /// setting ("host,port"), and returns its connection string.
        /// </summary>
        static string NewDatabase(string name)
        {
            // Pooling=false makes each disposed connection close on the server, so no idle pooled
            // session stays attached to a database that a later run drops.
            var server = "Data Source=" + Environment.GetEnvironmentVariable("BACKEND_SQL_SERVER") + ";User ID=sa;Password=sa;Pooling=false;Initial Catalog=";
            // Runs against master, and a database of the same name left from an earlier run is
            // dropped first, so each test starts with an empty database.
            Execute(server + "master", "IF DB_ID(N'" + name + "') IS NOT NULL DROP DATABASE [" + name + "]; CREATE DATABASE [" + name + "];");
            return server + name;
        }

        [Fact]
        public void UpdateDBSchema_CreatesTablesKeysAndIndex_ThenChangesNothing_ThenAddsOnlyTheNewColumn()
        {
            var cs = NewDatabase("RtShop");
            // Each call uses a new context that is disposed at once, and UpdateDBSchema must
            // return true.
            using (var db = new ShopV1(cs)) Assert.True(db.UpdateDBSchema());
            var created = ReadSchema(cs, "RtCustomer", "RtPurchase");
            Assert.Equal(new[]
            {
                "RtCustomer.ID False", "RtCustomer.Name False",
                "RtPurchase.ID False", "RtPurchase.CustomerID False", "RtPurchase.Shipped True", "RtPurchase.ShipToID True",
                "RtCustomer PK_RtCustomer True ID",
                "RtPurchase PK_RtPurchase True ID", "RtPurchase IX_RtPurchaseCustomerID False CustomerID", "RtPurchase IX_RtPurchaseShipToID False ShipToID",
                // Two keys to the same table, each named by its columns.
                "FK_RtPurchase_RtCustomer_CustomerID RtPurchase RtCustomer", "FK_RtPurchase_RtCustomer_ShipToID RtPurchase RtCustomer"
            }, created);

            // A second run with the same mapping must leave the snapshot identical.
            using (var db = new ShopV1(cs)) Assert.True(db.UpdateDBSchema());
            Assert.Equal(created, ReadSchema(cs, "RtCustomer", "RtPurchase"));

            using (var db = new ShopV2(cs)) Assert.True(db.UpdateDBSchema());
            var added = new List<string>(created);
            // Index 2 follows RtCustomer.ID and RtCustomer.Name, because columns are listed per
            // table in column_id order and the new column is appended to RtCustomer.
            added.Insert(2, "RtCustomer.phone_no True");
            Assert.Equal(added, ReadSchema(cs, "RtCustomer", "RtPurchase"));

            // A table in a bracketed schema gets its missing column too.
            Execute(cs, "create schema [Sales-2010]; create table [Sales-2010].Orders (ID int not null, constraint PK_Orders primary key (ID));");
            using (var db = new SalesDb(cs)) Assert.True(db.UpdateDBSchema());
            Assert.Equal(new[] { "Orders.ID False", "Orders.Total True", "Orders PK_Orders True ID" }, ReadSchema(cs, "Orders"));
        }

        [Fact]
        public void UpdateDBSchema_ReplacesPrimaryKeyOnOtherColumns_KeepsKeyOnKeywordColumn()
        {
            var cs = NewDatabase("RtKeyed");
            Execute(cs, "create table dbo.RtKeyed (A int not null, B int not null, constraint PK_RtKeyed primary key (B));"
                + " create table dbo.RtRef (K int not null, constraint FK_RtRef_RtKeyed foreign key (K) references dbo.RtKeyed (B));"
                + " create table dbo.RtSetting ([Key] nvarchar(20) not null, [Order Date] datetime, constraint PK_RtSetting primary key ([Key]));"
                + " create table dbo.RtSettingRef (S nvarchar(20), constraint FK_RtSettingRef_RtSetting foreign key (S) references dbo.RtSetting ([Key]));");
            // The key moves to A, and the foreign key that referenced the old key is dropped with it.
            // The key on [Key] and the foreign key to it stay, and only [Ship Date] is added, on every run.
            var expected = new[]
            {
                "RtKeyed.A False", "RtKeyed.B False", "RtRef.K False", "RtSetting.Key False", "RtSetting.Order Date True", "RtSetting.Ship Date True",
                "RtSettingRef.S True", "RtKeyed PK_RtKeyed True A", "RtSetting PK_RtSetting True Key", "FK_RtSettingRef_RtSetting RtSettingRef RtSetting"
            };
            // Two runs on the same database: the first reshapes the keys, and the second must find
            // nothing to change.
            for (int run = 0; run < 2; run++)
            {
                using (var db = new KeyedDb(cs)) Assert.True(db.UpdateDBSchema());
                Assert.Equal(expected, ReadSchema(cs, "RtKeyed", "RtRef", "RtSetting", "RtSettingRef"));
            }
        }

        internal static void Execute(string connection, string sql)
        {
            // Each batch gets its own connection, which is disposed after it runs, and one batch
            // may hold several statements separated by semicolons.
            using (var cn = new SqlConnection(connection))
            {
                cn.Open();
                new SqlCommand(sql, cn).ExecuteNonQuery();
            }
        }

        /// <summary>Columns, indexes and foreign keys of the tables, as the server's catalog lists them.</summary>
        static List<string> ReadSchema(string connection, params string[] tables)
        {
            // Three passes over the tables in this order, all columns, then all index columns,
            // then all foreign keys, so rows are grouped by kind before table, matching the order
            // of the expected arrays.
            var rows = new List<string>();
            using (var cn = new SqlConnection(connection))
            {
                cn.Open();
                foreach (var t in tables)
                {
                    // One row per column, for example RtPurchase.Shipped True, where True is
                    // is_nullable, and tables are matched by name alone in any schema.
                    Read(cn, t, rows, "{0}.{1} {2}", "select o.name, c.name, c.is_nullable from sys.columns c inner join sys.objects o on o.object_id = c.object_id where o.name = @t order by c.column_id");
                }
                foreach (var t in tables)
                {
                    // One row per key column of each index, ordered by index id and key position,
                    // for example RtPurchase PK_RtPurchase True ID, where True is is_primary_key.
                    Read(cn, t, rows, "{0} {1} {2} {3}", "select o.name, i.name, i.is_primary_key, c.name from sys.indexes i inner join sys.objects o on o.object_id = i.object_id inner join sys.index_columns ic on ic.object_id = i.object_id and ic.index_id = i.index_id inner join sys.columns c on c.object_id = ic.object_id and c.column_id = ic.column_id where o.name = @t order by i.index_id, ic.key_ordinal");
                }
                foreach (var t in tables)
                {
                    // Foreign keys are listed under the referencing table, as the key name, the
                    // referencing table and the referenced table.
                    Read(cn, t, rows, "{0} {1} {2}", "select fk.name, po.name, ro.name from sys.foreign_keys fk inner join sys.objects po on po.object_id = fk.parent_object_id inner join sys.objects ro on ro.object_id = fk.referenced_object_id where po.name = @t");
                }
            }
            return rows;
        }

        static void Read(SqlConnection cn, string table, List<string> rows, string format, string sql)
        {
            var cmd = new SqlCommand(sql, cn);
            // The table name is passed as a parameter, and every query in ReadSchema filters on
            // @t.
            cmd.Parameters.AddWithValue("@t", table);
            using (var r = cmd.ExecuteReader())
            {
                while (r.Read())
                {
                    var values = new object[r.FieldCount];
                    // GetValues fills the array in select-list order, and string.Format receives
                    // it as its argument array, so {0} is the first selected column and bit
                    // columns print as True or False.
                    r.GetValues(values);
                    rows.Add(string.Format(format, values));
                }
            }
        }
    }
}
