/*
 * Publishes the signed-in user's own presence. Each publish reads the self contact from the
 * running client and translates its state, calendar state, channels and custom activities into a
 * UserPresence. It then stores that as CurrentPresence, logs it and raises PresencePublished.
 * Initialize publishes once whatever the enabled flag says; after that, SelfPresenceChanged
 * publishes only between Enable and Disable. All of this runs on the caller's thread, so
 * PresencePublished handlers finish before the triggering call returns.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using CommonServiceLocator;
using Galdevia.UCA.Logger;
using Galdevia.UCA.PresenceNotificationService.Contract;
using Galdevia.UCA.PresenceNotificationService.Contract.Enums;
using Galdevia.UCA.PresenceNotificationService.Contract.Interfaces;
using Lync2010Addin;
using Microsoft.Lync.Model;

namespace Galdevia.UCA.PresenceNotificationService.Server
{
    /// <summary>
    /// The signed-in user's presence in the presence service's terms.
    /// </summary>
    public class UserPresence
    {
        public string Contact { get; set; }
        public UserPresenceState State { get; set; }
        public Galdevia.UCA.PresenceNotificationService.Contract.Enums.ContactCalendarState CalendarState { get; set; }
        public List<IChannelPresence> Channels { get; set; }
        public List<ICustomActivityString> CustomActivities { get; set; }
    }

    /// <summary>
    /// Publishes the signed-in user's presence: on Initialize, and on each change handed on while
    /// enabled.
    /// </summary>
    public class UcaPresenceNotificationService : IUcaPresenceNotificationService
    {
        private const string LOGTAG = "UcaPresenceNotificationService: ";
        private LyncBootstrapper myBootstrapper;
        /// <summary>
        /// Starts false, so changes reported before Enable are dropped.
        /// </summary>
        private bool isEnabled;

        public UcaPresenceNotificationService(LyncBootstrapper bootstrapper)
        {
            myBootstrapper = bootstrapper;
        }

        /// <summary>
        /// Raised with each presence published.
        /// </summary>
        public event EventHandler<UserPresence> PresencePublished;

        /// <summary>
        /// Null until the first publish, then replaced by a new object on each one.
        /// </summary>
        public UserPresence CurrentPresence { get; private set; }

        /// <summary>
        /// Publishes even while disabled, so subscribers attached after this call miss the first
        /// presence.
        /// </summary>
        public void Initialize()
        {
            Publish();
        }

        public bool Enable()
        {
            isEnabled = true;
            return true;
        }

        public void Disable()
        {
            isEnabled = false;
        }

        /// <summary>
        /// While disabled, a change is neither published nor stored, and CurrentPresence keeps the
        /// last published value.
        /// </summary>
        public void SelfPresenceChanged()
        {
            if (isEnabled)
            {
                Publish();
            }
        }

        private void Publish()
        {
            // GetClient throws ClientNotFoundException when no client is available. That exception
            // leaves Initialize or SelfPresenceChanged with nothing stored or raised.
            Contact self = LyncClient.GetClient().Self.Contact;
            UserPresence presence = new UserPresence()
            {
                Contact = self.Uri,
                State = UserPresenceStateTranslator.Translate(self),
                CalendarState = CalendarStateTranslator.Translate((Microsoft.Lync.Model.ContactCalendarState)self.GetContactInformation(ContactInformationType.CurrentCalendarState)),
                Channels = ChannelPresenceTranslator.Translate(self),
                CustomActivities = CustomActivityTranslator.GetCustomActivityStrings(self)
            };
            // Stored before the event fires, so a handler that reads CurrentPresence sees the same
            // object it was handed.
            CurrentPresence = presence;
            ServiceLocator.Current.GetInstance<ILogger>().Write(TraceEventType.Verbose, LOGTAG + "Publishing " + presence.State + " for " + presence.Contact);
            // Copying the delegate first means a handler removed on another thread between the
            // null check and the call cannot leave a null to invoke.
            EventHandler<UserPresence> handler = PresencePublished;
            if (handler != null)
            {
                handler(this, presence);
            }
        }
    }
}
