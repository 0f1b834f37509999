/*
 * Tells whether an add-in conversation has a connected instant-message or audio/video session. It
 * looks the modality type up in the client conversation's Modalities and checks its state. The
 * add-in conversation's NativeConversation is read again on every call, so the answer follows it
 * as it is set or cleared.
 */
using LyncAddin;
using LyncAddin.LyncNativeInterfaces;
using Microsoft.Lync.Model.Conversation;

namespace Lync2010Addin
{
    /// <summary>
    /// Reads the state of an add-in conversation's client conversation.
    /// </summary>
    public class LNConversationHelper : ILConversationHelper
    {
        private LyncBootstrapper myBootstrapper;
        private LyncAddinConversation myConversation;

        public LNConversationHelper(LyncBootstrapper bootstrapper, LyncAddinConversation conversation)
        {
            this.myBootstrapper = bootstrapper;
            this.myConversation = conversation;
        }

        public bool HasIMSession()
        {
            return IsConnected(ModalityTypes.InstantMessage);
        }

        public bool IsInCall()
        {
            return IsConnected(ModalityTypes.AudioVideo);
        }

        /// <summary>
        /// False in three cases: the add-in conversation has no client conversation yet, the type
        /// is absent from Modalities, or the modality is in any state other than Connected, for
        /// example Connecting.
        /// </summary>
        private bool IsConnected(ModalityTypes type)
        {
            if (myConversation.NativeConversation == null)
            {
                return false;
            }
            Modality modality;
            // NativeObject is untyped, so this cast relies on the wrapper holding an SDK
            // Conversation, as LNConversation does.
            Conversation conversation = (Conversation)myConversation.NativeConversation.NativeObject;
            return conversation.Modalities.TryGetValue(type, out modality) && modality.State == ModalityState.Connected;
        }
    }
}
