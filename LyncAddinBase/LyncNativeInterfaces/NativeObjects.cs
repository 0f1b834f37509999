using System;

namespace LyncAddin.LyncNativeInterfaces
{
    public interface ILContact
    {
        Object NativeObject { get; }
        String Uri { get; }

        /// <summary>
        /// The contact's information of one type; the type is a value of
        /// NativeAPI.ContactInformationType or the client's own enumeration value.
        /// </summary>
        Object GetContactInformation(Object informationType);
    }

    public interface ILParticipant
    {
        Object NativeObject { get; }
    }

    public interface ILConversation
    {
        Object NativeObject { get; }
    }

    public interface ILConversationWindow
    {
        IntPtr Handle { get; }
        Object NativeObject { get; }
        int Width { get; }
        int Height { get; }
        int Left { get; }
        int Top { get; }
        int MinHeight { get; }
        void Close();
        void Move(int left, int top);
        void Resize(int width, int height);
    }

    public interface ILContactEndpoint
    {
        int Type { get; }
        string Uri { get; }
    }

    public interface ILConversationHelper
    {
        /// <summary>
        /// Whether the conversation's instant message session is connected.
        /// </summary>
        bool HasIMSession();

        /// <summary>
        /// Whether the conversation's audio is connected.
        /// </summary>
        bool IsInCall();
    }

    /// <summary>
    /// The client's exception check, set by InitNativeAPI; no part of the add-in asks it anything.
    /// </summary>
    public interface ILException
    {
    }
}
