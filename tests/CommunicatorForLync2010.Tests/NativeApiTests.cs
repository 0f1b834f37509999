using System.Collections.Generic;
using System.Linq;
using Framework;
using LyncAddin;
using LyncAddin.LyncNativeInterfaces;
using Lync2010Addin;
using Microsoft.Lync.Model;
using Microsoft.Lync.Model.Conversation;
using Microsoft.Lync.Model.Extensibility;
using Xunit;

namespace CommunicatorForLync2010.Tests
{
    /// <summary>
    /// Calls through NativeAPI against the test client, checking what each wrapper reads from or
    /// changes in the client.
    /// </summary>
    public class NativeApiTests
    {
        private const string AliceUri = "sip:alice@example.com";

        private static LyncClient Boot()
        {
            LyncClient client;
            TestSetup.Boot(out client);
            return client;
        }

        /// <summary>
        /// The managers are placed so that contact and conversation events raised through NativeAPI
        /// have somewhere to go.
        /// </summary>
        private static Lync2010Addin.LyncBootstrapper BootWithManagers(out LyncClient client)
        {
            Lync2010Addin.LyncBootstrapper bootstrapper = TestSetup.Boot(out client);
            TestSetup.Place(bootstrapper, "contactManager", new LyncAddinContactManager(bootstrapper));
            TestSetup.Place(bootstrapper, "conversationManager", new LyncAddinConversationManager(bootstrapper));
            return bootstrapper;
        }

        private static Contact AddAlice(LyncClient client)
        {
            Contact alice = TestSetup.NewContact(AliceUri, "Alice");
            client.ContactManager.AddGroup("Team").Add(alice);
            return alice;
        }

        private static void SetPhone(Contact contact, ContactEndpointType type, string uri)
        {
            contact.SetContactInformation(ContactInformationType.ContactEndpoints, new List<object> { new ContactEndpoint(type, uri) });
        }

        private static void SetActivity(Contact contact, string activityId, ContactAvailability availability)
        {
            contact.SetContactInformation(new Dictionary<ContactInformationType, object>
            {
                { ContactInformationType.ActivityId, activityId },
                { ContactInformationType.Availability, (int)availability }
            });
        }

        [Fact]
        public void ContactUtils_ListsContactsOnceAndReadsDuplicatesAndActivity()
        {
            LyncClient client = Boot();
            Contact alice = AddAlice(client);
            Contact bob = TestSetup.NewContact("sip:bob@example.com", "Bob");
            client.ContactManager.AddGroup("Friends").Add(bob);
            // Alice is also put in the last group, so she sits in two groups.
            client.ContactManager.Groups.Last().Add(alice);

            List<ILContact> contacts = NativeAPI.ContactUtils.GetContacts(client.ContactManager);
            // A contact in two groups is listed once, in the order contacts are first met.
            Assert.Equal(new[] { AliceUri, bob.Uri }, contacts.ConvertAll(c => c.Uri));
            Assert.True(NativeAPI.ContactUtils.HasContactDuplicate(AliceUri));
            Assert.False(NativeAPI.ContactUtils.HasContactDuplicate(bob.Uri));

            SetActivity(alice, "busy", ContactAvailability.Busy);
            alice.SetContactInformation(ContactInformationType.CustomActivity, new List<object> { "On site" });
            // The activity read back is the availability number, not the activity id string.
            Assert.Equal((int)ContactAvailability.Busy, NativeAPI.ContactUtils.GetContactActivity(new LNContact(alice)));
            Assert.Equal(new object[] { "On site" }, NativeAPI.ContactUtils.GetCustomActivityList(new LNContact(alice)));
        }

        [Fact]
        public void ContactUtils_SubscriptionRefreshesPhonesUntilUnsubscribed()
        {
            LyncClient client;
            LyncAddinContactManager manager = BootWithManagers(out client).ContactManager;
            Contact alice = AddAlice(client);
            AddinURI uri = AddinURI.Create(AliceUri);
            Assert.Empty(((LyncAddinContact)manager.GetContact(uri)).Phones);

            // After subscribing, the endpoint change refreshes the phones of the contact held by
            // the manager.
            NativeAPI.ContactUtils.SubscribeToContactChangeEvents(new LNContact(alice));
            SetPhone(alice, ContactEndpointType.MobilePhone, "tel:+491701");
            IDictionary<PhoneNumberType, Tel> phones = ((LyncAddinContact)manager.GetContact(uri)).Phones;
            Assert.Equal(new TelURI("tel:+491701"), phones[PhoneNumberType.Mobile]);

            // After unsubscribing, replacing the endpoints with a work phone leaves the phones
            // read earlier holding only the mobile entry.
            NativeAPI.ContactUtils.UnSubscribeToContactChangeEvents(new LNContact(alice));
            SetPhone(alice, ContactEndpointType.WorkPhone, "tel:+49301");
            Assert.Equal(new[] { PhoneNumberType.Mobile }, phones.Keys);
        }

