/*
 * Registers GetWeekNumber with DevExpress criteria globally, so expressions can call it by name.
 */
using DevExpress.Data.Filtering;

namespace ReportService.ReportTools.CustomFunctions
{
    public static class RegisterCustomFunctionsFunctions
    {
        public static void RegisterCustomFunctions()
        {
            CriteriaOperator.RegisterCustomFunction(new CalculateWeekNumber());
        }
    }
}
