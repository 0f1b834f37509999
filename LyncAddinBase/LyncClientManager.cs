using System;
using System.Diagnostics;
using System.Threading;
using CommonServiceLocator;
using Framework;
using Galdevia.UCA.Logger;
using Galdevia.UCA.PresenceNotificationService.Contract;

namespace LyncAddin
{
    /// <summary>
    /// Follows the client's life cycle: a sign-out disables the add-in, and the add-in starts
    /// again on a new bootstrapper once the client signs back in.
    /// </summary>
    public class LyncClientManager : Manager
    {
        private const string LOGTAG = "LyncClientManager: ";
        private static readonly TimeSpan SignBackPollPeriod = TimeSpan.FromMilliseconds(500);

        public LyncClientManager(IBootstrapper bootstrapper) : base(bootstrapper) { }

        public void Initialize()
        {
            NativeAPI.GetNativeClient.SubscribeToLifeCycleEvents();
        }

        public void Disable()
        {
            try
            {
                NativeAPI.GetNativeClient.UnSubscribeToLifeCycleEvents();
            }
            catch (Exception e)
            {
                Logger.Write(TraceEventType.Verbose, e, LOGTAG + "Unable to unsubscribe from the client's life cycle.");
            }
        }

        /// <summary>
        /// Disables the add-in, then waits for the client to sign back in and starts the add-in
        /// on a new bootstrapper, on the thread that handled the sign-out where it has a
        /// synchronization context.
        /// </summary>
        public void HandleClientSignedOutEvent()
        {
            Logger.Write(TraceEventType.Information, LOGTAG + "Client signed out; disabling the add-in.");
            LyncBootstrapper bootstrapper = (LyncBootstrapper)myBootstrapper;
            bootstrapper.Disable();
            SynchronizationContext context = SynchronizationContext.Current;
            WindowsTimersUtil.Instance.Start(SignBackPollPeriod, () =>
            {
                if (!NativeAPI.GetNativeClient.IsClientSignBack)
                {
                    return false;
                }
                if (context != null)
                {
                    context.Post(state => Restart(bootstrapper), null);
                }
                else
                {
                    Restart(bootstrapper);
                }
                return true;
            });
        }

        private static void Restart(LyncBootstrapper oldBootstrapper)
        {
            Logger.Write(TraceEventType.Information, LOGTAG + "Client signed back in; restarting the add-in.");
            try
            {
                LyncBootstrapper bootstrapper = oldBootstrapper.getNewInstance();
                bootstrapper.Initialize(NativeAPI.GetNativeClient.ClientIsSignedIn);
                bootstrapper.EnableMe(false);
            }
            catch (Exception e)
            {
                Logger.Write(TraceEventType.Error, e, LOGTAG + "Restart failed.");
            }
        }

        private static ILogger Logger
        {
            get { return ServiceLocator.Current.GetInstance<ILogger>(); }
        }
    }

    /// <summary>
    /// Hands the user's changed presence to the presence notification service.
    /// </summary>
    public class LyncPresenceManager : Manager
    {
        public LyncPresenceManager(IBootstrapper bootstrapper) : base(bootstrapper) { }

        public void SelfContact_ContactInformationChanged()
        {
            IUcaPresenceNotificationService service = ((LyncBootstrapper)myBootstrapper).PresenceNotificationService();
            if (service != null)
            {
                service.SelfPresenceChanged();
            }
        }
    }
}
