/*
 * Lists event kinds with explicit codes 0 to 6 matching their order; All is 0 and so the default,
 * and RUN_FINISHED is labeled with a space.
 */
using System.ComponentModel;

namespace Selvivik.Entities
{
    public enum EVENT_TYPE
    {
        [Description("All")]
        All = 0,
        [Description("Login")]
        Login = 1,
        [Description("Logout")]
        Logout = 2,
        [Description("Create")]
        Create = 3,
        [Description("Run")]
        Run = 4,
        [Description("RUN FINISHED")]
        RUN_FINISHED = 5,
        [Description("QUEUE")]
        QUEUE = 6
    }
}
