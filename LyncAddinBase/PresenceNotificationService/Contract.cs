/*
 * Defines the presence contract: enums for user presence, calendar state, per-channel state and
 * channel, the channel-presence and custom-activity interfaces, and the presence notification
 * service. The LyncAddin namespace adds classes with settable properties that implement the two
 * data interfaces. The file-level using lets the Interfaces namespace name the enums unqualified.
 */
using Galdevia.UCA.PresenceNotificationService.Contract.Enums;

namespace Galdevia.UCA.PresenceNotificationService.Contract.Enums
{
    /// <summary>
    /// Members number from 0 in order, so InValid is 0 and None is 1; ints from
    /// ILContactAvailability must be mapped by name, not cast.
    /// </summary>
    public enum UserPresenceState
    {
        InValid,
        None,
        Free,
        FreeIdle,
        Busy,
        BusyIdle,
        DoNotDisturb,
        TemporarilyAway,
        Away,
        Offline
    }

    public enum ContactCalendarState
    {
        Unknown,
        Other,
        InConferenceCall,
        InCall,
        InMeeting,
        Free,
        OutOfOffice,
        WorkingElsewhere
    }

    public enum ChannelPresenceState
    {
        Unknown,
        Available,
        Unavailable,
        Away,
        Offline
    }

    public enum CommunicationChannel
    {
        NotSet,
        Audio,
        PhoneAudio,
        InstantMessage,
        Video
    }
}

namespace Galdevia.UCA.PresenceNotificationService.Contract.Interfaces
{
    /// <summary>
    /// A contact's presence on one communication channel.
    /// </summary>
    public interface IChannelPresence
    {
        CommunicationChannel Channel { get; }
        ChannelPresenceState State { get; }
        string Contact { get; }
    }

    public interface ICustomActivityString
    {
        int LocaleId { get; }
        string Value { get; }
    }
}

namespace Galdevia.UCA.PresenceNotificationService.Contract
{
    /// <summary>
    /// Publishes the signed-in user's presence while enabled.
    /// </summary>
    public interface IUcaPresenceNotificationService
    {
        /// <summary>
        /// The contract fixes no call order; Enable reports an outcome as bool, while Initialize
        /// and Disable return nothing.
        /// </summary>
        void Initialize();
        bool Enable();
        void Disable();

        /// <summary>
        /// Tells the service that the user's presence changed.
        /// </summary>
        void SelfPresenceChanged();
    }
}

namespace LyncAddin
{
    using Galdevia.UCA.PresenceNotificationService.Contract.Interfaces;

    /// <summary>
    /// Public setters sit on top of the interface's getters, so code holding IChannelPresence reads
    /// values it cannot change.
    /// </summary>
    public class ChannelPresence : IChannelPresence
    {
        public CommunicationChannel Channel { get; set; }
        public ChannelPresenceState State { get; set; }
        public string Contact { get; set; }
    }

    public class CustomActivityString : ICustomActivityString
    {
        public int LocaleId { get; set; }
        public string Value { get; set; }
    }
}
