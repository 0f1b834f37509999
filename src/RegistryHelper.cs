/*
 * Supplies registry paths, version strings and fixed settings for the Lync 2010 client, overriding
 * the shared Framework.RegistryHelper. When Is64Bit is set, each local-machine path switches to
 * Wow6432Node, the registry view that 32-bit software uses on 64-bit Windows. Version lookups open
 * a key under HKEY_LOCAL_MACHINE and read one value, returning an empty string when the key or the
 * value is missing.
 */
using System;
using System.IO;
using Microsoft.Win32;

namespace Lync2010Addin
{
    /// <summary>
    /// Class which provides registry keys on a machine running Lync 2010
    /// </summary>
    public class RegistryHelper : Framework.RegistryHelper
    {
        public override string GetAddinLocalMachinePath()
        {
            String path = "SOFTWARE\\Microsoft\\Active Setup\\Installed Components\\{0EEB34F6-991D-4a1b-8EEB-772DA0EADB22}";
            String InstallPath = "SOFTWARE\\Galdevia\\Galdevia Communicator for Microsoft Lync";
            if (Is64Bit)
            {
                path = "SOFTWARE\\Wow6432Node\\Microsoft\\Active Setup\\Installed Components\\{0EEB34F6-991D-4a1b-8EEB-772DA0EADB22}";
                InstallPath = "SOFTWARE\\Wow6432Node\\Galdevia\\Galdevia Communicator for Microsoft Lync";
            }
            // The Active Setup key is only checked for existence: if it is absent an empty string
            // is returned, otherwise the install path is returned without being opened here.
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(path))
            {
                if (key == null)
                {
                    return String.Empty;
                }
            }
            return InstallPath;
        }

        public override string GetAddinCurrentUserPath()
        {
            // The current-user path has no Wow6432Node variant.
            return "SOFTWARE\\Galdevia\\Galdevia Communicator for Microsoft Lync";
        }

        public override string GetProjectName()
        {
            // The name of the project is the name of the assembly:
            return "CommunicatorForLync2010";
        }

        public override string IconAssembly()
        {
            return "LyncAddinBase";
        }

        public override string GetClientVersion()
        {
            String path = "SOFTWARE\\Microsoft\\Active Setup\\Installed Components\\{0EEB34F6-991D-4a1b-8EEB-772DA0EADB22}";
            if (Is64Bit)
            {
                path = "SOFTWARE\\Wow6432Node\\Microsoft\\Active Setup\\Installed Components\\{0EEB34F6-991D-4a1b-8EEB-772DA0EADB22}";
            }
            // Returns the key's Version value, or an empty string when the key or the value is
            // missing.
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(path))
            {
                if (key != null)
                {
                    return (String)key.GetValue("Version", String.Empty);
                }
            }
            return String.Empty;
        }

        public override string GetClientSDKRedistVersion()
        {
            // Check for v5.0.7577 hotfix of SDK
            String path = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{8AF10E19-4330-4077-A1B5-491ACDC24B08}";
            // The hotfix key is tried before the RTM key; the first key that exists wins, even if
            // its DisplayVersion is empty.
            if (Is64Bit)
            {
                path = "SOFTWARE\\Wow6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{8AF10E19-4330-4077-A1B5-491ACDC24B08}";
            }
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(path))
            {
                if (key != null)
                {
                    return (String)key.GetValue("DisplayVersion", String.Empty);
                }
            }

            // Check RTM SDK
            path = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{B954AFCA-296B-4487-96D8-0196BE064E6F}";
            if (Is64Bit)
            {
                path = "SOFTWARE\\Wow6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{B954AFCA-296B-4487-96D8-0196BE064E6F}";
            }
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(path))
            {
                if (key != null)
                {
                    return (String)key.GetValue("DisplayVersion", String.Empty);
                }
            }
            return String.Empty;
        }

        protected override String getRegistryMvcLocalePath()
        {
            // Registry key names are case-insensitive, so "Software" and "SOFTWARE" open the same
            // key.
            if (Is64Bit)
            {
                return @"Software\Wow6432Node\Microsoft\Communicator\SessionManager\Apps\{856A7FDB-05E8-4fE8-B3FB-8A51F0A4A393}";
            }

            return @"SOFTWARE\Microsoft\Communicator\SessionManager\Apps\{856A7FDB-05E8-4fE8-B3FB-8A51F0A4A393}";
        }

        protected override String getRegistryMvidLocalePath()
        {
            if (Is64Bit)
            {
                return @"Software\Wow6432Node\Microsoft\Communicator\SessionManager\Apps\{97CB4263-96B1-4CBE-81AE-D3955FF182B9}";
            }

            return @"SOFTWARE\Microsoft\Communicator\SessionManager\Apps\{97CB4263-96B1-4CBE-81AE-D3955FF182B9}";
        }

        public override int GetUIThemeValue()
        {
            return 2;
        }

        public override string LyncNativeTracingFilePath
        {
            get
            {
                // Example: the result is <profile>\Tracing under the current user's profile
                // folder.
                string tracingPath = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
                return Path.Combine(tracingPath, "Tracing");
            }
        }

        public override string LyncNativeTracingFileCriteria
        {
        	get
        	{
        		// Wildcard pattern that matches any file name ending in uccapilog.
        		return "*uccapilog";
        	}
        }

        public override bool FullScreenVideoSupport
        {
            get
            {
                // This client reports no full-screen video support.
                return false;
            }
        }
    }
}
