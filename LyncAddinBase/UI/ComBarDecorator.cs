using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace LyncAddin
{
    /// <summary>
    /// Base of the telephony bar decorators: finds the option pane's named elements in the add-in
    /// window and declares the layout values and hooks that each client's bar fills in.
    /// </summary>
    public abstract class ComBarDecorator
    {
        protected Framework.IBootstrapper myBootStrapper;
        protected Window myWindow;
        protected LyncUserOptionsPane myUserOptionPane;
        protected Canvas myOptionSettingsPane;
        protected RowDefinition myOptionGrid;
        protected Border myOptionPaneBorder;
        protected Border myOptionPaneOutterBorder;
        protected TextBlock mySwitchStatusText;
        protected Image galdeviaLogo;
        protected ChromeHelper myWindowHelper;

        protected ComBarDecorator(Framework.IBootstrapper bootstrapper)
        {
            myBootStrapper = bootstrapper;
        }

        /// <summary>
        /// Set while a switch mode selection is being added; EnableOptionsPane clears it.
        /// </summary>
        public bool AddSelectedSwitchMode { get; set; }

        /// <summary>
        /// Reads the option pane's elements from the add-in window (a LyncUserOptionsPane) and
        /// creates the branding logo.
        /// </summary>
        public void InitControls(Window win)
        {
            myWindow = win;
            myUserOptionPane = win as LyncUserOptionsPane;
            myOptionSettingsPane = myUserOptionPane.OptionSettingsPane;
            myOptionGrid = myUserOptionPane.OptionGrid;
            myOptionPaneBorder = myUserOptionPane.OptionPaneBorder;
            myOptionPaneOutterBorder = myUserOptionPane.OptionPaneOutterBorder;
            mySwitchStatusText = myUserOptionPane.SwitchStatusText;

            galdeviaLogo = new Image();
            galdeviaLogo.Source = myBootStrapper.ImageStore.Logo;
            galdeviaLogo.Stretch = Stretch.Uniform;
        }

        public abstract void InitBar(Window win);

        public abstract void StartBar();

        /// <summary>
        /// Empties the option pane; the elements stay known, so the bar can be started again.
        /// </summary>
        public virtual void Dispose()
        {
            if (myOptionSettingsPane != null)
            {
                myOptionSettingsPane.Children.Clear();
            }
        }

        public abstract void WindowsCompositionChanged();

        public abstract void WindowsSettingChanged();

        public abstract void WindowsColorizationChanged();

        public abstract void SizeChanged();

        public virtual void LocationChanged()
        {
        }

        public virtual void UpdateBorderColor()
        {
        }

        public virtual void UpdateActiveBorderColor()
        {
        }

        public abstract void UpdateOptionPane(string mode);

        public abstract void UpdateOptionPaneForSetCallFwd(string mode);

        public abstract void DisableOptionsPane();

        public abstract void EnableOptionsPane();

        public abstract void UpdateOptionPaneToInProgress(string info, bool bNeedRebuild);

        /// <summary>
        /// Called after the status text is placed on the pane; the default leaves it as it is.
        /// </summary>
        public virtual void SetupSwitchStatusTextForDisplay()
        {
        }

        public virtual void ResizeUpdate()
        {
        }

        public virtual int ResizeOffset
        {
            get { return 0; }
        }

        public abstract Thickness SwitchModeButtonOffset { get; }

        public abstract Thickness CallForwardOffset { get; }

        public abstract Thickness CancelOffset { get; }

        public abstract Thickness SettingsButtonOffset { get; }

        public abstract Rect SwitchModeButtonRect { get; }

        public abstract Rect CallForwardButtonRect { get; }

        public abstract Rect SettingsButtonRect { get; }

        public abstract ControlTemplate SwtichModeButtonTemplate { get; }

        public abstract ControlTemplate CancelButtonTemplate { get; }

        public abstract ControlTemplate CallForwardButtonTemplate { get; }

        public abstract ControlTemplate SettingsButtonTemplate { get; }
    }
}
