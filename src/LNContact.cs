using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Lync.Model;
using LyncAddin.LyncNativeInterfaces;

namespace Lync2010Addin
{
    /// <summary>
    /// Wraps a client contact; equality and hashing go through the wrapped object, so two
    /// wrappers of one contact compare equal.
    /// </summary>
    public class LNContact : ILContact
    {
        public Contact NativeContact { get; set; }

        public LNContact(Contact contact)
        {
            this.NativeContact = contact;
        }

        public Object NativeObject
        {
            get
            {
                return this.NativeContact;
            }
        }

        public String Uri
        {
            get
            {
                return this.NativeContact.Uri;
            }
        }

        /// <summary>
        /// Takes a ContactInformationType value, boxed or as its number; the contact's endpoints
        /// come back wrapped as LNContactEndPoint; information that isn't set is null.
        /// </summary>
        public Object GetContactInformation(Object informationType)
        {
            ContactInformationType type = (ContactInformationType)informationType;
            Object information = this.NativeContact.GetContactInformation(type);
            if (type == ContactInformationType.ContactEndpoints && information != null)
            {
                return ((IEnumerable<Object>)information).Select(endpoint => (ILContactEndpoint)new LNContactEndPoint((ContactEndpoint)endpoint)).ToList();
            }
            return information;
        }

        #region Overriden Methods
        public override bool Equals(object obj)
        {
            if (obj == null || !(obj is LNContact))
            {
                return false;
            }
            return this.NativeContact.Equals(((LNContact)obj).NativeContact);
        }

        public override int GetHashCode()
        {
            return this.NativeContact.GetHashCode();
        }
        #endregion
    }
}
