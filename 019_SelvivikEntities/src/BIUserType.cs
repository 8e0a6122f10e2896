/*
 * Lists user access modes 0 to 4 by position; None is the default, and the last two carry no
 * label.
 */
using Selvivik.Common;
using System.ComponentModel;

namespace Selvivik.Entities
{
    public enum BIUserType
    {
        [Description("None")]
        None,
        [Description("Impersonate User")]
        Impersonate,
        [Description("Act As User")]
        ActAs,
        AccessUsingSapToken,
        NormalUserName
    }
}
