using System;
using System.Diagnostics;
using System.Text;
using JetBrains.Annotations;
using QuavoNia.Core.Encryption;
using QuavoNia.Core.Strings;

// ReSharper disable InconsistentNaming
// ReSharper disable InvertIf
namespace QuavoNia.Core.FileSystem
{
    public struct KeyChainData
    {
        public byte[] Key { get; set; }
        public string KeyName { get; set; }
        public DateTime KeyCreatedDateTime { get; set; }

        public bool HasKey
        {
            // A missing or unreadable key is signalled by Key being null, never by an exception.
            get { return Key != null; }
        }
    }

    public static class KeyChainStoreFunctions
    {
        /// <summary>
        /// Sets the location where keys are stored.
        /// Default is ApplicationRootPath + 'key-chain'
        /// </summary>
        public static void SetKeyChainStorePath(this string keyChainStorePath)
        {
            _keyChainStorePath = keyChainStorePath;
        }

        /// <summary>
        /// Stores keyChainData.Key encrypted in text file in folder set by SetKeyChainStorePath.
        /// keyChainData.KeyName must not be null or empty when calling this function.
        /// </summary>
        public static KeyChainData StoreKey(this KeyChainData keyChainData)
        {
            // Checked only in debug builds; a blank name in release builds makes the file path the
            // store folder itself.
            Debug.Assert(!string.IsNullOrWhiteSpace(keyChainData.KeyName), "keyChainData.KeyName is null or empty. Please provide a keyChainData.KeyName.");

            var keyTextEncrypted = keyChainData.Key.EncryptToBase64();
            // The timestamp is stored to the second, so fractions of a second are lost on reload.
            var keyCreatedDateTimeEncrypted = string.Format("{0:yyyy-MM-dd HH:mm:ss}", keyChainData.KeyCreatedDateTime).GetBytes().EncryptToBase64();

            var recordString = new StringBuilder();
            // Record order is fixed: line one holds the creation time, line two the key;
            // LoadKeyFromKeyChain reads them by that position.
            recordString.AppendLine(keyCreatedDateTimeEncrypted);
            recordString.AppendLine(keyTextEncrypted);

            // Overwrites any earlier key stored under the same name.
            System.IO.File.WriteAllText(keyChainData.GetKeyChainStoreFileName(), recordString.ToString());

            return keyChainData;
        }

        /// <summary>
        /// Loads key by name from store, by reading text file from folder set by SetKeyChainStorePath and decrypts the value.
        ///
        /// On success, returns the data with Key and KeyCreatedDateTime filled in.
        ///
        /// On failure, returns the data with Key null and KeyCreatedDateTime DateTime.MinValue.
        /// </summary>
        /// <param name="keyName">Name of the key to load from the store.</param>
        public static KeyChainData LoadKeyFromKeyChain(this string keyName)
        {
            var keyChainData = new KeyChainData
            {
                KeyName = keyName
            };

            var keyChainFile = keyChainData.GetKeyChainStoreFileName();
            if (!System.IO.File.Exists(keyChainFile)) return keyChainData;

            var record = System.IO.File.ReadAllLines(keyChainFile);
            // A file with fewer than two lines is treated as no key stored.
            if (record.Length < 2) return keyChainData;

            // A failed decryption or date parse returns the data with Key still null instead of
            // throwing.
            try
            {
                var keyText = record[1].DecryptFromBase64();
                var keyCreatedDateTime = Convert.ToDateTime(record[0].DecryptFromBase64().GetStringUtf16());
                // Key and time are set only after both decode, so a failure never leaves half the
                // fields filled.
                keyChainData.Key = keyText;
                keyChainData.KeyCreatedDateTime = keyCreatedDateTime;
                return keyChainData;
            }
            catch
            {
                return keyChainData;
            }
        }

        [Pure]
        private static string GetKeyChainStoreFileName(this KeyChainData keyChainData) => System.IO.Path.Combine(GetKeyChainStorePath(), keyChainData.KeyName);

        private static string _keyChainStorePath = string.Empty;

        [Pure]
        private static string GetKeyChainStorePath() => !string.IsNullOrWhiteSpace(_keyChainStorePath)
            ? _keyChainStorePath.EnsureFolderExists()
            : System.IO.Path.Combine(FolderFunctions.ApplicationRootPath(), "key-chain").EnsureFolderExists();
    }
}
