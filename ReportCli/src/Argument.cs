/*
 * Turns one key=value command-line token into a name and value, throwing when the token is blank
 * or does not split into exactly two non-empty pieces.
 */
using QuavoNia.Core.Strings;
using System;

namespace ReportCli
{
    public struct Argument
    {
        public string Name { get; private set; }
        public string Value { get; private set; }

        public Argument(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public static Argument Parse(string argumentString)
        {
            if (argumentString.IsNullOrWhiteSpace())
                throw new Exception("Argument cannot be empty.");

            // Empty pieces are dropped, so "a==b" still yields two parts, while "a=" yields one
            // and is rejected.
            string[] parts = argumentString.Split(new[] {'='}, StringSplitOptions.RemoveEmptyEntries);

            if (parts.Length != 2)
                throw new Exception("Argument (" + argumentString + ") has more than two parts. Must be in format key=value.");

            return new Argument(parts[0], parts[1]);
        }
    }
}
