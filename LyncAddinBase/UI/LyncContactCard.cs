using System.Windows;
using System.Windows.Controls;

namespace LyncAddin
{
    /// <summary>
    /// A small card showing a contact's name at a point of the add-in window. At most one card is
    /// open.
    /// </summary>
    public class LyncContactCard : Window
    {
        /// <summary>A point in device pixels.</summary>
        public struct Win32Point
        {
            public int X;
            public int Y;
        }

        private static LyncContactCard openCard;

        private LyncContactCard(string name)
        {
            WindowStyle = WindowStyle.ToolWindow;
            ResizeMode = ResizeMode.NoResize;
            ShowInTaskbar = false;
            Topmost = true;
            SizeToContent = SizeToContent.WidthAndHeight;
            WindowStartupLocation = WindowStartupLocation.Manual;

            TextBlock text = new TextBlock();
            text.Text = name;
            text.Margin = new Thickness(8);
            text.FontFamily = GUIConstants.FontFamily;
            text.FontStyle = GUIConstants.FontStyle;
            Content = text;
        }

        /// <summary>
        /// Closes any open card and opens one for the contact at the point, in device pixels relative
        /// to the add-in window (Application.Current.MainWindow); shows nothing for a null contact.
        /// </summary>
        public static void ShowCard(Win32Point point, Framework.IContact contact)
        {
            CloseCard();
            if (contact == null)
            {
                return;
            }
            LyncContactCard card = new LyncContactCard(contact.Name);
            Window window = Application.Current.MainWindow;
            Point at = PresentationSource.FromVisual(window).CompositionTarget.TransformFromDevice.Transform(new Point(point.X, point.Y));
            card.Left = window.Left + at.X;
            card.Top = window.Top + at.Y;
            card.Closed += (sender, e) =>
            {
                if (openCard == sender)
                {
                    openCard = null;
                }
            };
            openCard = card;
            card.Show();
        }

        public static void CloseCard()
        {
            LyncContactCard card = openCard;
            openCard = null;
            if (card != null)
            {
                card.Close();
            }
        }
    }
}
