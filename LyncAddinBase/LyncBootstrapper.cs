/*
 * Holds one of each manager the add-in uses and runs them through their life cycle. A client
 * version's subclass fills the protected fields in ConstructAll; this base builds only the
 * presence manager, the feature policy and CommunicatorManager itself. Initialize starts the
 * client, contact and conversation subscriptions once the user is signed in, and Disable stops
 * them and hides the options pane. ShutdownAddinAndExit disables the add-in before ending the
 * process. CommunicatorManager finds the client's main window from the process and window names in
 * the configuration.
 */
using System;
using System.Diagnostics;
using CommonServiceLocator;
using Framework;
using Galdevia.UCA.Logger;
using Galdevia.UCA.PresenceNotificationService.Contract;

namespace LyncAddin
{
    /// <summary>
    /// Builds and holds the add-in's managers; a client version supplies ConstructAll and its
    /// native layer. No field here may be of a window type, so the class loads without WPF.
    /// </summary>
    public abstract class LyncBootstrapper : IBootstrapper
    {
        private const string LOGTAG = "LyncBootstrapper: ";

        /// <summary>
        /// Set by a subclass in ConstructAll; the properties below hand them out, and any field
        /// that ConstructAll leaves unset stays null.
        /// </summary>
        protected LanguageManager languageManager;
        protected PopupManager popupManager;
        protected ConfigurationDataManager configurationDataManager;
        protected TaskManager taskManager;
        protected LyncClientManager clientManager;
        protected LyncUserOptionsPaneManager userOptionsPaneManager;
        protected SettingsManager settingsManager;
        protected LyncAddinContactManager contactManager;
        protected LyncAddinConversationManager conversationManager;
        protected CallEventHandler callEventHandler;
        protected NetworkEventHandler networkEventHandler;
        protected CallForwardingManager callForwardingManager;
        protected MessageWaitingManager messageWaitingManager;
        protected EC500Manager ec500Manager;
        protected SendAllCallsManager sacManager;
        protected AudioManager audioManager;
        protected PhoneManager phoneManager;
        protected PreferredDeviceManager preferredDeviceManager;
        protected ExtRequestFramework.ExtRequestManager extRequestManager;
        protected OneXSparkXMLProvider.OneXProcessManager oneXProcessManager;
        protected UriConfigurationDiscovery uriConfigurationDiscovery;
        protected LyncNetworkStateManager networkStateManager;
        protected ImageStore myImageStore;
        protected VideoManager videoManager;
        protected CallHistoryManager callHistoryManager;
        protected CertificateManager certificateManager;
        protected LyncPresenceManager presenceManager;
        protected FeaturePolicy featurePolicy;

        /// <summary>
        /// The chained constructor runs first, so ConstructAll finds the presence manager, the
        /// feature policy and CommunicatorManager already made. Because ConstructAll is called from
        /// a base constructor, it runs before the subclass's own constructor body.
        /// </summary>
        protected LyncBootstrapper()
            : this("construct")
        {
            ConstructAll();
        }

        /// <summary>
        /// Makes the parts every bootstrapper has, without ConstructAll.
        /// </summary>
        protected LyncBootstrapper(string test)
        {
            presenceManager = new LyncPresenceManager(this);
            featurePolicy = new FeaturePolicy(this);
            // CommunicatorManager keeps this bootstrapper and reads its ConfigurationDataManager
            // only when ClientWindowHWND is read, so it can be made before
            // configurationDataManager is set.
            CommunicatorManager = new CommunicatorManager(this);
        }

        public abstract IUcaPresenceNotificationService PresenceNotificationService();
        protected abstract void ConstructAll();
        protected abstract void InitNativeAPI();
        public abstract void SetConfigurationDataManager();
        public abstract LyncBootstrapper getNewInstance();

        #region Properties
        public ConfigurationDataManager ConfigurationDataManager { get { return configurationDataManager; } }
        public ImageStore ImageStore { get { return myImageStore; } }
        public LyncAddinContactManager ContactManager { get { return contactManager; } }
        public LyncAddinConversationManager ConversationManager { get { return conversationManager; } }
        public LyncClientManager ClientManager { get { return clientManager; } }
        public PreferredDeviceManager PreferredDeviceManager { get { return preferredDeviceManager; } }
        public LyncPresenceManager PresenceEventHandler { get { return presenceManager; } }
        public FeaturePolicy FeaturePolicy { get { return featurePolicy; } }
        public LanguageManager LanguageManager { get { return languageManager; } }
        public CommunicatorManager CommunicatorManager { get; private set; }
        public ComBarDecorator CommunicatorBarDecorator { get; protected set; }
        public ContactCardDecorator ContactCardDecorator { get; protected set; }
        public ContactCardHandler ContactCardHandler { get; protected set; }
        public IncomingToastHandler IncomingToastHander { get; protected set; }
        public IContactButtonHandler ContactButtonHandler { get; protected set; }
        #endregion

