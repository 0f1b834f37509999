/*
 * Declares the add-in's managers; every class here but ContactCardDecorator derives from Manager,
 * which keeps the IBootstrapper passed to its constructor. Apart from FeaturePolicy none adds
 * members. FeaturePolicy reads its one setting from the bootstrapper's ConfigurationDataManager on
 * each get, so a configuration change shows without rebuilding it. ExtRequestManager and
 * OneXProcessManager sit in other namespaces yet share the same base.
 */
using Framework;

namespace LyncAddin
{
    /// <summary>
    /// A part of the add-in that keeps the bootstrapper it was made by.
    /// </summary>
    public abstract class Manager
    {
        /// <summary>
        /// Readonly and set once; null is not checked, so FeaturePolicy.IsMWISupported throws
        /// NullReferenceException on a manager built with a null bootstrapper.
        /// </summary>
        protected readonly IBootstrapper myBootstrapper;

        /// <summary>
        /// Protected, so only subclasses create a Manager, each passing its bootstrapper through
        /// base(bootstrapper).
        /// </summary>
        protected Manager(IBootstrapper bootstrapper)
        {
            myBootstrapper = bootstrapper;
        }
    }

    public class TaskManager : Manager
    {
        public TaskManager(IBootstrapper bootstrapper) : base(bootstrapper) { }
    }

    public class SettingsManager : Manager
    {
        public SettingsManager(IBootstrapper bootstrapper) : base(bootstrapper) { }
    }

    public class CallEventHandler : Manager
    {
        public CallEventHandler(IBootstrapper bootstrapper) : base(bootstrapper) { }
    }

    public class NetworkEventHandler : Manager
    {
        public NetworkEventHandler(IBootstrapper bootstrapper) : base(bootstrapper) { }
    }

    public class CallForwardingManager : Manager
    {
        public CallForwardingManager(IBootstrapper bootstrapper) : base(bootstrapper) { }
    }

    public class MessageWaitingManager : Manager
    {
        public MessageWaitingManager(IBootstrapper bootstrapper) : base(bootstrapper) { }
    }

    public class EC500Manager : Manager
    {
        public EC500Manager(IBootstrapper bootstrapper) : base(bootstrapper) { }
    }

    public class SendAllCallsManager : Manager
    {
        public SendAllCallsManager(IBootstrapper bootstrapper) : base(bootstrapper) { }
    }

    public class AudioManager : Manager
    {
        public AudioManager(IBootstrapper bootstrapper) : base(bootstrapper) { }
    }

    public class PhoneManager : Manager
    {
        public PhoneManager(IBootstrapper bootstrapper) : base(bootstrapper) { }
    }

    public class UriConfigurationDiscovery : Manager
    {
        public UriConfigurationDiscovery(IBootstrapper bootstrapper) : base(bootstrapper) { }
    }

    public class LyncNetworkStateManager : Manager
    {
        public LyncNetworkStateManager(IBootstrapper bootstrapper) : base(bootstrapper) { }
    }

    public class VideoManager : Manager
    {
        public VideoManager(IBootstrapper bootstrapper) : base(bootstrapper) { }
    }

    /// <summary>
    /// Unlike its neighbours it derives from nothing and takes no bootstrapper.
    /// </summary>
    public class ContactCardDecorator
    {
    }

    public class CallHistoryManager : Manager
    {
        public CallHistoryManager(IBootstrapper bootstrapper) : base(bootstrapper) { }
    }

    public class CertificateManager : Manager
    {
        public CertificateManager(IBootstrapper bootstrapper) : base(bootstrapper) { }
    }

    /// <summary>
    /// Which features the configuration allows.
    /// </summary>
    public class FeaturePolicy : Manager
    {
        public FeaturePolicy(IBootstrapper bootstrapper) : base(bootstrapper) { }

        /// <summary>
        /// Not cached: each read goes through myBootstrapper to the configuration.
        /// </summary>
        public bool IsMWISupported
        {
            get { return myBootstrapper.ConfigurationDataManager.IsMWISupported; }
        }
    }
}

namespace ExtRequestFramework
{
    /// <summary>
    /// IBootstrapper resolves through the file's using Framework, which covers this namespace too;
    /// the base is written in full because LyncAddin is not imported here.
    /// </summary>
    public class ExtRequestManager : LyncAddin.Manager
    {
        public ExtRequestManager(IBootstrapper bootstrapper) : base(bootstrapper) { }
    }
}

namespace OneXSparkXMLProvider
{
    public class OneXProcessManager : LyncAddin.Manager
    {
        public OneXProcessManager(IBootstrapper bootstrapper) : base(bootstrapper) { }
    }
}
