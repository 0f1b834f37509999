/*
 * Builds and wires all Lync 2010 add-in components. ConstructAll sets up logging and the static
 * NativeAPI implementations first, then configuration, and checks the Lync version. It then
 * creates the managers in a fixed order, choosing the image store and bar decorator from the theme
 * flag. The presence notification service is created in ConstructAll. Initialize(true) initializes
 * it, EnableMe enables it after a successful base enable, and Disable shuts it down before the
 * base disable.
 */
using System;
using System.Resources;
using LyncAddin;
using CommonServiceLocator;
using Galdevia.UCA.Logger;
using Framework;
using Unity;
using System.Diagnostics;
using System.Windows;
using Galdevia.UCA.PresenceNotificationService.Contract;
using Galdevia.UCA.PresenceNotificationService.Server;

namespace Lync2010Addin
{
    /// <summary>
    /// Represents the logic to connect the framework to the LYNC2010 API
    /// </summary>
    public class LyncBootstrapper : LyncAddin.LyncBootstrapper
    {

        private const string LOGTAG = "2010LyncBootstrapper: ";
        /// <summary>
        /// Stays null until ConstructAll assigns it. Initialize, EnableMe and Disable all call it
        /// directly.
        /// </summary>
        private IUcaPresenceNotificationService presenceNotificationService;

        public LyncBootstrapper() : base()
        {
        }
        public override IUcaPresenceNotificationService PresenceNotificationService()
        {
            return presenceNotificationService;
        }

        protected override void ConstructAll()
        {
            // True when the user config directory has no *.xml file. It is computed before the
            // configuration manager is created and then stored as IsCopyRequired.
            bool isRequired = !Utilities.CheckFileExistsInDirectory(Utilities.GetUserConfigDirectoryPath(), "*.xml") ;

            // The formatter is set and the log rolled before the first message is written.
            ServiceLocator.Current.GetInstance<ILogger>().LogFormatter = new LogFormatter();
            ServiceLocator.Current.GetInstance<ILogger>().RollLog();
            ServiceLocator.Current.GetInstance<ILogger>().Write(TraceEventType.Information, LOGTAG + "Creating Bootstrapper.");

            Utilities.CheckPCMemory();

            // The static NativeAPI slots are filled before any manager below is constructed.
            InitNativeAPI();

            WindowsTimersUtil.ClearInstance();

            languageManager = new LyncAddin.LanguageManager();

            // AddinURI holds this bootstrapper statically, so later instances replace it.
            AddinURI.Bootstrapper = this;

            popupManager = new PopupManager("Galdevia Communicator for Microsoft Lync");
            // The configuration manager must exist before its properties are set at the lines that
            // follow and before the theme flag is read further down.
            SetConfigurationDataManager();
            SetupLogger();
            configurationDataManager.WebCollaborationSupported = false;
            configurationDataManager.IsCopyRequired = isRequired;
            ServiceLocator.Current.GetInstance<ILogger>().Write(TraceEventType.Information, LOGTAG + "Config file copy : " + isRequired);


            // Check Lync Client Version
            if (!ValidateLyncVersion())
            {
                ServiceLocator.Current.GetInstance<ILogger>().Write(TraceEventType.Verbose, LOGTAG + "ValidateLyncVersion() Failed");
                // A failed version check throws AddinException, so none of the managers below are
                // created.
                throw new AddinException("Invalid Lync version");
            }

            // These literal values are used as given, including the trailing spaces in the window
            // name.
            configurationDataManager.ProductName = "Galdevia Communicator for Microsoft Lync";
            configurationDataManager.ClientWindowName = "Microsoft Lync          ";
            configurationDataManager.ClientProcessName = "communicator";



            // Each manager receives this bootstrapper, through which the others reach it.
            taskManager = new TaskManager(this);
            clientManager = new LyncClientManager(this);
            userOptionsPaneManager = new LyncUserOptionsPaneManager(this);
            settingsManager = new SettingsManager(this);
            contactManager = new LyncAddin.LyncAddinContactManager(this);
            conversationManager = new LyncAddinConversationManager(this);
            callEventHandler = new CallEventHandler(this);
            networkEventHandler = new NetworkEventHandler(this);
            callForwardingManager = new CallForwardingManager(this);
            messageWaitingManager = new MessageWaitingManager(this);
            ec500Manager = new EC500Manager(this);
            sacManager = new SendAllCallsManager(this);
            audioManager = new AudioManager(this);
            phoneManager = new PhoneManager(this);
            preferredDeviceManager = new PreferredDeviceManager(this);
            extRequestManager = new ExtRequestFramework.ExtRequestManager(this);
            oneXProcessManager = new OneXSparkXMLProvider.OneXProcessManager(this);
            
            uriConfigurationDiscovery = new UriConfigurationDiscovery(this);
            networkStateManager = new LyncNetworkStateManager(this);

            // IncomingToastHandler casts the image store to LyncAltImageStore when this same flag
            // is set, so the two choices must stay in step.
            if (configurationDataManager.IsGaldeviaDefaultThemeEnabled)
            {
                myImageStore = new LyncAltImageStore(this);
            }
            else
            {
                myImageStore = new LyncImageStore(this);
            }


            //Presence Service Started for Lync
            presenceNotificationService = new UcaPresenceNotificationService(this);

            //Add-In does not start if the " Microsoft Fix it 50926" which adds CUIAutomation CLSID is not installed. 
            if (!configurationDataManager.detectCUIAutomationCLSID())
            {
                //If CUIAutomation is not installed, popup will be shown and application will close
                popupManager.ShowErrorMsg(Application.Current != null ? Application.Current.MainWindow : null, languageManager.GetDisplayText("String_InstallHotfixMS11-075"));

                ServiceLocator.Current.GetInstance<ILogger>().Write(TraceEventType.Verbose, LOGTAG + "CUIAutomation is not installed and application is exiting now.");
                ShutdownAddinAndExit();
            }

            videoManager = new VideoManager(this);
            ContactCardDecorator = new ContactCardDecorator();
            ContactCardHandler = new ContactCardHandler(this);

            // The property name is used as it stands.
            IncomingToastHander = new IncomingToastHandler(this);

            ContactButtonHandler = new ContactButtonHandler(this);

            // The same theme flag also selects the communicator bar decorator.
            if (configurationDataManager.IsGaldeviaDefaultThemeEnabled)
            {
                CommunicatorBarDecorator = new ComBarDefaultDecorator(this);
            }
            else
            {
                CommunicatorBarDecorator = new ComBarLiteDecorator(this);
            }

            callHistoryManager = new CallHistoryManager(this);

            certificateManager = new CertificateManager(this);


        }