        /// <summary>
        /// With the user signed in, the client, contact and conversation managers subscribe to
        /// the client's events.
        /// </summary>
        public virtual void Initialize(bool userSignedIn)
        {
            Logger.Write(TraceEventType.Information, LOGTAG + "Initialize, user signed in: " + userSignedIn);
            if (userSignedIn)
            {
                // LyncClientManager calls Initialize with false while the client is not signed in,
                // and again with true once it is, so subscriptions start only then.
                clientManager.Initialize();
                contactManager.Initialize();
                conversationManager.Initialize();
            }
        }

        /// <summary>
        /// Shows the add-in window; returns whether the add-in is enabled.
        /// </summary>
        public virtual bool EnableMe(bool shutdownCancelled)
        {
            Logger.Write(TraceEventType.Information, LOGTAG + "EnableMe, shutdown cancelled: " + shutdownCancelled);
            // The result is whatever the options pane's Show reports; shutdownCancelled is only
            // logged.
            return userOptionsPaneManager.Show();
        }

        /// <summary>
        /// Unsubscribes the managers from the client and hides the add-in window.
        /// </summary>
        public virtual bool Disable()
        {
            Logger.Write(TraceEventType.Information, LOGTAG + "Disable");
            // Each manager is checked for null, so Disable works when ConstructAll left one unset;
            // it always returns true.
            if (clientManager != null)
            {
                clientManager.Disable();
            }
            if (contactManager != null)
            {
                contactManager.Disable();
            }
            if (conversationManager != null)
            {
                conversationManager.Disable();
            }
            userOptionsPaneManager.Hide();
            return true;
        }

        /// <summary>
        /// Applies the configured log level to the logger.
        /// </summary>
        protected void SetupLogger()
        {
            // Enum.Parse throws when the LogLevel setting is missing or isn't a TraceEventType
            // name, since a missing setting reads as an empty string.
            Logger.LogLevel = configurationDataManager.LogLevel;
        }

        /// <summary>
        /// True when both the client and its SDK runtime are installed.
        /// </summary>
        protected bool ValidateLyncVersion()
        {
            string clientVersion = configurationDataManager.RegistryHelper.GetClientVersion();
            string sdkVersion = configurationDataManager.RegistryHelper.GetClientSDKRedistVersion();
            Logger.Write(TraceEventType.Information, LOGTAG + "Client version: " + clientVersion + ", SDK version: " + sdkVersion);
            // False when either registry value is null or empty; the versions themselves are not
            // compared.
            return !String.IsNullOrEmpty(clientVersion) && !String.IsNullOrEmpty(sdkVersion);
        }

        protected void ShutdownAddinAndExit()
        {
            // Disable runs first so the subscriptions end before Environment.Exit stops the
            // process with code 0.
            Disable();
            Environment.Exit(0);
        }

        private static ILogger Logger
        {
            // Looked up on every use, so whichever logger is registered with the service locator
            // at that moment is used.
            get { return ServiceLocator.Current.GetInstance<ILogger>(); }
        }
    }

    /// <summary>
    /// Finds the client's main window.
    /// </summary>
    public class CommunicatorManager
    {
        private readonly IBootstrapper myBootstrapper;

        public CommunicatorManager(IBootstrapper bootstrapper)
        {
            myBootstrapper = bootstrapper;
        }

        /// <summary>
        /// The main window handle of the client process whose title is exactly the configured
        /// window name, else 0.
        /// </summary>
        public int ClientWindowHWND
        {
            get
            {
                ConfigurationDataManager config = myBootstrapper.ConfigurationDataManager;
                // Every running process with the configured name is checked, and the first whose
                // main window title matches exactly, case included, wins.
                foreach (Process process in Process.GetProcessesByName(config.ClientProcessName))
                {
                    if (process.MainWindowTitle == config.ClientWindowName)
                    {
                        return process.MainWindowHandle.ToInt32();
                    }
                }
                // 0 when no such process runs or none has that exact title.
                return 0;
            }
        }
    }
}
