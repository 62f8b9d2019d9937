/*
 * Runs the data-access layer against a live database. The constructor makes sure both tables
 * exist. Each test tags its rows or keys with a fresh GUID, so runs never see each other's data.
 * Every statement goes through WrapInTransaction, which hands the lambda a DatabaseConnection and
 * returns the lambda's result. The key/value tests check the plain extension functions and
 * KeyValueManager instances against each other; the rest cover commit and rollback, identity
 * returns, mapping rows onto classes and structs, and retrying after a transient failure.
 */
using System;
using System.Linq;
using QuavoNia.Core.DataAccess;
using QuavoNia.Core.ExceptionHandling;
using QuavoNia.Core.Http;
using Xunit;

namespace ReportService.Tests.Library
{
    // Key/value store and SQL helpers against the SQL Server stand-in (Initial Catalog of
    // App.config).
    public class CoreDataTests
    {
        /// <summary>
        /// Expression-bodied, so GetConnectionString is called again on every access rather than
        /// being read once and kept.
        /// </summary>
        private static string Conn => DataAccessConnectionFunctions.GetConnectionString();

        /// <summary>
        /// Mapping target whose Amount field starts at -1, so a NULL Amount column that the mapper
        /// skips stays visibly -1 instead of looking like a stored zero.
        /// </summary>
        public class LibRowClass
        {
            public int Id { get; set; }
            public string Name { get; set; }
            public int Amount = -1;
        }

        /// <summary>
        /// Value-type counterpart with Name and Amount as fields and Id as a property, so one
        /// mapping call must fill both kinds of member; a skipped NULL leaves the struct default 0.
        /// </summary>
        public struct LibRowStruct
        {
            public int Id { get; set; }
            public string Name;
            public int Amount;
        }

        /// <summary>
        /// xUnit makes a new instance for every test, so this runs before each one; the "if not
        /// exists" guard keeps the repeated table creation harmless.
        /// </summary>
        public CoreDataTests()
        {
            TestEnvironment.Start();
            // Amount is nullable so the mapping test can store NULL, and Batch is the per-test tag
            // every query filters on.
            Conn.WrapInTransaction(c => c.ExecNonQuery(
                ("if not exists(select 1 from INFORMATION_SCHEMA.TABLES where TABLE_NAME = 'LibRows') " +
                 "create table LibRows (Id int identity(1,1) not null, Batch nvarchar(40) not null, Name nvarchar(50) not null, Amount int null, constraint PK_LibRows primary key (Id))").NewDataAccessParameters()));
            // A second key/value table, used only to show that a manager answers for its own table
            // and no other.
            Conn.WrapInTransaction(c => c.ExecNonQuery(
                ("if not exists(select 1 from INFORMATION_SCHEMA.TABLES where TABLE_NAME = 'LibKeyValues') " +
                 "create table LibKeyValues (KeyName nvarchar(200) not null, KeyValue nvarchar(max) null, constraint PK_LibKeyValues primary key (KeyName))").NewDataAccessParameters()));
        }

        /// <summary>
        /// The "N" format gives 32 hex digits without hyphens, so a prefix search on a full key can
        /// match only that key.
        /// </summary>
        private static string NewKey() => "lib-kv-" + Guid.NewGuid().ToString("N");

        /// <summary>
        /// Runs inside the caller's transaction and returns the identity of the new row; amount is
        /// object so DBNull.Value can be passed for a NULL column.
        /// </summary>
        private static int Insert(DatabaseConnection c, string batch, string name, object amount) =>
            c.ExecScalarWithIdentityReturn("insert into LibRows (Batch, Name, Amount) values (@b, @n, @a)".NewDataAccessParameters()
                .AddSqlParameter("@b", batch).AddSqlParameter("@n", name).AddSqlParameter("@a", amount));

