/*
 * Drives the add-in's contact, conversation and client managers against the test Lync client
 * model, then checks what the managers keep. Each test builds contacts, groups and conversations
 * on the client that TestSetup.Boot returns. It then either raises the client's own changes or
 * calls the manager entry points the native layer would call. The constructor places a fresh
 * contact manager and conversation manager into the bootstrapper by name. Sign-in and sign-out
 * results are not all in place when ChangeState returns, so those tests sleep or poll the
 * TestSetup log against a deadline.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Framework;
using Lync2010Addin;
using LyncAddin;
using Microsoft.Lync.Model;
using Microsoft.Lync.Model.Conversation;
using Microsoft.Lync.Model.Group;
using Xunit;

namespace CommunicatorForLync2010.Tests
{
    /// <summary>
    /// The managers that the native layer reports to, each placed into the test bootstrapper as
    /// ConstructAll places it.
    /// </summary>
    public class ManagerTests
    {
        /// <summary>
        /// Test client model returned by TestSetup.Boot; its contact and conversation managers are
        /// changed directly to produce the events under test.
        /// </summary>
        private readonly LyncClient client;
        private readonly Lync2010Addin.LyncBootstrapper bootstrapper;
        private readonly LyncAddinContactManager contactManager;
        private readonly LyncAddinConversationManager conversationManager;

        /// <summary>
        /// xUnit creates a new instance of the test class for each test, so every test starts with
        /// its own bootstrapper and manager pair.
        /// </summary>
        public ManagerTests()
        {
            bootstrapper = TestSetup.Boot(out client);
            contactManager = new LyncAddinContactManager(bootstrapper);
            conversationManager = new LyncAddinConversationManager(bootstrapper);
            TestSetup.Place(bootstrapper, "contactManager", contactManager);
            TestSetup.Place(bootstrapper, "conversationManager", conversationManager);
        }

        [Fact]
        public void ContactChangesRefreshPhonesAndListDroppedIMSessionsUntilDisabled()
        {
            // GetContact runs after the contact is in a group, and the returned object is kept so
            // the later asserts show whether events update that same instance.
            Contact bob = TestSetup.NewContact("sip:bob@example.com", "Bob");
            client.ContactManager.AddGroup("Team").Add(bob);
            LyncAddinContact kept = (LyncAddinContact)contactManager.GetContact(AddinURI.Create(bob.Uri));
            Assert.Equal("Bob", kept.Name);
            // The endpoint change below comes after Initialize. The final step shows that the same
            // kind of change is no longer applied after Disable.
            contactManager.Initialize();

            bob.SetContactInformation(ContactInformationType.ContactEndpoints, new List<object>
            {
                new ContactEndpoint(ContactEndpointType.WorkPhone, "tel:+4930123"),
                new ContactEndpoint(ContactEndpointType.MobilePhone, "tel:+49170")
            });
            // Each endpoint lands under its own PhoneNumberType key, and the diallable number
            // drops the tel: prefix, e.g. "tel:+4930123" gives "+4930123".
            Assert.Equal("+4930123", kept.Phones[PhoneNumberType.Work].DiallableNumber);
            Assert.Equal("+49170", kept.Phones[PhoneNumberType.Mobile].DiallableNumber);

            // The IM modality of this conversation is not connected yet, so the first away change
            // must not list the contact as a dropped session.
            Conversation conversation = client.ConversationManager.AddConversation();
            conversationManager.ConversationAdded(new LNConversation(conversation));
            Dictionary<ContactInformationType, object> away = new Dictionary<ContactInformationType, object>
            {
                { ContactInformationType.ActivityId, "away" },
                { ContactInformationType.Availability, (int)ContactAvailability.Away }
            };
            bob.SetContactInformation(away);
            Assert.Empty(conversationManager.DroppedIMSessions);

            // With IM connected, the same away change is sent twice, yet DroppedIMSessions is
            // expected to hold the contact's URI only once.
            conversation.Modalities[ModalityTypes.InstantMessage].State = ModalityState.Connected;
            bob.SetContactInformation(away);
            bob.SetContactInformation(away);
            Assert.Equal(new[] { AddinURI.Create(bob.Uri) }, conversationManager.DroppedIMSessions);

            // After Disable, clearing the endpoints leaves both phones on the kept contact, so the
            // contact no longer follows changes.
            contactManager.Disable();
            bob.SetContactInformation(ContactInformationType.ContactEndpoints, new List<object>());
            Assert.Equal(2, kept.Phones.Count);
        }

        [Fact]
        public void ContactsForUrisNumbersAndTheUser()
        {
            // An unknown SIP URI yields null rather than a new contact. A tel URI yields a contact
            // named by its digits, with dashes removed: "tel:+49-30-123" gives "+4930123".
            Assert.Null(contactManager.GetContact(AddinURI.Create("sip:nobody@example.com")));
            IContact number = contactManager.BuildContactFromTel(new TelURI("tel:+49-30-123"));
            Assert.Equal("+4930123", number.Name);
            Assert.True(number.SipUri.IsTel);
            // The upper-case URI still counts as the user, so the self check is expected to ignore
            // case.
            Assert.True(contactManager.IsSelf(new LNContact(new Contact("SIP:Me@Example.com"))));
            Assert.False(contactManager.IsSelf(new LNContact(new Contact("sip:bob@example.com"))));
        }

        [Fact]
        public void ConversationsAndParticipantsAreKeptAndDropped()
        {
            Contact bob = TestSetup.NewContact("sip:bob@example.com", "Bob");
            Contact carol = TestSetup.NewContact("sip:carol@example.com", "Carol");
            client.ContactManager.AddDirectoryContact(bob);
            client.ContactManager.AddDirectoryContact(carol);
            Conversation conversation = client.ConversationManager.AddConversation();
            conversation.AddParticipant(bob);
            conversationManager.ConversationAdded(new LNConversation(conversation));
            // The same native conversation is reported twice; Single then requires that only one
            // conversation was kept.
            conversationManager.ConversationAdded(new LNConversation(conversation));
            LyncAddinConversation kept = conversationManager.Conversations.Single();
            Assert.Equal(new[] { "Bob" }, kept.Participants.Values.Select(contact => contact.Name));

            // The participant is added to the native conversation before ParticipantAdded is
            // called, and removed from it before ParticipantRemoved, as the client would do.
            Participant carolInCall = conversation.AddParticipant(carol);
            conversationManager.ParticipantAdded(new LNParticipant(carolInCall));
            Assert.Equal(2, kept.Participants.Count);
            conversation.RemoveParticipant(carolInCall);
            conversationManager.ParticipantRemoved(new LNParticipant(carolInCall));
            Assert.Equal(new[] { "Bob" }, kept.Participants.Values.Select(contact => contact.Name));

            // No modality is connected yet. Connecting only the AudioVideo modality is enough to
            // count as an active call.
            Assert.False(conversationManager.IsAnyConversationInActiveCallState());
            conversation.Modalities[ModalityTypes.AudioVideo].State = ModalityState.Connected;
            Assert.True(conversationManager.IsAnyConversationInActiveCallState());

            // The removal comes after Initialize, and it must clear both the conversation list and
            // ActiveConversation.
            conversationManager.Initialize();
            client.ConversationManager.RemoveConversation(conversation);
            Assert.Empty(conversationManager.Conversations);
            Assert.Null(conversationManager.ActiveConversation);
        }

        [Fact]
        public void ParticipantsSkipTheUserAndKeepANumberThatResolvesToASipContact()
        {
            // The directory contact's work phone equals the bare tel participant's number. The
            // participant is still expected to stay a tel entry named by its number, and to be the
            // only entry listed.
            Contact bob = TestSetup.NewContact("sip:bob@example.com", "Bob");
            bob.SetContactInformation(ContactInformationType.ContactEndpoints, new List<object> { new ContactEndpoint(ContactEndpointType.WorkPhone, "tel:+4930123") });
            client.ContactManager.AddDirectoryContact(bob);
            Conversation conversation = client.ConversationManager.AddConversation();
            conversation.AddParticipant(new Contact("tel:+4930123"));

            ContactDictionary participants = NativeAPI.ConversationUtils.GetParticipants(new LNConversation(conversation));

            IContact caller = participants.Values.Single();
            Assert.Equal("+4930123", caller.Name);
            Assert.True(caller.SipUri.IsTel);
        }

        [Fact]
        public void AnUnknownNumberTakesPartAsItsNumber()
        {
            // Participants are listed in the order they joined, keyed by URI. The directory
            // contact shows its display name and the unknown number shows its digits.
            client.ContactManager.AddDirectoryContact(TestSetup.NewContact("sip:bob@example.org", "Bob Jones"));
            Conversation conversation = client.ConversationManager.AddConversation();
            conversation.AddParticipant(client.ContactManager.GetContactByUri("sip:bob@example.org"));
            conversation.AddParticipant(new Contact("tel:+4940999"));

            conversationManager.ConversationAdded(new LNConversation(conversation));

            ContactDictionary participants = conversationManager.Conversations.Single().Participants;
            Assert.Equal("sip:bob@example.org=Bob Jones, tel:+4940999=+4940999", String.Join(", ", participants.Select(p => p.Key + "=" + p.Value.Name)));
        }

        [Fact]
        public void AContactListEntryIsTheNamedContactItsNameStartsWith()
        {
            // The nameless contact is added before the named one, yet the lookup must return the
            // named one. The entry text "Bob Jones - Available" begins with that contact's name.
            Group team = client.ContactManager.AddGroup("Team");
            team.Add(new Contact("sip:noname@example.com"));
            team.Add(TestSetup.NewContact("sip:bob@example.com", "Bob Jones"));
            ContactCardHandler handler = new ContactCardHandler(bootstrapper);

            Assert.Equal(AddinURI.Create("sip:bob@example.com"), handler.GetContactOfEntry("Bob Jones - Available").SipUri);
            // An entry whose name matches no contact in the list gives null.
            Assert.Null(handler.GetContactOfEntry("Carol - Away"));
        }

        [Fact]
        public void SigningOutDisablesAndSigningBackInRestartsOnANewBootstrapper()
        {
            // The client manager is placed and initialized here because this test needs it, unlike
            // the constructor's two managers.
            LyncClientManager clientManager = new LyncClientManager(bootstrapper);
            TestSetup.Place(bootstrapper, "clientManager", clientManager);
            clientManager.Initialize();

            // Signing out must log the bootstrapper's Disable. After a 700 ms wait, the log must
            // still show no restart, so signing out alone never restarts.
            client.ChangeState(ClientState.SigningOut, 0);
            client.ChangeState(ClientState.SignedOut, 0);
            Assert.Contains("LyncBootstrapper: Disable", TestSetup.ReadLog());
            Thread.Sleep(700);
            Assert.DoesNotContain("restarting", TestSetup.ReadLog());

            // The new bootstrapper's ConstructAll needs WPF, so under Mono the restart stops there.
            client.ChangeState(ClientState.SignedIn, 0);
            // Polls every 100 ms until "Restart failed" is logged or five seconds pass, then
            // checks that the restart began and asked for a new instance.
            DateTime deadline = DateTime.Now.AddSeconds(5);
            while (!TestSetup.ReadLog().Contains("Restart failed") && DateTime.Now < deadline)
            {
                Thread.Sleep(100);
            }
            Assert.Contains("Client signed back in; restarting the add-in.", TestSetup.ReadLog());
            Assert.Contains("getNewInstance", TestSetup.ReadLog());
        }

        [Fact]
        public void StartedBeforeTheClientTheAddinInitializesOnceTheUserSignsIn()
        {
            // The add-in starts with no client at all; InitializeWhenSignedIn is expected to wait
            // until a client exists and has signed in.
            LyncClient.SetClient(null);
            TestSetup.Place(bootstrapper, "clientManager", new LyncClientManager(bootstrapper));
            TestSetup.Place(bootstrapper, "presenceNotificationService", new Galdevia.UCA.PresenceNotificationService.Server.UcaPresenceNotificationService(bootstrapper));
            LyncClientManager.InitializeWhenSignedIn(bootstrapper);

            // The new client is given the user's presence and a contact in a group before it
            // starts signing in.
            LyncClient later = new LyncClient(TestSetup.SelfUri);
            PresenceTests.SetPresence(later.Self.Contact, ContactAvailability.Free, 255);
            Contact bob = TestSetup.NewContact("sip:bob@example.com", "Bob");
            later.ContactManager.AddGroup("Team").Add(bob);
            later.ChangeState(ClientState.SigningIn, 0);
            LyncClient.SetClient(later);
            // The kept contact comes from the new client once SetClient has made it current.
            LyncAddinContact kept = (LyncAddinContact)contactManager.GetContact(AddinURI.Create(bob.Uri));
            List<object> phones = new List<object> { new ContactEndpoint(ContactEndpointType.WorkPhone, "tel:+4930123") };
            // Even after 700 ms while the client is still only signing in, an endpoint change must
            // not reach the kept contact.
            Thread.Sleep(700);
            bob.SetContactInformation(ContactInformationType.ContactEndpoints, phones);
            Assert.Empty(kept.Phones);

            later.ChangeState(ClientState.SignedIn, 0);
            DateTime deadline = DateTime.Now.AddSeconds(5);
            // After SignedIn, initialization finishes later, so the endpoint change is re-sent
            // every 100 ms until the phone appears or five seconds pass.
            while (kept.Phones.Count == 0 && DateTime.Now < deadline)
            {
                Thread.Sleep(100);
                bob.SetContactInformation(ContactInformationType.ContactEndpoints, phones);
            }
            Assert.Equal("+4930123", kept.Phones[PhoneNumberType.Work].DiallableNumber);
        }

        [Fact]
        public void RecoveringFromSuspendOnlyTellsTheActiveProvider()
        {
            // Writes a user settings file with an active provider and MWI off. The finally block
            // deletes it so later tests read the defaults again.
            string settings = Path.Combine(Utilities.GetUserConfigDirectoryPath(), ConfigurationDataManager.SettingsFileName);
            File.WriteAllText(settings, "<Settings><ActiveProviderType>iporest</ActiveProviderType><MWISupported>false</MWISupported></Settings>");
            try
            {
                TestSetup.Place(bootstrapper, "configurationDataManager", new ConfigurationDataManager(bootstrapper, new Lync2010Addin.RegistryHelper()));
                PreferredDeviceManager deviceManager = new PreferredDeviceManager(bootstrapper);
                TestSetup.Place(bootstrapper, "preferredDeviceManager", deviceManager);
                TestSetup.Place(bootstrapper, "clientManager", new LyncClientManager(bootstrapper));
                NativeAPI.GetNativeClient.SubscribeToLifeCycleEvents();
                // The provider type is looked up in upper case but equals the one read from the
                // lower-case setting.
                Assert.Equal(ProviderType.GetProviderType("IPOREST"), deviceManager.ActiveProvider.GetProviderType());
                Assert.False(bootstrapper.FeaturePolicy.IsMWISupported);
                // The log is cleared here so the asserts below see only lines from the state
                // changes.
                File.Delete(TestSetup.LogFile);

                client.ChangeState(ClientState.SigningOut, 0);
                // Signing out and then signing in again with this status code must tell the active
                // provider it recovers from suspend, without disabling the add-in.
                client.ChangeState(ClientState.SigningIn, unchecked((int)0x80C80025));

                Assert.Contains("iporest recovers from suspend mode", TestSetup.ReadLog());
                Assert.DoesNotContain("Disable", TestSetup.ReadLog());
                NativeAPI.GetNativeClient.UnSubscribeToLifeCycleEvents();
            }
            finally
            {
                File.Delete(settings);
            }
        }

    }
}
