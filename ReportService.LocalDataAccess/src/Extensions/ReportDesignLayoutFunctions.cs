/*
 * MakeCopy builds a new unsaved layout with Id 0 and appends " - Copy" to the name, so "Sales"
 * becomes "Sales - Copy". The Layout byte array is shared with the source, not cloned.
 */
namespace ReportService.LocalDataAccess.Extensions
{
  #region Using Directives
  using ReportService.LocalDataAccess.Models;
  #endregion

  public static class ReportDesignLayoutFunctions
  {
    #region Public Extension Methods
    #region MakeCopy
    public static ReportDesignLayout MakeCopy(this ReportDesignLayout layout)
    {
      return new ReportDesignLayout()
      {
        ReportName = layout.ReportName + " - Copy",
        Layout = layout.Layout
      };
    }
    #endregion
    #endregion
  }
}
