/*
 * Finds the program's App.config by walking up from the test's base directory and reads every add
 * element under BIValidatorConfiguration/BISettings into a CustomProperty collection set on
 * ConfigSharedData. Other test classes call LoadSettings so the program's settings are in place
 * before they use them. The test here checks that each key the start reads is present and that a
 * few values parse as the start needs.
 */
using System;
using System.IO;
using System.Xml;
using Selvivik.Common;
using Selvivik.Common.Configuration;
using Selvivik.Common.Security;
using Xunit;

namespace Selvivik.Tests
{
    /// <summary>
    /// The settings file of the program (Selvivik.BusinessIntelligence App.config, Selvivik.BusinessIntelligence.exe.config
    /// beside the exe), read as App.LoadConfiguration reads it into ConfigSharedData.
    /// </summary>
    public class SettingsFileTests
    {
        /// <summary>
        /// Keys are looked up exactly, so each entry must match a key in the file character for
        /// character.
        /// </summary>
        static readonly string[] StartKeys =
        {
            "LogFileFolderPath", "CleanUpInterval", "ClearCache", "RewriteFolders", "ParallelExecutioinCount",
            "SecurityKey", "ExcelFileExportExtension", "CommonTimeOut", "MaxServicePointIdleTime",
            "WebRequestUserAgent", "WebRequestAutoRedirect", "WebRequestMaxNoOfRedirects", "IncludeKeepAlive",
            "NetworkCredentialsType", "CustomNetworkCredentialsUserName", "CustomNetworkCredentialsPassword",
            "CustomNetworkCredentialsDomain", "OBIEEDashboardText", "Postgres_ConnectionString_Template",
            "DBConnectionTimeout", "OracleConnectionString_SID", "OracleConnectionString_Service",
            "Oracle_OCI_ConnectionString_SID", "Oracle_OCI_ConnectionString_Service",
            "Oracle_Autonomous_ConnectionString_Service", "snowflake_connectionTemplate",
            "ParallelScriptInsertCount", "BulkUploadRowCount"
        };

        static string SettingsFile()
        {
            var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            // Climbs one parent at a time until a folder holds
            // 025_SelvivikBusinessIntelligence/App.config, and dir becomes null if the root is
            // passed without finding it.
            while (dir != null && !File.Exists(Path.Combine(dir.FullName, "025_SelvivikBusinessIntelligence", "App.config")))
                dir = dir.Parent;
            // A null dir here fails the test with a clear assertion instead of a path error.
            Assert.NotNull(dir);
            return Path.Combine(dir.FullName, "025_SelvivikBusinessIntelligence", "App.config");
        }

        /// <summary>Reads the settings file into ConfigSharedData as the start does.</summary>
        internal static void LoadSettings()
        {
            // With no XmlResolver, loading resolves no external entities or DTDs.
            var doc = new XmlDocument { XmlResolver = null };
            doc.Load(SettingsFile());
            var properties = new CustomProperty();
            // An add element lacking a key or value attribute makes the attribute lookup null and
            // throws.
            foreach (XmlNode node in doc.SelectNodes("configuration/BIValidatorConfiguration/BISettings/add"))
                properties.AddProperty(node.Attributes["key"].Value, node.Attributes["value"].Value, node.Attributes["key"].Value, "BISettings", typeof(string), false, false, false);
            // The whole collection is replaced, so every call resets the settings to the file's
            // values.
            ConfigSharedData.Instance.Properties_Collection = properties;
        }

        [Fact]
        public void SettingsFile_HoldsEverySettingTheStartReads()
        {
            LoadSettings();
            var settings = ConfigSharedData.Instance.ConfigSettings;

            foreach (string key in StartKeys)
                Assert.True(settings[key] != null, key + " is missing");
            // CleanUpInterval must parse as an int below zero, so a value of "-1" passes and "0"
            // fails.
            Assert.True(int.Parse(settings["CleanUpInterval"]) < 0);
            // Enum.Parse throws, failing the test, unless the value names a NetWorkConnectionType
            // member.
            Enum.Parse(typeof(NetWorkConnectionType), settings["NetworkCredentialsType"]);
            Assert.StartsWith("/", settings["LogFileFolderPath"]);
            // The configured SecurityKey must work as a Crypt key in both directions.
            string cipher = SecurityCryptography.Crypt("password", settings["SecurityKey"], true);
            Assert.Equal("password", SecurityCryptography.Crypt(cipher, settings["SecurityKey"], false));
        }
    }
}
