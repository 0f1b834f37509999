/*
 * Wraps the client's contacts in LyncAddinContact objects, made on first request and kept per
 * address, and keeps their phone numbers current. Initialize subscribes the native layer to
 * changes of the user and of every grouped contact. When it reports a phone change,
 * HandleContactPhoneChangedEvent refreshes the kept copy, and Disable undoes the subscriptions.
 * Contact cards are shown and closed through LyncContactCard.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using CommonServiceLocator;
using Framework;
using Galdevia.UCA.Logger;
using LyncAddin.LyncNativeInterfaces;
using Microsoft.Lync.Model;

namespace LyncAddin
{
    /// <summary>
    /// The add-in's contact: name, address and phone numbers.
    /// </summary>
    public class LyncAddinContact : IContact
    {
        public LyncAddinContact(string name, AddinURI sipUri)
        {
            Name = name;
            SipUri = sipUri;
            // Starts empty; RefreshPhones fills it with at most one number per kind.
            Phones = new Dictionary<PhoneNumberType, Tel>();
        }

        public string Name { get; private set; }
        public AddinURI SipUri { get; private set; }
        public IDictionary<PhoneNumberType, Tel> Phones { get; private set; }
    }

    /// <summary>
    /// Keeps the add-in's contacts per address and follows their changes in the client.
    /// </summary>
    public class LyncAddinContactManager : Manager
    {
        private const string LOGTAG = "LyncAddinContactManager: ";
        /// <summary>
        /// Keys compare by address text ignoring case, so a TelURI and an AddinURI with the same
        /// text find the same entry.
        /// </summary>
        private readonly Dictionary<AddinURI, LyncAddinContact> contacts = new Dictionary<AddinURI, LyncAddinContact>();
        private List<ILContact> subscribedContacts = new List<ILContact>();

        public LyncAddinContactManager(IBootstrapper bootstrapper) : base(bootstrapper) { }

        /// <summary>
        /// Subscribes to the changes of the user and of every contact in the client's groups.
        /// </summary>
        public void Initialize()
        {
            subscribedContacts = NativeAPI.ContactUtils.GetContacts(LyncClient.GetClient().ContactManager);
            // The user's own contact is added so that its changes are followed as well.
            subscribedContacts.Add(NativeAPI.GetNativeClient.GetContactByUri(NativeAPI.GetNativeClient.GetSelfURI));
            subscribedContacts.ForEach(NativeAPI.ContactUtils.SubscribeToContactChangeEvents);
        }

        public void Disable()
        {
            // Unsubscribes the same list Initialize subscribed, then clears it so that a repeated
            // Disable does nothing.
            subscribedContacts.ForEach(NativeAPI.ContactUtils.UnSubscribeToContactChangeEvents);
            subscribedContacts.Clear();
        }

        /// <summary>
        /// The contact with that address, made from the client's contact and kept; null when the
        /// client doesn't know it.
        /// </summary>
        public IContact GetContact(AddinURI uri)
        {
            LyncAddinContact contact;
            if (contacts.TryGetValue(uri, out contact))
            {
                return contact;
            }
            ILContact nativeContact = NativeAPI.GetNativeClient.GetContactByUri(uri.Uri);
            if (nativeContact == null)
            {
                return null;
            }
            // The name falls back to the address when the client has no display name. The
            // contact's SipUri is the client's address text, while the cache key is the address
            // that was asked for.
            contact = new LyncAddinContact(GetName(nativeContact), AddinURI.Create(nativeContact.Uri));
            contacts[uri] = contact;
            RefreshPhones(contact, nativeContact);
            return contact;
        }

        /// <summary>
        /// A contact for a bare number: named by the number, addressed by the tel URI.
        /// </summary>
        public IContact BuildContactFromTel(Tel tel)
        {
            // Not kept in the cache. For "tel:+1 (555) 010" the name is "+1555010", because only
            // digits and a leading '+' survive.
            return new LyncAddinContact(tel.DiallableNumber, tel);
        }

        public bool IsSelf(ILContact contact)
        {
            // Compares address text ignoring case, like AddinURI equality.
            return String.Equals(contact.Uri, NativeAPI.GetNativeClient.GetSelfURI, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Refreshes a kept contact's phone numbers from its endpoints in the client.
        /// </summary>
        public void HandleContactPhoneChangedEvent(ILContact nativeContact)
        {
            LyncAddinContact contact;
            // Only contacts already made by GetContact are refreshed; any other contact is ignored
            // until it is first asked for.
            if (contacts.TryGetValue(AddinURI.Create(nativeContact.Uri), out contact))
            {
                RefreshPhones(contact, nativeContact);
            }
        }

        public void showContactCard(LyncContactCard.Win32Point point, IContact contact)
        {
            LyncContactCard.ShowCard(point, contact);
        }

        public void CloseContactCard()
        {
            LyncContactCard.CloseCard();
        }

        private static void RefreshPhones(LyncAddinContact contact, ILContact nativeContact)
        {
            // Cleared first so that a number removed in the client disappears; with no endpoints
            // the contact keeps no phones at all.
            contact.Phones.Clear();
            IEnumerable endpoints = (IEnumerable)nativeContact.GetContactInformation(NativeAPI.ContactInformationType.ContactEndpoints);
            if (endpoints == null)
            {
                return;
            }
            foreach (ILContactEndpoint endpoint in endpoints)
            {
                PhoneNumberType? type = GetPhoneNumberType(endpoint.Type);
                if (type.HasValue)
                {
                    // A later endpoint of the same kind replaces an earlier one.
                    contact.Phones[type.Value] = new TelURI(endpoint.Uri);
                }
            }
            ServiceLocator.Current.GetInstance<ILogger>().Write(TraceEventType.Verbose, LOGTAG + contact.SipUri + " has " + contact.Phones.Count + " phone numbers.");
        }

        private static PhoneNumberType? GetPhoneNumberType(int endpointType)
        {
            // The kinds are matched against codes the native layer supplies; any other endpoint
            // kind yields null, and RefreshPhones skips it.
            ILContactEndpointType types = NativeAPI.ContactEndpointType;
            if (endpointType == types.WorkPhone) return PhoneNumberType.Work;
            if (endpointType == types.HomePhone) return PhoneNumberType.Home;
            if (endpointType == types.MobilePhone) return PhoneNumberType.Mobile;
            if (endpointType == types.OtherPhone) return PhoneNumberType.Other;
            if (endpointType == types.VoiceMail) return PhoneNumberType.VoiceMail;
            return null;
        }

        private static string GetName(ILContact nativeContact)
        {
            return (string)nativeContact.GetContactInformation(NativeAPI.ContactInformationType.DisplayName) ?? nativeContact.Uri;
        }
    }
}