        /// <summary>
        /// Opens its own transaction, so it counts only rows that earlier transactions committed.
        /// </summary>
        private static int CountRows(string batch) =>
            Conn.WrapInTransaction(c => c.ExecScalar<int>("select count(*) from LibRows where Batch = @b".NewDataAccessParameters().AddSqlParameter("@b", batch)));

        [Fact]
        public void KeyValueStore_SetThenGet_ReadsLatestValueFromOneRow()
        {
            var key = NewKey();
            key.SetKeyValue("5");
            Assert.Equal(5, key.GetKeyValueAsInt());

            // The cached value is evicted by the write, and the update keeps a single row.
            key.SetKeyValue("7");
            Assert.Equal("7", key.GetKeyValueAsString());
            // The full key used as a prefix must return exactly one name, which rules out the
            // second write having added a row.
            Assert.Equal(new[] { key }, key.GetKeyNamesStartsWith());
        }

        [Fact]
        public void KeyValueStore_KeySetAfterAMissingLookup_ThenExists()
        {
            var key = NewKey();
            Assert.False(key.GetKeyNameExists());
            Assert.Null(key.GetKeyValue());

            // The two misses above come before this write, so the asserts below fail if either
            // miss left a remembered "absent" answer that is still served.
            key.SetKeyValue("on");

            Assert.True(key.GetKeyNameExists());
            // The stored text "on" must read back as true.
            Assert.True(key.GetKeyValueAsBool());
        }

        [Fact]
        public void KeyValueManager_KeySetAfterAMissingLookup_ReadsBackAndExists()
        {
            // SystemOptions is the same table the plain key functions use, as the last assert of
            // this test confirms.
            var manager = KeyValueManagerFunctions.New("lib", Conn, "SystemOptions");
            var key = NewKey();
            Assert.False(manager.GetKeyNameExists(key));
            Assert.Null(manager.GetKeyValue(key));

            manager.SetKeyValue(key, "12");

            Assert.True(manager.GetKeyNameExists(key));
            Assert.Equal(12, manager.GetKeyValueAsInt(key));
            // The manager and the plain functions read the same table.
            Assert.Equal("12", key.GetKeyValueAsString());
        }

        [Fact]
        public void KeyValueManagers_OfTwoTables_EachAnswerWhetherTheirOwnTableHoldsTheKey()
        {
            var options = KeyValueManagerFunctions.New("lib", Conn, "SystemOptions");
            // Bound to LibKeyValues, and the key is written only through this manager.
            var other = KeyValueManagerFunctions.New("lib-other", Conn, "LibKeyValues");
            var key = NewKey();
            other.SetKeyValue(key, "x");

            Assert.False(options.GetKeyNameExists(key));
            Assert.True(other.GetKeyNameExists(key));
        }

        [Fact]
        public void WrapInTransaction_CommitsOnSuccess_RollsBackWhenTheActionThrows()
        {
            var batch = Guid.NewGuid().ToString("N");
            // The lambda's return value, the identity from Insert, comes back from
            // WrapInTransaction; a committed row has an identity above zero.
            var id = Conn.WrapInTransaction(c => Insert(c, batch, "kept", 1));
            Assert.True(id > 0);

            // The action throws after inserting "dropped"; the insert must roll back and the
            // caller must get that same exception, checked by its message.
            var ex = Assert.Throws<InvalidOperationException>(() => Conn.WrapInTransaction(c =>
            {
                Insert(c, batch, "dropped", 2);
                throw new InvalidOperationException("abort");
            }));
            Assert.Equal("abort", ex.Message);

            // A transaction the server already ended is still closed, keeping the action's exception.
            var ended = Assert.Throws<InvalidOperationException>(() => Conn.WrapInTransaction(c =>
            {
                // Commits inside the action, so the transaction is already over when the action
                // then throws.
                c.Transaction.Commit();
                throw new InvalidOperationException("deadlock victim");
            }));
            Assert.Equal("deadlock victim", ended.Message);

            // Only "kept" survives: "dropped" was rolled back, and the third call inserted
            // nothing.
            var names = Conn.WrapInTransaction(c => c.FetchData("select Name from LibRows where Batch = @b".NewDataAccessParameters().AddSqlParameter("@b", batch)))
                .Rows.Cast<System.Data.DataRow>().Select(r => (string)r["Name"]);
            Assert.Equal(new[] { "kept" }, names);
        }

