using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace LyncAddin
{
    /// <summary>
    /// The add-in window (Application.Current.MainWindow): a transparent window laid over the
    /// client's window with the telephony bar on top. The bar's elements are public fields (named
    /// in the XAML) for the decorator; the Build methods lay out the bar's buttons with the
    /// bootstrapper's CommunicatorBarDecorator templates, rects and offsets.
    /// </summary>
    public partial class LyncUserOptionsPane : Window
    {
        [StructLayout(LayoutKind.Sequential)]
        private struct RECT
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;
        }

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool GetWindowRect(IntPtr hwnd, out RECT rect);

        private readonly Framework.IBootstrapper myBootStrapper;
        private Button myCallForwardButton;

        public LyncUserOptionsPane(Framework.IBootstrapper bootstrapper)
        {
            myBootStrapper = bootstrapper;
            InitializeComponent();
        }

        /// <summary>
        /// Height of the bar above the contact button canvas.
        /// </summary>
        public double DraggingAreaHeight
        {
            get { return OptionGrid.ActualHeight; }
        }

        private ComBarDecorator Decorator
        {
            get { return ((LyncBootstrapper)myBootStrapper).CommunicatorBarDecorator; }
        }

        /// <summary>
        /// Puts the bar just above the client's window and the rest of the window over it; when
        /// the client's window is not found, the window goes to the top right of the work area.
        /// </summary>
        public void InitializeWindowPos()
        {
            RECT rect;
            IntPtr clientHwnd = new IntPtr(((LyncBootstrapper)myBootStrapper).CommunicatorManager.ClientWindowHWND);
            PresentationSource source = PresentationSource.FromVisual(this);
            if (clientHwnd != IntPtr.Zero && source != null && TryGetWindowRect(clientHwnd, out rect))
            {
                Matrix fromDevice = source.CompositionTarget.TransformFromDevice;
                Point topLeft = fromDevice.Transform(new Point(rect.Left, rect.Top));
                Point bottomRight = fromDevice.Transform(new Point(rect.Right, rect.Bottom));
                Left = topLeft.X;
                Top = topLeft.Y - DraggingAreaHeight;
                Width = bottomRight.X - topLeft.X;
                Height = bottomRight.Y - topLeft.Y + DraggingAreaHeight;
            }
            else
            {
                Left = SystemParameters.WorkArea.Right - Width;
                Top = SystemParameters.WorkArea.Top;
            }
        }

        /// <summary>Places the switch mode button, showing the mode, at the left of the bar.</summary>
        public void BuildSwitchMode(string mode)
        {
            Button button = CreateButton(Decorator.SwtichModeButtonTemplate, Decorator.SwitchModeButtonRect, Decorator.SwitchModeButtonOffset);
            button.Content = mode;
            button.ToolTip = mode;
            Canvas.SetLeft(button, 0);
            Canvas.SetTop(button, 0);
            OptionSettingsPane.Children.Add(button);
        }

        /// <summary>Places the call forward button right of the switch mode button.</summary>
        public void BuildCallForwardButton(string mode)
        {
            myCallForwardButton = CreateButton(Decorator.CallForwardButtonTemplate, Decorator.CallForwardButtonRect, Decorator.CallForwardOffset);
            myCallForwardButton.Content = "\u2192";
            myCallForwardButton.IsEnabled = !string.IsNullOrEmpty(mode);
            Canvas.SetLeft(myCallForwardButton, Decorator.SwitchModeButtonRect.Width);
            Canvas.SetTop(myCallForwardButton, 0);
            OptionSettingsPane.Children.Add(myCallForwardButton);
        }

        /// <summary>Gives the call forward button its (empty) menu, opened by a click.</summary>
        public void BuildCallForwardMenu()
        {
            if (myCallForwardButton == null)
            {
                return;
            }
            ContextMenu menu = new ContextMenu();
            menu.PlacementTarget = myCallForwardButton;
            menu.Placement = PlacementMode.Bottom;
            myCallForwardButton.ContextMenu = menu;
            myCallForwardButton.Click += (sender, e) => menu.IsOpen = true;
        }

        /// <summary>Places the settings button at the bottom right of the bar.</summary>
        public void BuildSettingButton()
        {
            Button button = CreateButton(Decorator.SettingsButtonTemplate, Decorator.SettingsButtonRect, Decorator.SettingsButtonOffset);
            button.Content = "...";
            Canvas.SetRight(button, 0);
            Canvas.SetBottom(button, 0);
            OptionSettingsPane.Children.Add(button);
        }

        /// <summary>Places the button shown while call forwarding is being set, anchored at the right.</summary>
        public void BuildSetCallForwardInProgressButton()
        {
            Button button = CreateButton(Decorator.CancelButtonTemplate, Decorator.CallForwardButtonRect, Decorator.CancelOffset);
            button.Content = "\u2192";
            button.IsEnabled = false;
            Canvas.SetRight(button, 0);
            Canvas.SetBottom(button, 0);
            OptionSettingsPane.Children.Add(button);
        }

        /// <summary>Shows the status text with the message on the bar.</summary>
        public void BuildInProgressMessage(string info)
        {
            SwitchStatusText.Text = info;
            if (!OptionSettingsPane.Children.Contains(SwitchStatusText))
            {
                OptionSettingsPane.Children.Add(SwitchStatusText);
            }
            Decorator.SetupSwitchStatusTextForDisplay();
        }

        public void UpdateStatusMessage(string info)
        {
            SwitchStatusText.Text = info;
        }

        private static Button CreateButton(ControlTemplate template, Rect rect, Thickness offset)
        {
            Button button = new Button();
            button.Template = template;
            button.Width = rect.Width;
            button.Height = rect.Height;
            button.Margin = offset;
            button.FontFamily = GUIConstants.FontFamily;
            button.FontStyle = GUIConstants.FontStyle;
            return button;
        }

        private static bool TryGetWindowRect(IntPtr hwnd, out RECT rect)
        {
            try
            {
                return GetWindowRect(hwnd, out rect);
            }
            catch (Exception e) when (e is DllNotFoundException || e is EntryPointNotFoundException)
            {
            }
            rect = new RECT();
            return false;
        }
    }
}
