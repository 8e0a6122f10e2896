/*
 * Numbers severities from Blocker (0) to Minor (3), so comparing values follows the declared
 * order.
 */
using System.ComponentModel;

namespace Selvivik.Entities
{
    public enum RuleSeverity
    {
        [Description("Blocker")]
        Blocker,
        [Description("Critical")]
        Critical,
        [Description("Major")]
        Major,
        [Description("Minor")]
        Minor,
    }
}
