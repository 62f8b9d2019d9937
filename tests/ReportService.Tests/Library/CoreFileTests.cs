/*
 * Checks file and folder helpers and configuration reads inside a temp folder that belongs to one
 * instance. The constructor creates the folder and Dispose deletes it recursively; xUnit makes one
 * instance per test, so tests never share files. Covered are unique file names, invalid-character
 * stripping, the key chain store, key=value file parsing, and switches read from App.config.
 */
using System;
using System.Collections.Generic;
using System.IO;
using QuavoNia.Core.AppConfiguration;
using QuavoNia.Core.AppConfiguration.BoolSwitch;
using QuavoNia.Core.FileSystem;
using Xunit;

namespace ReportService.Tests.Library
{
    // File and folder helpers, key=value files and the config switches of App.config.
    public class CoreFileTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "lib-files-" + Guid.NewGuid().ToString("N"));

        public CoreFileTests() => Directory.CreateDirectory(_folder);

        public void Dispose() => Directory.Delete(_folder, true);

        [Fact]
        public void MakeFileNameUnique_CountsUpUntilTheNameIsFree()
        {
            var report = Path.Combine(_folder, "Sales.pdf");
            // No file exists yet, so the name comes back unchanged.
            Assert.Equal(report, report.MakeFileNameUnique());

            File.WriteAllText(report, "");
            // The counter starts at 1 and goes before the extension as " (n)".
            Assert.Equal(Path.Combine(_folder, "Sales (1).pdf"), report.MakeFileNameUnique());

            File.WriteAllText(Path.Combine(_folder, "Sales (1).pdf"), "");
            // Counting restarts from the base name: Sales.pdf and Sales (1).pdf both exist, so the
            // first free name is Sales (2).pdf.
            Assert.Equal(Path.Combine(_folder, "Sales (2).pdf"), report.MakeFileNameUnique());
        }

        /// <summary>
        /// '/' and '\0' cannot appear in a file name and are dropped; spaces and parentheses are
        /// allowed and kept.
        /// </summary>
        [Theory]
        [InlineData("Sales/2024.pdf", "Sales2024.pdf", true)]
        [InlineData("Sales\0.pdf", "Sales.pdf", true)]
        [InlineData("Sales 2024 (final).pdf", "Sales 2024 (final).pdf", false)]
        public void RemoveInvalidCharsFromFileName_DropsCharactersAFileNameCannotHold(string name, string expected, bool hasInvalid)
        {
            Assert.Equal(hasInvalid, name.FileNameContainsInvalidCharacters());
            Assert.Equal(expected, name.RemoveInvalidCharsFromFileName());
        }

        /// <summary>
        /// The path variant keeps '/' separators and drops only the '\0'.
        /// </summary>
        [Theory]
        [InlineData("reports/2024\0/Sales.pdf", "reports/2024/Sales.pdf", true)]
        [InlineData("reports/2024/Sales.pdf", "reports/2024/Sales.pdf", false)]
        public void RemoveInvalidCharsPathFileName_KeepsSeparators(string path, string expected, bool hasInvalid)
        {
            Assert.Equal(hasInvalid, path.PathContainsInvalidCharacters());
            Assert.Equal(expected, path.RemoveInvalidCharsPathFileName());
        }

        [Fact]
        public void KeyChain_StorePathNotYetCreated_KeysAreStoredAndLoadedThere()
        {
            // The folder is deliberately not created, so storing a key must create it.
            var folder = Path.Combine(Path.GetTempPath(), "lib-key-chain-" + Guid.NewGuid().ToString("N"));
            // Sets the store location used by the StoreKey and LoadKeyFromKeyChain calls that
            // follow.
            folder.SetKeyChainStorePath();
            var created = new DateTime(2026, 3, 4, 5, 6, 7);

            new KeyChainData { KeyName = "signing", Key = new byte[] { 7, 8, 9 }, KeyCreatedDateTime = created }.StoreKey();
            var loaded = "signing".LoadKeyFromKeyChain();

            // Each key is kept in a file named after its KeyName.
            Assert.True(File.Exists(Path.Combine(folder, "signing")));
            Assert.Equal(new byte[] { 7, 8, 9 }, loaded.Key);
            Assert.Equal(created, loaded.KeyCreatedDateTime);
        }

        [Fact]
        public void KeyValueFile_SkipsCommentsAndBlanks_TrimsAndLowerCasesKeys_KeepsEqualsInValues()
        {
            var file = Path.Combine(_folder, "system-options.txt");
            // Mixes \r\n and \n line endings, a blank line, an indented comment, a space before
            // '=', an '=' inside a value, and an empty value.
            File.WriteAllText(file,
                "# System options\r\n" +
                "\r\n" +
                "Smtp-Server-Name=127.0.0.1\r\n" +
                "  # indented comment\n" +
                "  queue-delay =5\n" +
                "report-service-api-base-address=http://host/?a=b\n" +
                "smtp-user-name-encrypted=\n");

            var pairs = new Dictionary<string, string>();
            file.ForEachKeyValuePair(pair => pairs.Add(pair.Key, pair.Value));

            Assert.Equal(new Dictionary<string, string>
            {
                ["smtp-server-name"] = "127.0.0.1",
                ["queue-delay"] = "5",
                ["report-service-api-base-address"] = "http://host/?a=b",
                ["smtp-user-name-encrypted"] = ""
            }, pairs);

            var configuration = file.LoadConfiguration();
            Assert.Equal(5, configuration.GetValueAsInt("queue-delay"));
            // A missing key falls back to the default passed in, 9.
            Assert.Equal(9, configuration.GetValueAsInt("missing", 9));
        }

        [Theory]
        [InlineData("lib-switch-on", true)]
        [InlineData("lib-switch-off", false)]
        [InlineData("lib-switch-not-configured", false)]
        public void ConfigSwitch_ReadsEnabledFromAppConfig_MissingMeansOff(string switchName, bool expected)
        {
            // An absent switch reads as off. The overloads taking a function return its result
            // when their condition holds and null otherwise.
            Assert.Equal(expected, switchName.SwitchEnabled());
            Assert.Equal(expected ? "ran" : null, switchName.SwitchEnabled(() => "ran"));
            Assert.Equal(expected ? null : "ran", switchName.SwitchNotEnabled(() => "ran"));
        }
    }
}
