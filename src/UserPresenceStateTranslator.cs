/*
 * Converts a Lync contact's availability into the matching UserPresenceState. Translate reads the
 * Availability item from the contact. A switch then maps each of the ten listed
 * ContactAvailability members to the state with the same name. Any other value falls through and
 * yields InValid.
 */
using Galdevia.UCA.PresenceNotificationService.Contract.Enums;
using Microsoft.Lync.Model;

namespace Lync2010Addin
{
    /// <summary>
    /// This class is responsible for providing methods to convert the user's Lync 2010
    /// presence state to UCA Presence state
    /// </summary>
    public static class UserPresenceStateTranslator
    {
        /// <summary>Convert Lync 2010 presence to UCA presence</summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "<Pending>")]
        public static UserPresenceState Translate(Contact contact)
        {
            // GetContactInformation returns an object, so the value is unboxed to the enum; the
            // contact must not be null.
            var availability = (ContactAvailability)contact.GetContactInformation(ContactInformationType.Availability);

            // Starting at InValid gives the result for any value that the switch does not list.
            UserPresenceState returnVal = UserPresenceState.InValid;

            switch (availability)
            {
                // Invalid maps to UserPresenceState.InValid, whose name differs only in
                // capitalization.
                case ContactAvailability.Invalid:
                    returnVal = UserPresenceState.InValid;
                    break;

                case ContactAvailability.None:
                    returnVal = UserPresenceState.None;
                    break;

                case ContactAvailability.Free:
                    returnVal = UserPresenceState.Free;
                    break;

                case ContactAvailability.FreeIdle:
                    returnVal = UserPresenceState.FreeIdle;
                    break;

                case ContactAvailability.Busy:
                    returnVal = UserPresenceState.Busy;
                    break;

                case ContactAvailability.BusyIdle:
                    returnVal = UserPresenceState.BusyIdle;
                    break;

                case ContactAvailability.DoNotDisturb:
                    returnVal = UserPresenceState.DoNotDisturb;
                    break;

                case ContactAvailability.TemporarilyAway:
                    returnVal = UserPresenceState.TemporarilyAway;
                    break;

                case ContactAvailability.Away:
                    returnVal = UserPresenceState.Away;
                    break;

                case ContactAvailability.Offline:
                    returnVal = UserPresenceState.Offline;
                    break;
            }

            return returnVal;
        }
    }
}
