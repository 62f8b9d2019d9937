/*
 * Manages the life of a SQL Server connection held in a DatabaseConnection. The connection string
 * is set, a SqlConnection is opened (optionally with a transaction at the chosen isolation level),
 * and then it is closed with a commit or a rollback. Each step takes and returns the same object
 * so calls chain, and the Connection and Transaction fields carry state between steps. Nulling
 * them on close is what lets later open or close calls see a closed connection. The Wrap helpers
 * run caller code inside that open, work, commit sequence, roll back and rethrow on any exception,
 * and can hand the run to a transient-exception handler.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text.RegularExpressions;
using QuavoNia.Core.ExceptionHandling;
using QuavoNia.Core.FlowControl;

namespace QuavoNia.Core.DataAccess
{
    public static class DataAccessConnectionFunctions
    {
        /// <summary>
        /// Process-wide provider read by GetConnectionString on every call; null means fall back to
        /// ConnectionStringFunctions.
        /// </summary>
        private static Func<string> _defaultConnectionStringProvider;
        
        /// <summary>
        /// Replaces the process-wide provider, and passing null restores the fallback; later
        /// GetConnectionString calls see the change because nothing is cached here.
        /// </summary>
        public static void SetConnectionStringProvider(Func<string> connectionStringProvider)
        {
            _defaultConnectionStringProvider = connectionStringProvider;
        }

        /// <summary>
        /// Builds an unopened DatabaseConnection with ReadCommitted as the default isolation; no
        /// SqlConnection exists until Open or OpenWithBegin runs.
        /// </summary>
        public static DatabaseConnection NewDatabaseConnection(this string connectionString) =>
            new DatabaseConnection
            {
                ConnectionString = connectionString,
                IsolationLevel = IsolationLevel.ReadCommitted,
            };
        
        public static string GetConnectionString() =>
            _defaultConnectionStringProvider != null ? _defaultConnectionStringProvider() : ConnectionStringFunctions.GetConnectionString();
        
        /// <summary>
        /// Overwrites any string already set, asking the provider again on each call.
        /// </summary>
        public static DatabaseConnection SetConnectionString(this DatabaseConnection databaseConnection)
        {
            databaseConnection.ConnectionString = GetConnectionString();
            return databaseConnection;
        }

        /// <summary>
        /// Must run before OpenWithBegin, because BeginTransaction reads IsolationLevel only when
        /// the transaction starts; changing it on an already open connection does not affect the
        /// running transaction.
        /// </summary>
        public static DatabaseConnection SetSerializableTransaction(this DatabaseConnection databaseConnection)
        {
            databaseConnection.IsolationLevel = IsolationLevel.Serializable;
            return databaseConnection;
        }

        /// <summary>
        /// On a closed or never-opened connection, creates a fresh SqlConnection from
        /// ConnectionString, opens it and starts a transaction at IsolationLevel. An already open
        /// connection comes back untouched, so a second call starts no second transaction.
        /// </summary>
        public static DatabaseConnection OpenWithBegin(this DatabaseConnection databaseConnection) =>
            IfThenElseFunctions.IfTrueThen(IsConnectionClosed(databaseConnection),
                () =>
                {
                    databaseConnection = CreateDatabaseConnection(databaseConnection);
                    databaseConnection.Connection.Open();
                    return BeginTransaction(databaseConnection);
                },
                () => databaseConnection);

        /// <summary>
        /// Same as OpenWithBegin but starts no transaction, so Transaction stays null unless the
        /// caller sets one, and CloseWithCommit then only closes.
        /// </summary>
        public static DatabaseConnection Open(this DatabaseConnection databaseConnection) =>
            IfThenElseFunctions.IfTrueThen(IsConnectionClosed(databaseConnection),
                () =>
                {
                    databaseConnection = CreateDatabaseConnection(databaseConnection);
                    databaseConnection.Connection.Open();
                    return databaseConnection;
                },
                () => databaseConnection);

        /// <summary>
        /// Commit must precede Close. If Commit throws, Connection and Transaction are both still
        /// set, so a following CloseWithRollback, as in the Wrap helpers, still finds the
        /// connection open, attempts the rollback and closes it.
        /// </summary>
        public static DatabaseConnection CloseWithCommit(this DatabaseConnection databaseConnection) =>
            IfThenElseFunctions.IfTrueThen(IsConnectionClosed(databaseConnection),
                () => databaseConnection,
                () =>
                {
                    databaseConnection = CommitTransaction(databaseConnection);
                    databaseConnection.Connection.Close();
                    databaseConnection.Connection = null;
                    return databaseConnection;
                });
        
        /// <summary>
        /// Rollback must precede Close. Nulling Connection makes repeat calls no-ops. A rollback
        /// that fails, e.g. because the server already ended the transaction, still closes the
        /// connection and does not replace the caller's exception.
        /// </summary>
        public static DatabaseConnection CloseWithRollback(this DatabaseConnection databaseConnection) =>
            IfThenElseFunctions.IfTrueThen(IsConnectionClosed(databaseConnection),
                () => databaseConnection,
                () =>
                {
                    try { databaseConnection = RollbackTransaction(databaseConnection); }
                    catch (Exception) { databaseConnection.Transaction = null; }
                    databaseConnection.Connection.Close();
                    databaseConnection.Connection = null;
                    return databaseConnection;
                });

        /// <summary>
        /// A Broken connection is not Closed, so it counts as open here and the close methods still
        /// try to commit or roll back on it.
        /// </summary>
        private static bool IsConnectionClosed(this DatabaseConnection databaseConnection) =>
            databaseConnection.Connection == null || databaseConnection.Connection.State == ConnectionState.Closed;
        
        /// <summary>
        /// Replaces any earlier SqlConnection reference without closing it; the callers reach this
        /// only after IsConnectionClosed is true.
        /// </summary>
        private static DatabaseConnection CreateDatabaseConnection(this DatabaseConnection databaseConnection)
        {
            databaseConnection.Connection = new SqlConnection(databaseConnection.ConnectionString);
            return databaseConnection;
        }

        private static DatabaseConnection BeginTransaction(this DatabaseConnection databaseConnection)
        {
            databaseConnection.Transaction = databaseConnection.Connection.BeginTransaction(databaseConnection.IsolationLevel);
            return databaseConnection;
        }

        /// <summary>
        /// With no transaction, for example after Open rather than OpenWithBegin, nothing is
        /// committed and the object comes back as is.
        /// </summary>
        private static DatabaseConnection CommitTransaction(this DatabaseConnection databaseConnection) =>
            IfThenElseFunctions.IfTrueThen(IsTransactionStarted(databaseConnection),
                () =>
                {
                    databaseConnection.Transaction.Commit();
                    databaseConnection.Transaction = null;
                    return databaseConnection;
                },
                () => databaseConnection );

        private static DatabaseConnection RollbackTransaction(this DatabaseConnection databaseConnection) =>
            IfThenElseFunctions.IfTrueThen(IsTransactionStarted(databaseConnection),
                () =>
                {
                    databaseConnection.Transaction.Rollback();
                    databaseConnection.Transaction = null;
                    return databaseConnection;
                },
                () => databaseConnection);

        /// <summary>
        /// A transaction counts only while its connection is open; after either close method both
        /// fields are null anyway.
        /// </summary>
        private static bool IsTransactionStarted(this DatabaseConnection databaseConnection) =>
            !IsConnectionClosed(databaseConnection) && databaseConnection.Transaction != null;

        /// <summary>
        /// Case-sensitive substring match on the message. A message containing "deadlock", such as
        /// one saying a transaction was deadlocked on lock resources, returns true, and a message
        /// with none of the six fragments returns false.
        /// </summary>
        public static bool IsTransientException(Exception exception)
        {
            return Regex.IsMatch(exception.Message, "(network-related)|(instance-specific)|(SQL Network Interfaces)|(time-out)|(timeout)|(deadlock)");
        }
        
        public static void WrapInTransaction(this string connectionString, Action<DatabaseConnection> action, bool serializable = false, TransientExceptionHandlerContext transientExceptionHandlerContext = null)
        {
            // The body builds its own DatabaseConnection each time it runs, so no connection or
            // transaction state carries over from one run to the next.
            Action body = () =>
            {
                DatabaseConnection databaseConnection = connectionString.NewDatabaseConnection();
                if (serializable) databaseConnection = databaseConnection.SetSerializableTransaction();
                // OpenWithBegin sits outside the try, so a failure to open or begin propagates
                // without CloseWithRollback.
                databaseConnection                   = databaseConnection.OpenWithBegin();
                try
                {
                    action(databaseConnection);
                    databaseConnection = databaseConnection.CloseWithCommit();
                }
                catch
                {
                    // The result of CloseWithRollback is discarded, and throw; rethrows the
                    // original exception with its stack trace.
                    databaseConnection.CloseWithRollback();
                    throw;
                }
            };

            // With no handler context the body runs exactly once and exceptions reach the caller
            // directly.
            if (transientExceptionHandlerContext != null) ExceptionHandlerFunctions.TransientExceptionHandler(transientExceptionHandlerContext, body);
            else body();
        }

        /// <summary>
        /// Opens without a transaction, so statements run in autocommit mode, and the commit step
        /// in the body only closes the connection.
        /// </summary>
        public static void WrapInOpenConnection(this string connectionString, Action<DatabaseConnection> action, TransientExceptionHandlerContext transientExceptionHandlerContext = null)
        {
            Action body = () =>
            {
                DatabaseConnection databaseConnection = connectionString.NewDatabaseConnection();
                databaseConnection = databaseConnection.Open();
                try
                {
                    action(databaseConnection);
                    databaseConnection = databaseConnection.CloseWithCommit();
                }
                catch
                {
                    databaseConnection.CloseWithRollback();
                    throw;
                }
            };

            if (transientExceptionHandlerContext != null) ExceptionHandlerFunctions.TransientExceptionHandler(transientExceptionHandlerContext, body);
            else body();
        }

        /// <summary>
        /// Like the overload above but returns func's result, and it takes no transient-handler
        /// context, so it always runs once.
        /// </summary>
        public static T WrapInOpenConnection<T>(this string connectionString, Func<DatabaseConnection, T> func)
        {
            DatabaseConnection databaseConnection = connectionString.NewDatabaseConnection();
            databaseConnection = databaseConnection.Open();
            try
            {
                T returnValue = func(databaseConnection);
                databaseConnection = databaseConnection.CloseWithCommit();
                return returnValue;
            }
            catch
            {
                databaseConnection.CloseWithRollback();
                throw;
            }
        }
        
        public static void WrapInSerializableTransaction(this string connectionString, Action<DatabaseConnection> action, TransientExceptionHandlerContext transientExceptionHandlerContext = null)
        {
            WrapInTransaction(connectionString, action, serializable:true, transientExceptionHandlerContext:transientExceptionHandlerContext);
        }
        
        /// <summary>
        /// The wrapped action writes fn's result into the captured local, which is returned once
        /// WrapInTransaction completes; the local stays default(T) only if fn never completed.
        /// </summary>
        public static T WrapInTransaction<T>(this string connectionString, Func<DatabaseConnection, T> fn, TransientExceptionHandlerContext transientExceptionHandlerContext = null)
        {
            T result = default(T);
            WrapInTransaction(connectionString, connection => { result = fn(connection); }, serializable:false, transientExceptionHandlerContext:transientExceptionHandlerContext);
            return result;
        }

        public static T WrapInSerializableTransaction<T>(this string connectionString, Func<DatabaseConnection, T> fn, TransientExceptionHandlerContext transientExceptionHandlerContext = null)
        {
            T result = default(T);
            WrapInSerializableTransaction(connectionString, connection => { result = fn(connection); }, transientExceptionHandlerContext:transientExceptionHandlerContext);
            return result;
        }
    }
}
