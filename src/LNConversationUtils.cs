/*
 * Adapts the Lync SDK conversation API to the ILConversationUtils interface. It subscribes to
 * conversation and participant events and forwards each one, wrapped as LNConversation or
 * LNParticipant, to the bootstrapper's LyncAddinConversationManager. Its other methods unwrap the
 * interface objects through NativeObject to query or change SDK conversations and windows, or to
 * send instant messages. Conversation-added events are first queued onto the WPF dispatcher, and
 * only then are participant events hooked for that conversation.
 */
using System;
using System.Collections.Generic;
using Microsoft.Lync.Model;
using Microsoft.Lync.Model.Conversation;
using System.Text;
using System.Diagnostics;
using LyncAddin;
using LyncAddin.LyncNativeInterfaces;

using Framework;

using Unity;
using CommonServiceLocator;
using Galdevia.UCA.Logger;

using System.Windows;
using System.Windows.Threading;

namespace Lync2010Addin
{
    /// <summary>
    /// Every method that unwraps NativeObject casts it straight to the SDK type, so it needs
    /// wrappers from this assembly.
    /// </summary>
    public class LNConversationUtils : ILConversationUtils
    {
        private const String LOGTAG = "LNConversationUtils: ";

        /// <summary>
        /// Gives access to the conversation manager and contact manager that the events and lookups
        /// below use.
        /// </summary>
        private LyncBootstrapper myBootstrapper;

        public LNConversationUtils(LyncBootstrapper bootstrapper)
        {
            this.myBootstrapper = bootstrapper;
        }

        public ILConversationHelper CreateConversationHelper(LyncAddinConversation conversation)
        {
            return new LNConversationHelper(myBootstrapper, conversation);
        }

        /// <summary>
        /// Returns a fixed message for a conversation with no participants. Otherwise it joins each
        /// participant's URI with a trailing semicolon; for example, two participants give
        /// "uriA;uriB;".
        /// </summary>
        public string GetStringParticipantList(ILConversation conversation)
        {
            IList<Participant> participants = ((Conversation)conversation.NativeObject).Participants;

            StringBuilder strBuilder = new StringBuilder();
            if (participants.Count == 0)
                return "The contact list is empty.";
            else
            {
                foreach (Participant participant in participants)
                {
                    strBuilder.Append(participant.Contact.Uri + ";");
                }
            }

            return strBuilder.ToString();
        }

        /// <summary>
        /// A null manager is ignored. Otherwise it must be an SDK ConversationManager, or the cast
        /// throws.
        /// </summary>
        public void SubscribeToConversationEvents(Object cm)
        {
           if(cm != null)
           {
               ConversationManager conversations = (ConversationManager)cm;
               conversations.ConversationAdded += new EventHandler<ConversationManagerEventArgs>(ConversationAdded);
               conversations.ConversationRemoved += new EventHandler<ConversationManagerEventArgs>(ConversationRemoved);
           }
        }

        /// <summary>
        /// Removing a newly built delegate works because delegates with the same target and method
        /// compare equal.
        /// </summary>
        public void UnSubscribeToConversationEvents(Object cm)
        {
            if (cm != null)
            {
                ConversationManager conversations = (ConversationManager)cm;
                conversations.ConversationAdded -= new EventHandler<ConversationManagerEventArgs>(ConversationAdded);
                conversations.ConversationRemoved -= new EventHandler<ConversationManagerEventArgs>(ConversationRemoved);
            }
        }

        /// <summary>
        /// The handler returns at once, and the work runs later on the application's UI thread,
        /// ahead of lower-priority dispatcher operations.
        /// </summary>
        void ConversationAdded(Object sender, ConversationManagerEventArgs e)
        {
            //Setting the dispatcher operation to send to take care of the case where someone calls EndP2PCallBack (uses queued operations)
            //in the ConversationAdded event - UCA:14440
            Application.Current.Dispatcher.BeginInvoke(
                new Action(() =>
                {
                    OnConversationAdded(e);
                }),
                DispatcherPriority.Send);
           
        }

        /// <summary>
        /// The conversation is reported to the manager before its participant events are hooked, so
        /// participants present at that moment are not reported through ParticipantAdded.
        /// </summary>
        void OnConversationAdded(ConversationManagerEventArgs e)
        {
            ((LyncAddinConversationManager)myBootstrapper.ConversationManager).ConversationAdded(new LNConversation(e.Conversation));

            e.Conversation.ParticipantAdded += new EventHandler<ParticipantCollectionChangedEventArgs>(ParticipantAdded);
            e.Conversation.ParticipantRemoved += new EventHandler<ParticipantCollectionChangedEventArgs>(ParticipantRemoved);    
        }

