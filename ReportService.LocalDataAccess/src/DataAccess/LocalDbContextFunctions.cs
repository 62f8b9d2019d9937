/*
 * Creates a LocalDbContext, runs a caller's action or function against it, and disposes the
 * context when that call returns or throws, so no caller holds a context past one unit of work. A
 * blank or whitespace connection string falls back to the parameterless constructor.
 */
namespace ReportService.LocalDataAccess.DataAccess
{
  #region Using Directives
  using QuavoNia.Core.Strings;

  using ReportService.Utilities.Extensions;

  using System;
  using System.Threading;
  #endregion

  public static class LocalDbContextFunctions
  {
    #region Private Static Methods
    #region NewLocalDbContext
    private static LocalDbContext NewLocalDbContext(string connectionString = "")
    {
      return connectionString.IsNullOrWhiteSpace() ? new LocalDbContext() : new LocalDbContext(connectionString);
    }
    #endregion
    #endregion

    #region Public Static Methods
    #region WrapInLocalDbContext
    public static void WrapInLocalDbContext(Action<LocalDbContext> action, string connectionString = "")
    {
      using (var context = NewLocalDbContext(connectionString))
      {
        action(context);
      }
    }
    #endregion
    #region WrapInLocalDbContextAsync
    /// <summary>
    /// The context is created and disposed inside the callback handed to
    /// AsyncToolFunctions.RunAsync, which also supplies the cancellation token passed on to the
    /// action.
    /// </summary>
    public static void WrapInLocalDbContextAsync(Action<CancellationToken, LocalDbContext> action, string connectionString = "")
    {
      AsyncToolFunctions.RunAsync(token =>
      {
        WrapInLocalDbContext(context => action(token, context), connectionString);
      });
    }
    #endregion
    #region WrapInLocalDbContext
    /// <summary>
    /// Whatever func returns must be fully read before it returns, because the context is disposed
    /// right after; a lazy query would run against a disposed context.
    /// </summary>
    public static T WrapInLocalDbContext<T>(Func<LocalDbContext, T> func, string connectionString = "")
    {
      using (var context = NewLocalDbContext(connectionString))
      {
        return func(context);
      }
    }
    #endregion
    #endregion
  }
}
