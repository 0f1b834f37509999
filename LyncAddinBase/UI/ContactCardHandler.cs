using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Threading;
using Framework;
using LyncAddin.LyncNativeInterfaces;
using Microsoft.Lync.Model;

namespace LyncAddin
{
    /// <summary>
    /// Follows the pointer over the client's contact list (seen through UI Automation) while the
    /// add-in window is shown, and puts the phone button over the contact entry under it. It
    /// keeps no WPF or UI Automation object in its fields, so it loads where WPF is absent.
    /// </summary>
    public class ContactCardHandler : Manager
    {
        private static readonly TimeSpan FollowPeriod = TimeSpan.FromMilliseconds(200);
        private object myTimer;

        public ContactCardHandler(IBootstrapper bootstrapper) : base(bootstrapper) { }

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool GetCursorPos(out LyncContactCard.Win32Point point);

        private LyncBootstrapper Bootstrapper
        {
            get { return (LyncBootstrapper)myBootstrapper; }
        }

        /// <summary>
        /// Starts following the pointer, on the UI thread.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Start()
        {
            Stop();
            DispatcherTimer timer = new DispatcherTimer { Interval = FollowPeriod };
            timer.Tick += Follow;
            timer.Start();
            myTimer = timer;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Stop()
        {
            DispatcherTimer timer = myTimer as DispatcherTimer;
            if (timer != null)
            {
                timer.Stop();
                timer.Tick -= Follow;
            }
            myTimer = null;
        }

        /// <summary>
        /// The contact of a contact list entry: the client contact whose display name the entry's
        /// name starts with, as the contact manager gives it; null when there is none.
        /// </summary>
        public IContact GetContactOfEntry(string entryName)
        {
            foreach (ILContact contact in NativeAPI.ContactUtils.GetContacts(LyncClient.GetClient().ContactManager))
            {
                string name = contact.GetContactInformation(NativeAPI.ContactInformationType.DisplayName) as string;
                if (!String.IsNullOrEmpty(name) && entryName.StartsWith(name, StringComparison.Ordinal))
                {
                    return myBootstrapper.ContactManager.GetContact(AddinURI.Create(contact.Uri));
                }
            }
            return null;
        }

        /// <summary>
        /// Shows the button over the contact entry under the pointer (both in device pixels on the
        /// screen); hides it when the pointer is over neither an entry nor the button.
        /// </summary>
        private void Follow(object sender, EventArgs e)
        {
            LyncContactCard.Win32Point cursor;
            if (!GetCursorPos(out cursor))
            {
                return;
            }
            IContactButtonHandler button = Bootstrapper.ContactButtonHandler;
            Point pointer = new Point(cursor.X, cursor.Y);
            int clientWindow = Bootstrapper.CommunicatorManager.ClientWindowHWND;
            try
            {
                if (clientWindow != 0 && ShowOverEntry(button, new IntPtr(clientWindow), pointer))
                {
                    return;
                }
            }
            catch (ElementNotAvailableException)
            {
                // The list changed while it was read: as if no entry were under the pointer.
            }
            if (!button.IsShowing || !button.CurrentPosition.Contains(pointer))
            {
                button.HideContactCallButton();
            }
        }

        private bool ShowOverEntry(IContactButtonHandler button, IntPtr clientWindow, Point pointer)
        {
            PropertyCondition listItems = new PropertyCondition(AutomationElement.ControlTypeProperty, ControlType.ListItem);
            foreach (AutomationElement item in AutomationElement.FromHandle(clientWindow).FindAll(TreeScope.Descendants, listItems))
            {
                Rect entry = item.Current.BoundingRectangle;
                IContact contact = entry.Contains(pointer) ? GetContactOfEntry(item.Current.Name) : null;
                if (contact != null)
                {
                    // Placed again only for another entry: placing closes an open contact card.
                    if (!button.IsShowing || button.CurrentPosition != entry)
                    {
                        AutomationElement list = TreeWalker.ControlViewWalker.GetParent(item);
                        button.ShowContactCallButton(entry, list == null ? new Rect() : list.Current.BoundingRectangle, contact);
                    }
                    return true;
                }
            }
            return false;
        }
    }
}
