/*
 * Adds a GetWeekNumber function to DevExpress criteria expressions. It takes exactly one DateTime
 * operand and returns an int. Evaluate computes the week in memory using the current culture's
 * calendar, with Monday as the first day and week 1 being the week that contains January 1. Format
 * ignores the provider type and emits the equivalent Transact-SQL text, so the same function can
 * be evaluated on the database side.
 */
using DevExpress.Data.Filtering;

namespace ReportService.ReportTools.CustomFunctions
{
    public class CalculateWeekNumber : ICustomFunctionOperatorBrowsable, ICustomFunctionOperatorFormattable
    {
        public FunctionCategory Category => FunctionCategory.DateTime;
        public string Description => "\r\nGetWeekNumber(DateTime)\r\nReturns the week number for the given DateTime.";
        public int MaxOperandCount => 1;
        public int MinOperandCount => 1;
        public string Name => "GetWeekNumber";
        public System.Type ResultType(params System.Type[] operands) => typeof(int);

        /// <summary>
        /// Example: in 2024, January 1 is a Monday, so January 7 (a Sunday) is still week 1 and
        /// January 8 is week 2. In 2023, January 1 is a Sunday, so it alone is week 1 and Monday
        /// January 2 starts week 2. The unboxing cast throws if the operand is null or not a
        /// DateTime.
        /// </summary>
        public object Evaluate(params object[] operands)
        {
            var dateTimeFormat = System.Globalization.DateTimeFormatInfo.CurrentInfo;
            var inputDateTime = (System.DateTime)operands[0];

            var calendar = dateTimeFormat?.Calendar;
            return calendar != null ? calendar.GetWeekOfYear(inputDateTime, System.Globalization.CalendarWeekRule.FirstDay, System.DayOfWeek.Monday) : 0;
        }
        
        public string Format(System.Type providerType, params string[] operands)
        {
            // Subtracts one on Sundays so Sunday counts with the preceding Monday-based week, and
            // adds one in years whose January 1 is a Sunday, as that day is a week of its own,
            // matching Evaluate.
            return $"\r\ndatepart(ww, {operands[0]}) - \r\n\t\tcase \r\n\t\twhen datename(dw, {operands[0]}) = 'Sunday'\r\n\t\t\tthen 1\r\n\t\t\telse 0\r\n\t\t\tend\r\n + \r\n\t\tcase \r\n\t\twhen datename(dw, dateadd(year, datediff(year, 0, {operands[0]}), 0)) = 'Sunday'\r\n\t\t\tthen 1\r\n\t\t\telse 0\r\n\t\t\tend\r\n";
        }
        public bool IsValidOperandCount(int count) => count == 1;
        /// <summary>
        /// The operand index is not checked, and the comparison is exact, so a nullable DateTime
        /// operand type is rejected.
        /// </summary>
        public bool IsValidOperandType(int operandIndex, int operandCount, System.Type type) => type == typeof(System.DateTime);
    }
}
