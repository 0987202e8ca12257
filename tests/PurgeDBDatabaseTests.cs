/*
 * Runs PurgeDB and the data layer's command objects against a live database whose connection
 * string comes from an environment variable. Each purge test wipes dbo.EventEntry, seeds rows with
 * chosen types and ages, and runs the tool through the same parser and core factory that Main
 * uses. It then compares the returned count and the surviving rows, read back as "type/age"
 * strings. The last test calls stored procedures through GeneralCommand and expects their outcomes
 * as the data layer's ObjectNotFoundException and DuplicateDataException.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using Evtenia.Management.Data;
using Evtenia.Management.Dali;
using Evtenia.PurgeDB.CommandLine;
using Evtenia.PurgeDB.Core;
using Xunit;

namespace Evtenia.Tests
{
    /// <summary>
    /// PurgeDB and the data layer's commands against the database of scripts/database.sh, through the SQL Server
    /// stand-in (run the tests through `scripts/database.sh run dotnet test ...`).
    /// </summary>
    public class PurgeDBDatabaseTests
    {
        /// <summary>
        /// Read on every access; the Assert fails the test with a readable message when the
        /// variable is unset or empty, before any SqlConnection is built from it.
        /// </summary>
        private static string ConnectionString
        {
            get
            {
                string connectionString = Environment.GetEnvironmentVariable("EVTENIA_CONNECTION_STRING");
                Assert.False(string.IsNullOrEmpty(connectionString), "EVTENIA_CONNECTION_STRING is not set: run the tests through scripts/database.sh run");
                return connectionString;
            }
        }

        /// <summary>
        /// Leaves dbo.EventEntry holding one event of each given type and age in days.
        /// </summary>
        private static void SeedEvents(params int[][] typeAndDays)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                connection.Open();
                // Clearing the whole table first means each test sees only the rows it seeds, so
                // counts and remaining rows cannot include events left by another test or run.
                new SqlCommand("DELETE FROM dbo.EventEntry", connection).ExecuteNonQuery();
                foreach (int[] pair in typeAndDays)
                {
                    var insert = new SqlCommand("INSERT INTO dbo.EventEntry (EventType, EventTime) VALUES (@Type, @Time)", connection);
                    insert.Parameters.AddWithValue("@Type", pair[0]);
                    // The age is subtracted from the current UTC time, so the pair {2, 40} becomes
                    // an event of type 2 dated 40 days ago.
                    insert.Parameters.AddWithValue("@Time", DateTime.UtcNow.AddDays(-pair[1]));
                    insert.ExecuteNonQuery();
                }
            }
        }

        private static List<string> RemainingEvents()
        {
            var rows = new List<string>();
            using (var connection = new SqlConnection(ConnectionString))
            {
                connection.Open();
                var select = new SqlCommand("SELECT EventType, EventTime FROM dbo.EventEntry ORDER BY EventTime DESC", connection);
                using (SqlDataReader reader = select.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // The age is worked out again from UtcNow and rounded to whole days, so a
                        // row seeded 5 days ago still reads "1/5" despite the time between seeding
                        // and reading; ORDER BY puts the newest rows first.
                        rows.Add(reader.GetInt32(0) + "/" + (int)Math.Round((DateTime.UtcNow - reader.GetDateTime(1)).TotalDays));
                    }
                }
            }

            return rows;
        }

        /// <summary>
        /// Runs the tool as Main does, with the stand-in's connection string in place of the config file's.
        /// </summary>
        private static int RunPurgeDB(params string[] args)
        {
            // The connection string is set after Create and before StartAction; StartAction's
            // result is what the tests compare with the number of rows they expect to be removed.
            IPurgeDBCore purger = PurgeDBCoreFactory.Create(new ParameterParser().ParseCommandLine(args));
            purger.ConnectionString = ConnectionString;
            return purger.StartAction();
        }

        [Fact]
        public void PurgeRemovesOnlyEventsOlderThanTheHistoryLength()
        {
            // With a 30-day history, the 40- and 45-day events go and StartAction returns 2; the
            // 5-day type 1 and 29-day type 4 remain, newest first.
            SeedEvents(new[] { 1, 5 }, new[] { 2, 40 }, new[] { 3, 45 }, new[] { 4, 29 });

            Assert.Equal(2, RunPurgeDB("-category=events", "-historylengthindays=30"));
            Assert.Equal(new[] { "1/5", "4/29" }, RemainingEvents());
        }

        [Fact]
        public void DeleteOfOneTypeLeavesTheOtherTypes()
        {
            // The expected result holds only if "-type=Firewall" selects type 4: the 40- and
            // 50-day type 4 events go, while the 2-day type 4 and the 40-day type 1 stay.
            SeedEvents(new[] { 4, 40 }, new[] { 4, 50 }, new[] { 1, 40 }, new[] { 4, 2 });

            Assert.Equal(2, RunPurgeDB("-category=events", "-action=delete", "-type=Firewall", "-historylengthindays=30"));
            Assert.Equal(new[] { "4/2", "1/40" }, RemainingEvents());
        }

        [Fact]
        public void ReturnStatusAndErrorsOfAProcedureBecomeTheDataLayersExceptions()
        {
            // The cast to IPersistSessionContext exposes SqlConnectionContext, which each
            // GeneralCommand below is built on.
            IPersistSessionContext session = (IPersistSessionContext)new PersistSessionFactory(new DatabaseAccessConfiguration(ConnectionString)).Create();
            var notFound = new GeneralCommandMetadata("dbo.AuditEventSetSucceeded");
            // The test expects no audit event with id -1, so the procedure's not-found outcome
            // must surface as ObjectNotFoundException.
            notFound.AddParameter("@EventId", -1L);
            notFound.AddParameter("@Details", string.Empty);
            var add = new GeneralCommandMetadata("dbo.DataSourceEntryAdd");
            // The Guid keeps the first add from meeting a name stored by an earlier run; executing
            // the same metadata a second time repeats the name and must raise
            // DuplicateDataException.
            add.AddParameter("@DataSourceName", "PurgeDBDatabaseTests " + Guid.NewGuid());

            Assert.Throws<ObjectNotFoundException>(() => new GeneralCommand(session.SqlConnectionContext, notFound).Execute());
            new GeneralCommand(session.SqlConnectionContext, add).Execute();
            Assert.Throws<DuplicateDataException>(() => new GeneralCommand(session.SqlConnectionContext, add).Execute());
        }
    }
}
