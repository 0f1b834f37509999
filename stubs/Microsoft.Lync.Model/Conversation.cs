// Stand-in for the Lync 2010 client SDK (Microsoft.Lync.Model.Conversation): plain in-memory conversations.
using System;
using System.Collections.Generic;

namespace Microsoft.Lync.Model.Conversation
{
    public class ConversationManager
    {
        private readonly Contact self;
        private readonly List<Conversation> conversations = new List<Conversation>();

        public ConversationManager(Contact self)
        {
            this.self = self;
        }

        public event EventHandler<ConversationManagerEventArgs> ConversationAdded;

        public event EventHandler<ConversationManagerEventArgs> ConversationRemoved;

        public IList<Conversation> Conversations
        {
            get { return conversations.AsReadOnly(); }
        }

        /// <summary>Adds a conversation holding the self participant and raises ConversationAdded.</summary>
        public Conversation AddConversation()
        {
            var conversation = new Conversation(self);
            conversations.Add(conversation);
            ConversationAdded?.Invoke(this, new ConversationManagerEventArgs(conversation));
            return conversation;
        }

        public void RemoveConversation(Conversation conversation)
        {
            if (conversations.Remove(conversation))
            {
                ConversationRemoved?.Invoke(this, new ConversationManagerEventArgs(conversation));
            }
        }
    }

    public class ConversationManagerEventArgs : EventArgs
    {
        public ConversationManagerEventArgs(Conversation conversation)
        {
            Conversation = conversation;
        }

        public Conversation Conversation { get; }
    }

    public class Conversation
    {
        private readonly List<Participant> participants = new List<Participant>();

        /// <summary>Makes a conversation holding the self participant for the given contact.</summary>
        public Conversation(Contact self)
        {
            participants.Add(new Participant(this, self, true));
            Modalities = new Dictionary<ModalityTypes, Modality>
            {
                { ModalityTypes.InstantMessage, new InstantMessageModality() },
                { ModalityTypes.AudioVideo, new Modality() }
            };
        }

        public event EventHandler<ParticipantCollectionChangedEventArgs> ParticipantAdded;

        public event EventHandler<ParticipantCollectionChangedEventArgs> ParticipantRemoved;

        public IList<Participant> Participants
        {
            get { return participants.AsReadOnly(); }
        }

        public IDictionary<ModalityTypes, Modality> Modalities { get; }

        public Participant AddParticipant(Contact contact)
        {
            var participant = new Participant(this, contact, false);
            participants.Add(participant);
            ParticipantAdded?.Invoke(this, new ParticipantCollectionChangedEventArgs(participant));
            return participant;
        }

        public void RemoveParticipant(Participant participant)
        {
            if (participants.Remove(participant))
            {
                ParticipantRemoved?.Invoke(this, new ParticipantCollectionChangedEventArgs(participant));
            }
        }
    }

    public class ParticipantCollectionChangedEventArgs : EventArgs
    {
        public ParticipantCollectionChangedEventArgs(Participant participant)
        {
            Participant = participant;
        }

        public Participant Participant { get; }
    }

    public class Participant
    {
        public Participant(Conversation conversation, Contact contact, bool isSelf)
        {
            Conversation = conversation;
            Contact = contact;
            IsSelf = isSelf;
        }

        public Conversation Conversation { get; }

        public Contact Contact { get; }

        public bool IsSelf { get; }
    }

    /// <summary>
    /// In this stub State has a public setter and changes only when set. In the SDK it is read-only
    /// and moves through connect and disconnect calls and server events.
    /// </summary>
    public class Modality
    {
        /// <summary>Whether the session of this modality is connected; set to connect or drop it.</summary>
        public ModalityState State { get; set; }
    }

    public class InstantMessageModality : Modality
    {
        /// <summary>Whether SendInstantMessage can be invoked; when false BeginSendMessage throws.</summary>
        public bool CanSendMessages { get; set; } = true;

        public IList<IDictionary<InstantMessageContentType, string>> SentMessages { get; } = new List<IDictionary<InstantMessageContentType, string>>();

        public bool CanInvoke(ModalityAction action)
        {
            return action == ModalityAction.SendInstantMessage && CanSendMessages;
        }

        public IAsyncResult BeginSendMessage(IDictionary<InstantMessageContentType, string> message, AsyncCallback callback, object state)
        {
            if (!CanSendMessages)
            {
                throw new LyncClientException("Instant messages cannot be sent in this conversation.");
            }
            SentMessages.Add(new Dictionary<InstantMessageContentType, string>(message));
            // Finishes before returning, through CompletedAsyncResult; in the SDK the send
            // completes later.
            return CompletedAsyncResult.Complete(null, state, callback);
        }

        public void EndSendMessage(IAsyncResult result)
        {
            CompletedAsyncResult.End(result);
        }
    }
}