        [Fact]
        public void ContactUtils_AwayDuringAnIMSessionMarksTheSessionDropped()
        {
            LyncClient client;
            LyncAddinConversationManager conversations = BootWithManagers(out client).ConversationManager;
            Contact alice = AddAlice(client);
            Conversation native = client.ConversationManager.AddConversation();
            native.Modalities[ModalityTypes.InstantMessage].State = ModalityState.Connected;
            // The conversation is put into the list directly, without ConversationAdded, and its
            // IM modality is already connected.
            conversations.Conversations.Add(new LyncAddinConversation { NativeConversation = new LNConversation(native) });
            NativeAPI.ContactUtils.SubscribeToContactChangeEvents(new LNContact(alice));

            // Busy does not mark the session dropped; Away does.
            SetActivity(alice, "busy", ContactAvailability.Busy);
            Assert.Empty(conversations.DroppedIMSessions);
            SetActivity(alice, "away", ContactAvailability.Away);
            Assert.Equal(new[] { AddinURI.Create(AliceUri) }, conversations.DroppedIMSessions);
        }

        [Fact]
        public void NativeClient_ReadsSelfStateAndPhones()
        {
            LyncClient client = Boot();
            SetPhone(client.Self.Contact, ContactEndpointType.WorkPhone, "tel:+4930100");
            ILNativeClient native = NativeAPI.GetNativeClient;

            Assert.Equal(TestSetup.SelfUri, native.Uri);
            Assert.Equal(TestSetup.SelfUri, native.GetSelfURI);
            Assert.Equal("tel:+4930100", native.GetSelfWorkPhone);
            Assert.Equal(new TelURI("tel:+4930100"), native.GetMyPhoneNumber(PhoneNumberType.Work));
            // A missing phone type returns the shared Tel.EMPTY instance, not null.
            Assert.Same(Tel.EMPTY, native.GetMyPhoneNumber(PhoneNumberType.Mobile));

            // IsClientSignBack holds for SignedIn and SigningIn but not SignedOut;
            // ClientIsSignedIn holds only for SignedIn.
            Assert.True(native.ClientIsSignedIn && native.IsClientSignBack);
            client.ChangeState(ClientState.SigningIn, 0);
            Assert.False(native.ClientIsSignedIn);
            Assert.True(native.IsClientSignBack);
            client.ChangeState(ClientState.SignedOut, 0);
            Assert.False(native.IsClientSignBack);

            Assert.True(native.ClientIsRunning);
            // Without a client, ClientIsRunning is false.
            LyncClient.SetClient(null);
            Assert.False(native.ClientIsRunning);
        }

        [Fact]
        public void NativeClient_FindsContactsByUriAndByWorkPhoneSearch()
        {
            LyncClient client = Boot();
            Contact alice = AddAlice(client);
            Contact desk = TestSetup.NewContact("sip:desk@example.com", "Desk +4930100");
            desk.SetContactInformation(ContactInformationType.WorkPhone, "+4930100200");
            Contact reception = TestSetup.NewContact("sip:reception@example.com", "Reception +4930100");
            reception.SetContactInformation(ContactInformationType.WorkPhone, "+4930100");
            client.ContactManager.AddDirectoryContact(desk);
            client.ContactManager.AddDirectoryContact(reception);
            ILNativeClient native = NativeAPI.GetNativeClient;

            Assert.Null(native.GetContactByUri("sip:nobody@example.com"));
            // The URI search ignores case: "ALICE" finds Alice.
            Assert.Same(alice, native.NativeContactSearch(AddinURI.Create("sip:ALICE@example.com"), "DisplayName").NativeObject);

            // Number search returns nothing until the global address list has synced. After that,
            // the result must have exactly this work phone, so the desk contact, whose number only
            // starts with it, is not returned.
            Assert.Null(native.NativeContactSearch("+4930100", "DisplayName"));
            client.ContactManager.SetSearchProviderStatus(SearchProviders.GlobalAddressList, SearchProviderStatusType.SyncSucceeded);
            Assert.Same(reception, native.NativeContactSearch("+4930100", "DisplayName").NativeObject);

            // A result without a work phone is skipped, not an error.
            client.ContactManager.AddDirectoryContact(TestSetup.NewContact("sip:carl@example.com", "Carl +4930777"));
            Assert.Null(native.NativeContactSearch("+4930777", "DisplayName"));
            Contact carl = TestSetup.NewContact("sip:carl2@example.com", "Carl +4930777");
            carl.SetContactInformation(ContactInformationType.WorkPhone, "+4930777");
            client.ContactManager.AddDirectoryContact(carl);
            Assert.Same(carl, native.NativeContactSearch("+4930777", "DisplayName").NativeObject);
        }

        [Fact]
        public void NativeClient_OpensAConversationWindowAndLogsAFailedRelease()
        {
            LyncClient client = Boot();
            Contact alice = AddAlice(client);
            LyncAddinConversation conversation = new LyncAddinConversation();

            // Index 1 is Alice because index 0 is the signed-in user; the opened conversation and
            // its window are stored on the add-in conversation.
            NativeAPI.GetNativeClient.CreateConversationWindow(AddinURI.Create(AliceUri), conversation);
            Conversation opened = Assert.Single(client.ConversationManager.Conversations);
            Assert.Same(alice, opened.Participants[1].Contact);
            Assert.Same(opened, conversation.NativeConversation.NativeObject);
            Assert.Same(opened, ((ConversationWindow)conversation.NativeConversationWindow.NativeObject).Conversation);

            // Only log lines written after this length are checked, so older failures cannot
            // satisfy the assert.
            int logLength = TestSetup.ReadLog().Length;
            NativeAPI.GetNativeClient.ReleaseInstance();
            Assert.Contains("release communicator instance failed", TestSetup.ReadLog().Substring(logLength));
        }

