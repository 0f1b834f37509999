using LyncAddin.LyncNativeInterfaces;

namespace Lync2010Addin
{
    /// <summary>
    /// The client's exception check for the version-neutral part of the add-in.
    /// </summary>
    public class LNException : ILException
    {
    }
}
