/*
 * Mirrors the client's conversations in LyncAddinConversation objects, kept in order of arrival.
 * Initialize subscribes to the client's conversation events. The handlers for added and removed
 * conversations and participants keep the list and each participant set current, and a newly kept
 * conversation with participants is shown in the incoming toast. The list also answers which
 * conversation is newest and whether any is in a call, and the manager records addresses whose
 * instant message sessions dropped.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using CommonServiceLocator;
using Framework;
using Galdevia.UCA.Logger;
using LyncAddin.LyncNativeInterfaces;
using Microsoft.Lync.Model;

namespace LyncAddin
{
    /// <summary>
    /// The add-in's view of one client conversation.
    /// </summary>
    public class LyncAddinConversation : IConversation
    {
        public LyncAddinConversation()
        {
            Participants = new ContactDictionary();
            Helper = NativeAPI.ConversationUtils.CreateConversationHelper(this);
        }

        /// <summary>
        /// Replaced as a whole whenever the participants change, not edited in place.
        /// </summary>
        public ContactDictionary Participants { get; set; }
        public ILConversation NativeConversation { get; set; }
        public ILConversationWindow NativeConversationWindow { get; set; }
        public ILConversationHelper Helper { get; private set; }

        /// <summary>
        /// Whether the conversation holds an instant message session.
        /// </summary>
        public bool CheckIMSession()
        {
            // Without a native conversation the helper is not asked, and the answer is false.
            return NativeConversation != null && Helper.HasIMSession();
        }
    }

    /// <summary>
    /// Keeps one LyncAddinConversation per client conversation.
    /// </summary>
    public class LyncAddinConversationManager : Manager
    {
        private const string LOGTAG = "LyncAddinConversationManager: ";
        private readonly List<LyncAddinConversation> conversations = new List<LyncAddinConversation>();
        private readonly List<AddinURI> droppedIMSessions = new List<AddinURI>();

        public LyncAddinConversationManager(IBootstrapper bootstrapper) : base(bootstrapper) { }

        public IList<LyncAddinConversation> Conversations
        {
            get { return conversations; }
        }

        /// <summary>
        /// The conversation added last that is still going on.
        /// </summary>
        public LyncAddinConversation ActiveConversation
        {
            // Null when no conversation is kept. Removed conversations leave the list, so the last
            // entry is the newest one still held.
            get { return conversations.LastOrDefault(); }
        }

        public IList<AddinURI> DroppedIMSessions
        {
            get { return droppedIMSessions; }
        }

        public void Initialize()
        {
            NativeAPI.ConversationUtils.SubscribeToConversationEvents(LyncClient.GetClient().ConversationManager);
        }

        public void Disable()
        {
            NativeAPI.ConversationUtils.UnSubscribeToConversationEvents(LyncClient.GetClient().ConversationManager);
        }

        /// <summary>
        /// Keeps a conversation the client added; one that no add-in conversation started is
        /// announced by the incoming toast.
        /// </summary>
        public void ConversationAdded(ILConversation nativeConversation)
        {
            // A conversation already kept is ignored, so a repeated event adds no second entry and
            // no second toast.
            if (Find(nativeConversation) != null)
            {
                return;
            }
            LyncAddinConversation conversation = new LyncAddinConversation();
            conversation.NativeConversation = nativeConversation;
            conversation.Participants = NativeAPI.ConversationUtils.GetParticipants(nativeConversation);
            conversations.Add(conversation);
            ServiceLocator.Current.GetInstance<ILogger>().Write(TraceEventType.Verbose, LOGTAG + "Conversation added with " + conversation.Participants.Count + " participants.");
            // Needs the bootstrapper to be a LyncBootstrapper; the cast throws otherwise.
            IncomingToastHandler toastHandler = ((LyncBootstrapper)myBootstrapper).IncomingToastHander;
            // No toast is shown when no handler is set or when the client reported no
            // participants.
            if (toastHandler != null && conversation.Participants.Count > 0)
            {
                toastHandler.ShowToast(conversation);
            }
        }

        public void ConversationRemoved(ILConversation nativeConversation)
        {
            // When the conversation isn't kept, Find returns null and Remove changes nothing,
            // since no null is ever added.
            conversations.Remove(Find(nativeConversation));
        }

        public void ParticipantAdded(ILParticipant participant)
        {
            // Added and removed participants both reread the full participant list from the
            // client.
            RefreshParticipants(participant);
        }

        public void ParticipantRemoved(ILParticipant participant)
        {
            RefreshParticipants(participant);
        }

        /// <summary>
        /// Keeps the address of a contact whose instant message session dropped, once.
        /// </summary>
        public void AddtoDroppedIMsessionsList(AddinURI uri)
        {
            // Contains uses AddinURI equality, so addresses differing only in case count once.
            if (!droppedIMSessions.Contains(uri))
            {
                droppedIMSessions.Add(uri);
            }
        }

        public bool IsAnyConversationInActiveCallState()
        {
            // False when no conversation is kept.
            return conversations.Any(conversation => conversation.Helper.IsInCall());
        }

        private void RefreshParticipants(ILParticipant participant)
        {
            ILConversation nativeConversation = NativeAPI.ConversationUtils.GetConversation(participant);
            LyncAddinConversation conversation = Find(nativeConversation);
            if (conversation != null)
            {
                conversation.Participants = NativeAPI.ConversationUtils.GetParticipants(nativeConversation);
            }
        }

        private LyncAddinConversation Find(ILConversation nativeConversation)
        {
            // Equals is called on the given native conversation, comparing it with each kept one;
            // the first match wins.
            return conversations.FirstOrDefault(conversation => nativeConversation.Equals(conversation.NativeConversation));
        }
    }
}
