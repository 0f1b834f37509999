/*
 * Builds the presence dot for an incoming toast. The caller's URI is resolved to a contact through
 * NativeAPI, and the contact's availability is read as a number. The colour is then picked by
 * which ContactAvailability band that number falls in.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using LyncAddin;
using LyncAddin.LyncNativeInterfaces;
using Microsoft.Lync.Model;

namespace Lync2010Addin
{
    public class LNUtils : ILUtils
    {
        private LyncBootstrapper myBootstrapper;

        public LNUtils(LyncBootstrapper bootstrapper)
        {
            myBootstrapper = bootstrapper;
        }

        /// <summary>
        /// A small FrameworkElement: a dot in the colour of the contact's availability: green when free, red when
        /// busy, yellow when away, grey when offline or unknown.
        /// </summary>
        public dynamic GetIncomingToastImage(string uri)
        {
            ILContact contact = NativeAPI.GetNativeClient.GetContactByUri(uri);
            // An unresolved contact counts as 0 (None), which lies below Free and so falls through
            // to grey.
            int availability = contact == null ? 0 : NativeAPI.ContactUtils.GetContactActivity(contact);
            Brush brush = Brushes.Gray;
            // Each band runs from one named value up to, but not including, the next. 3500 to 6499
            // is green, so FreeIdle (5000) is green too. 6500 to 12499 is red, which covers
            // BusyIdle and DoNotDisturb. 12500 to 18499 is gold, which covers Away. Offline
            // (18500), anything above it, and anything below 3500 stay grey.
            if (availability >= (int)ContactAvailability.Free && availability < (int)ContactAvailability.Busy)
            {
                brush = Brushes.LimeGreen;
            }
            else if (availability >= (int)ContactAvailability.Busy && availability < (int)ContactAvailability.TemporarilyAway)
            {
                brush = Brushes.Red;
            }
            else if (availability >= (int)ContactAvailability.TemporarilyAway && availability < (int)ContactAvailability.Offline)
            {
                brush = Brushes.Gold;
            }
            return new Ellipse() { Width = 12, Height = 12, Fill = brush, VerticalAlignment = VerticalAlignment.Top };
        }
    }
}
