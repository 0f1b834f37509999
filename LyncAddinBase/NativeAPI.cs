using LyncAddin.LyncNativeInterfaces;

namespace LyncAddin
{
    /// <summary>
    /// The client-version-specific implementation of the native layer, filled in by the
    /// bootstrapper's InitNativeAPI; the rest of the add-in reaches the client only through it.
    /// </summary>
    public static class NativeAPI
    {
        public static ILContactAvailability ContactAvailability { get; set; }
        public static ILContactInformationType ContactInformationType { get; set; }
        public static ILContactEndpointType ContactEndpointType { get; set; }
        public static ILException CheckException { get; set; }
        public static ILContactUtils ContactUtils { get; set; }
        public static ILConversationUtils ConversationUtils { get; set; }
        public static ILNativeClient GetNativeClient { get; set; }
        public static ILUtils Utils { get; set; }
    }
}
