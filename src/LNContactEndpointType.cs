using LyncAddin.LyncNativeInterfaces;
using Microsoft.Lync.Model;

namespace Lync2010Addin
{
    /// <summary>
    /// Maps each phone endpoint type to its integer value in the client SDK enumeration.
    /// </summary>
    public class LNContactEndpointType : ILContactEndpointType
    {
        public int WorkPhone { get { return (int)ContactEndpointType.WorkPhone; } }
        public int MobilePhone { get { return (int)ContactEndpointType.MobilePhone; } }
        public int HomePhone { get { return (int)ContactEndpointType.HomePhone; } }
        public int OtherPhone { get { return (int)ContactEndpointType.OtherPhone; } }
        public int VoiceMail { get { return (int)ContactEndpointType.VoiceMail; } }
    }
}
