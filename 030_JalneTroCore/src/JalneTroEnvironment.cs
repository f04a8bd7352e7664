using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using JalneTro.Shared.DocumentFunction;
using Microsoft.Win32;

namespace JalneTro.Core
{
    /// <summary>
    /// Where the client keeps its files, which version and host program run, and the configuration
    /// values. A configuration value is looked up in the group policy key, then in
    /// HKCU\Software\JalneTro, then in HKLM\Software\JalneTro and last in the appSettings of the
    /// program's .config file.
    /// </summary>
    public static class JalneTroEnvironment
    {
        private const string ProductFolder = "JalneTro";

        /// <summary>
        /// Local (not roaming) data of the client: cache, modules, logs.
        /// </summary>
        public static string AppDataDir => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), ProductFolder);

        /// <summary>
        /// The user's settings; roaming, so they follow the user.
        /// </summary>
        public static string SettingsDir => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), ProductFolder, "Settings");

        public static string LogDir => Path.Combine(AppDataDir, "Logs");

        /// <summary>
        /// Folder of the downloaded document-function and provider modules.
        /// </summary>
        public static string ModuleDir => Path.Combine(AppDataDir, "Modules");

        public static string ConfigValueForServiceUrl => GetConfigValue("ServiceUrl");

        public static string ConfigValueForServiceSpn => GetConfigValue("ServiceSpn");

        /// <summary>
        /// Client id at the identity provider; empty for the Windows login.
        /// </summary>
        public static string ConfigValueForAuthClientId => GetConfigValue("AuthClientId");

        /// <summary>
        /// Address of the identity provider.
        /// </summary>
        public static string ConfigValueForAuthAuthority => GetConfigValue("AuthAuthority");

        /// <summary>
        /// Client secret for the login without user (client-credentials flow).
        /// </summary>
        public static string ConfigValueForAuthClientSecret => GetConfigValue("AuthClientSecret");

        public static string ConfigValueForTestCaseDirectory => GetConfigValue("TestCaseDirectory");

        public static bool ConfigValueForUseEncryptedCache => GetConfigFlag("UseEncryptedCache", true);

        public static bool ConfigValueForShutdownOnDisconnect => GetConfigFlag("ShutdownOnDisconnect", false);

        public static bool ConfigValueForIgnoreSslErrors => GetConfigFlag("IgnoreSslErrors", false);

        /// <summary>
        /// Settings of the installation, from the configuration values.
        /// </summary>
        public static EnvironmentSetting Setting { get; } = new EnvironmentSetting();

        /// <summary>
        /// How the client addresses the templates of its repository.
        /// </summary>
        public static EnvironmentTemplateRepository TemplateRepository { get; } = new EnvironmentTemplateRepository();

        /// <summary>
        /// Creates the client's folders.
        /// </summary>
        public static void Init()
        {
            foreach (var directory in new[] { AppDataDir, SettingsDir, LogDir, ModuleDir })
            {
                Directory.CreateDirectory(directory);
            }
        }

        /// <summary>
        /// The version of the client (of this assembly).
        /// </summary>
        public static Version GetVersion()
        {
            return typeof(JalneTroEnvironment).Assembly.GetName().Version;
        }

        /// <summary>
        /// The program the client code runs in: JalneTro itself or an Office application.
        /// </summary>
        public static string GetHost()
        {
            return Process.GetCurrentProcess().ProcessName;
        }

        /// <summary>
        /// Temporary folder for documents opened for templating (previews, packages).
        /// </summary>
        public static string CreateAndGetPathOfTemporaryTemplatingFolder()
        {
            return CreateTemporaryFolder("Templating");
        }

        /// <summary>
        /// Temporary folder for files taken out of the repository.
        /// </summary>
        public static string CreateAndGetPathOfTemporaryRepoFolder()
        {
            return CreateTemporaryFolder("Repository");
        }

        private static string CreateTemporaryFolder(string name)
        {
            var path = Path.Combine(Path.GetTempPath(), ProductFolder, name);
            Directory.CreateDirectory(path);
            return path;
        }

        public class EnvironmentSetting
        {
            /// <summary>
            /// Internal document functions are offered (configuration value AllowInternal).
            /// </summary>
            public bool AllowInternal => GetConfigFlag("AllowInternal", false);
        }

        public class EnvironmentTemplateRepository
        {
            /// <summary>
            /// The ids that address one stored template version by its internal id.
            /// </summary>
            public TemplateIds CreateInternalIdentifier(Guid internalTemplateId)
            {
                return TemplateIds.Internal(internalTemplateId);
            }
        }

        private static bool GetConfigFlag(string name, bool defaultValue)
        {
            return bool.TryParse(GetConfigValue(name), out var value) ? value : defaultValue;
        }

        /// <summary>
        /// The first non-empty value; an empty string when none is set.
        /// </summary>
        private static string GetConfigValue(string name)
        {
            foreach (var (hive, path) in new[]
                     {
                         (Registry.CurrentUser, KnownRegistryKeys.PathToJalneTroGpoPoliciesKey),
                         (Registry.LocalMachine, KnownRegistryKeys.PathToJalneTroGpoPoliciesKey),
                         (Registry.CurrentUser, KnownRegistryKeys.PathToJalneTroKey),
                         (Registry.LocalMachine, KnownRegistryKeys.PathToJalneTroKey)
                     })
            {
                try
                {
                    using (var key = hive.OpenSubKey(path))
                    {
                        var value = key?.GetValue(name)?.ToString();
                        if (!string.IsNullOrEmpty(value))
                            return value;
                    }
                }
                catch (Exception e)
                {
                    Trace.TraceWarning("Cannot read '{0}' from '{1}': {2}", name, path, e.Message);
                }
            }

            return ConfigurationManager.AppSettings[name] ?? string.Empty;
        }
    }
}
