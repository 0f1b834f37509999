/*
 * Exposes the Lync SDK's ContactInformationType values as plain integers through
 * ILContactInformationType, so code written against that interface can ask for contact fields
 * without referencing the SDK enum. Each property casts one enum member to int, so the numbers
 * follow whatever the referenced SDK assembly defines, including its reserved members.
 */
using System;
using Microsoft.Lync.Model;
using LyncAddin.LyncNativeInterfaces;

namespace Lync2010Addin
{
    /// <summary>
    /// Holds no state. Every getter returns a value fixed by the SDK enum, so any instance gives
    /// the same answers as any other.
    /// </summary>
    public class LNContactInformationType : ILContactInformationType
    {
        /// <summary>
        /// Invalid is the one property not taken from the enum; it always returns -1.
        /// </summary>
        public int Invalid { get {return -1; } }
        public int Availability { get {return (int)ContactInformationType.Availability; } }
        public int ActivityId { get {return (int)ContactInformationType.ActivityId; } }
        public int LocationName { get {return (int)ContactInformationType.LocationName; } }
        public int TimeZone { get {return (int)ContactInformationType.TimeZone; } }
        public int TimeZoneBias { get {return (int)ContactInformationType.TimeZoneBias; } }
        public int MeetingSubject { get {return (int)ContactInformationType.MeetingSubject; } }
        public int MeetingLocation { get {return (int)ContactInformationType.MeetingLocation; } }
        public int Activity { get {return (int)ContactInformationType.Activity; } }
        /// <summary>
        /// This is the same information type that CustomActivityTranslator reads through
        /// Contact.GetContactInformation.
        /// </summary>
        public int CustomActivity { get {return (int)ContactInformationType.CustomActivity; } }
        public int IdleStartTime { get {return (int)ContactInformationType.IdleStartTime; } }
        public int DisplayName { get { return (int)ContactInformationType.DisplayName; } }
        public int InstantMessageAddresses { get { return (int)ContactInformationType.InstantMessageAddresses; } }
        public int PrimaryEmailAddress { get { return (int)ContactInformationType.PrimaryEmailAddress; } }
        public int EmailAddresses { get { return (int)ContactInformationType.EmailAddresses; } }
        public int Title { get { return (int)ContactInformationType.Title; } }
        public int Company { get { return (int)ContactInformationType.Company; } }
        public int Department { get { return (int)ContactInformationType.Department; } }
        public int Office { get { return (int)ContactInformationType.Office; } }
        public int HomePageUrl { get { return (int)ContactInformationType.HomePageUrl; } }
        public int Photo { get { return (int)ContactInformationType.Photo; } }
        public int DefaultNote { get { return (int)ContactInformationType.DefaultNote; } }
        public int DefaultNoteType { get { return (int)ContactInformationType.DefaultNoteType; } }
        public int PersonalNote { get { return (int)ContactInformationType.PersonalNote; } }
        public int OutOfficeNote { get { return (int)ContactInformationType.OutOfficeNote; } }
        public int SourceNetwork { get { return (int)ContactInformationType.SourceNetwork; } }
        public int IconUrl { get { return (int)ContactInformationType.IconUrl; } }
        public int IconStream { get { return (int)ContactInformationType.IconStream; } }
        public int ContactEndpoints { get { return (int)ContactInformationType.ContactEndpoints; } }
        public int CurrentCalendarState { get { return (int)ContactInformationType.CurrentCalendarState; } }
        public int NextCalendarState { get { return (int)ContactInformationType.NextCalendarState; } }
        public int NextCalendarStateStartTime { get { return (int)ContactInformationType.NextCalendarStateStartTime; } }
        /// <summary>
        /// The reserved members are passed through unchanged so that every enum value has a
        /// matching property on the interface.
        /// </summary>
        public int Reserved1 { get { return (int)ContactInformationType.Reserved1; } }
        public int CapabilityString { get { return (int)ContactInformationType.CapabilityString; } }
        public int Capabilities { get { return (int)ContactInformationType.Capabilities; } }
        public int ContactType { get { return (int)ContactInformationType.ContactType; } }
        public int Description { get { return (int)ContactInformationType.Description; } }
        public int Reserved2 { get { return (int)ContactInformationType.Reserved2; } }
        public int FirstName { get { return (int)ContactInformationType.FirstName; } }
        public int LastName { get { return (int)ContactInformationType.LastName; } }
        public int Reserved3 { get { return (int)ContactInformationType.Reserved3; } }
        public int Reserved4 { get { return (int)ContactInformationType.Reserved4; } }
        public int Reserved5 { get { return (int)ContactInformationType.Reserved5; } }
        public int Reserved6 { get { return (int)ContactInformationType.Reserved6; } }
        public int Reserved7 { get { return (int)ContactInformationType.Reserved7; } }
    }
}
