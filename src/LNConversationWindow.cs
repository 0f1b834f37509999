/*
 * Wraps an SDK conversation window behind ILConversationWindow. It forwards size, position, move,
 * resize and close to the native window and caches the native handle. Equality and hashing follow
 * the wrapped window, so separate wrappers for one window compare equal.
 */
using System;
using Microsoft.Lync.Model;
using Microsoft.Lync.Model.Conversation;
using LyncAddin;
using CommonServiceLocator;
using Galdevia.UCA.Logger;
using LyncAddin.LyncNativeInterfaces;

namespace Lync2010Addin
{
    public class LNConversationWindow : ILConversationWindow
    {
        private const String LOGTAG = "LNConversationWindow: ";

        public  Microsoft.Lync.Model.Extensibility.ConversationWindow NativeConversationWindow { get; set; }

        /// <summary>
        /// Zero means no handle has been read yet; Close sets it back to zero.
        /// </summary>
        private IntPtr myHandle = IntPtr.Zero;

        public LNConversationWindow(Microsoft.Lync.Model.Extensibility.ConversationWindow con)
        {
            this.NativeConversationWindow = con;
        }

        /// <summary>
        /// The native handle is read only while the cached value is zero or less, so a handle that
        /// is not yet valid is fetched again on the next read. Once positive, it is returned from
        /// the cache.
        /// </summary>
        public IntPtr Handle
        {
            get
            {
                if(NativeConversationWindow != null && myHandle.ToInt32() <= 0)
                {
                    myHandle = NativeConversationWindow.Handle;
                    ServiceLocator.Current.GetInstance<ILogger>().Write(System.Diagnostics.TraceEventType.Verbose, LOGTAG + "Handle: Native Handle set to " + myHandle);
                }
                return myHandle;
            }
        }


        public Object NativeObject
        {
            get
            {
                return this.NativeConversationWindow;
            }
        }

        /// <summary>
        /// Resetting the cache after closing makes the next Handle read fetch from the native
        /// window again.
        /// </summary>
        public void Close()
        {
            NativeConversationWindow.Close();
            myHandle = IntPtr.Zero;
        }

        public int Width
        {
            get
            {
                return NativeConversationWindow.Width;
            }
        }

        public int Height
        {
            get
            {
                return NativeConversationWindow.Height;
            }
        }

        public int Left
        {
            get
            {
                return NativeConversationWindow.Left;
            }
        }

        public int Top
        {
            get
            {
                return NativeConversationWindow.Top;
            }
        }

        /// <summary>
        /// Always 0; this wrapper sets no minimum height.
        /// </summary>
        public int MinHeight
        {
            get {
                return 0;
            }
        }

        public void Move(int left, int top)
        {
            NativeConversationWindow.Move(left, top);
        }

        public void Resize(int width, int height)
        {
            NativeConversationWindow.Resize(width, height);
        }


        #region Overriden Methods
        /// <summary>
        /// Two wrappers are equal when their native windows are equal. GetHashCode uses the same
        /// native window, so the two stay consistent for dictionary keys.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null || !(obj is LNConversationWindow))
            {
                return false;
            }
            return this.NativeConversationWindow.Equals(((LNConversationWindow)obj).NativeConversationWindow);
        }

        public override int GetHashCode()
        {
            return this.NativeConversationWindow.GetHashCode();
        }
        #endregion

    }
}
