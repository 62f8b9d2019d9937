/*
 * Reads option values from the raw argument array by option name, returning an empty string when
 * no argument carries that name.
 */
using QuavoNia.Core.Strings;
using System.Linq;

namespace ReportCli
{
    public static class ArgumentFunctions
    {
        public static int GetRunConfigId(string[] args) => GetCommandlineOptionValue(args, "run-config-id").StringAsInt();
        public static string GetSystemOptionsImportFileName(string[] args) => GetCommandlineOptionValue(args, "import-options-file");
        public static string GetTelegramDistributionList(string[] args) => GetCommandlineOptionValue(args, "tdl");
        public static string GetMessage(string[] args) => GetCommandlineOptionValue(args, "message");

        private static string GetCommandlineOptionValue(string[] args, string optionName)
        {
            // The first argument starting with the option name is taken, and later duplicates are
            // ignored.
            string argumentString = args.FirstOrDefault(a => a.StartsWith(optionName));

            if (argumentString.IsNullOrWhiteSpace()) 
                return string.Empty;

            // TrimStart removes spaces after the '=', as in "tdl= #default".
            return Argument.Parse(argumentString).Value.EmptyIfNull().TrimStart();
        }
    }
}
