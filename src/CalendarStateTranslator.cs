/*
 * Maps a Lync client calendar state onto the notification service's own ContactCalendarState by
 * matching member names one to one, so callers outside the Lync layer never see the Lync enum.
 */
using LyncAddin;
using LyncAddin.LyncNativeInterfaces;
using Galdevia.UCA.PresenceNotificationService.Contract.Enums;

namespace Lync2010Addin
{
    /// <summary>
    /// Translate Lync ContactCalendarState into PNS CalendarState
    /// </summary>
    public static class CalendarStateTranslator
    {
        public static ContactCalendarState Translate(Microsoft.Lync.Model.ContactCalendarState state)
        {
            // Unknown is preassigned so that any Lync value with no case in the switch below falls
            // through and comes back as Unknown instead of failing.
            ContactCalendarState retValue = ContactCalendarState.Unknown;
            // Each case maps to the member of the same name; for example Lync WorkingElsewhere
            // returns WorkingElsewhere, and the explicit Unknown case only restates the default.
            switch (state)
            {
                case Microsoft.Lync.Model.ContactCalendarState.Unknown:
                    retValue = ContactCalendarState.Unknown;
                    break;
                case Microsoft.Lync.Model.ContactCalendarState.Other:
                    retValue = ContactCalendarState.Other;
                    break;
                case Microsoft.Lync.Model.ContactCalendarState.InConferenceCall:
                    retValue = ContactCalendarState.InConferenceCall;
                    break;
                case Microsoft.Lync.Model.ContactCalendarState.InCall:
                    retValue = ContactCalendarState.InCall;
                    break;
                case Microsoft.Lync.Model.ContactCalendarState.InMeeting:
                    retValue = ContactCalendarState.InMeeting;
                    break;
                case Microsoft.Lync.Model.ContactCalendarState.Free:
                    retValue = ContactCalendarState.Free;
                    break;
                case Microsoft.Lync.Model.ContactCalendarState.OutOfOffice:
                    retValue = ContactCalendarState.OutOfOffice;
                    break;
                case Microsoft.Lync.Model.ContactCalendarState.WorkingElsewhere:
                    retValue = ContactCalendarState.WorkingElsewhere;
                    break;
            }
            return retValue;
        }
    }
}
