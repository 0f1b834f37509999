/*
 * Wraps a Lync ContactEndpoint behind the add-in's endpoint interface, exposing its type as an int
 * and its URI, and treats two wrappers as equal when their native endpoints are equal.
 */
using System;
using LyncAddin.LyncNativeInterfaces;
using Microsoft.Lync.Model;

namespace Lync2010Addin
{
    public class LNContactEndPoint : ILContactEndpoint
    {
        private const String LOGTAG = "LNContactEndPoint: ";

        public Microsoft.Lync.Model.ContactEndpoint NativeContactEndpoint
        {
            get;
            set;
        }

        public LNContactEndPoint( ContactEndpoint cEndPoint)
        {
            NativeContactEndpoint = cEndPoint;
        }

        public int Type
        {
            get
            {
                return (int)NativeContactEndpoint.Type;
            }
        }

        public string Uri
        {
            get
            {
                return NativeContactEndpoint.Uri;
            }
        }

        /// <summary>
        /// Equality and GetHashCode both defer to the native endpoint, which keeps them consistent
        /// for hashed collections.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj != null && obj is LNContactEndPoint && this.NativeContactEndpoint.Equals(((LNContactEndPoint)obj).NativeContactEndpoint);
        }

        public override int GetHashCode()
        {
            return this.NativeContactEndpoint.GetHashCode();
        }
    }
}
