/*
 * Builds and maintains the compact option pane of a window tied to the client's main window.
 * InitBar runs first: it calls base.InitControls, creates the message-waiting button and its
 * binder, and builds a ChromeHelper from the client window handle. StartBar then hands the pane's
 * borders, rectangle and grid to that helper and binds the button. Each Update* method clears the
 * pane's children and rebuilds them in a fixed order through the user option pane, adding the
 * branding logo last. Window, colour and location notifications are forwarded to the chrome
 * helper, and Dispose removes the button's binding before the base class is disposed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Interop;
using LyncAddin;
using Framework;
using Galdevia.UCA.Logger;
using CommonServiceLocator;

namespace Lync2010Addin
{
    /// <summary>
    /// Overrides the base decorator's layout values and pane-building steps for the compact bar,
    /// and adds a message-waiting button the base class does not create.
    /// </summary>
    public class ComBarLiteDecorator : ComBarDecorator
    {

        /// <summary>
        /// Created in MWIButtonInit and set to null in Dispose. DisableOptionsPane,
        /// EnableOptionsPane and AddMWIButtonToOptionPane dereference it, so they need InitBar to
        /// have run and Dispose not yet.
        /// </summary>
        private Button MessageWaitingButton
        {
            get;
            set;
        }
        /// <summary>
        /// Attaches the button to message-waiting state. CreateBinding is called from StartBar and
        /// RemoveBinding from Dispose, so the binding exists only between those two calls.
        /// </summary>
        private MessageWaitingViewBinder MessageWaitingViewBinder
        {
            get;
            set;
        }


        public ComBarLiteDecorator(IBootstrapper bootstrapper)
            : base(bootstrapper)
        {
        }


        /// <summary>
        /// base.InitControls must run first because it sets up the pane, grid, borders and status
        /// text that are sized below. The cast requires the bootstrapper to be a LyncBootstrapper,
        /// or an InvalidCastException is thrown. The pane is 50 high with an 8 margin, while the
        /// grid row and both borders are 42.
        /// </summary>
        public override void InitBar(Window win)
        {
            base.InitControls(win);
            MWIButtonInit();

            myWindowHelper
                = new ChromeHelper(new System.IntPtr(((LyncAddin.LyncBootstrapper)myBootStrapper).CommunicatorManager.ClientWindowHWND), myWindow, myBootStrapper.ConfigurationDataManager);
            myOptionSettingsPane.Height = 50;
            myOptionSettingsPane.Background = (LinearGradientBrush)myWindow.FindResource("ControlPaneBackGroundBrush");
            myOptionSettingsPane.Margin = new Thickness(8);

            myOptionGrid.Height = new GridLength(42);
            myOptionPaneBorder.Height = 42;
            myOptionPaneOutterBorder.Height = 42;

            mySwitchStatusText.FontFamily = GUIConstants.FontFamily;
            mySwitchStatusText.FontSize = 11;
            mySwitchStatusText.FontStyle = GUIConstants.FontStyle;
            mySwitchStatusText.TextWrapping = TextWrapping.Wrap;
        }

        /// <summary>
        /// Depends on InitBar, which created myWindowHelper and the binder. The helper receives the
        /// pane elements before glass, border style and blur are applied. The blur window is
        /// updated last, after the option pane position has been set.
        /// </summary>
        public override void StartBar()
        {
            myWindowHelper.InitializeWinComponents(myOptionPaneOutterBorder, myOptionPaneBorder, (System.Windows.Shapes.Rectangle)myWindow.FindName("OptionPaneRectangle"), myOptionSettingsPane, myOptionGrid);
            myWindowHelper.UpdateIsGlassEnabled();
            myWindowHelper.SetPaneAreaBorderStyle();
            AddBrandingLogo();
            MWIButtonStart();
            myUserOptionPane.InitializeWindowPos();
            myWindowHelper.UpdateBlurWindow();
        }


        /// <summary>
        /// The message-waiting binding is removed before the base class disposes its own parts.
        /// </summary>
        public override void Dispose()
        {
            MWIButtonDispose();
            base.Dispose();
        }
        /// <summary>
        /// Builds a 78 by 50 button from the LyncImageButton template. Its tooltip is set to show
        /// even while the button is disabled, so it still appears after DisableOptionsPane greys
        /// the button out.
        /// </summary>
        private void MWIButtonInit()
        {
            MessageWaitingButton = new Button();
            MessageWaitingButton.Template = (ControlTemplate)myWindow.FindResource("LyncImageButton");
            MessageWaitingButton.Width = 78;
            MessageWaitingButton.Height = 50;
            ToolTip mwiTooltip = new ToolTip();
            GUICommonFunc.SetFontInformationOnToolTip(mwiTooltip);
            MessageWaitingButton.ToolTip = mwiTooltip;
            ToolTipService.SetShowOnDisabled(MessageWaitingButton, true);
            MessageWaitingViewBinder = new LyncAddin.MessageWaitingViewBinder(myBootStrapper, MessageWaitingButton);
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
        /// Does nothing while the pane is not loaded, so a StartBar call made before loading adds
        /// no logo; the later Update* rebuilds add it instead. When branding is enabled, the logo
        /// sits 28 from the right and 14 from the bottom.
        /// </summary>
        private void AddBrandingLogo()
        {
            if (!myOptionSettingsPane.IsLoaded)
                return;

            if (myBootStrapper.ConfigurationDataManager.IsBrandingEnabled())
            {
                Canvas.SetRight(galdeviaLogo, 28);
                Canvas.SetBottom(galdeviaLogo, 14);
                myOptionSettingsPane.Children.Add(galdeviaLogo);
            }
        }

        #region Updating Pane
        /// <summary>
        /// The handlers in this region are thin forwarders to the chrome helper; only
        /// LocationChanged also runs the base handling.
        /// </summary>
        override public void WindowsCompositionChanged()
        {
            myWindowHelper.UpdateIsGlassEnabled();
        }

        override public void WindowsSettingChanged()
        {
            myWindowHelper.SetPaneAreaBorderStyle();
        }

        override public void WindowsColorizationChanged()
        {
            myWindowHelper.InitializePaneColor();
        }

        /// <summary>
        /// The base location handling runs before the blur window is recomputed for the new
        /// position.
        /// </summary>
        override public void LocationChanged()
        {
            base.LocationChanged();
            myWindowHelper.UpdateBlurWindow();
        }

        /// <summary>
        /// A size change only recomputes the blur window; no base handling is called here.
        /// </summary>
        override public void SizeChanged()
        {
            myWindowHelper.UpdateBlurWindow();
        }

        override public void UpdateBorderColor()
        {
            myWindowHelper.UpdateBorderColor();
        }

        override public void UpdateActiveBorderColor()
        {
            myWindowHelper.UpdateActiveBorderColor();
        }
        /// <summary>
        /// Rebuild order is switch mode, call-forward button, message-waiting button (only when the
        /// feature policy supports it), call-forward menu, settings button, then logo.
        /// OutOfMemoryException is rethrown. Any other exception is logged at Verbose level and
        /// swallowed, which can leave the pane holding only the elements added before the failure.
        /// </summary>
        override public void UpdateOptionPane(String mode)
        {
            try
            {
                //DO not allow this line switchMode + resizeUpdate to swap.
                //If they are swapped, all floating window will be messed.
                myOptionSettingsPane.Children.Clear();
                myUserOptionPane.BuildSwitchMode(mode);
                myUserOptionPane.BuildCallForwardButton(mode);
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
                throw;
            }
            catch (Exception exception)
            {
                ServiceLocator.Current.GetInstance<ILogger>().Write(System.Diagnostics.TraceEventType.Verbose, "Update option pane failed. " + exception.Message);
            }
        }

        /// <summary>
        /// Same as UpdateOptionPane, except that the call-forward button and menu are replaced by
        /// the in-progress button that is shown while forwarding is being set.
        /// </summary>
        override public void UpdateOptionPaneForSetCallFwd(String mode)
        {
            try
            {
                //DO not allow this line switchMode + resizeUpdate to swap.
                //If they are swapped, all floating window will be messed.
                myOptionSettingsPane.Children.Clear();
                myUserOptionPane.BuildSwitchMode(mode);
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
            catch (Exception exception)
            {
                ServiceLocator.Current.GetInstance<ILogger>().Write(System.Diagnostics.TraceEventType.Verbose, "Update option pane for cancel call forwarding failed. " + exception.Message);
            }
        }

        /// <summary>
        /// Only the message-waiting button is changed here: it is disabled and dimmed to 0.25
        /// opacity.
        /// </summary>
        override public void DisableOptionsPane()
        {
           
            MessageWaitingButton.Opacity = 0.25;
            MessageWaitingButton.IsEnabled = false;
        }


        /// <summary>
        /// Restores the button to full opacity and enabled, and also resets AddSelectedSwitchMode
        /// to false.
        /// </summary>
        override public void EnableOptionsPane()
        {

            MessageWaitingButton.Opacity = 1;
            MessageWaitingButton.IsEnabled = true;
            AddSelectedSwitchMode = false;
        }

        /// <summary>
        /// When bNeedRebuild is true, the pane is cleared and shows only the in-progress message
        /// and the logo. When it is false, only the text of the existing status message is replaced
        /// and the other children stay.
        /// </summary>
        public override void UpdateOptionPaneToInProgress(String info, bool bNeedRebuild)
        {
            try
            {
                if (bNeedRebuild)
                {
                    //DO not allow this line switchMode + resizeUpdate to swap.
                    //If they are swapped, all floating window will be messed.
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
            catch (Exception exception)
            {
                ServiceLocator.Current.GetInstance<ILogger>().Write(System.Diagnostics.TraceEventType.Verbose, "Update option pane to In Progress... failed. " + exception.Message);
            }
        }

        /// <summary>
        /// Puts the button at left 92, top 1 through Canvas attached properties. Callers clear the
        /// pane first, so the button is added once per rebuild.
        /// </summary>
        private void AddMWIButtonToOptionPane()
        {
            Canvas.SetLeft(MessageWaitingButton, 92);
            Canvas.SetTop(MessageWaitingButton, 1);
            myOptionSettingsPane.Children.Add(MessageWaitingButton);
        }

        #endregion Updating Pane

        #region Properties
        /// <summary>
        /// Each layout getter returns a new fixed value. A Thickness is left, top, right, bottom; a
        /// negative left of -8 pulls the switch-mode button leftwards.
        /// </summary>
        public override Thickness SwitchModeButtonOffset
        {
            get 
            {
                return new Thickness(-8, 3, 0, 0);
            }
        }
        /// <summary>
        /// The switch-mode and call-forward buttons share a 76 by 48 area.
        /// </summary>
        public override Rect SwitchModeButtonRect
        {
            get 
            {
                return new Rect(0, 0, 76, 48);
            }
        }

        public override Rect CallForwardButtonRect
        {
            get
            {
                return new Rect(0, 0, 76, 48);
            }
        }

        public override Thickness CallForwardOffset
        {
            get 
            {
                return new Thickness(44, 2, 0, 0);
            }
        }

        /// <summary>
        /// The right margin of 76 matches the 76 width of the call-forward and switch-mode rects.
        /// </summary>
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
                return new Thickness(0, 0, 1, 5);
            }
        }

        /// <summary>
        /// The settings button is smaller than the other buttons, at 48 by 36.
        /// </summary>
        public override Rect SettingsButtonRect
        {
            get 
            {
                return new Rect(0, 0, 48, 36); 
            }
        }
        /// <summary>
        /// Called after the pane is resized, so the blur region follows the new size.
        /// </summary>
        public override void ResizeUpdate()
        {
            myWindowHelper.UpdateBlurWindow();
        }

        /// <summary>
        /// Templates are looked up in the window's resources on every get, and FindResource throws
        /// if a key is missing. The cancel and call-forward templates use the same resource key.
        /// </summary>
        public override ControlTemplate SwtichModeButtonTemplate
        {
            get { return (ControlTemplate)myWindow.FindResource("SwithModesButtonType"); }
        }
        public override ControlTemplate CancelButtonTemplate
        {
            get { return (ControlTemplate)myWindow.FindResource("ForwardButtonType"); }
        }
        public override ControlTemplate CallForwardButtonTemplate
        {
            get { return (ControlTemplate)myWindow.FindResource("ForwardButtonType"); }
        }

        public override ControlTemplate SettingsButtonTemplate
        {
            get { return (ControlTemplate)myWindow.FindResource("SettingsButtonLiteTemplate"); }
        }

        #endregion Properties
    }


}