        [Fact]
        public void ConversationUtils_ReadsAndChangesParticipants()
        {
            LyncClient client = Boot();
            Contact alice = AddAlice(client);
            Conversation native = client.ConversationManager.AddConversation();
            LNConversation conversation = new LNConversation(native);
            ILConversationUtils utils = NativeAPI.ConversationUtils;

            utils.AddParticipant(conversation, new LNContact(alice));
            // The signed-in user comes first, and every URI is followed by ";".
            Assert.Equal(TestSetup.SelfUri + ";" + AliceUri + ";", utils.GetStringParticipantList(conversation));
            Assert.Equal(2, utils.GetParticipantCount(conversation));
            Assert.True(utils.IsConversationInConversationManager(client.ConversationManager, conversation));
            // A conversation that was not created through the client's manager is not found in it.
            Assert.False(utils.IsConversationInConversationManager(client.ConversationManager, new LNConversation(new Conversation(alice))));
            Assert.Equal(conversation, Assert.Single(utils.GetNativeConversations));

            LNParticipant participant = new LNParticipant(native.Participants[1]);
            Assert.Equal(AliceUri, utils.GetContactURI(participant));
            Assert.Same(native, utils.GetConversation(participant).NativeObject);
            // The contact match ignores case in the scheme and the address.
            Assert.True(utils.IsContactInParticipantConversation(new LyncAddinContact("A", AddinURI.Create("SIP:Alice@example.com")), participant));
            Assert.False(utils.IsContactInParticipantConversation(new LyncAddinContact("B", AddinURI.Create("sip:bob@example.com")), participant));

            // Removal also ignores case; once both are gone, the list text is a message rather
            // than an empty string.
            utils.RemoveParticipant(conversation, AddinURI.Create("SIP:ALICE@example.com"));
            utils.RemoveParticipant(conversation, AddinURI.Create(TestSetup.SelfUri));
            Assert.Equal("The contact list is empty.", utils.GetStringParticipantList(conversation));
        }

        [Fact]
        public void ConversationUtils_WindowMovesResizesAndCloses()
        {
            LyncClient client = Boot();
            ILConversationUtils utils = NativeAPI.ConversationUtils;
            LNConversation conversation = new LNConversation(client.ConversationManager.AddConversation());

            ILConversationWindow window = utils.GetConversationWindow(conversation);
            window.Move(10, 20);
            window.Resize(300, 400);
            // Move sets Left and Top, and Resize sets Width and Height.
            Assert.Equal(new[] { 10, 20, 300, 400 }, new[] { window.Left, window.Top, window.Width, window.Height });
            Assert.Equal(conversation, utils.GetConversation(window));
            // Asking again returns the same window until it is closed; after Close a different
            // window is handed out.
            Assert.Equal(window, utils.GetConversationWindow(conversation));

            window.Close();
            Assert.NotEqual(window, utils.GetConversationWindow(conversation));
        }

        [Fact]
        public void ConversationUtils_SendsPlainAndHtmlOnlyWhenTheModalityCanSend()
        {
            LyncClient client = Boot();
            ILConversationUtils utils = NativeAPI.ConversationUtils;
            LNConversation conversation = new LNConversation(client.ConversationManager.AddConversation());
            InstantMessageModality modality = (InstantMessageModality)conversation.NativeConversation.Modalities[ModalityTypes.InstantMessage];

            utils.SendIMMessage(conversation, "hello");
            utils.SendIMMessageHTML(conversation, "<b>hi</b>");
            // Once the modality cannot send, both calls drop their message without error, so only
            // the first two are recorded.
            modality.CanSendMessages = false;
            utils.SendIMMessage(conversation, "lost");
            utils.SendIMMessageHTML(conversation, "<i>lost</i>");

            Assert.Equal(2, modality.SentMessages.Count);
            Assert.Equal("hello", modality.SentMessages[0][InstantMessageContentType.PlainText]);
            Assert.Equal("<b>hi</b>", modality.SentMessages[1][InstantMessageContentType.Html]);
        }

        [Fact]
        public void ValueMaps_HandOutTheClientNumbers()
        {
            Boot();
            // The NativeAPI value maps return the client's own enum numbers.
            Assert.Equal((int)ContactInformationType.ContactEndpoints, NativeAPI.ContactInformationType.ContactEndpoints);
            Assert.Equal((int)ContactAvailability.Away, NativeAPI.ContactAvailability.Away);
            Assert.Equal((int)ContactEndpointType.WorkPhone, NativeAPI.ContactEndpointType.WorkPhone);
        }
    }
}