        [Fact]
        public void FetchDataAndAutoMap_FillsClassesAndStructs_NullColumnKeepsDefault()
        {
            var batch = Guid.NewGuid().ToString("N");
            // Both rows commit together; the second stores NULL in Amount.
            Conn.WrapInTransaction(c =>
            {
                Insert(c, batch, "first", 10);
                Insert(c, batch, "second", DBNull.Value);
            });
            // Ordering by Id lines classes and structs up in insertion order, so the two lists can
            // be compared element by element.
            var select = "select Id, Name, Amount from LibRows where Batch = @b order by Id";

            var classes = Conn.WrapInTransaction(c => c.FetchDataAndAutoMap<LibRowClass>(select.NewDataAccessParameters().AddSqlParameter("@b", batch)));
            var structs = Conn.WrapInTransaction(c => c.FetchDataAndAutoMap<LibRowStruct>(select.NewDataAccessParameters().AddSqlParameter("@b", batch)));

            Assert.Equal(new[] { "first", "second" }, classes.Select(r => r.Name));
            // The NULL row keeps LibRowClass's -1 initializer, while the struct at the next check
            // keeps its default 0.
            Assert.Equal(new[] { 10, -1 }, classes.Select(r => r.Amount));
            Assert.Equal(new[] { "first", "second" }, structs.Select(r => r.Name));
            Assert.Equal(new[] { 10, 0 }, structs.Select(r => r.Amount));
            Assert.Equal(classes.Select(r => r.Id), structs.Select(r => r.Id));
            // A positive Id shows the struct's property was actually written and not left at 0.
            Assert.True(structs[0].Id > 0);
        }

        /// <summary>
        /// RetryWithDelay runs the action again after the failed first attempt, so there are 2
        /// attempts and the second one's row stays. Throw and SilentReturn stop after the first
        /// attempt, whose row is rolled back, leaving 0 rows.
        /// </summary>
        [Theory]
        [InlineData(ExceptionRetryMode.RetryWithDelay, 2, 1)]
        [InlineData(ExceptionRetryMode.Throw, 1, 0)]
        [InlineData(ExceptionRetryMode.SilentReturn, 1, 0)]
        public void WrapInTransaction_WithTransientHandler_RetriesInAFreshTransaction(ExceptionRetryMode mode, int expectedAttempts, int expectedRows)
        {
            var batch = Guid.NewGuid().ToString("N");
            var attempts = 0;
            // WhatShouldHappenFunc ignores the exception and returns the mode under test; a single
            // delay of 0 seconds makes the retry immediate.
            var context = new TransientExceptionHandlerContext { DelaysInSeconds = new[] { 0 }, ProcessName = "lib-transient", WhatShouldHappenFunc = _ => mode };

            void Run() => Conn.WrapInTransaction(c =>
            {
                // attempts is read before it is incremented, so the first attempt inserts Amount 0
                // and the second inserts 1.
                Insert(c, batch, "row", attempts);
                // Only the first attempt throws; a second attempt completes and commits.
                if (++attempts == 1) throw new Exception("deadlock victim");
            }, transientExceptionHandlerContext: context);

            // Only Throw lets the exception reach the caller; SilentReturn ends without one.
            if (mode == ExceptionRetryMode.Throw) Assert.Throws<Exception>(Run);
            else Run();

            Assert.Equal(expectedAttempts, attempts);
            // The failed attempt's insert was rolled back.
            Assert.Equal(expectedRows, CountRows(batch));
        }
    }
}
