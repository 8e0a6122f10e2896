/*
 * Lists run outcomes 0 to 3; Success is 0, so an unset RunStatus reads as Success rather than
 * Running.
 */
using System.ComponentModel;

namespace Selvivik.Entities
{
    public enum RunStatus
    {
        [Description("Success")]
        Success,
        [Description("Error")]
        Error,
        [Description("Running")]
        Running,
        [Description("Warning")]
        Warning
    }
}