        /// <summary>
        /// Specifies the All Native API implementation for LYNC
        /// </summary>
        protected override void InitNativeAPI()
        {
            // Replaces the static NativeAPI implementations with Lync 2010 ones. The contact,
            // conversation, client and utility helpers receive this bootstrapper.
            NativeAPI.ContactAvailability = new LNContactAvailabilty();
            NativeAPI.ContactInformationType = new LNContactInformationType();
            NativeAPI.ContactEndpointType = new LNContactEndpointType();
            NativeAPI.CheckException = new LNException();
            NativeAPI.ContactUtils = new LNContactUtils(this);
            NativeAPI.ConversationUtils = new LNConversationUtils(this);
            NativeAPI.GetNativeClient = new LNNativeClient(this);
            NativeAPI.Utils = new LNUtils(this);
        }

        /// <summary>
        /// Constructor Test
        /// </summary>
        /// <returns></returns>
        private LyncBootstrapper(string test)
            : base(test)
        {
            
        }

        /// <summary>
        /// Test LyncBootstrapper
        /// </summary>
        /// <returns></returns>
        public static LyncBootstrapper TestLyncBootstrapper()
        {
            // Adds only the native API and the options pane manager on top of what base(string)
            // sets up. ConstructAll is not called here.
            LyncBootstrapper myLyncBootstrapper = new LyncBootstrapper("test");
            myLyncBootstrapper.InitNativeAPI();
            myLyncBootstrapper.userOptionsPaneManager = new LyncUserOptionsPaneManager(myLyncBootstrapper);
            
            return myLyncBootstrapper;
        }

        /// <summary>
        /// Sets the ConfigurationDataManager
        /// </summary>
        /// <returns></returns>
        public override void SetConfigurationDataManager()
        {
            // The configuration manager is given a RegistryHelper along with this bootstrapper.
            configurationDataManager = new ConfigurationDataManager(this, new RegistryHelper());
        }

        /// <summary>
        /// Constructor LyncBootstrapper
        /// </summary>
        /// <returns>LyncBootstrapper</returns>
        public override LyncAddin.LyncBootstrapper getNewInstance()
        {
            // Returns a fresh instance through the public constructor.
            return new LyncBootstrapper();
        }

        /// <summary>
        /// Initialize for LYNC
        /// </summary>
        public override void Initialize(bool userSignedIn)
        {

            // Base initialization runs first. Presence notifications are only initialized for a
            // signed-in user.
            base.Initialize(userSignedIn);

            if (userSignedIn)
            {
                this.presenceNotificationService.Initialize();
            }
        }


        #region enable fuctions
        public override bool EnableMe(bool shutdownCancelled)
        {
            // The presence service is enabled only if the base enable succeeded. A failure to
            // enable it is logged but does not change the returned value.
            bool enabled = base.EnableMe(shutdownCancelled);

            if (enabled)
            {
                if (!this.presenceNotificationService.Enable())
                {
                    ServiceLocator.Current.GetInstance<ILogger>().Write(TraceEventType.Verbose, LOGTAG + "PresenceNotificationService.Enable() Failed");
                }

            }


            return enabled;
        }

        /// <summary>
        /// Disable routine to implement Lync specific actions
        /// </summary>
        /// <returns></returns>
        public override bool Disable()
        {
            try
            {
                // Any exception from the presence service is logged and swallowed, so
                // base.Disable() always runs and its result is returned.
                this.presenceNotificationService.Disable();
            }
            catch (Exception e)
            {
                ServiceLocator.Current.GetInstance<ILogger>().Write(TraceEventType.Verbose, e, LOGTAG + "Presence Notification Disable Exception");
            }
            return base.Disable();
        }
        #endregion
    }
}
