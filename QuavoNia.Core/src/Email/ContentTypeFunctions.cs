/*
 * Looks up a file's MIME content type in the Windows registry by reading the "Content Type" value
 * under the extension's key in HKEY_CLASSES_ROOT, returning null when the extension, key or value
 * is missing or blank.
 */
using System;
using System.IO;
using JetBrains.Annotations;
using Microsoft.Win32;

namespace QuavoNia.Core.Email
{
    public static class ContentTypeFunctions
    {
        [Pure] [CanBeNull]
        public static string GetContentType(string fileName)
        {
            var extension = Path.GetExtension(fileName);

            if (string.IsNullOrWhiteSpace(extension))
            {
                return null;
            }

            // The key name keeps the leading dot, e.g. ".pdf".
            using var fileExtension = Registry.ClassesRoot.OpenSubKey(extension);

            if (fileExtension == null)
            {
                return null;
            }

            if (!(fileExtension.GetValue("Content Type") is string contentType) ||
                string.IsNullOrWhiteSpace(contentType))
            {
                return null;
            }
            else
            {
                return contentType;
            }
        }
    }
}
