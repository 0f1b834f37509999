/*
 * Adapts a client SDK Conversation to the add-in's ILConversation so version-neutral code can
 * carry it as a plain object; callers such as LNConversationHelper cast NativeObject back to
 * Conversation to reach the SDK.
 */
using System;
using Microsoft.Lync.Model.Conversation;
using LyncAddin.LyncNativeInterfaces;

namespace Lync2010Addin
{
    /// <summary>
    /// Wraps a client conversation; equality and hashing go through the wrapped object.
    /// </summary>
    public class LNConversation : ILConversation
    {
        public Conversation NativeConversation { get; set; }

        public LNConversation(Conversation conversation)
        {
            this.NativeConversation = conversation;
        }

        public Object NativeObject
        {
            get
            {
                return this.NativeConversation;
            }
        }

        #region Overriden Methods
        public override bool Equals(object obj)
        {
            if (obj == null || !(obj is LNConversation))
            {
                return false;
            }
            return this.NativeConversation.Equals(((LNConversation)obj).NativeConversation);
        }

        /// <summary>
        /// Kept in step with Equals: wrappers that compare equal hold one conversation and so hash
        /// alike, which lets a fresh wrapper find an entry keyed by an older one.
        /// </summary>
        public override int GetHashCode()
        {
            return this.NativeConversation.GetHashCode();
        }
        #endregion
    }
}