        /// <summary>
        /// Runs on the thread that raised the event. It reports the removal and unhooks the
        /// participant handlers hooked in OnConversationAdded.
        /// </summary>
        void ConversationRemoved(Object sender, ConversationManagerEventArgs e)
        {
            ((LyncAddinConversationManager)myBootstrapper.ConversationManager).ConversationRemoved(new LNConversation(e.Conversation));

            e.Conversation.ParticipantAdded -= new EventHandler<ParticipantCollectionChangedEventArgs>(ParticipantAdded);
            e.Conversation.ParticipantRemoved -= new EventHandler<ParticipantCollectionChangedEventArgs>(ParticipantRemoved);     
        }

        /// <summary>
        /// Each event gets a new LNParticipant wrapper; LNParticipant equality compares the native
        /// participants, so separate wrappers for one participant match.
        /// </summary>
        void ParticipantAdded(Object sender, ParticipantCollectionChangedEventArgs e)
        {
            ((LyncAddinConversationManager)myBootstrapper.ConversationManager).ParticipantAdded(new LNParticipant(e.Participant));
        }

        void ParticipantRemoved(Object sender, ParticipantCollectionChangedEventArgs e)
        {
            ((LyncAddinConversationManager)myBootstrapper.ConversationManager).ParticipantRemoved(new LNParticipant(e.Participant));
        }

        public int GetParticipantCount(ILConversation con)
        {
            Microsoft.Lync.Model.Conversation.Conversation conversation = (Microsoft.Lync.Model.Conversation.Conversation)con.NativeObject;
            return conversation.Participants.Count;
        }

        /// <summary>
        /// Skips the local user and participants whose URI does not parse, and drops any that end
        /// up with no contact. Contacts are keyed by their SipUri, including contacts built from a
        /// tel number.
        /// </summary>
        public ContactDictionary GetParticipants(ILConversation con)
        {
           
            Microsoft.Lync.Model.Conversation.Conversation conversation = (Microsoft.Lync.Model.Conversation.Conversation)con.NativeObject;
            IList<Participant> participants = conversation.Participants;

            ContactDictionary contacts = new ContactDictionary();

            foreach (Participant participant in participants)
            {
                if (!participant.IsSelf)
                {
                    IContact contact = null;
                    AddinURI uri = AddinURI.Create(participant.Contact.Uri);
                    if (!AddinURI.IsNullOrEmpty(uri))
                    {
                        contact = myBootstrapper.ContactManager.GetContact(uri);
                        // A tel URI whose lookup gave no contact or a SIP contact is replaced by a
                        // contact built from the number.
                        if (uri.IsTel && (contact == null || contact.SipUri.IsSip))
                            contact = myBootstrapper.ContactManager.BuildContactFromTel((Tel)uri);
                        if (contact != null)
                        {
                            contacts.Add(contact.SipUri, contact);
                        }
                    }
                }
            }

            return contacts;
        }

        /// <summary>
        /// Checks whether the SDK manager's conversation collection holds this wrapper's native
        /// conversation.
        /// </summary>
        public bool IsConversationInConversationManager(Object cm, ILConversation con)
        {
            ConversationManager convers = (ConversationManager)cm;
            Microsoft.Lync.Model.Conversation.Conversation conversation = (Microsoft.Lync.Model.Conversation.Conversation)con.NativeObject;

            return convers.Conversations.Contains(conversation);
        }

