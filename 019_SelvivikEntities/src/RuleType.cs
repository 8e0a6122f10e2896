/*
 * Rule kinds: StyleCheck is 0 and the default, BestPractices is 1.
 */
using System.ComponentModel;

namespace Selvivik.Entities
{
    public enum RuleType
    {
        [Description("Style Check")]
        StyleCheck,
        [Description("Best Practices")]
        BestPractices
    }
}
