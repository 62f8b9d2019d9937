// Stand-in for DevExpress (Data, Data.Filtering): sort order and the custom-function registry.
using System;
using System.Collections.Generic;

namespace DevExpress.Data
{
    public enum ColumnSortOrder
    {
        Ascending,
        Descending
    }
}

namespace DevExpress.Data.Filtering
{
    public enum FunctionCategory
    {
        DateTime
    }

    /// <summary>A function that report expressions can call by name.</summary>
    public interface ICustomFunctionOperator
    {
        string Name { get; }
        Type ResultType(params Type[] operands);
        object Evaluate(params object[] operands);
    }

    /// <summary>What an expression editor needs to list and check a custom function.</summary>
    public interface ICustomFunctionOperatorBrowsable : ICustomFunctionOperator
    {
        FunctionCategory Category { get; }
        string Description { get; }
        int MinOperandCount { get; }
        int MaxOperandCount { get; }
        bool IsValidOperandCount(int count);
        bool IsValidOperandType(int operandIndex, int operandCount, Type type);
    }

    /// <summary>A custom function that can be written out as provider (e.g. SQL) text.</summary>
    public interface ICustomFunctionOperatorFormattable : ICustomFunctionOperator
    {
        string Format(Type providerType, params string[] operands);
    }

    public static class CriteriaOperator
    {
        private static readonly Dictionary<string, ICustomFunctionOperator> Functions =
            new Dictionary<string, ICustomFunctionOperator>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Registers a function under its Name; a later registration of the same name replaces it.</summary>
        public static void RegisterCustomFunction(ICustomFunctionOperator customFunction)
        {
            if (customFunction == null) throw new ArgumentNullException(nameof(customFunction));
            lock (Functions) Functions[customFunction.Name] = customFunction;
        }

        /// <summary>The function registered under the name (case-insensitive), or null.</summary>
        public static ICustomFunctionOperator GetCustomFunction(string functionName)
        {
            lock (Functions)
                return functionName != null && Functions.TryGetValue(functionName, out var function) ? function : null;
        }
    }
}
