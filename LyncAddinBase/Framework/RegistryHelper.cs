using System;

namespace Framework
{
    /// <summary>
    /// The registry keys of the client the add-in runs beside; each client version supplies its
    /// own paths.
    /// </summary>
    public abstract class RegistryHelper
    {
        /// <summary>
        /// True on a 64-bit operating system, where the 32-bit client's keys sit under Wow6432Node.
        /// </summary>
        public virtual bool Is64Bit
        {
            get { return Environment.Is64BitOperatingSystem; }
        }

        public abstract string GetAddinLocalMachinePath();
        public abstract string GetAddinCurrentUserPath();
        public abstract string GetProjectName();
        public abstract string IconAssembly();
        public abstract string GetClientVersion();
        public abstract string GetClientSDKRedistVersion();
        protected abstract String getRegistryMvcLocalePath();
        protected abstract String getRegistryMvidLocalePath();
        public abstract int GetUIThemeValue();
        public abstract string LyncNativeTracingFilePath { get; }
        public abstract string LyncNativeTracingFileCriteria { get; }
        public abstract bool FullScreenVideoSupport { get; }
    }
}
