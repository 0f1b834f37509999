/*
 * Covers the add-in's start-up pieces: registry lookups for the client's install path and version,
 * the SDK redist version, the first-start copy of the default settings, reading a user settings
 * file, the file logger, and CUI automation class detection. Registry keys made through CreateKey
 * are recorded, and Dispose deletes them in reverse order. The user settings file is deleted
 * before and after each test, so every test starts as on a first start. These tests write under
 * HKEY_LOCAL_MACHINE and HKEY_CLASSES_ROOT, so they need rights to create keys there.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Galdevia.UCA.Logger;
using LyncAddin;
using Microsoft.Lync.Model;
using Microsoft.Win32;
using Xunit;

namespace CommunicatorForLync2010.Tests
{
    public class StartTests : IDisposable
    {
        /// <summary>
        /// Relative key paths, which the tests join under SOFTWARE or SOFTWARE\Wow6432Node. Hotfix
        /// and Rtm are two entries under the Uninstall key.
        /// </summary>
        private const string ActiveSetup = @"Microsoft\Active Setup\Installed Components\{0EEB34F6-991D-4a1b-8EEB-772DA0EADB22}";
        private const string Uninstall = @"Microsoft\Windows\CurrentVersion\Uninstall\";
        private const string Hotfix = Uninstall + "{8AF10E19-4330-4077-A1B5-491ACDC24B08}";
        private const string Rtm = Uninstall + "{B954AFCA-296B-4487-96D8-0196BE064E6F}";
        private const string CUIAutomation = @"CLSID\{ff48dba4-60ef-4201-aa87-54103eef594e}";

        /// <summary>
        /// Root and path of the topmost key each CreateKey call had to create, in creation order.
        /// </summary>
        private readonly List<Tuple<RegistryKey, string>> created = new List<Tuple<RegistryKey, string>>();
        private readonly string userSettings;

        public StartTests()
        {
            Assert.NotNull(TestSetup.LogFile);
            userSettings = Path.Combine(Utilities.GetUserConfigDirectoryPath(), ConfigurationDataManager.SettingsFileName);
            File.Delete(userSettings);
        }

        public void Dispose()
        {
            File.Delete(userSettings);
            // Deletes in reverse creation order. The false argument makes an already missing key
            // no error.
            for (int i = created.Count - 1; i >= 0; i--)
            {
                created[i].Item1.DeleteSubKeyTree(created[i].Item2, false);
            }
        }

        /// <summary>
        /// Reports a 32-bit system, so lookups use the plain SOFTWARE view instead of Wow6432Node.
        /// </summary>
        private class RegistryHelper32 : Lync2010Addin.RegistryHelper
        {
            public override bool Is64Bit
            {
                get { return false; }
            }
        }

        /// <summary>
        /// Creates the key, remembering its topmost missing ancestor for Dispose to delete.
        /// </summary>
        private void CreateKey(RegistryKey root, string path, string name, string value)
        {
            // Checks each prefix from the top. For a path under SOFTWARE\Wow6432Node it tries
            // "SOFTWARE", then "SOFTWARE\Wow6432Node", and so on. The first missing prefix is
            // recorded and the loop stops, because deleting that tree removes everything created
            // below it. If every prefix exists, nothing is recorded.
            string[] parts = path.Split('\\');
            for (int i = 1; i <= parts.Length; i++)
            {
                string part = String.Join("\\", parts, 0, i);
                using (RegistryKey key = root.OpenSubKey(part))
                {
                    if (key == null)
                    {
                        created.Add(Tuple.Create(root, part));
                        break;
                    }
                }
            }
            // CreateSubKey creates every missing level at once. A null name leaves the key with no
            // value.
            using (RegistryKey key = root.CreateSubKey(path))
            {
                if (name != null)
                {
                    key.SetValue(name, value);
                }
            }
        }

        [Fact]
        public void ClientActiveSetupKeyGivesInstallPathAndVersionInItsRegistryView()
        {
            Lync2010Addin.RegistryHelper helper64 = new Lync2010Addin.RegistryHelper();
            RegistryHelper32 helper32 = new RegistryHelper32();
            // This expects a 64-bit machine without the Active Setup key, so both lookups start
            // empty.
            Assert.True(helper64.Is64Bit);
            Assert.Equal(String.Empty, helper64.GetAddinLocalMachinePath());
            Assert.Equal(String.Empty, helper64.GetClientVersion());

            // The 64-bit helper reads the Wow6432Node view: the returned path keeps that prefix,
            // and the version comes from the "Version" value.
            CreateKey(Registry.LocalMachine, @"SOFTWARE\Wow6432Node\" + ActiveSetup, "Version", "4.0.7577.0");
            Assert.Equal(@"SOFTWARE\Wow6432Node\Galdevia\Galdevia Communicator for Microsoft Lync", helper64.GetAddinLocalMachinePath());
            Assert.Equal("4.0.7577.0", helper64.GetClientVersion());

            // The key without a "Version" value still marks the client as installed.
            CreateKey(Registry.LocalMachine, @"SOFTWARE\" + ActiveSetup, null, null);
            // The 32-bit helper finds the key under plain SOFTWARE and returns the path without
            // Wow6432Node.
            Assert.Equal(@"SOFTWARE\Galdevia\Galdevia Communicator for Microsoft Lync", helper32.GetAddinLocalMachinePath());
            Assert.Equal(String.Empty, helper32.GetClientVersion());
        }

        [Fact]
        public void SdkRedistVersionPrefersHotfixEntryOverRtmEntry()
        {
            Lync2010Addin.RegistryHelper helper64 = new Lync2010Addin.RegistryHelper();
            RegistryHelper32 helper32 = new RegistryHelper32();
            Assert.Equal(String.Empty, helper64.GetClientSDKRedistVersion());

            // The RTM entry alone gives its DisplayVersion; once a hotfix entry exists in the same
            // view, the hotfix version wins.
            CreateKey(Registry.LocalMachine, @"SOFTWARE\Wow6432Node\" + Rtm, "DisplayVersion", "4.0.7577.0");
            Assert.Equal("4.0.7577.0", helper64.GetClientSDKRedistVersion());

            CreateKey(Registry.LocalMachine, @"SOFTWARE\Wow6432Node\" + Hotfix, "DisplayVersion", "5.0.7577.4400");
            Assert.Equal("5.0.7577.4400", helper64.GetClientSDKRedistVersion());

            // The 32-bit helper reads the hotfix entry under plain SOFTWARE.
            CreateKey(Registry.LocalMachine, @"SOFTWARE\" + Hotfix, "DisplayVersion", "5.0.7577.1");
            Assert.Equal("5.0.7577.1", helper32.GetClientSDKRedistVersion());
        }

        [Fact]
        public void FirstStartCopiesDefaultSettingsToUserConfigDirectory()
        {
            LyncClient client;
            Lync2010Addin.LyncBootstrapper bootstrapper = TestSetup.Boot(out client);
            string directory = Utilities.GetUserConfigDirectoryPath();
            // A fresh boot leaves no XML file in the user config directory, and a missing
            // subdirectory yields false rather than an exception.
            Assert.False(Utilities.CheckFileExistsInDirectory(directory, "*.xml"));
            Assert.False(Utilities.CheckFileExistsInDirectory(Path.Combine(directory, "missing"), "*.xml"));

            // Constructing the configuration copies Settings.xml from the test's base directory to
            // the user settings file with the same text.
            ConfigurationDataManager configuration = new ConfigurationDataManager(bootstrapper, new Lync2010Addin.RegistryHelper());

            Assert.True(Utilities.CheckFileExistsInDirectory(directory, "*.xml"));
            Assert.Equal(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Settings.xml")), File.ReadAllText(userSettings));
            Assert.True(configuration.IsGaldeviaDefaultThemeEnabled);
            Assert.True(configuration.IsBrandingEnabled());
            // No provider configured: the toast reads a provider type that is not "telecommuter",
            // and there is no provider to tell of a suspend.
            Assert.False(configuration.ActiveProviderType.Equals(ProviderType.GetProviderType("telecommuter")));
            // Placed before PreferredDeviceManager is built, which then finds no active provider.
            TestSetup.Place(bootstrapper, "configurationDataManager", configuration);
            Assert.Null(new PreferredDeviceManager(bootstrapper).ActiveProvider);
            // The shipped default settings give Verbose logging.
            Assert.Equal(TraceEventType.Verbose, configuration.LogLevel);
        }

        [Fact]
        public void UserSettingsFileIsReadInsteadOfDefault()
        {
            LyncClient client;
            Lync2010Addin.LyncBootstrapper bootstrapper = TestSetup.Boot(out client);
            // Values carry spaces and mixed case. " 1 " for Theme turns off the default theme, "
            // TRUE " reads as true, and "no" for MWISupported reads as false. The telecommuter
            // number loses spaces, parentheses and dashes ("+49 (123) 45-6" gives "+49123456"),
            // while the name-number string is kept as written.
            File.WriteAllText(userSettings,
                "<Settings><Theme> 1 </Theme><EnableSmallPhoneIcon> TRUE </EnableSmallPhoneIcon>"
                + "<BrandingEnabled>false</BrandingEnabled><MWISupported>no</MWISupported>"
                + "<ActiveProviderType>Cisco</ActiveProviderType>"
                + "<TelecommuterNameNumberString>Home: +49 (123) 45-6</TelecommuterNameNumberString>"
                + "<TelecommuterNumber>+49 (123) 45-6</TelecommuterNumber>"
                + "<PrepopulatedNumbers><Number>Home: 1234</Number><Number>Mobile: 5678</Number></PrepopulatedNumbers>"
                + "<LogLevel>Warning</LogLevel></Settings>");

            ConfigurationDataManager configuration = new ConfigurationDataManager(bootstrapper, new Lync2010Addin.RegistryHelper());

            Assert.False(configuration.IsGaldeviaDefaultThemeEnabled);
            Assert.True(configuration.EnableSmallPhoneIcon);
            Assert.False(configuration.IsBrandingEnabled());
            Assert.False(configuration.IsMWISupported);
            Assert.Equal("Cisco", configuration.ActiveProviderType.Name);
            Assert.Equal("Home: +49 (123) 45-6", configuration.TelecommuterNameNumberString);
            Assert.Equal("+49123456", configuration.TelecommuterNumber.DiallableNumber);
            Assert.Equal(new[] { "Home: 1234", "Mobile: 5678" }, configuration.PrepopulatedNumbers);
            Assert.Equal(TraceEventType.Warning, configuration.LogLevel);
        }

        [Fact]
        public void FileLoggerAppendsEntriesUpToLogLevelAndRollKeepsLastFile()
        {
            // A unique temp path keeps runs apart, and the finally block removes both the log and
            // its .old copy.
            string path = Path.Combine(Path.GetTempPath(), "StartTests-" + Guid.NewGuid() + ".log");
            try
            {
                FileLogger logger = new FileLogger(path);
                // With level Warning, Error and Warning entries are written and Information is
                // skipped. A line is the millisecond timestamp, the level in brackets, the
                // message, then any exception's type and message.
                logger.LogLevel = TraceEventType.Warning;
                logger.Write(TraceEventType.Error, "one");
                logger.Write(TraceEventType.Information, "skipped");
                logger.Write(TraceEventType.Warning, new InvalidOperationException("boom"), "two");

                string[] lines = File.ReadAllLines(path);
                Assert.Equal(2, lines.Length);
                Assert.Matches(@"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d\.\d{3} \[Error\] one$", lines[0]);
                Assert.Matches(@"\[Warning\] two System\.InvalidOperationException: boom$", lines[1]);

                // RollLog moves the log to .old, so the live file does not exist until the next
                // write.
                logger.RollLog();
                Assert.False(File.Exists(path));
                Assert.Equal(lines, File.ReadAllLines(path + ".old"));

                // The first roll replaces .old with the file holding only "three". The second
                // roll, with no live file, leaves .old untouched.
                logger.Write(TraceEventType.Critical, "three");
                logger.RollLog();
                logger.RollLog();
                string[] last = File.ReadAllLines(path + ".old");
                Assert.Single(last);
                Assert.EndsWith("[Critical] three", last[0]);
            }
            finally
            {
                File.Delete(path);
                File.Delete(path + ".old");
            }
        }

        [Fact]
        public void CUIAutomationClassIsDetectedOnlyWhenRegistered()
        {
            LyncClient client;
            ConfigurationDataManager configuration = new ConfigurationDataManager(TestSetup.Boot(out client), new Lync2010Addin.RegistryHelper());
            // If the class is already registered on this machine, the test only checks detection
            // and returns, so it never deletes a key it did not create.
            using (RegistryKey key = Registry.ClassesRoot.OpenSubKey(CUIAutomation))
            {
                if (key != null)
                {
                    Assert.True(configuration.detectCUIAutomationCLSID());
                    return;
                }
            }
            // Without the key detection is false. After CreateKey adds it (recorded for Dispose),
            // the same instance reports true, so the result is not fixed at construction.
            Assert.False(configuration.detectCUIAutomationCLSID());
            CreateKey(Registry.ClassesRoot, CUIAutomation, null, null);
            Assert.True(configuration.detectCUIAutomationCLSID());
        }
    }
}
