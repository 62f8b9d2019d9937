/*
 * Extension methods over file paths: existence checks, deletion, reading and writing, renaming,
 * and building names that don't collide. The rename methods share one pipeline.
 * EnsureTargetFileNameAbsolute places a bare target name in the source's folder,
 * MakeFileNameUnique appends " (n)" until no file has that name, and RenameFileTo performs the
 * move.
 */
using System;
using System.IO;
using System.Text;
using JetBrains.Annotations;
using QuavoNia.Core.Lists;
using QuavoNia.Core.Strings;

namespace QuavoNia.Core.FileSystem
{
    /// <summary>
    /// ReSharper disable InconsistentNaming
    /// ReSharper disable InvertIf
    /// ReSharper disable ParameterHidesMember
    /// </summary>
    public static partial class FileFunctions
    {
        [Pure]
        public static void DeleteFile(this string fileName)
        {
            // Returns early when the file is absent, so a missing file, or a path whose folder is
            // missing, is a no-op.
            if (FileNotExists(fileName)) return;
            File.Delete(fileName);
        }

        private static byte[] ReverseBytes(this byte[] bytes)
        {
            // Reverses in place on little-endian machines so the bytes end up most significant
            // first; e.g. 1 is written as 00 00 00 01.
            if (BitConverter.IsLittleEndian) Array.Reverse(bytes);
            return bytes;
        }

        [Pure]
        public static void SaveIntToFile(this int value, string fileName)
        {
            File.WriteAllBytes(fileName, BitConverter.GetBytes(value).ReverseBytes());
        }

        [Pure]
        public static void SaveTextToFile(this string text, string fileName)
        {
            // Overwrites any existing file, whereas AppendTextToFile creates the file if it is
            // absent and adds to its end.
            File.WriteAllText(fileName, text);
        }

        [Pure]
        public static void AppendTextToFile(this string text, string fileName)
        {
            File.AppendAllText(fileName, text);
        }

        [Pure]
        public static byte[] ReadBytesFromFile(this string fileName) => File.ReadAllBytes(fileName);

        [Pure]
        public static string ReadTextFromFile([NotNull] this string fileName) => File.ReadAllText(fileName);

        /// <summary>
        /// If possible, returns an absolute targetFileName. Use sourceFileName to determine (relative) folder.
        /// </summary>
        [Pure]
        public static string EnsureTargetFileNameAbsolute(this string sourceFileName, string targetFileName)
        {
            // Example: source C:\data\a.txt and target b.txt give C:\data\b.txt; a target with any
            // directory part, such as D:\x\b.txt or sub\b.txt, is returned unchanged.
            return targetFileName.GetDirectory().IsNullOrWhiteSpace()
                ? Path.Combine(sourceFileName.GetDirectory(), targetFileName)
                : targetFileName;
        }

        /// <summary>
        /// Path.GetDirectoryName returns null for a root path or null input, and that result goes
        /// through EmptyIfNull.
        /// </summary>
        [Pure]
        public static string GetDirectory(this string sourceFileName) => Path.GetDirectoryName(sourceFileName).EmptyIfNull();

        [Pure]
        public static string GetFileName(this string sourceFileName) => Path.GetFileName(sourceFileName).EmptyIfNull();

        [Pure]
        public static string RenameFileTo(this string originalFileName, string newFileName)
        {
            if (!File.Exists(originalFileName)) throw new Exception(originalFileName + " does not exist.");

            newFileName = originalFileName.EnsureTargetFileNameAbsolute(newFileName);

            // File.Move throws IOException when newFileName already exists; RenameFileToUnique
            // picks a free name before reaching this.
            File.Move(originalFileName, newFileName);

            return newFileName;
        }

        /// <summary>
        /// renames file and makes name unique
        /// </summary>
        [Pure]
        public static string RenameFileToUnique(this string originalFileName, string newFileName)
        {
            if (!File.Exists(originalFileName)) throw new Exception(originalFileName + " does not exist.");

            newFileName = originalFileName.EnsureTargetFileNameAbsolute(newFileName).MakeFileNameUnique();

            originalFileName.RenameFileTo(newFileName);

            return newFileName;
        }

        [Pure]
        public static void RenameExistingFile(this string fileName)
        {
            if (!File.Exists(fileName)) return;
            // Moves an existing file aside to the first free "name (n)" sibling, leaving the
            // original name unused.
            fileName.RenameFileTo(fileName.MakeFileNameUnique());
        }

        /// <summary>
        /// Checks fileName exists, if so, suffix file with ' (x)' to create a unique name.
        /// </summary>
        /// <returns>Returns uniquified fileName.</returns>
        [Pure]
        public static string MakeFileNameUnique([NotNull] this string fileName)
        {
            if (!File.Exists(fileName)) return fileName;
            var i = 1;
            var directory = fileName.GetDirectory();
            var extension = Path.GetExtension(fileName);
            var fileNameWithoutExtension = Path.GetFileNameWithoutExtension(fileName);
            var uniqueFileName = fileName;
            if (string.IsNullOrWhiteSpace(directory)) directory = string.Empty;
            // Each candidate is built from the original base name, so suffixes don't stack: with
            // run.txt and run (1).txt present, C:\logs\run.txt yields C:\logs\run (2).txt.
            while (File.Exists(uniqueFileName))
            {
                uniqueFileName = Path.Combine(directory, $"{fileNameWithoutExtension} ({i++}){extension}");
            }
            return uniqueFileName;
        }

        /// <summary>
        /// Returns fileName with any characters illegal in a file name removed.
        /// </summary>
        [Pure]
        public static string RemoveInvalidCharsFromFileName([NotNull] this string fileName)
        {
            if (!FileNameContainsInvalidCharacters(fileName)) return fileName;
            var invalid = Path.GetInvalidFileNameChars();
            // Removes every occurrence of each invalid character; on Windows "a:b?.txt" becomes
            // "ab.txt".
            invalid.Iter<char>(c => fileName = fileName.Replace(c.ToString(), ""));
            return fileName;
        }

        [Pure]
        public static bool FileExists([NotNull] this string fileName) => File.Exists(fileName);

        [Pure]
        public static bool FileNotExists([NotNull] this string fileName) => !fileName.FileExists();
    }
}