        /// <summary>
        /// Scans every participant of the conversation this participant belongs to. It stops and
        /// logs at the first URI match, and returns false if none match.
        /// </summary>
        public bool IsContactInParticipantConversation(IContact contact, ILParticipant participant)
        {
            Participant p = (Participant)participant.NativeObject;

            foreach (Participant thisP in p.Conversation.Participants)
            {
                if (contact.SipUri.IntelligentEquals(thisP.Contact.Uri))
                {
                    ServiceLocator.Current.GetInstance<ILogger>().Write(System.Diagnostics.TraceEventType.Verbose, LOGTAG + "Lookup Contact: found " + contact.Name + " in Lync conversation");
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Goes through the SDK automation object on each call and returns a new wrapper every
        /// time.
        /// </summary>
        public ILConversationWindow GetConversationWindow(ILConversation con)
        {
            Microsoft.Lync.Model.Conversation.Conversation conversation = (Microsoft.Lync.Model.Conversation.Conversation)con.NativeObject;

            return new LNConversationWindow(LyncClient.GetAutomation().GetConversationWindow(conversation));
        }

        /// <summary>
        /// Builds a new list on every get. The list is empty when GetClient returns null.
        /// </summary>
        public IList<ILConversation> GetNativeConversations
        {
            get { 
                IList<ILConversation> conversations = new List<ILConversation>();
                LyncClient client = LyncClient.GetClient();
                if(client != null)
                {
                    foreach(Microsoft.Lync.Model.Conversation.Conversation c in client.ConversationManager.Conversations)
                    {
                        conversations.Add(new LNConversation(c));
                    }
                }
                return conversations;
            }
        }

        /// <summary>
        /// Both wrappers must hold SDK objects, a Conversation and a Contact, or the casts throw.
        /// </summary>
        public void AddParticipant(ILConversation conver, ILContact con)
        {
            Microsoft.Lync.Model.Conversation.Conversation convResult = (Microsoft.Lync.Model.Conversation.Conversation)conver.NativeObject;
            convResult.AddParticipant((Microsoft.Lync.Model.Contact)con.NativeObject);
        }

        /// <summary>
        /// Does nothing when either argument is null. Only the first participant whose URI matches,
        /// ignoring case, is removed; a miss is logged.
        /// </summary>
        public void RemoveParticipant(ILConversation conver, AddinURI uri)
        {
            if(conver == null || uri == null)
            {
                return;
            }

            Microsoft.Lync.Model.Conversation.Conversation nativeConv = (Microsoft.Lync.Model.Conversation.Conversation)conver.NativeObject;
            Participant removeParticipant = null;
            foreach (Participant p in nativeConv.Participants)
            {
                if (uri.Uri.Equals(p.Contact.Uri, StringComparison.InvariantCultureIgnoreCase))
                {
                    removeParticipant = p;
                    break;
                }
            }

            if(removeParticipant != null)
            {
                ServiceLocator.Current.GetInstance<ILogger>().Write(System.Diagnostics.TraceEventType.Verbose, LOGTAG + "RemoveParticpant: " + uri.Uri);
                nativeConv.RemoveParticipant(removeParticipant);
            }
            else
            {
                ServiceLocator.Current.GetInstance<ILogger>().Write(System.Diagnostics.TraceEventType.Verbose, LOGTAG + "RemoveParticpant: contact not found");
            }


        }

        /// <summary>
        /// Each call wraps the window's native conversation in a new LNConversation.
        /// </summary>
        public ILConversation GetConversation(ILConversationWindow conWin)
        {
            Microsoft.Lync.Model.Extensibility.ConversationWindow convWin = (Microsoft.Lync.Model.Extensibility.ConversationWindow)conWin.NativeObject;

            return new LNConversation(convWin.Conversation);
        }

        public string GetContactURI(ILParticipant part)
        {
            Participant participant = (Participant)part.NativeObject;
            return participant.Contact.Uri;

        }

        public ILConversation GetConversation(ILParticipant part)
        {
            Participant participant = (Participant)part.NativeObject;

            return new LNConversation(participant.Conversation);
        }

        /// <summary>
        /// The plain-text message is sent only if the modality allows sending right now; otherwise
        /// it is dropped without notice. The modality is passed as the async state so that
        /// SendMessageCallback can complete the send.
        /// </summary>
        public void SendIMMessage(ILConversation con, string message)
        {
            Microsoft.Lync.Model.Conversation.Conversation conver = (Microsoft.Lync.Model.Conversation.Conversation)con.NativeObject;

            InstantMessageModality messageModality = (InstantMessageModality)conver.Modalities[ModalityTypes.InstantMessage];
            IDictionary<InstantMessageContentType, string> contents = new Dictionary<InstantMessageContentType, string>();
            contents.Add(InstantMessageContentType.PlainText, message);
            if (messageModality.CanInvoke(ModalityAction.SendInstantMessage))
            {
                messageModality.BeginSendMessage(contents, new AsyncCallback(SendMessageCallback), messageModality);
            }
        }

        /// <summary>
        /// Same as SendIMMessage, but the content is marked as HTML.
        /// </summary>
        public void SendIMMessageHTML(ILConversation con, string message)
        {
            Microsoft.Lync.Model.Conversation.Conversation conver = (Microsoft.Lync.Model.Conversation.Conversation)con.NativeObject;
            InstantMessageModality messageModality = (InstantMessageModality)conver.Modalities[ModalityTypes.InstantMessage];
            IDictionary<InstantMessageContentType, string> contents = new Dictionary<InstantMessageContentType, string>();
            contents.Add(InstantMessageContentType.Html, message);
            if (messageModality.CanInvoke(ModalityAction.SendInstantMessage))
            {
                messageModality.BeginSendMessage(contents, new AsyncCallback(SendMessageCallback), messageModality);
            }
        }

        /// <summary>
        /// Completes the send. A LyncClientException is only logged at Verbose level.
        /// </summary>
        private void SendMessageCallback(IAsyncResult ar)
        {
            InstantMessageModality modality = (InstantMessageModality)ar.AsyncState;
            try
            {
                modality.EndSendMessage(ar);
            }
            catch (LyncClientException exception)
            {
                ServiceLocator.Current.GetInstance<ILogger>().Write(System.Diagnostics.TraceEventType.Verbose, exception, LOGTAG + "Lync Client Exception on EndSendMessage ");
            }
        }
    }
}
