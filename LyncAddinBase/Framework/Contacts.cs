/*
 * Declares the shapes the add-in's parts share: a contact with a name and address, a conversation
 * whose participants form a ContactDictionary, a handler that places a call button beside a
 * contact, the phone number kinds, and the add-in's own exception.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Framework
{
    public interface IContact
    {
        string Name { get; }
        AddinURI SipUri { get; }
    }

    public interface IConversation
    {
        /// <summary>
        /// Keyed by AddinURI, so two participants whose address text differs only in case share one
        /// entry.
        /// </summary>
        ContactDictionary Participants { get; }
    }

    public interface IContactButtonHandler
    {
        void Init(Window addinWin, Button contactButton);
        void CleanUp();
        void ShowContactCallButton(Rect contactPos, Rect listPos, IContact contact);
        void HideContactCallButton();
        bool IsShowing { get; }
        Rect CurrentPosition { get; }
    }

    /// <summary>
    /// The contacts of a conversation, keyed by their address.
    /// </summary>
    public class ContactDictionary : Dictionary<AddinURI, IContact>
    {
    }

    public enum PhoneNumberType
    {
        Work,
        Home,
        Mobile,
        Other,
        VoiceMail
    }

    public class AddinException : Exception
    {
        public AddinException(string message)
            : base(message)
        {
        }
    }
}
