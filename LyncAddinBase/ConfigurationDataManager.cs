using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Framework;
using Microsoft.Win32;

namespace LyncAddin
{
    /// <summary>
    /// The user's settings: Settings.xml in the user config directory, copied there from the
    /// default file beside the program on the first start.
    /// </summary>
    public class ConfigurationDataManager
    {
        public const string SettingsFileName = "Settings.xml";
        private const string CUIAutomationKey = @"CLSID\{ff48dba4-60ef-4201-aa87-54103eef594e}";
        private readonly XElement mySettings;

        public ConfigurationDataManager(IBootstrapper bootstrapper, RegistryHelper registryHelper)
        {
            RegistryHelper = registryHelper;
            string userSettings = Path.Combine(Utilities.GetUserConfigDirectoryPath(), SettingsFileName);
            if (!File.Exists(userSettings))
            {
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, SettingsFileName), userSettings);
            }
            mySettings = XElement.Load(userSettings);
        }

        public RegistryHelper RegistryHelper { get; private set; }
        public bool WebCollaborationSupported { get; set; }
        public bool IsCopyRequired { get; set; }
        public string ProductName { get; set; }
        public string ClientWindowName { get; set; }
        public string ClientProcessName { get; set; }

        /// <summary>
        /// Theme value 2 is the default theme; the settings' Theme wins over the registry's.
        /// </summary>
        public bool IsGaldeviaDefaultThemeEnabled
        {
            get
            {
                string theme = Setting("Theme");
                return (theme.Length > 0 ? Int32.Parse(theme) : RegistryHelper.GetUIThemeValue()) == 2;
            }
        }

        public bool EnableSmallPhoneIcon
        {
            get { return Flag("EnableSmallPhoneIcon"); }
        }

        public bool IsBrandingEnabled()
        {
            return Flag("BrandingEnabled");
        }

        public bool IsMWISupported
        {
            get { return Flag("MWISupported"); }
        }

        /// <summary>
        /// The configured telephony provider type; a type with an empty name when none is configured.
        /// </summary>
        public ProviderType ActiveProviderType
        {
            get { return ProviderType.GetProviderType(Setting("ActiveProviderType")); }
        }

        public string TelecommuterNameNumberString
        {
            get { return Setting("TelecommuterNameNumberString"); }
        }

        public Tel TelecommuterNumber
        {
            get { return new TelURI(AddinURI.TelPrefix + Setting("TelecommuterNumber")); }
        }

        /// <summary>
        /// Entries of the form "name: number".
        /// </summary>
        public IList<string> PrepopulatedNumbers
        {
            get { return mySettings.Elements("PrepopulatedNumbers").Elements("Number").Select(number => number.Value).ToList(); }
        }

        public TraceEventType LogLevel
        {
            get { return (TraceEventType)Enum.Parse(typeof(TraceEventType), Setting("LogLevel")); }
        }

        /// <summary>
        /// Whether the UI Automation class the add-in needs is registered.
        /// </summary>
        public bool detectCUIAutomationCLSID()
        {
            using (RegistryKey key = Registry.ClassesRoot.OpenSubKey(CUIAutomationKey))
            {
                return key != null;
            }
        }

        private string Setting(string name)
        {
            return ((string)mySettings.Element(name) ?? String.Empty).Trim();
        }

        private bool Flag(string name)
        {
            return String.Equals(Setting(name), "true", StringComparison.OrdinalIgnoreCase);
        }
    }
}
