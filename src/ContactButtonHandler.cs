/*
 * Places a single phone button on the add-in window beside the contact entry being pointed at, and
 * opens the Lync contact card for that contact when the button is clicked. Init must run first to
 * pick the small or large template and hook the click, and every other method returns early once
 * CleanUp has cleared the button. ShowContactCallButton converts the contact's device-pixel
 * rectangle into window coordinates and stores the contact that the click handler later passes to
 * the contact manager.
 */
using System.Windows.Controls;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using Microsoft.Lync.Model.Conversation;
using Microsoft.Lync.Model;
using LyncAddin;

namespace Lync2010Addin
{
    public class ContactButtonHandler : Framework.IContactButtonHandler
    {
        Framework.IBootstrapper myBootStrapper;
        Framework.IContact selectedContact = null;
        Button myContactButton;
        /// <summary>
        /// Set only by the large-icon branch of ShowContactCallButton and reused by
        /// ResetContactCallButtonPos when it recomputes left from the current window width.
        /// </summary>
        double contactEntryRightMargin;
        Rect currentContactPos;
        Window myWindow;

        public ContactButtonHandler(Framework.IBootstrapper bootstrapper)
        {
            myBootStrapper = bootstrapper;
        }

        public void Init(System.Windows.Window addinWin, System.Windows.Controls.Button contactButton)
        {
            myWindow = addinWin;
            myContactButton = contactButton;
            if (myBootStrapper.ConfigurationDataManager.EnableSmallPhoneIcon)
            {
                myContactButton.Template = (System.Windows.Controls.ControlTemplate)myWindow.FindResource("SmallPhoneButton");
                myContactButton.Content = myBootStrapper.ImageStore.SmallPhoneButtonImage;
                myContactButton.Width = 20;
                myContactButton.Height = 20;
            }
            else
            {
                myContactButton.Template = (System.Windows.Controls.ControlTemplate)addinWin.FindResource("BigPhoneButton");
                myContactButton.Content = myBootStrapper.ImageStore.BigPhoneButtonImage;
                myContactButton.Width = 23;
                myContactButton.Height = 23;
            }
            myContactButton.Click += new RoutedEventHandler(ContactCallButtonClick);
        }

        public void CleanUp()
        {
            if (myContactButton != null)
            {
                myContactButton.Content = null;
                myContactButton.Click -= ContactCallButtonClick;
            }
            myContactButton = null;
            myWindow = null;
        }

        private void ContactCallButtonClick(object sender, RoutedEventArgs e)
        {
            if (myContactButton == null)
            {
                return;
            }

            LyncContactCard.Win32Point cdPoint;

            // Canvas positions are in DIPs, so multiplying by the device transform's M11 and M22
            // gives pixels; for example, a left of 258 at 200% scaling becomes 516. The dragging
            // area height is added to the top before scaling, undoing the subtraction made when
            // the button was placed.
            Matrix mx = PresentationSource.FromVisual(myWindow).CompositionTarget.TransformToDevice;
            cdPoint = default(LyncContactCard.Win32Point);
            cdPoint.X = (int)(Canvas.GetLeft(myContactButton) * mx.M11);
            cdPoint.Y = (int)((Canvas.GetTop(myContactButton) + (myWindow as LyncUserOptionsPane).DraggingAreaHeight) * mx.M22);
            (myBootStrapper.ContactManager as LyncAddin.LyncAddinContactManager).showContactCard(cdPoint, selectedContact);
        }

        public void HideContactCallButton()
        {
            if (myContactButton == null)
            {
                return;
            }
            // Leaves the button visible while it holds mouse capture, so a hide during a press
            // does not pull the button out from under the pointer.
            if (!myContactButton.IsMouseCaptured)
            {
                myContactButton.Visibility = Visibility.Hidden;
            }
        }

        public void ShowContactCallButton(Rect contactPos, Rect listPos, Framework.IContact contact)
        {
            if (myContactButton == null)
            {
                return;
            }
            currentContactPos = contactPos;

            // Any open contact card is closed before the new contact is stored, and because the
            // button is hidden first, a null contact leaves it hidden.
            HideContactCallButton();

            // hide contact card
            (myBootStrapper.ContactManager as LyncAddin.LyncAddinContactManager).CloseContactCard();

            selectedContact = contact;

            if (selectedContact != null)
            {
                Matrix mx = PresentationSource.FromVisual(myWindow).CompositionTarget.TransformToDevice;
                double left;
                double top;
                if (myBootStrapper.ConfigurationDataManager.EnableSmallPhoneIcon)
                {
                    left = contactPos.Left / mx.M11 - myWindow.Left - myContactButton.Width ;
                    top = contactPos.Top / mx.M22 - myWindow.Top - (myWindow as LyncUserOptionsPane).DraggingAreaHeight;
                }
                else
                {
                    // Example at 200% scaling: a 560-pixel-wide entry is 280 DIPs, so in a
                    // 300-wide window the margin is (300 - 280) / 2 = 10 and left is 300 - 10 - 32
                    // = 258. Top uses the entry's bottom minus the window top, the dragging area
                    // and 24.
                    contactEntryRightMargin = (myWindow.ActualWidth - contactPos.Width / mx.M11) / 2;
                    left = myWindow.ActualWidth - contactEntryRightMargin - 32;
                    top = contactPos.Bottom / mx.M22 - myWindow.Top - (myWindow as LyncUserOptionsPane).DraggingAreaHeight - 24;
                }
                // The button is shown only when its top lies within the list's top and bottom,
                // converted the same way, so entries outside the list get no button; a list
                // rectangle with Top 0 skips this check.
                if ((top >= listPos.Top / mx.M22 - myWindow.Top - (myWindow as LyncUserOptionsPane).DraggingAreaHeight && top <= listPos.Bottom / mx.M22 - myWindow.Top - (myWindow as LyncUserOptionsPane).DraggingAreaHeight - 24) || listPos.Top == 0)
                {
                    Canvas.SetLeft(myContactButton, left);
                    Canvas.SetTop(myContactButton, top);
                    myContactButton.Visibility = Visibility.Visible;
                }
            }
        }

        public void ResetContactCallButtonPos()
        {
            if (myContactButton == null)
            {
                return;
            }
            if (myContactButton.Visibility == Visibility.Visible)
            {
                double left = myWindow.ActualWidth - contactEntryRightMargin - 32;
                Canvas.SetLeft(myContactButton, left);
            }
        }

        public void ContactCardClosed()
        {

        }

        # region Public Properties

        public bool IsActive
        {
            get { return false; }
        }

        public bool IsShowing
        {
            get { return myContactButton != null && myContactButton.Visibility == Visibility.Visible; }
        }

        public Rect CurrentPosition
        {
            get { return IsShowing ? currentContactPos : new Rect(); }
        }
        #endregion
    }
}
