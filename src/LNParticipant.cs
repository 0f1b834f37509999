/*
 * Wraps an SDK conversation participant behind ILParticipant and exposes it through NativeObject.
 * Equality and hashing follow the wrapped participant.
 */
using System;
using Microsoft.Lync.Model;
using CommonServiceLocator;
using Galdevia.UCA.Logger;
using Microsoft.Lync.Model.Conversation;
using LyncAddin;
using LyncAddin.LyncNativeInterfaces;

namespace Lync2010Addin
{
  public class LNParticipant : ILParticipant
  {

        private const String LOGTAG = "LNParticipant: ";

        public Participant NativeParticipant { get; set; }

        public LNParticipant(Participant con)
        {
            this.NativeParticipant = con;
        }

        public Object NativeObject
        {
            get
            {
                return this.NativeParticipant;
            }
        }

    #region Overriden Methods
        /// <summary>
        /// Two wrappers are equal when their native participants are equal, and GetHashCode hashes
        /// the same object. Because of this, the new wrappers created for each participant event
        /// still match each other.
        /// </summary>
        public override bool Equals(object obj)
        {
            if(obj == null || !(obj is LNParticipant))
            {
                return false;
            }
            return this.NativeParticipant.Equals(((LNParticipant)obj).NativeParticipant);
        }

        public override int GetHashCode()
        {
            return this.NativeParticipant.GetHashCode();
        }
        #endregion 
  }
}
