// Stand-in for the Lync 2010 client SDK (Microsoft.Lync.Model): the enumerations its callers name.
using System;

namespace Microsoft.Lync.Model
{
    public enum ContactInformationType
    {
        Availability, ActivityId, LocationName, TimeZone, TimeZoneBias, MeetingSubject,
        MeetingLocation, Activity, CustomActivity, IdleStartTime, DisplayName,
        InstantMessageAddresses, PrimaryEmailAddress, EmailAddresses, Title, Company, Department,
        Office, HomePageUrl, Photo, DefaultNote, DefaultNoteType, PersonalNote, OutOfficeNote,
        SourceNetwork, IconUrl, IconStream, ContactEndpoints, CurrentCalendarState,
        NextCalendarState, NextCalendarStateStartTime, Reserved1, CapabilityString, Capabilities,
        ContactType, Description, Reserved2, FirstName, LastName, Reserved3, Reserved4, Reserved5,
        Reserved6, Reserved7, WorkPhone
    }

    public enum ContactAvailability
    {
        Invalid = -1,
        None = 0,
        Free = 3500,
        FreeIdle = 5000,
        Busy = 6500,
        BusyIdle = 7500,
        DoNotDisturb = 9500,
        TemporarilyAway = 12500,
        Away = 15500,
        Offline = 18500
    }

    public enum ContactCalendarState
    {
        Unknown, Other, InConferenceCall, InCall, InMeeting, Free, OutOfOffice, WorkingElsewhere
    }

    [Flags]
    public enum ContactCapabilities
    {
        None = 0,
        AudioPeerToPeer = 1,
        AudioPeerToMcu = 2,
        PhoneAudioPeerToPeer = 4,
        PhoneAudioPeerToMcu = 8,
        InstantMessagingPeerToPeer = 16,
        InstantMessagingPeerToMcu = 32,
        VideoPeerToPeer = 64,
        VideoPeerToMcu = 128
    }

    public enum ContactEndpointType
    {
        Invalid, WorkPhone, MobilePhone, HomePhone, OtherPhone, VoiceMail, Lync
    }

    public enum ClientState
    {
        Invalid, Uninitialized, SignedOut, SigningIn, SignedIn, SigningOut, ShuttingDown, Initializing
    }

    [Flags]
    public enum SearchFields
    {
        None = 0,
        DisplayName = 1,
        FirstName = 2,
        LastName = 4
    }

    public enum SearchProviders
    {
        Default, GlobalAddressList, ExchangeService
    }

    [Flags]
    public enum SearchOptions
    {
        Default = 0,
        IncludeContactsWithoutSipOrTelUri = 1
    }

    public enum SearchProviderStatusType
    {
        NotSynced, Syncing, SyncSucceeded, SyncFailed
    }
}

namespace Microsoft.Lync.Model.Conversation
{
    public enum ModalityTypes
    {
        InstantMessage, AudioVideo
    }

    /// <summary>
    /// This stub holds only three states. The SDK's ModalityState has more, such as Notified for an
    /// incoming invitation.
    /// </summary>
    public enum ModalityState
    {
        Disconnected, Connecting, Connected
    }

    public enum ModalityAction
    {
        SendInstantMessage
    }

    public enum InstantMessageContentType
    {
        PlainText, Html
    }
}

namespace Microsoft.Lync.Model.Extensibility
{
    [Flags]
    public enum AutomationModalities
    {
        InstantMessage = 1,
        Audio = 2,
        Video = 4
    }

    public enum AutomationModalitySettings
    {
        FirstInstantMessage, SendFirstInstantMessageImmediately
    }
}
