using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows;
using CommonServiceLocator;
using Framework;
using Galdevia.UCA.Logger;
using Microsoft.VisualBasic.ApplicationServices;
using Unity;

namespace LyncAddin
{
    /// <summary>
    /// Base of the program's entry point class.
    /// </summary>
    public class EntryPoint
    {
    }

    /// <summary>
    /// Keeps one add-in running: the first launch builds the container and runs the WPF
    /// application; a second launch is only logged.
    /// </summary>
    public abstract class SingleInstanceManager : WindowsFormsApplicationBase
    {
        private const string LOGTAG = "SingleInstanceManager: ";

        protected SingleInstanceManager()
        {
            IsSingleInstance = true;
        }

        public abstract void RegisterBootstrapper(IUnityContainer container);

        public abstract LyncBootstrapper getBootstrapperInstance();

        /// <summary>
        /// Makes the container with the file logger as ILogger and points the service locator at it.
        /// </summary>
        public static IUnityContainer CreateContainer()
        {
            IUnityContainer container = new UnityContainer();
            container.RegisterInstance<ILogger>(new FileLogger(Path.Combine(Utilities.GetUserConfigDirectoryPath(), "CommunicatorForLync.log")));
            ServiceLocator.SetLocatorProvider(() => new UnityServiceLocator(container));
            return container;
        }

        protected override bool OnStartup(Microsoft.VisualBasic.ApplicationServices.StartupEventArgs eventArgs)
        {
            IUnityContainer container = CreateContainer();
            ServiceLocator.Current.GetInstance<ILogger>().Write(TraceEventType.Information, LOGTAG + "Starting the add-in.");
            RegisterBootstrapper(container);
            RunApplication();
            return false;
        }

        protected override void OnStartupNextInstance(StartupNextInstanceEventArgs eventArgs)
        {
            ServiceLocator.Current.GetInstance<ILogger>().Write(TraceEventType.Information, LOGTAG + "The add-in was launched again; the running instance goes on.");
        }

        /// <summary>
        /// Runs the WPF application, whose start initializes the bootstrapper (again once the user
        /// signs in, if the client isn't running with the user signed in yet) and enables it.
        /// </summary>
        private static void RunApplication()
        {
            Application application = new Application();
            application.ShutdownMode = System.Windows.ShutdownMode.OnExplicitShutdown;
            application.Startup += delegate
            {
                LyncBootstrapper bootstrapper = (LyncBootstrapper)ServiceLocator.Current.GetInstance<IBootstrapper>();
                LyncClientManager.InitializeWhenSignedIn(bootstrapper);
                bootstrapper.EnableMe(false);
            };
            application.Run();
        }
    }

    /// <summary>
    /// The service locator over the Unity container.
    /// </summary>
    public class UnityServiceLocator : ServiceLocatorImplBase
    {
        private readonly IUnityContainer myContainer;

        public UnityServiceLocator(IUnityContainer container)
        {
            myContainer = container;
        }

        protected override object DoGetInstance(Type serviceType, string key)
        {
            return myContainer.Resolve(serviceType, key);
        }

        protected override IEnumerable<object> DoGetAllInstances(Type serviceType)
        {
            return myContainer.ResolveAll(serviceType);
        }
    }
}
