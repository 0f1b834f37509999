using LyncAddin.LyncNativeInterfaces;

namespace Lync2010Addin
{
    /// <summary>
    /// These are the numeric availability values used for this client version. They are returned
    /// through the interface rather than hard-coded by callers.
    /// </summary>
    public class LNContactAvailabilty :ILContactAvailability
    {
        #region ILContactAvailability Members

        public int None
        {
            get { return 0; }
        }

        public int Invalid
        {
            get { return -1; }
        }

        /// <summary>
        /// The values are spaced apart and rise from Free up to Offline. Keep that order if any
        /// caller compares them as ranges.
        /// </summary>
        public int Free
        {
            get { return 3500; }
        }

        public int FreeIdle
        {
            get { return 5000; }
        }

        public int Busy
        {
            get { return 6500; }
        }

        public int BusyIdle
        {
            get { return 7500; }
        }

        public int DoNotDisturb
        {
            get { return 9500; }
        }

        public int TemporarilyAway
        {
            get { return 12500; }
        }

        public int Away
        {
            get { return 15500; }
        }

        public int Offline
        {
            get { return 18500; }
        }

        #endregion
    }
}
