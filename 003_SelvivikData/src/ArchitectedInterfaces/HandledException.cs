using System;

namespace Selvivik.ArchitectedInterfaces
{
    /// <summary>
    /// A failure whose message is already the text to show the user.
    /// </summary>
    public class HandledException : Exception
    {
        public HandledException(string message) : base(message)
        {
        }
    }
}
