using System.ComponentModel;

namespace Selvivik.CommonControls.Model.Functional
{
    /// <summary>
    /// The check an image rule applies: the selected region of the run's snapshot must equal the
    /// region selected in the benchmark.
    /// </summary>
    public enum ImageRuleCondition
    {
        [Description("Equal")]
        Equal
    }
}
