/*
 * Checks a path against the characters the platform forbids in paths.
 */
using System.IO;
using JetBrains.Annotations;

namespace QuavoNia.Core.FileSystem
{
    public static partial class FolderFunctions
    {
        /// <summary>
        /// Directory separators are not in that set, so they alone never make this return true; a
        /// null string throws.
        /// </summary>
        [Pure]
        public static bool PathContainsInvalidCharacters([NotNull] this string pathName) => pathName.IndexOfAny(Path.GetInvalidPathChars()) >= 0;
    }
}
