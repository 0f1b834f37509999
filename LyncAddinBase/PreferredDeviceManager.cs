using System;
using System.Diagnostics;
using CommonServiceLocator;
using Framework;
using Galdevia.UCA.Logger;

namespace LyncAddin
{
    /// <summary>
    /// A kind of telephony provider, known by its name.
    /// </summary>
    public class ProviderType
    {
        private ProviderType(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public static ProviderType GetProviderType(string name)
        {
            return new ProviderType(name);
        }

        public override bool Equals(object obj)
        {
            ProviderType other = obj as ProviderType;
            return other != null && String.Equals(Name, other.Name, StringComparison.OrdinalIgnoreCase);
        }

        public override int GetHashCode()
        {
            return StringComparer.OrdinalIgnoreCase.GetHashCode(Name);
        }

        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>
    /// The add-in's side of the telephony provider; the telephony server is not part of this
    /// program, so it keeps only its type.
    /// </summary>
    public class TelephonyProvider
    {
        private readonly ProviderType myType;

        public TelephonyProvider(ProviderType type)
        {
            myType = type;
        }

        public ProviderType GetProviderType()
        {
            return myType;
        }

        /// <summary>
        /// The client came back from the computer's suspend mode without signing out.
        /// </summary>
        public void handleRecoverFromSuspendMode()
        {
            ServiceLocator.Current.GetInstance<ILogger>().Write(TraceEventType.Information, "TelephonyProvider: " + myType + " recovers from suspend mode.");
        }
    }

    public class PreferredDeviceManager : Manager
    {
        private TelephonyProvider activeProvider;

        public PreferredDeviceManager(IBootstrapper bootstrapper) : base(bootstrapper) { }

        /// <summary>
        /// The provider of the configured provider type; null where none is configured.
        /// </summary>
        public TelephonyProvider ActiveProvider
        {
            get
            {
                ProviderType type = myBootstrapper.ConfigurationDataManager.ActiveProviderType;
                if (type.Name.Length == 0)
                {
                    return null;
                }
                if (activeProvider == null || !activeProvider.GetProviderType().Equals(type))
                {
                    activeProvider = new TelephonyProvider(type);
                }
                return activeProvider;
            }
        }
    }
}
