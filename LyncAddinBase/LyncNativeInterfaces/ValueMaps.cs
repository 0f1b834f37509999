/*
 * Exposes the client's enumeration values as int properties, so code can pass and compare native
 * codes without referencing a client library. NativeAPI holds one implementation of each, chosen
 * per client version. ILContactInformationType values are the keys ILContact.GetContactInformation
 * takes, and ILContactEndpointType states endpoint kinds in the same int form as
 * ILContactEndpoint.Type.
 */
namespace LyncAddin.LyncNativeInterfaces
{
    /// <summary>
    /// The numbers are whatever the implementation returns; nothing ties them to UserPresenceState,
    /// whose members run in a different order (InValid before None), so map by name, not by
    /// position.
    /// </summary>
    public interface ILContactAvailability
    {
        int None { get; }
        int Invalid { get; }
        int Free { get; }
        int FreeIdle { get; }
        int Busy { get; }
        int BusyIdle { get; }
        int DoNotDisturb { get; }
        int TemporarilyAway { get; }
        int Away { get; }
        int Offline { get; }
    }

    public interface ILContactEndpointType
    {
        int WorkPhone { get; }
        int MobilePhone { get; }
        int HomePhone { get; }
        int OtherPhone { get; }
        int VoiceMail { get; }
    }

    /// <summary>
    /// Each property is a key for ILContact.GetContactInformation, whose result is typed object
    /// whatever the key.
    /// </summary>
    public interface ILContactInformationType
    {
        int Invalid { get; }
        int Availability { get; }
        int ActivityId { get; }
        int LocationName { get; }
        int TimeZone { get; }
        int TimeZoneBias { get; }
        int MeetingSubject { get; }
        int MeetingLocation { get; }
        int Activity { get; }
        int CustomActivity { get; }
        int IdleStartTime { get; }
        int DisplayName { get; }
        int InstantMessageAddresses { get; }
        int PrimaryEmailAddress { get; }
        int EmailAddresses { get; }
        int Title { get; }
        int Company { get; }
        int Department { get; }
        int Office { get; }
        int HomePageUrl { get; }
        int Photo { get; }
        int DefaultNote { get; }
        int DefaultNoteType { get; }
        int PersonalNote { get; }
        int OutOfficeNote { get; }
        int SourceNetwork { get; }
        int IconUrl { get; }
        int IconStream { get; }
        int ContactEndpoints { get; }
        int CurrentCalendarState { get; }
        int NextCalendarState { get; }
        int NextCalendarStateStartTime { get; }
        /// <summary>
        /// Reserved1 to Reserved7 are declared like the named keys, so every implementation has to
        /// return a value for each.
        /// </summary>
        int Reserved1 { get; }
        int CapabilityString { get; }
        int Capabilities { get; }
        int ContactType { get; }
        int Description { get; }
        int Reserved2 { get; }
        int FirstName { get; }
        int LastName { get; }
        int Reserved3 { get; }
        int Reserved4 { get; }
        int Reserved5 { get; }
        int Reserved6 { get; }
        int Reserved7 { get; }
    }
}
