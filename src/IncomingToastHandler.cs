/*
 * Fills in an incoming-call toast window and adds a presence image to it. InitializeToast picks
 * the window template and images from the theme flag, loads localized button texts and decides
 * which caller ID to show. When the active provider type is "telecommuter", or answering is
 * disabled and the preferred device's provider type is "iporest", it hides the Accept button and
 * builds an explanatory message. AddPresence then reads the applied template, so it needs the
 * Template that InitializeToast sets.
 */
using System;
using System.Linq;
using System.Resources;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Framework;
using LyncAddin;
using System.Text;

namespace Lync2010Addin
{
    /// <summary>
    /// Lync 2010 version of the toast handler. It passes the bootstrapper to the base class, which
    /// provides the managers and the image store used below.
    /// </summary>
    internal class IncomingToastHandler : LyncAddin.IncomingToastHandler
    {
        public IncomingToastHandler(IBootstrapper bootstrapper)
            : base(bootstrapper)
        {
        }

        /// <summary>
        /// Initializes the toast.
        /// </summary>
        /// <param name="contactName">Name of the contact.</param>
        /// <param name="contact">The contact.</param>
        /// <param name="itHandler">The LyncIncomingToast.</param>
        public override void InitializeToast(string contactName, IContact contact, LyncIncomingToast itHandler)
        {
            if (myConfigurationDataManager.IsGaldeviaDefaultThemeEnabled)
            {
                // Fixed size for the Galdevia theme; the Lync theme keeps the window's default
                // size.
                itHandler.Height = 138d;
                itHandler.Width = 400d;  
                itHandler.Template = (ControlTemplate)itHandler.FindResource("GaldeviaWindowTheme");
                // These casts assume the image store is LyncAltImageStore whenever the Galdevia
                // theme is enabled, as set by the bootstrapper.
                itHandler.DeclineButtonImage = ((LyncAltImageStore)myImageStore).ToastDeclineImage;
                itHandler.AltBkgImage = ((LyncAltImageStore)myImageStore).ToastBkgImage;
            }
            else
            {
                itHandler.Template = (ControlTemplate)itHandler.FindResource("LyncWindowTheme");
            }

            itHandler.RedirectButtonText = myLanguageManager.GetDisplayText("String_RedirectLabel");
            itHandler.DeclineButtonText = myLanguageManager.GetDisplayText("String_DeclineLabel");
            itHandler.AcceptButtonText = myLanguageManager.GetDisplayText("String_AcceptLabel");
            itHandler.IsCallingText = myLanguageManager.GetDisplayText("String_IsCalling");
            // Removes every digit, '+' and '-' to test whether the contact name is only a phone
            // number. For example, "+1-555-0100" becomes empty, so contactName is shown if it has
            // text. "Alice 2" becomes "Alice ", so contact.Name is kept.
            string contactNameWithoutDigits = Regex.Replace(contact.Name, @"[\d+-]", string.Empty);
            if (string.IsNullOrEmpty(contactNameWithoutDigits))
            {
                if (!string.IsNullOrEmpty(contactName))
                {
                    itHandler.CallingID = contactName; 
                }
                else
                {
                    // Both names carry no usable text, so the raw contact.Name is shown.
                    itHandler.CallingID = contact.Name; 
                }
            }
            else
            {
                itHandler.CallingID =  contact.Name;  
            }
            // The Accept button is enabled by default here and is only turned off by the provider
            // check below.
            itHandler.AcceptButtonImage = (ImageSource)myImageStore.ToastAcceptImage;
            itHandler.AcceptFunctionEnabled = true;
            // The Accept button is disabled in two cases: the configured provider is
            // "telecommuter", or disableAnswer() returns true while the preferred device's active
            // provider is "iporest".
            if ((myConfigurationDataManager.ActiveProviderType.Equals(ProviderType.GetProviderType("telecommuter"))) || (itHandler.disableAnswer() && (myPreferredDeviceManager.ActiveProvider.GetProviderType().Equals(ProviderType.GetProviderType("iporest")))))
            {
                itHandler.AcceptFunctionEnabled = false;
                itHandler.AcceptButtonVisibility = Visibility.Hidden;
              
                // During another active call, the text says the call can't be answered here. For
                // example, it reads "<Incoming> Bob\n (<not possible>)". The parenthesized part is
                // dropped when that localized string is empty.
                if (myConversationManager.IsAnyConversationInActiveCallState())
                {
                    StringBuilder sbBuilder = new StringBuilder(myLanguageManager.GetDisplayText("String_IncomingText"));
                    sbBuilder.Append(" " + contactName);
                    sbBuilder.Append("\n");
                    string notPossibleToAnswerText = myLanguageManager.GetDisplayText("String_NotPossibleToAnswer");
                    if (!string.IsNullOrEmpty(notPossibleToAnswerText))
                    {
                        sbBuilder.Append(" (");
                        sbBuilder.Append(notPossibleToAnswerText);
                        sbBuilder.Append(")");
                    }
                    itHandler.IsCallingText = sbBuilder.ToString();
                }
                else
                {
                    // With no active call, the text tells the user to answer on their device,
                    // followed by the configured name/number in parentheses.
                    string myTelecommuterNameNumberString = string.Empty;
                    StringBuilder sbBuilder = new StringBuilder();
                    if (!string.IsNullOrEmpty(myConfigurationDataManager.TelecommuterNameNumberString))
                    {
                        myTelecommuterNameNumberString = myConfigurationDataManager.TelecommuterNameNumberString;
                        sbBuilder.Append("(");
                        sbBuilder.Append(myTelecommuterNameNumberString);
                        sbBuilder.Append(")");
                    }
                    else
                    {
                        // With no configured name/number string, each prepopulated entry is
                        // matched against the telecommuter's diallable number. Every matching
                        // entry is appended in its own parentheses.
                        myTelecommuterNameNumberString = myConfigurationDataManager.TelecommuterNumber.DiallableNumber;
                        for (int i = 0; i < myConfigurationDataManager.PrepopulatedNumbers.Count; i++)
                        {
                            string myNameNumberString = myConfigurationDataManager.PrepopulatedNumbers[i].ToString();
                            // Each entry must contain a ':', and splitString[1] is the text
                            // between the first and second colon. For example, "Home: 5550100"
                            // with DiallableNumber "5550100" matches and adds "(Home: 5550100)".
                            string[] splitString = myNameNumberString.Split(new char[] { ':' });
                            if (splitString[1].Trim().Equals(myTelecommuterNameNumberString))
                            {
                                sbBuilder.Append("(");
                                sbBuilder.Append(myNameNumberString);
                                sbBuilder.Append(")");
                            }
                        }
                    }
                    itHandler.IsCallingText = myLanguageManager.GetDisplayText("String_AnswerOnDevice") + "\n" + sbBuilder.ToString();
                }

            }
        }

        /// <summary>
        /// Adds the presence.
        /// </summary>
        /// <param name="conversation">The conversation.</param>
        /// <param name="toastTemplate">The toast template.</param>
        public override void AddPresence(IConversation conversation, LyncIncomingToast toastTemplate)
        {
            // FindName looks in the tree built from the applied template, so the "PresencePanel"
            // element must exist in the template set by InitializeToast.
            DockPanel itDockPanel = (DockPanel)toastTemplate.Template.FindName("PresencePanel", toastTemplate);
            // Only the first participant is used. First() throws if the conversation has no
            // participants.
            IContact myContact = conversation.Participants.Values.First();
            FrameworkElement presenceControl = NativeAPI.Utils.GetIncomingToastImage(myContact.SipUri.Uri);

            presenceControl.Margin = CreatePresenceControlMargin();

            // Inserting at index 0 puts the presence image first in the dock panel, ahead of any
            // existing children.
            itDockPanel.Children.Insert(0, presenceControl);
        }

        private Thickness CreatePresenceControlMargin()
        {
            // Left and top margins are 6, and right and bottom are 0.
            return new Thickness(6, 6, 0, 0);
        }
    }
}
