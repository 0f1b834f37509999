/*
 * Exposes the Lync SDK's ContactAvailability values as plain integers through
 * ILContactAvailability, so code using the interface can compare availability numbers without
 * referring to the SDK enum. Each property casts one enum member, so the numbers follow whatever
 * the referenced SDK defines.
 */
using LyncAddin.LyncNativeInterfaces;
using Microsoft.Lync.Model;

namespace Lync2010Addin
{
    /// <summary>
    /// Holds no state, so every instance returns the same values.
    /// </summary>
    public class LNContactAvailabilty :ILContactAvailability
    {
        #region ILContactAvailability Members

        public int None
        {
            get { return (int)ContactAvailability.None; }
        }

        public int Invalid
        {
            get { return (int)ContactAvailability.Invalid; }
        }

        public int Free
        {
            get { return (int)ContactAvailability.Free; }
        }

        public int FreeIdle
        {
            get { return (int)ContactAvailability.FreeIdle; }
        }

        public int Busy
        {
            get { return (int)ContactAvailability.Busy; }
        }

        public int BusyIdle
        {
            get { return (int)ContactAvailability.BusyIdle; }
        }

        public int DoNotDisturb
        {
            get { return (int)ContactAvailability.DoNotDisturb; }
        }

        public int TemporarilyAway
        {
            get { return (int)ContactAvailability.TemporarilyAway; }
        }

        public int Away
        {
            get { return (int)ContactAvailability.Away; }
        }

        public int Offline
        {
            get { return (int)ContactAvailability.Offline; }
        }

        #endregion
    }
}
