using System.Runtime.CompilerServices;
using System.Windows;

namespace LyncAddin
{
    /// <summary>
    /// Shows and hides the add-in window and starts the telephony bar and the contact call button
    /// in it, with the contact card handler that places that button. It keeps no WPF object (the
    /// window is Application.Current.MainWindow) and its WPF calls are in separate methods, so it
    /// loads and is constructed where WPF is absent.
    /// </summary>
    public class LyncUserOptionsPaneManager
    {
        private readonly Framework.IBootstrapper myBootStrapper;
        private bool myShown;
        private bool myBarStarted;

        public LyncUserOptionsPaneManager(Framework.IBootstrapper bootstrapper)
        {
            myBootStrapper = bootstrapper;
        }

        /// <summary>
        /// Makes a LyncUserOptionsPane the main window (creating it if needed) and shows it; the
        /// bar and contact button start once it has loaded. False when there is no WPF application.
        /// </summary>
        public bool Show()
        {
            myShown = ShowPane();
            return myShown;
        }

        /// <summary>
        /// Stops the contact button and the bar and hides the window; does nothing when it was
        /// never shown.
        /// </summary>
        public void Hide()
        {
            if (myShown)
            {
                myShown = false;
                HidePane();
            }
        }

        private LyncBootstrapper Bootstrapper
        {
            get { return (LyncBootstrapper)myBootStrapper; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ShowPane()
        {
            if (Application.Current == null)
            {
                return false;
            }
            LyncUserOptionsPane pane = Application.Current.MainWindow as LyncUserOptionsPane;
            if (pane == null)
            {
                pane = new LyncUserOptionsPane(myBootStrapper);
                Application.Current.MainWindow = pane;
            }
            if (pane.IsLoaded)
            {
                StartPane(pane);
            }
            else
            {
                pane.Loaded += PaneLoaded;
            }
            pane.Show();
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void HidePane()
        {
            LyncUserOptionsPane pane = Application.Current == null ? null : Application.Current.MainWindow as LyncUserOptionsPane;
            if (pane == null)
            {
                return;
            }
            pane.Loaded -= PaneLoaded;
            pane.SizeChanged -= PaneSizeChanged;
            pane.LocationChanged -= PaneLocationChanged;
            if (myBarStarted)
            {
                // Only a started bar is torn down: the decorators' Dispose needs InitBar to have run.
                myBarStarted = false;
                Bootstrapper.ContactCardHandler.Stop();
                Bootstrapper.ContactButtonHandler.CleanUp();
                Bootstrapper.CommunicatorBarDecorator.Dispose();
            }
            pane.Hide();
        }

        private void PaneLoaded(object sender, RoutedEventArgs e)
        {
            LyncUserOptionsPane pane = (LyncUserOptionsPane)sender;
            pane.Loaded -= PaneLoaded;
            StartPane(pane);
        }

        private void StartPane(LyncUserOptionsPane pane)
        {
            ComBarDecorator decorator = Bootstrapper.CommunicatorBarDecorator;
            myBarStarted = true;
            decorator.InitBar(pane);
            decorator.StartBar();
            decorator.UpdateOptionPane(myBootStrapper.ConfigurationDataManager.ActiveProviderType.Name);
            Bootstrapper.ContactButtonHandler.Init(pane, pane.ContactCallButton);
            Bootstrapper.ContactCardHandler.Start();

            // The bar follows the window only once it is started; Hide stops this again.
            pane.SizeChanged -= PaneSizeChanged;
            pane.SizeChanged += PaneSizeChanged;
            pane.LocationChanged -= PaneLocationChanged;
            pane.LocationChanged += PaneLocationChanged;
        }

        private void PaneSizeChanged(object sender, SizeChangedEventArgs e)
        {
            Bootstrapper.CommunicatorBarDecorator.SizeChanged();
            Bootstrapper.CommunicatorBarDecorator.ResizeUpdate();
        }

        private void PaneLocationChanged(object sender, System.EventArgs e)
        {
            Bootstrapper.CommunicatorBarDecorator.LocationChanged();
        }
    }
}
