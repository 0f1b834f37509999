using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Resources;
using System.Threading;
using System.Windows;
using CommonServiceLocator;
using Galdevia.UCA.Logger;
using Microsoft.VisualBasic.Devices;

namespace LyncAddin
{
    public static class Utilities
    {
        /// <summary>
        /// The add-in's folder under the user's application data; made when missing.
        /// </summary>
        public static string GetUserConfigDirectoryPath()
        {
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Galdevia", "CommunicatorForLync");
            Directory.CreateDirectory(path);
            return path;
        }

        public static bool CheckFileExistsInDirectory(string directory, string searchPattern)
        {
            return Directory.Exists(directory) && Directory.GetFiles(directory, searchPattern).Length > 0;
        }

        /// <summary>
        /// Logs the machine's physical memory.
        /// </summary>
        public static void CheckPCMemory()
        {
            ILogger logger = ServiceLocator.Current.GetInstance<ILogger>();
            try
            {
                ulong megabytes = new ComputerInfo().TotalPhysicalMemory / (1024 * 1024);
                logger.Write(TraceEventType.Information, "Physical memory: " + megabytes + " MB");
            }
            catch (Exception e)
            {
                logger.Write(TraceEventType.Warning, e, "Physical memory could not be read.");
            }
        }
    }

    /// <summary>
    /// The timers of one bootstrapper; ClearInstance stops them so a new bootstrapper starts with
    /// none.
    /// </summary>
    public class WindowsTimersUtil
    {
        private static WindowsTimersUtil instance = new WindowsTimersUtil();
        private readonly List<Timer> timers = new List<Timer>();

        public static WindowsTimersUtil Instance
        {
            get { return instance; }
        }

        public static void ClearInstance()
        {
            WindowsTimersUtil old = instance;
            instance = new WindowsTimersUtil();
            lock (old.timers)
            {
                old.timers.ForEach(timer => timer.Dispose());
                old.timers.Clear();
            }
        }

        /// <summary>
        /// Calls tick every period until it returns true.
        /// </summary>
        public void Start(TimeSpan period, Func<bool> tick)
        {
            Timer timer = null;
            timer = new Timer(state =>
            {
                if (tick())
                {
                    lock (timers)
                    {
                        timers.Remove(timer);
                    }
                    timer.Dispose();
                }
            });
            lock (timers)
            {
                timers.Add(timer);
            }
            timer.Change(period, period);
        }
    }

    /// <summary>
    /// The display strings, from the Strings resources.
    /// </summary>
    public class LanguageManager
    {
        private static readonly ResourceManager Strings = new ResourceManager("LyncAddin.Strings", typeof(LanguageManager).Assembly);

        public string GetDisplayText(string key)
        {
            return Strings.GetString(key);
        }
    }

    public class PopupManager
    {
        private readonly string myTitle;

        public PopupManager(string title)
        {
            myTitle = title;
        }

        /// <summary>
        /// Shows an error message box over the owner window, or on its own when there is none.
        /// </summary>
        public void ShowErrorMsg(Window owner, string text)
        {
            if (owner != null)
            {
                MessageBox.Show(owner, text, myTitle, MessageBoxButton.OK, MessageBoxImage.Error);
            }
            else
            {
                MessageBox.Show(text, myTitle, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}
