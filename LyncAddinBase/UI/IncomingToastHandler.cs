using System.Linq;
using System.Windows;
using Framework;

namespace LyncAddin
{
    /// <summary>
    /// Shows the incoming call toast for a conversation; the client's handler fills the toast in
    /// and adds the caller's presence.
    /// </summary>
    public abstract class IncomingToastHandler
    {
        protected ConfigurationDataManager myConfigurationDataManager;
        protected ImageStore myImageStore;
        protected LanguageManager myLanguageManager;
        protected PreferredDeviceManager myPreferredDeviceManager;
        protected LyncAddinConversationManager myConversationManager;

        protected IncomingToastHandler(IBootstrapper bootstrapper)
        {
            myConfigurationDataManager = bootstrapper.ConfigurationDataManager;
            myImageStore = bootstrapper.ImageStore;
            myPreferredDeviceManager = bootstrapper.PreferredDeviceManager;
            myConversationManager = bootstrapper.ConversationManager;
            myLanguageManager = ((LyncBootstrapper)bootstrapper).LanguageManager;
        }

        /// <summary>Sets the toast's template, texts and images for the caller.</summary>
        public abstract void InitializeToast(string contactName, IContact contact, LyncIncomingToast itHandler);

        /// <summary>Adds the caller's presence to the applied template's "PresencePanel".</summary>
        public abstract void AddPresence(IConversation conversation, LyncIncomingToast toastTemplate);

        /// <summary>
        /// Shows a toast for the conversation's first participant at the bottom right of the
        /// work area.
        /// </summary>
        public void ShowToast(IConversation conversation)
        {
            IContact contact = conversation.Participants.Values.First();

            LyncIncomingToast toast = new LyncIncomingToast();
            InitializeToast(contact.Name, contact, toast);
            toast.ApplyTemplate();
            AddPresence(conversation, toast);

            toast.Left = SystemParameters.WorkArea.Right - toast.Width;
            toast.Top = SystemParameters.WorkArea.Bottom - toast.Height;
            toast.Show();
        }
    }
}
