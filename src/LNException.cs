using System;
using LyncAddin.LyncNativeInterfaces;
using Microsoft.Lync.Model;

namespace Lync2010Addin
{
    /// <summary>
    /// Tells the client's exceptions apart for the version-neutral part of the add-in.
    /// </summary>
    public class LNException : ILException
    {
        public bool IsItemNotFound(Exception e)
        {
            return e is ItemNotFoundException;
        }
    }
}
