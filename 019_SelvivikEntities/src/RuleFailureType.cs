/*
 * NoData is 0 and the default; HasData is labeled "Returns Data".
 */
using System.ComponentModel;

namespace Selvivik.Entities
{
    public enum RuleFailureType
    {
        [Description("No Data")]
        NoData,
        [Description("Returns Data")]
        HasData
    }
}
