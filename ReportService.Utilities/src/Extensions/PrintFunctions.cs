/*
 * Console output helpers for headings, text, option lines and exception chains, all written
 * through one private line writer. PrintError saves the current console colours, switches to white
 * on red, prints each message in the exception chain, then restores the saved colours.
 */
using System;

namespace ReportService.Utilities.Extensions
{
    public static class PrintFunctions
    {
        public static void PrintHeading(this string heading)
        {
            Console.WriteLine(heading);
            // A blank line always follows a heading.
            NewLine();
        }

        public static void PrintText(this string text)
        {
            PrintLine(text);
        }

        public static void PrintError(this Exception ex)
        {
            PrintLine();
            // Captured before the colour change so that the caller's colours can be put back
            // afterwards.
            var existingColours = GetColours();
            SetNewColours((ConsoleColor.Red, ConsoleColor.White));
            PrintHeading("*** ERROR ***");
            Exception errorException = ex;
            // Walks the InnerException chain. An exception wrapping one inner exception prints two
            // message lines.
            while (errorException != null)
            {
                PrintLine(errorException.Message);
                errorException = errorException.InnerException;
            }

            SetNewColours(existingColours);
        }

        private static (ConsoleColor BackgroundColour, ConsoleColor ForegroundColour) GetColours()
        {
            return (Console.BackgroundColor, Console.ForegroundColor);
        }

        private static void SetNewColours((ConsoleColor BackgroundColour, ConsoleColor ForegroundColour) colours)
        {
            Console.BackgroundColor = colours.BackgroundColour;
            Console.ForegroundColor = colours.ForegroundColour;
        }

        public static void NewLine()
        {
            PrintLine();
        }

        public static void PrintOption(this string optionName, string optionDescription)
        {
            PrintLine(optionName + ": " + optionDescription);
        }

        public static void PrintOptionValue(this string optionValueName, string optionValueDescription)
        {
            // Indented four spaces, unlike PrintOption.
            PrintLine("    " + optionValueName + ": " + optionValueDescription);
        }

        /// <summary>
        /// A null text writes an empty line, which NewLine and PrintError's leading blank line rely
        /// on.
        /// </summary>
        private static void PrintLine(string text = null)
        {
            Console.WriteLine(text);
        }
    }
}
