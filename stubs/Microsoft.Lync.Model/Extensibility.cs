// Stand-in for the Lync 2010 client SDK (Microsoft.Lync.Model.Extensibility): plain in-memory automation.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Microsoft.Lync.Model.Extensibility
{
    public class Automation
    {
        private readonly LyncClient client;
        private readonly Dictionary<Conversation.Conversation, ConversationWindow> windows = new Dictionary<Conversation.Conversation, ConversationWindow>();

        public Automation(LyncClient client)
        {
            this.client = client;
        }

        /// <summary>
        /// Adds a conversation with the given participants through the client's ConversationManager,
        /// opens its window and completes at once.
        /// </summary>
        public IAsyncResult BeginStartConversation(AutomationModalities modalities, IEnumerable<string> participantUris,
            IEnumerable<KeyValuePair<AutomationModalitySettings, object>> contextData, AsyncCallback callback, object state)
        {
            Conversation.Conversation conversation = client.ConversationManager.AddConversation();
            if (participantUris != null)
            {
                foreach (string uri in participantUris)
                {
                    Contact contact;
                    try
                    {
                        contact = client.ContactManager.GetContactByUri(uri);
                    }
                    catch (ItemNotFoundException)
                    {
                        contact = new Contact(uri);
                    }
                    conversation.AddParticipant(contact);
                }
            }
            var window = new ConversationWindow(conversation);
            windows[conversation] = window;
            return CompletedAsyncResult.Complete(window, state, callback);
        }

        public ConversationWindow EndStartConversation(IAsyncResult asyncResult)
        {
            return (ConversationWindow)CompletedAsyncResult.End(asyncResult);
        }

        /// <summary>The open window of the conversation; opens a new one when there is none.</summary>
        public ConversationWindow GetConversationWindow(Conversation.Conversation conversation)
        {
            ConversationWindow window;
            if (!windows.TryGetValue(conversation, out window) || window.IsClosed)
            {
                window = new ConversationWindow(conversation);
                windows[conversation] = window;
            }
            return window;
        }
    }

    public class ConversationWindow
    {
        private static int lastHandle;

        public ConversationWindow(Conversation.Conversation conversation)
        {
            Conversation = conversation;
            // In this stub Handle is a counter shared by all windows and starting at 1. In the SDK
            // it is the native window handle.
            Handle = new IntPtr(Interlocked.Increment(ref lastHandle));
        }

        public Conversation.Conversation Conversation { get; }

        public IntPtr Handle { get; }

        public int Width { get; private set; }

        public int Height { get; private set; }

        public int Left { get; private set; }

        public int Top { get; private set; }

        public bool IsClosed { get; private set; }

        /// <summary>
        /// Move and Resize only record the numbers, and no window moves. In the SDK they move and
        /// size the conversation window on screen.
        /// </summary>
        public void Move(int left, int top)
        {
            Left = left;
            Top = top;
        }

        public void Resize(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public void Close()
        {
            IsClosed = true;
        }
    }
}
