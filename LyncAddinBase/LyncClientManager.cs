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
    /// Follows the client's life cycle: the add-in wakes up once the client runs with the user
    /// signed in, a sign-out disables it, and it starts again on a new bootstrapper once the
    /// client signs back in.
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
        /// Initializes the bootstrapper for a signed-in user when the client runs with the user
        /// signed in; else initializes it without one and does so again once that holds.
        /// </summary>
        public static void InitializeWhenSignedIn(LyncBootstrapper bootstrapper)
        {
            if (ClientIsSignedIn())
            {
                bootstrapper.Initialize(true);
                return;
            }
            bootstrapper.Initialize(false);
            WaitThenRun(ClientIsSignedIn, () =>
            {
                Logger.Write(TraceEventType.Information, LOGTAG + "Client signed in; initializing the add-in.");
                bootstrapper.Initialize(true);
            });
        }

        /// <summary>
        /// Disables the add-in, then waits for the client to sign back in and starts the add-in
        /// on a new bootstrapper.
        /// </summary>
        public void HandleClientSignedOutEvent()
        {
            Logger.Write(TraceEventType.Information, LOGTAG + "Client signed out; disabling the add-in.");
            LyncBootstrapper bootstrapper = (LyncBootstrapper)myBootstrapper;
            bootstrapper.Disable();
            WaitThenRun(() => NativeAPI.GetNativeClient.IsClientSignBack, () => Restart(bootstrapper));
        }

        private static bool ClientIsSignedIn()
        {
            return NativeAPI.GetNativeClient.ClientIsRunning && NativeAPI.GetNativeClient.ClientIsSignedIn;
        }

        /// <summary>
        /// Polls until ready holds, then runs the action on the calling thread where it has a
        /// synchronization context (the UI thread), else on the timer's.
        /// </summary>
        private static void WaitThenRun(Func<bool> ready, Action action)
        {
            SynchronizationContext context = SynchronizationContext.Current;
            WindowsTimersUtil.Instance.Start(SignBackPollPeriod, () =>
            {
                if (!ready())
                {
                    return false;
                }
                if (context != null)
                {
                    context.Post(state => action(), null);
                }
                else
                {
                    action();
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
                InitializeWhenSignedIn(bootstrapper);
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
