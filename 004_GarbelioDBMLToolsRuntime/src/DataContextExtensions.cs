using System;
using System.Data.Linq;
using System.Data;

namespace Garbelio.DBMLTools.Runtime
{
    /// <summary>
    /// Extension methods that bring a database up to the schema mapped by a DataContext.
    /// </summary>
    public static class DataContextExtensions
    {
        /// <summary>
        /// Inspects the current table structures in the Database, and adds missing tables, columns, primary keys, foreign keys and indexes for foreign keys.
        /// </summary>
        public static bool UpdateDBSchema(this DataContext dc)
        {
            return UpdateDBSchema(dc, dc.Connection);
        }

        /// <summary>
        /// Inspects the current table structures in the Database, and adds missing tables, columns, primary keys, foreign keys and indexes for foreign keys.
        /// </summary>
        public static bool UpdateDBSchema(this DataContext dc, IDbConnection connection)
        {
            return UpdateDBSchema(dc, connection, true);
        }

        /// <summary>
        /// Inspects the current table structures in the Database, and adds missing tables, columns, primary keys , foreign keys and optionally indexes for foreign keys.
        /// 
        /// If "createIndexesForFKs" is left out, defaults to true.
        /// </summary>
        /// <param name="createIndexesForFKs">Set to false to not create indexes on foreign key relationships</param>
        public static bool UpdateDBSchema(this DataContext dc, IDbConnection connection, bool createIndexesForFKs)
        {
            IDbTransaction t = null;
            try
            {
                // A connection that is already open is left open and used as it is. The opening
                // line does not close it afterwards.
                if (connection.State != ConnectionState.Open)
                    connection.Open();

                ConnectionInfo ci = connection.GetConnectionInfo();

                // Serializable isolation keeps the tables read in the checks from changing before
                // the matching changes are applied.
                t = connection.BeginTransaction(IsolationLevel.Serializable);
                // The transaction is also stored in the connection info, presumably so that later
                // commands on this connection can enlist in it.
                ci.Transaction = t;

                // Loop over all the classes defined 
                foreach (System.Data.Linq.Mapping.MetaTable mt in dc.Mapping.GetTables())
                {
                    // A new table is created whole, so the column and primary key repairs in the
                    // else branch are only needed for tables that already exist.
                    if (!mt.ExistsInDB(connection)) // The table didn't exist:
                        connection.ExecuteCommand(mt.CreateTableStatement());
                    else
                    {
                        mt.AddMissingMembers(connection); // column missing?
                        // The wrong primary key is dropped before the missing one is created, so a
                        // table never ends up with two.
                        mt.DropPKIfIncorrect(connection); // Remove the PK if it doesn't comply with the expected PK
                        mt.CreateMissingPK(connection); // add a PK if it doesn't exist
                    }
                }

                // Loop over all the classes _again_, this time building FK relationships 
                foreach (System.Data.Linq.Mapping.MetaTable mt in dc.Mapping.GetTables())
                {
                    mt.AddMissingFKs(connection, createIndexesForFKs);
                }

                t.Commit();
                return true;
            }
            catch
            {
                // Any failure rolls back every change made in the run. The method then returns
                // false, and the exception is not passed on.
                if (t != null)
                    t.Rollback();
                return false;
            }
            finally
            {
                // The cache is cleared even after a failure, so a later run reads the schema
                // fresh.
                connection.ClearCache();
            }
        }

    }
}
