/*
 * Connects the framework's ILContact abstraction to Lync Contact objects by reading native
 * contacts through the NativeObject property. It collects contacts from all groups, counts a URI's
 * group memberships, and reads availability and custom activity. Subscribing attaches
 * contact_ContactInformationChanged to a contact's ContactInformationChanged event. That handler
 * routes self presence changes, phone changes and possible dropped IM sessions to managers reached
 * through the bootstrapper given at construction.
 */
using System;
using Microsoft.Lync.Model;
using LyncAddin;
using Galdevia.UCA.Logger;
using CommonServiceLocator;
using System.Diagnostics;
using LyncAddin.LyncNativeInterfaces;
using System.Collections.Generic;
using Microsoft.Lync.Model.Group;
using System.Linq;
using Microsoft.Lync.Model.Conversation;
using Framework;
namespace Lync2010Addin
{
    /// <summary>
    /// Represents the contact specific logic to connect the framework to the
    /// LYNC API
    /// </summary>
    public class LNContactUtils : ILContactUtils
    {
        private const string LOGTAG = "LNContactUtils: ";
        /// <summary>
        /// The handlers reach the contact, presence and conversation managers through this
        /// bootstrapper.
        /// </summary>
        private LyncBootstrapper myBootstrapper;
        public LNContactUtils(LyncBootstrapper bootstrapper)
        {
            myBootstrapper = bootstrapper;
        }
        /// <summary>
        /// Gets the Contacts
        /// </summary>
        /// <returns>List<ILContact></returns>
        public List<ILContact> GetContacts(object cm)
        {
            // The argument must be a Lync ContactManager, or the cast throws InvalidCastException.
            ContactManager contactManager = (ContactManager)cm;
            List<ILContact> list = new List<ILContact>();
            foreach (Group group in contactManager.Groups)
            {
                foreach (Contact contact in group)
                {
					LNContact lnnewContact = new LNContact(contact);
                    // A contact can belong to several groups. List.Contains compares with Equals,
                    // so a repeat is skipped only when LNContact equality treats the two wrappers
                    // as equal.
                    if (!list.Contains(lnnewContact))
					{
						list.Add(lnnewContact);
					}
                }
            }
            return list;
        }
        /// <summary>
        /// Subscribe to this contacts change events.
        /// </summary>
        /// <param name="contact">LNContact</param>
        public void SubscribeToContactChangeEvents(ILContact contact)
        {
            if (contact != null && contact.NativeObject != null)
            {
                // Make sure we subscribe to the UC objects event handler
                ((Contact)contact.NativeObject).ContactInformationChanged += new EventHandler<ContactInformationChangedEventArgs>(contact_ContactInformationChanged);
            }
            else
            {
                // A null contact or native object is only logged, and no subscription is made.
                ServiceLocator.Current.GetInstance<ILogger>().Write(TraceEventType.Verbose, LOGTAG + "SubscribeToContactChangeEvents: contact or Native object is null; contact=" + contact);
            }
        }
        private void contact_ContactInformationChanged(object source, ContactInformationChangedEventArgs e)
        {
            // A new wrapper is built around the event source, so the managers below receive an
            // LNContact even if the caller's ILContact is not one.
            ILContact myContact = new LNContact((Contact)source);
            if (e.ChangedContactInformation.Contains(ContactInformationType.Availability))
            {
                // The presence manager is only notified when availability changed and the contact
                // is the signed-in user.
                if (((LyncAddinContactManager)myBootstrapper.ContactManager).IsSelf(myContact))
                {
                    ServiceLocator.Current.GetInstance<ILogger>().Write(TraceEventType.Verbose, LOGTAG + "contact_ContactInformationChanged: Presence changed for self.");
                    ((LyncPresenceManager)myBootstrapper.PresenceEventHandler).SelfContact_ContactInformationChanged();
                }
            }
            ((LyncAddinContactManager)myBootstrapper.ContactManager).HandleContactPhoneChangedEvent(myContact);
            // The phone-change handling above and this check run on every change event, whatever
            // information changed.
            CheckForDroppedIMSessions(myContact, e);
        }

