using Selvivik.Common.Events;
using Selvivik.Common.Logging;

namespace Selvivik.Common
{
    /// <summary>The callbacks through which long jobs report back to the screens.</summary>
    public static partial class DelegateFactory
    {
        public delegate void PostMessageDelegate(CustomDelegateArgs args);

        public delegate void LogDelegate(LogLevel level, string message);
    }
}
