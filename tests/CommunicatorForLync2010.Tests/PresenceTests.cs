/*
 * Checks how Lync presence is translated for the presence notification service, and when that
 * service publishes the user's presence. SetPresence writes capabilities, calendar state and
 * availability onto a test contact, and the translator tests read them back through the static
 * translators. The service tests build their own bootstrapper and count PresencePublished events.
 * Those events are raised either through PresenceEventHandler or through native contact-change
 * subscriptions. SetPresence is internal so ManagerTests can reuse it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galdevia.UCA.PresenceNotificationService.Contract.Enums;
using Galdevia.UCA.PresenceNotificationService.Server;
using Lync2010Addin;
using LyncAddin;
using Microsoft.Lync.Model;
using Xunit;
using Bootstrapper = Lync2010Addin.LyncBootstrapper;
using LyncCalendarState = Microsoft.Lync.Model.ContactCalendarState;

namespace CommunicatorForLync2010.Tests
{
    public class PresenceTests
    {
        /// <summary>
        /// 255 sets all eight low capability bits, so every channel has both bits the channel tests
        /// look for.
        /// </summary>
        private const int AllChannels = 255;
        private const string Peer = "sip:peer@example.com";

        /// <summary>
        /// Availability is written last. In the last test only an availability change of the user
        /// leads to a publish, so capabilities and calendar state are already set when one happens.
        /// </summary>
        internal static void SetPresence(Contact contact, ContactAvailability availability, int capabilities)
        {
            contact.SetContactInformation(ContactInformationType.Capabilities, (ContactCapabilities)capabilities);
            contact.SetContactInformation(ContactInformationType.CurrentCalendarState, LyncCalendarState.InMeeting);
            contact.SetContactInformation(ContactInformationType.Availability, (int)availability);
        }

        /// <summary>
        /// Expected mapping: Free and FreeIdle make channels Available; Busy, BusyIdle and
        /// DoNotDisturb make them Unavailable; TemporarilyAway and Away make them Away; Invalid and
        /// None make them Unknown. An out-of-range 4000 gives user state InValid but channels
        /// Available.
        /// </summary>
        [Theory]
        [InlineData(ContactAvailability.Invalid, UserPresenceState.InValid, ChannelPresenceState.Unknown)]
        [InlineData(ContactAvailability.None, UserPresenceState.None, ChannelPresenceState.Unknown)]
        [InlineData(ContactAvailability.Free, UserPresenceState.Free, ChannelPresenceState.Available)]
        [InlineData(ContactAvailability.FreeIdle, UserPresenceState.FreeIdle, ChannelPresenceState.Available)]
        [InlineData(ContactAvailability.Busy, UserPresenceState.Busy, ChannelPresenceState.Unavailable)]
        [InlineData(ContactAvailability.BusyIdle, UserPresenceState.BusyIdle, ChannelPresenceState.Unavailable)]
        [InlineData(ContactAvailability.DoNotDisturb, UserPresenceState.DoNotDisturb, ChannelPresenceState.Unavailable)]
        [InlineData(ContactAvailability.TemporarilyAway, UserPresenceState.TemporarilyAway, ChannelPresenceState.Away)]
        [InlineData(ContactAvailability.Away, UserPresenceState.Away, ChannelPresenceState.Away)]
        [InlineData(ContactAvailability.Offline, UserPresenceState.Offline, ChannelPresenceState.Offline)]
        [InlineData((ContactAvailability)4000, UserPresenceState.InValid, ChannelPresenceState.Available)]
        public void AvailabilityMapsToUserAndChannelState(ContactAvailability availability, UserPresenceState user, ChannelPresenceState channel)
        {
            Contact contact = TestSetup.NewContact(Peer, "Peer");
            SetPresence(contact, availability, AllChannels);

            // With all capability bits set, every listed channel must carry the same channel
            // state.
            Assert.Equal(user, UserPresenceStateTranslator.Translate(contact));
            Assert.All(ChannelPresenceTranslator.Translate(contact), c => Assert.Equal(channel, c.State));
        }

        [Fact]
        public void EachCalendarStateMapsOneToOne()
        {
            // Every calendar state value must translate to the value of the same name.
            foreach (LyncCalendarState state in Enum.GetValues(typeof(LyncCalendarState)))
            {
                Assert.Equal(state.ToString(), CalendarStateTranslator.Translate(state).ToString());
            }
        }

        /// <summary>
        /// Each channel needs two bits: Audio needs 1 and 2, PhoneAudio 4 and 8, InstantMessage 16
        /// and 32, Video 64 and 128. For example, 1|2|16|128 lists only Audio, because
        /// InstantMessage lacks 32 and Video lacks 64.
        /// </summary>
        [Theory]
        [InlineData(AllChannels, "Audio,PhoneAudio,InstantMessage,Video")]
        [InlineData(1 | 4 | 16 | 64, "")]
        [InlineData(2 | 8 | 32 | 128, "")]
        [InlineData(1 | 2 | 16 | 128, "Audio")]
        [InlineData(4 | 8 | 32 | 64 | 128, "PhoneAudio,Video")]
        public void ChannelListedOnlyWithPeerToPeerAndConference(int capabilities, string expected)
        {
            Contact contact = TestSetup.NewContact(Peer, "Peer");
            SetPresence(contact, ContactAvailability.Free, capabilities);

            List<Galdevia.UCA.PresenceNotificationService.Contract.Interfaces.IChannelPresence> channels = ChannelPresenceTranslator.Translate(contact);

            Assert.Equal(expected, string.Join(",", channels.Select(c => c.Channel)));
            // Every channel entry names the contact it was read from.
            Assert.All(channels, c => Assert.Equal(Peer, c.Contact));
        }

        [Fact]
        public void CustomActivityKeepsLocaleIdsAndIsEmptyWithoutThem()
        {
            Contact contact = TestSetup.NewContact(Peer, "Peer");
            // A contact with no custom activity gives an empty list rather than null.
            Assert.Empty(CustomActivityTranslator.GetCustomActivityStrings(contact));

            contact.SetContactInformation(ContactInformationType.CustomActivity,
                new List<object> { new LocaleString(1033, "Travelling"), new LocaleString(1036, "En voyage") });

            // The locale strings keep their order and their locale ids.
            var strings = CustomActivityTranslator.GetCustomActivityStrings(contact);
            Assert.Equal("1033:Travelling|1036:En voyage", string.Join("|", strings.Select(s => s.LocaleId + ":" + s.Value)));
        }

        [Fact]
        public void ServicePublishesOnInitializeAndHandedOnChangeOnlyWhileEnabled()
        {
            LyncClient client;
            Bootstrapper bootstrapper = TestSetup.Boot(out client);
            Contact self = client.Self.Contact;
            SetPresence(self, ContactAvailability.Busy, AllChannels);

            // No service placed yet: the hand-on is dropped.
            bootstrapper.PresenceEventHandler.SelfContact_ContactInformationChanged();

            var service = new UcaPresenceNotificationService(bootstrapper);
            TestSetup.Place(bootstrapper, "presenceNotificationService", service);
            var published = new List<UserPresence>();
            service.PresencePublished += (s, p) => published.Add(p);

            // Initialize publishes once, and CurrentPresence is that same published object. Its
            // channel count is four because all capability bits are set.
            service.Initialize();
            Assert.Single(published);
            Assert.Same(published[0], service.CurrentPresence);
            Assert.Equal(TestSetup.SelfUri, published[0].Contact);
            Assert.Equal(UserPresenceState.Busy, published[0].State);
            Assert.Equal(Galdevia.UCA.PresenceNotificationService.Contract.Enums.ContactCalendarState.InMeeting, published[0].CalendarState);
            Assert.Equal(4, published[0].Channels.Count);

            // Before Enable, a changed availability is not handed on, so the count stays at one.
            self.SetContactInformation(ContactInformationType.Availability, (int)ContactAvailability.Free);
            bootstrapper.PresenceEventHandler.SelfContact_ContactInformationChanged();
            Assert.Single(published);

            // After Enable the change is published and becomes CurrentPresence.
            Assert.True(service.Enable());
            bootstrapper.PresenceEventHandler.SelfContact_ContactInformationChanged();
            Assert.Equal(2, published.Count);
            Assert.Equal(UserPresenceState.Free, service.CurrentPresence.State);

            // Disabling the whole bootstrapper stops further publishing, and CurrentPresence keeps
            // the last published state, Free.
            Assert.True(bootstrapper.Disable());
            self.SetContactInformation(ContactInformationType.Availability, (int)ContactAvailability.Away);
            bootstrapper.PresenceEventHandler.SelfContact_ContactInformationChanged();
            Assert.Equal(2, published.Count);
            Assert.Equal(UserPresenceState.Free, service.CurrentPresence.State);
        }

        [Fact]
        public void LyncAvailabilityChangeOfSelfReachesService()
        {
            LyncClient client;
            Bootstrapper bootstrapper = TestSetup.Boot(out client);
            Contact self = client.Self.Contact;
            SetPresence(self, ContactAvailability.Free, AllChannels);
            Contact other = new Contact("sip:other@example.com");
            SetPresence(other, ContactAvailability.Free, AllChannels);
            client.ContactManager.AddGroup("Friends").Add(other);

            var service = new UcaPresenceNotificationService(bootstrapper);
            TestSetup.Place(bootstrapper, "presenceNotificationService", service);
            TestSetup.Place(bootstrapper, "contactManager", new LyncAddinContactManager(bootstrapper));
            TestSetup.Place(bootstrapper, "conversationManager", new LyncAddinConversationManager(bootstrapper));
            // The PresencePublished handler is attached after Enable, so any publish that Enable
            // itself makes is not counted.
            service.Enable();
            var published = new List<UserPresence>();
            service.PresencePublished += (s, p) => published.Add(p);
            NativeAPI.ContactUtils.SubscribeToContactChangeEvents(NativeAPI.GetNativeClient.GetContactByUri(TestSetup.SelfUri));
            NativeAPI.ContactUtils.SubscribeToContactChangeEvents(NativeAPI.GetNativeClient.GetContactByUri(other.Uri));

            // Neither another contact's availability nor another kind of change of the user's counts.
            other.SetContactInformation(ContactInformationType.Availability, (int)ContactAvailability.Busy);
            self.SetContactInformation(ContactInformationType.DisplayName, "Me");
            Assert.Empty(published);

            // An availability change of the user publishes once, before SetContactInformation
            // returns, and the channels follow it to Away.
            self.SetContactInformation(ContactInformationType.Availability, (int)ContactAvailability.Away);
            Assert.Single(published);
            Assert.Equal(UserPresenceState.Away, published[0].State);
            Assert.All(published[0].Channels, c => Assert.Equal(ChannelPresenceState.Away, c.State));
        }
    }
}
