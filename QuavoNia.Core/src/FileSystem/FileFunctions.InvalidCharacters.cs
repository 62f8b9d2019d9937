/*
 * Checks a file name against the characters the platform forbids in file names.
 */
using System.IO;
using JetBrains.Annotations;

namespace QuavoNia.Core.FileSystem
{
    public static partial class FileFunctions
    {
        /// <summary>
        /// Calling it on a null string throws.
        /// </summary>
        [Pure]
        public static bool FileNameContainsInvalidCharacters([NotNull] this string fileName) => fileName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0;
    }
}
