/*
 * Lays out the communication bar's option pane for the default Lync window look. It styles the
 * inherited pane, places a message-waiting button between two separators and centers a branding
 * logo. It also supplies the sizes, offsets and control templates that the base decorator asks
 * for. InitBar must run first, because it creates the window helper and the message-waiting binder
 * that StartBar and Dispose use. The UpdateOptionPane methods rebuild the pane from scratch each
 * time: they clear its children, re-add them in a fixed order and end by placing the logo again.
 * Window events either reapply the helper's chrome settings or re-center the logo.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Media;
using System.Diagnostics;
using System.Windows;
using System.Windows.Shapes;
using Framework;
using LyncAddin;
using CommonServiceLocator;
using Galdevia.UCA.Logger;

namespace Lync2010Addin
{
    public class ComBarDefaultDecorator : LyncAddin.ComBarDecorator
    {
        /// <summary>
        /// Created in MWIButtonInit and set back to null in MWIButtonDispose; DisableOptionsPane
        /// and EnableOptionsPane dereference it, so they only work between those two calls.
        /// </summary>
        private Button MessageWaitingButton { get; set; }
        private LyncAddin.MessageWaitingViewBinder MessageWaitingViewBinder { get; set; }

        public ComBarDefaultDecorator(IBootstrapper bootstrapper)
            : base(bootstrapper)
        {
        }

        /// <summary>
        /// Both separator images are created once and reused on every rebuild of the pane, so the
        /// pane has to be cleared before they are added again.
        /// </summary>
        Image separator = new Image();
        Image MWIseparator = new Image();

        #region IComBarDecorator Members

        public override void InitBar(Window win)
        {
            // Base controls must exist first, because everything below reads myWindow,
            // myOptionSettingsPane and galdeviaLogo.
            base.InitControls(win);

            // Creates the button and its binder here, but the binding itself is only made later in
            // StartBar.
            MWIButtonInit();

            separator.Source = myBootStrapper.ImageStore.ASeparator;
            separator.MaxWidth = 30;
            separator.MaxHeight = 30;

            MWIseparator.Source = myBootStrapper.ImageStore.ASeparator;
            MWIseparator.MaxWidth = 30;
            MWIseparator.MaxHeight = 30;

            // The helper is tied to the Lync client's native window handle; the cast assumes the
            // bootstrapper is a LyncBootstrapper and throws InvalidCastException otherwise.
            myWindowHelper = new ChromeHelper(new IntPtr(((LyncAddin.LyncBootstrapper)myBootStrapper).CommunicatorManager.ClientWindowHWND), myWindow, myBootStrapper.ConfigurationDataManager);

            // The pane background is a VisualBrush over the "Sbackground" Grid resource, stretched
            // to fill, so the grid's drawing scales to the pane's 50-pixel height.
            VisualBrush aBrush = new VisualBrush();
            aBrush.Stretch = Stretch.Fill;
            aBrush.Visual = (Grid)myWindow.FindResource("Sbackground");

            myOptionSettingsPane.Background = aBrush;
            myOptionSettingsPane.Margin = new Thickness(0);
            // The pane, its grid row and both borders all get the same 50-pixel height so the
            // layers stay aligned.
            myOptionSettingsPane.Height = 50;
            myOptionGrid.Height = new GridLength(50);
            myOptionPaneBorder.Height = 50;
            myOptionPaneOutterBorder.Height = 50;
            mySwitchStatusText.FontFamily = GUIConstants.FontFamily;
            mySwitchStatusText.FontSize = 10;
            mySwitchStatusText.FontStyle = GUIConstants.FontStyle;
            // GetBrandingLocation uses this MaxWidth as the logo's width when it centers the logo.
            galdeviaLogo.MaxWidth = 42;
        }

        /// <summary>
        /// Must follow InitBar, because it uses the window helper and the binder created there.
        /// </summary>
        public override void StartBar()
        {
            myWindowHelper.InitializeWinComponents(myOptionPaneOutterBorder, myOptionPaneBorder, (Rectangle)myWindow.FindName("OptionPaneRectangle"), myOptionSettingsPane, myOptionGrid);
            myWindowHelper.SetPaneNoBorder();
            myUserOptionPane.InitializeWindowPos();
            // Does nothing if the pane has not loaded yet; SizeChanged and the pane rebuilds place
            // the logo later.
            AddBrandingLogo();
            MWIButtonStart();
        }

        public override void Dispose()
        {
            // Removes the binding before the base class disposes; if InitBar never ran, the binder
            // is null and this call throws.
            MWIButtonDispose();
            base.Dispose();
        }

        private void MWIButtonInit()
        {
            MessageWaitingButton = new Button();
            MessageWaitingButton.Template = (ControlTemplate)myWindow.FindResource("LyncImageButton");
            MessageWaitingButton.Width = 53;
            MessageWaitingButton.Height = 40;

            ToolTip MWItip = new ToolTip();
            GUICommonFunc.SetFontInformationOnToolTip(MWItip);
            MessageWaitingButton.ToolTip = MWItip;
            // Keeps the tooltip visible while DisableOptionsPane has the button disabled.
            ToolTipService.SetShowOnDisabled(MessageWaitingButton, true);

            MessageWaitingViewBinder = new MessageWaitingViewBinder(myBootStrapper, MessageWaitingButton);
        }

        private void MWIButtonStart()
        {
            MessageWaitingViewBinder.CreateBinding();
        }

        private void MWIButtonDispose()
        {
            MessageWaitingViewBinder.RemoveBinding();
            MessageWaitingButton = null;
            MessageWaitingViewBinder = null;
        }

        /// <summary>
        /// Places the branding logo horizontally centered on the pane, 20 pixels up from its
        /// bottom, but only when branding is enabled and the pane has loaded.
        /// </summary>
        private void AddBrandingLogo()
        {
            // In the early stages of Lync addin initialization, it is possible
            // for SizeChanged to be called before we're completely initialized.
            // (Only do this after the window has finished loading to avoid this.)
            if (!myOptionSettingsPane.IsLoaded)
            {
                return;
            }

            // Check the configuration to see if the branding logo is enabled
            if (myBootStrapper.ConfigurationDataManager.IsBrandingEnabled())
            {
                double logoX = GetBrandingLocation();
                // Removing first lets the Add below succeed when the logo is already in the pane,
                // since an element that is already a child can't be added again.
                myOptionSettingsPane.Children.Remove(galdeviaLogo);

                // SetRight measures from the pane's right edge, which matches the right-side
                // distance that GetBrandingLocation returns.
                Canvas.SetRight(galdeviaLogo, logoX);
                Canvas.SetBottom(galdeviaLogo, 20);
                myOptionSettingsPane.Children.Add(galdeviaLogo);
            }
        }

        /// <summary>
        /// This method will return the branding location, returning the position
        /// that will be normally be "free" 
        /// </summary>
        /// <returns>Space on bar to place widget, measured in pixels from right side of Window</returns>
        private double GetBrandingLocation()
        {
            // Default branding "location" if we cannot compute it
            double logoX = 130;
            // Check the configuration and only do this if the branding logo is enabled
            if (myBootStrapper.ConfigurationDataManager.IsBrandingEnabled())
            {
                // The logo's MaxWidth stands in for its rendered width.
                double strX = galdeviaLogo.MaxWidth;

                // If we're fully initialized, we can compute this based on
                // the middle of the window, rather than defaulting it
                if (myWindow.Width > 0)
                {
                    // Example: a 300-pixel window and a 42-pixel logo give (300 - 42) / 2 = 129
                    // pixels from the right, which centers the logo.
                    logoX = (myWindow.Width - strX) / 2;
                }
            }

            // An unset WPF Width is NaN, and NaN > 0 is false, so 130 is returned until the window
            // has a real width, and also whenever branding is off.
            return logoX;
        }


        public override void WindowsCompositionChanged()
        {
        }

        public override void WindowsSettingChanged()
        {
            // Reapplies the borderless pane style after a system setting change.
            myWindowHelper.SetPaneNoBorder();
        }

        public override void WindowsColorizationChanged()
        {
            myWindowHelper.InitializePaneColor();
        }

        public override void SizeChanged()
        {
            // Re-centers the logo for the new window width.
            AddBrandingLogo();
        }

        /// <summary>
        /// This function setup the width for the switch status text for it to display
        /// 
        /// Setting up an explicity Width for the TextBlock is a requirement to have the TextBlock auto scroll programmatically.
        /// However setting up an explicity width would result the TextBlock overlapping with the Branding Logo.
        /// We are computing the width of the TextBlock based on branding location so that it autoscroll without any overlaps.
        /// </summary>
        public override void SetupSwitchStatusTextForDisplay()
        {
            // Example: in a 300-pixel window the text gets MaxWidth 129, the logo's distance from
            // the right edge; with branding off it gets the default 130.
            mySwitchStatusText.MaxWidth = GetBrandingLocation();
        }

        private void BuildSeparator()
        {
            try
            {
                // Fixed position, 38 pixels from the pane's left and 6 from its top.
                Canvas.SetLeft(separator, 38);
                Canvas.SetTop(separator, 6);
                myOptionSettingsPane.Children.Add(separator);
            }
            catch (OutOfMemoryException)
            {
                // Out-of-memory is rethrown; any other failure is logged at Verbose level and the
                // separator is left out.
                throw;
            }
            catch (Exception ex)
            {
                var logger = ServiceLocator.Current.GetInstance<ILogger>();
                logger.Write(TraceEventType.Verbose, "Problem adding separator: " + ex.Message);
            }
        }

        private void BuildMWISeparator()
        {
            try
            {
                // Only out-of-memory is caught here, so other exceptions reach the calling
                // UpdateOptionPane method, which logs them.
                Canvas.SetLeft(MWIseparator, 68);
                Canvas.SetTop(MWIseparator, 6);
                myOptionSettingsPane.Children.Add(MWIseparator);
            }
            catch (OutOfMemoryException)
            {
                throw;
            }
        }

        public override void UpdateOptionPane(string mode)
        {
            try
            {
                // Clearing first is needed because the separators, button and logo are the same
                // instances each time, and re-adding an element that is still a child of this pane
                // throws.
                myOptionSettingsPane.Children.Clear();
                // Children are added in this order, so where they overlap, later ones draw on top
                // of earlier ones.
                myUserOptionPane.BuildSwitchMode(mode);
                BuildSeparator();
                myUserOptionPane.BuildCallForwardButton(mode);
                // The message-waiting button and its separator are added only when the feature
                // policy supports them.
                if (myBootStrapper.FeaturePolicy.IsMWISupported)
                {
                    AddMWIButtonToOptionPane();
                }
                myUserOptionPane.BuildCallForwardMenu();
                myUserOptionPane.BuildSettingButton();
                AddBrandingLogo();
            }
            catch (OutOfMemoryException)
            {
                // If a step throws, the pane stays cleared and partly rebuilt; the error is logged
                // at Verbose level and not passed on.
                throw;
            }
            catch (Exception e)
            {
                var logger = ServiceLocator.Current.GetInstance<ILogger>();
                logger.Write(TraceEventType.Verbose, "Update option pane failed. " + e.Message);
            }
        }

        public override void DisableOptionsPane()
        {
            // Only the message-waiting button is dimmed to 25% opacity and disabled here.
            MessageWaitingButton.Opacity = 0.25;
            MessageWaitingButton.IsEnabled = false;
        }

        public override void EnableOptionsPane()
        {
            MessageWaitingButton.Opacity = 1;
            MessageWaitingButton.IsEnabled = true;
            AddSelectedSwitchMode = false;
        }

        /// <summary>
        /// Same rebuild as UpdateOptionPane, except the in-progress forward button replaces the
        /// call forward button and menu.
        /// </summary>
        public override void UpdateOptionPaneForSetCallFwd(string mode)
        {
            try
            {
                myOptionSettingsPane.Children.Clear();
                myUserOptionPane.BuildSwitchMode(mode);
                BuildSeparator();
                if (myBootStrapper.FeaturePolicy.IsMWISupported)
                {
                    AddMWIButtonToOptionPane();
                }
                myUserOptionPane.BuildSetCallForwardInProgressButton();
                myUserOptionPane.BuildSettingButton();
                AddBrandingLogo();
            }
            catch (OutOfMemoryException)
            {
                throw;
            }
            catch (Exception e)
            {
                var logger = ServiceLocator.Current.GetInstance<ILogger>();
                logger.Write(TraceEventType.Verbose, "Update option pane for cancel call forwarding failed. " + e.Message);
            }
        }

        public override void UpdateOptionPaneToInProgress(string info, bool bNeedRebuild)
        {
            try
            {
                // A rebuild clears the pane and shows only the progress message and the logo;
                // otherwise only the existing status text is changed.
                if (bNeedRebuild)
                {
                    myOptionSettingsPane.Children.Clear();
                    myUserOptionPane.BuildInProgressMessage(info);
                    AddBrandingLogo();
                }
                else
                {
                    myUserOptionPane.UpdateStatusMessage(info);
                }
            }
            catch (OutOfMemoryException)
            {
                throw;
            }
            catch (Exception e)
            {
                var logger = ServiceLocator.Current.GetInstance<ILogger>();
                logger.Write(TraceEventType.Verbose, "Update option pane to In Progress... failed. " + e.Message);
            }
        }

        /// <summary>
        /// The button sits 56 pixels from the left and 3 from the top, and its separator is added
        /// right after it.
        /// </summary>
        private void AddMWIButtonToOptionPane()
        {
            Canvas.SetLeft(MessageWaitingButton, 56);
            Canvas.SetTop(MessageWaitingButton, 3);
            myOptionSettingsPane.Children.Add(MessageWaitingButton);
            BuildMWISeparator();
        }

        /// <summary>
        /// The layout values below are fixed for this decorator and override those of the base
        /// ComBarDecorator.
        /// </summary>
        public override Thickness SwitchModeButtonOffset
        {
            get
            {
                return new Thickness(-5, 0, 0, 3);
            }
        }

        public override Rect SwitchModeButtonRect
        {
            get
            {
                return new Rect(0, 0, 55, 48);
            }
        }

        public override Rect CallForwardButtonRect
        {
            get
            {
                return new Rect(0, 0, 50, 48);
            }
        }

        public override Thickness CallForwardOffset
        {
            get
            {
                return new Thickness(32, 0, 0, 3);
            }
        }

        public override Thickness CancelOffset
        {
            get
            {
                return new Thickness(0, 0, 76, 1);
            }
        }

        public override Thickness SettingsButtonOffset
        {
            get
            {
                return new Thickness(0, 0, -9, -4);
            }
        }

        public override Rect SettingsButtonRect
        {
            get
            {
                return new Rect(0, 0, 47, 30);
            }
        }

        public override int ResizeOffset
        {
            get
            {
                return 1;
            }
        }

        /// <summary>
        /// Each template is looked up by key on every read; FindResource throws if the key is
        /// missing from the window's resources.
        /// </summary>
        public override ControlTemplate SwtichModeButtonTemplate
        {
            get
            {
                return (ControlTemplate)myWindow.FindResource("AltSwithModesButtonType");
            }
        }

        public override ControlTemplate CancelButtonTemplate
        {
            get
            {
                return (ControlTemplate)myWindow.FindResource("ForwardButtonType");
            }
        }

        public override ControlTemplate CallForwardButtonTemplate
        {
            get
            {
                return (ControlTemplate)myWindow.FindResource("AltForwardButtonType");
            }
        }

        public override ControlTemplate SettingsButtonTemplate
        {
            get
            {
                return (ControlTemplate)myWindow.FindResource("SettingsButtonDefaultTemplate");
            }
        }
        #endregion
    }
}
