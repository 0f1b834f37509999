/*
 * Reads a contact's custom activity entries from the Lync SDK and copies each entry's locale id
 * and text into the presence contract's ICustomActivityString objects, returning an empty list
 * when the contact has none.
 */
using System.Collections.Generic;
using LyncAddin;
using Microsoft.Lync.Model;
using Galdevia.UCA.PresenceNotificationService.Contract.Interfaces;

namespace Lync2010Addin
{
    public static class CustomActivityTranslator
    {        
        /// <summary>
        /// A fresh list is built on every call, so the caller owns it.
        /// </summary>
        public static List<ICustomActivityString> GetCustomActivityStrings(Contact contact)
        {
            List<ICustomActivityString> customActivityStrings = new List<ICustomActivityString>();

            try
            {
                // When the contact holds no custom activity, the ItemNotFoundException caught
                // below and a null result both leave the list empty.
                List<object> customActStrings = (List<object>)contact.GetContactInformation(ContactInformationType.CustomActivity);
                if (customActStrings != null)
                {
                    LocaleString localeString;
                    foreach (object obj in customActStrings)
                    {
                        localeString = obj as LocaleString;
                        // Each SDK entry is read as a LocaleString, and its locale id and value
                        // are copied into a new CustomActivityString.
                        customActivityStrings.Add(new CustomActivityString() { LocaleId = localeString.LocaleId, Value = localeString.Value });
                    }
                }
            }
            catch (ItemNotFoundException) { }

            return customActivityStrings;
        }
    }
}
