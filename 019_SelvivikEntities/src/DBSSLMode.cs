/*
 * Lists SSL modes 0 to 2 with matching labels; Disable is 0 and so the default.
 */
using System.ComponentModel;

namespace Selvivik.Entities
{
    public enum DBSSLMode
    {
        [Description("Disable")]
        Disable,
        [Description("Require")]
        Require,
        [Description("Prefer")]
        Prefer
    }
}
