/*
 * Extension methods for locating and managing folders: the application's own folder, a per-user
 * data folder, creation on demand, file listing and deletion. Methods that read or delete a folder
 * check that it exists first. A missing folder then gives an empty list or a no-op rather than an
 * exception.
 */
using System.Diagnostics;
using System.Linq;
using System.IO;
using System;
using JetBrains.Annotations;
using QuavoNia.Core.FlowControl;
using QuavoNia.Core.Lists;
using QuavoNia.Core.Strings;

namespace QuavoNia.Core.FileSystem
{
    /// <summary>
    /// ReSharper disable InconsistentNaming
    /// ReSharper disable InvertIf
    /// ReSharper disable ParameterHidesMember
    /// </summary>
    public static partial class FolderFunctions
    {
        [Pure]
        public static string ApplicationRootPath()
        {
            // Uses the main module of the running process, so under a separate host executable
            // this is the host's folder.
            var applicationPath = Process.GetCurrentProcess().MainModule.FileName;
            return Path.GetDirectoryName(applicationPath);
        }

        [Pure]
        public static string CombineWithApplicationRootPath(string path) => Path.Combine(ApplicationRootPath(), path);

        /// <summary>
        /// SpecialFolder.ApplicationData is the current user's roaming application-data folder, so
        /// each user gets a separate folder.
        /// </summary>
        [Pure]
        public static string GetCommonDataFolder([NotNull] this string applicationDataFolderName) => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), applicationDataFolderName);

        [Pure, NotNull]
        public static string RemoveInvalidCharsPathFileName([NotNull]this string pathName)
        {
            if (!PathContainsInvalidCharacters(pathName)) return pathName;
            var invalid = Path.GetInvalidPathChars();
            // GetInvalidPathChars excludes directory separators, so only characters that are
            // invalid anywhere in a path are removed.
            invalid.Iter<char>(c => pathName = pathName.Replace(c.ToString(), ""));
            return pathName;
        }

        [Pure]
        public static string EnsureFolderExists([NotNull] this string folderName)
        {
            // Directory.CreateDirectory also creates any missing parent folders; the name is
            // returned unchanged for chaining.
            folderName.FolderExists().IfFalseThen(() => Directory.CreateDirectory(folderName));
            return folderName;
        }

        [Pure]
        public static T IfFolderExists<T>([NotNull] this string folderName, Func<string, T> onFolderExists, T defaultValue) =>
            folderName.FolderExists() ? onFolderExists(folderName) : defaultValue;

        /// <summary>
        /// Returns full paths of the top-level files only, or an empty array when the folder is
        /// missing.
        /// </summary>
        [Pure]
        public static string[] ListFilesInFolder([NotNull] this string folderName) =>
            folderName.IfFolderExists(f => Directory.EnumerateFiles(f).ToArray(), new string[] { });

        public static string[] ListFilesInFolder([NotNull] this string folderName, string searchPattern, SearchOption searchOption = SearchOption.TopDirectoryOnly) =>
            folderName.IfFolderExists(f => Directory.EnumerateFiles(f, searchPattern, searchOption).ToArray(), new string[] { });

        [Pure]
        public static void DeleteEmptyFolder([NotNull] this string folderName)
        {
            if (!folderName.FolderExists()) return;
            if (!folderName.FolderIsEmpty()) return;
            Directory.Delete(folderName);
        }

        /// <summary>
        /// Directory.EnumerateFileSystemEntries throws for a missing folder, so both delete methods
        /// test FolderExists first.
        /// </summary>
        [Pure]
        public static bool FolderIsEmpty([NotNull] this string folderName) => !Directory.EnumerateFileSystemEntries(folderName).Any();

        public static void DeleteFolder([NotNull] this string folderName, bool mustBeEmpty = true)
        {
            if (!folderName.FolderExists()) return;
            if (mustBeEmpty && !folderName.FolderIsEmpty()) return;
            // With mustBeEmpty false, the folder and all its contents are deleted recursively.
            Directory.Delete(folderName, true);
        }

        [Pure]
        public static bool FolderExists([NotNull] this string folderName) => Directory.Exists(folderName);

        [Pure]
        public static string UseFolderOrDefault(this string folderName, string defaultFolder) =>
            folderName.IsNotNullOrWhiteSpace() ? folderName : defaultFolder;
    }
}
