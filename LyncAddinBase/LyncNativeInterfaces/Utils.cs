/*
 * Declares what the client-version-specific native layer must supply for contacts, conversations,
 * the client itself and toast images; NativeAPI keeps one instance of each in ContactUtils,
 * ConversationUtils, GetNativeClient and Utils. Native objects cross the boundary typed as object
 * or as the IL wrappers, so code written against these interfaces names no client library type.
 */
using System;
using System.Collections.Generic;
using Framework;

namespace LyncAddin.LyncNativeInterfaces
{
    public interface ILContactUtils
    {
        List<ILContact> GetContacts(object cm);
        /// <summary>
        /// Subscribe and UnSubscribe come in pairs taking the same argument type; the pairing is
        /// not enforced here.
        /// </summary>
        void SubscribeToContactChangeEvents(ILContact contact);
        void UnSubscribeToContactChangeEvents(ILContact myContact);
        bool HasContactDuplicate(string contactURI);
        IList<object> GetCustomActivityList(ILContact contact);
        int GetContactActivity(ILContact contact);
    }

    public interface ILConversationUtils
    {
        ILConversationHelper CreateConversationHelper(LyncAddinConversation conversation);
        string GetStringParticipantList(ILConversation conversation);
        /// <summary>
        /// cm is typed object so that the interface does not name the client's own manager type.
        /// </summary>
        void SubscribeToConversationEvents(Object cm);
        void UnSubscribeToConversationEvents(Object cm);
        int GetParticipantCount(ILConversation con);
        ContactDictionary GetParticipants(ILConversation con);
        bool IsConversationInConversationManager(Object cm, ILConversation con);
        bool IsContactInParticipantConversation(IContact contact, ILParticipant participant);
        ILConversationWindow GetConversationWindow(ILConversation con);
        /// <summary>
        /// A property, not a method, despite its Get prefix.
        /// </summary>
        IList<ILConversation> GetNativeConversations { get; }
        void AddParticipant(ILConversation conver, ILContact con);
        /// <summary>
        /// It takes an AddinURI, while AddParticipant takes an ILContact wrapper.
        /// </summary>
        void RemoveParticipant(ILConversation conver, AddinURI uri);
        /// <summary>
        /// The two GetConversation overloads map a window or a participant back to its
        /// conversation; GetConversationWindow maps the other way.
        /// </summary>
        ILConversation GetConversation(ILConversationWindow conWin);
        string GetContactURI(ILParticipant part);
        ILConversation GetConversation(ILParticipant part);
        void SendIMMessage(ILConversation con, string message);
        void SendIMMessageHTML(ILConversation con, string message);
    }

    public interface ILNativeClient
    {
        String Uri { get; }
        String GetSelfWorkPhone { get; }
        String GetSelfURI { get; }
        Boolean ClientIsSignedIn { get; }
        Boolean ClientIsRunning { get; }
        bool IsClientSignBack { get; }
        void UnSubscribeToContactChangeEvents();
        void SubscribeToLifeCycleEvents();
        void UnSubscribeToLifeCycleEvents();
        void ReleaseInstance();
        Tel GetMyPhoneNumber(PhoneNumberType type);
        void CreateConversationWindow(AddinURI contactUri, IConversation con);
        ILContact GetContactByUri(String uri);
        ILContact NativeContactSearch(Object searcValue, String searchField);
    }

    public interface ILUtils
    {
        /// <summary>
        /// A small FrameworkElement showing the availability of the contact with that address;
        /// typed dynamic so that the native layer loads where there is no WPF.
        /// </summary>
        dynamic GetIncomingToastImage(string uri);
    }
}