        /// <summary>
        /// Unsubscribe to this contacts change events.
        /// </summary>
        /// <param name="contact">LNContact</param>
        public void UnSubscribeToContactChangeEvents(ILContact myContact)
        {
            try
            {
                ServiceLocator.Current.GetInstance<ILogger>().Write(TraceEventType.Verbose, LOGTAG + "UnSubscribeToContactChangeEvents invoked for contact: " + myContact.Uri);
                // Removal works with a new delegate because delegates with the same target
                // instance and method compare equal. It removes one earlier subscription.
                if ((myContact != null) && (myContact.NativeObject != null))
                {
                    ((Contact)myContact.NativeObject).ContactInformationChanged -= new EventHandler<ContactInformationChangedEventArgs>(contact_ContactInformationChanged);
                }
                else
                {
                    ServiceLocator.Current.GetInstance<ILogger>().Write(TraceEventType.Verbose, LOGTAG + "UnSubscribeToContactChangeEvents: contact or Native object is null; contact=" + myContact);
                }
            }
            catch (OutOfMemoryException)
            {
                // OutOfMemoryException is rethrown. Any other failure is logged and swallowed, so
                // unsubscribing never throws to the caller.
                throw;
            }
            catch (Exception e)
            {
                ServiceLocator.Current.GetInstance<ILogger>().Write(TraceEventType.Verbose, e, LOGTAG + "Error unsubscribing to Lync contact change events: ");
            }
        }
        /// <summary>
        /// Gets if there is contact duplicate
        /// </summary>
        /// <returns>bool</returns> True or false
        public bool HasContactDuplicate(string contactURI)
        {
            try
            {
                Contact contact;
                contact = LyncClient.GetClient().ContactManager.GetContactByUri(contactURI);
                GroupCollection groupCollection = LyncClient.GetClient().ContactManager.Groups;
                int count = 0;
                // The contact is counted once for each group whose TryGetContact finds the URI.
                // For example, a contact in two groups gives a count of 2, which returns true.
                foreach (Group group in groupCollection)
                {
                    if (group.TryGetContact(contactURI, out contact))
                        count = count + 1;
                }
                return (count > 1);
            }
            catch (OutOfMemoryException)
            {
                return true;
            }
            catch (Exception e)
            {
                ServiceLocator.Current.GetInstance<ILogger>().Write(TraceEventType.Verbose, e, LOGTAG + "Exception on finding contact duplication");
                // Every failure, including OutOfMemoryException above, returns true, so an error
                // is treated as a duplicate.
                return true;
            }
        }

        /// <summary>
        /// Gets the Custom activity list for the contact
        /// </summary>
        /// <returns>object</returns>
        public IList<object> GetCustomActivityList(ILContact contact)
        {
            if (contact != null && contact.NativeObject != null)
            {
                Contact myNativeContact = (Contact)contact.NativeObject;
                // Both availability and custom activity are requested, but only the CustomActivity
                // entry is returned. It is cast to IList<object>, and null is returned when there
                // is no native contact.
                var contactInformation = myNativeContact.GetContactInformation(new List<ContactInformationType>() { ContactInformationType.Availability, ContactInformationType.CustomActivity });

                return (IList<object>)contactInformation[ContactInformationType.CustomActivity];
            }

            return null;
        }

        /// <summary>
        /// Gets the Contact Activity
        /// </summary>
        /// <returns>int</returns>
        public int GetContactActivity(ILContact contact)
        {
            if (contact != null && contact.NativeObject != null)
            {
                Contact myNativeContact = (Contact)contact.NativeObject;
                var contactInformation = myNativeContact.GetContactInformation(new List<ContactInformationType>() { ContactInformationType.Availability, ContactInformationType.CustomActivity });

                // The availability value is returned as an int. 0 is returned when the contact or
                // its native object is null.
                return (int)contactInformation[ContactInformationType.Availability];
            }

            return 0;
        }

        /// <summary>
        /// Check for dropped IMSessions
        /// </summary>
        /// <returns>null</returns>
        private void CheckForDroppedIMSessions(ILContact myContact, ContactInformationChangedEventArgs e)
        {
            // A contact is recorded as a dropped IM session only if three things hold. Its
            // activity changed, there is an active conversation that reports an IM session, and
            // its availability now equals the Away value from NativeAPI.
            if ((e.ChangedContactInformation.Contains(ContactInformationType.ActivityId)) &&
                     ((myBootstrapper.ConversationManager.ActiveConversation != null) && myBootstrapper.ConversationManager.ActiveConversation.CheckIMSession()))
            {
                if ((int)myContact.GetContactInformation(ContactInformationType.Availability) == NativeAPI.ContactAvailability.Away)
                {
                    myBootstrapper.ConversationManager.AddtoDroppedIMsessionsList(AddinURI.Create(myContact.Uri));
                }
            }
        }
    }
}
