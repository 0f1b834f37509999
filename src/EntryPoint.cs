/*
 * Starts the add-in. Main passes the command-line arguments to a SingleInstanceManager, whose
 * overrides register LyncBootstrapper as the container's IBootstrapper and create bootstrapper
 * instances on request.
 */
using System;
using Microsoft.VisualBasic.ApplicationServices;
using Lync2010Addin;
using LyncAddin;
using Framework;

using Unity;
using Unity.Lifetime;
using CommonServiceLocator;
using Galdevia.UCA.Logger;

using Microsoft.Lync.Model;
using Microsoft.Lync.Model.Extensibility;

namespace Lync2010Addin
{
    public class EntryPoint : LyncAddin.EntryPoint
    {
        EntryPoint() { }

        // Run the application. Single Instance logic.
        [STAThread]
        public static void Main(String[] args)
        {
            // Main carries STAThread, which gives the WPF user interface the single-threaded
            // apartment it needs; the manager's Run drives everything else.
            SingleInstanceManager appManager = new SingleInstanceManager();
            appManager.Run(args);
        }        
    }

    public class SingleInstanceManager : LyncAddin.SingleInstanceManager
    {
        public override void RegisterBootstrapper(IUnityContainer container)
        {
            // ContainerControlledLifetimeManager makes every IBootstrapper resolve from this
            // container return one shared instance.
            container.RegisterType<IBootstrapper, LyncBootstrapper>(new ContainerControlledLifetimeManager());           
        }

        /// <summary>
        /// Creates a new instance directly, outside the container's shared registration.
        /// </summary>
        public override LyncAddin.LyncBootstrapper getBootstrapperInstance()
        {
            return new LyncBootstrapper();
        }
    }
}
