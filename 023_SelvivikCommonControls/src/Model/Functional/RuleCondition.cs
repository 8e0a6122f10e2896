using System.ComponentModel;

namespace Selvivik.CommonControls.Model.Functional
{
    /// <summary>
    /// The check a rule applies to a text it reads; the description is what the rule shows.
    /// </summary>
    public enum RuleCondition
    {
        [Description("None")]
        None,
        [Description("Starts With")]
        StartsWith,
        [Description("Ends With")]
        EndsWith,
        [Description("Contains")]
        Contains,
        [Description("Equal")]
        Equal,
        [Description("Not Equal")]
        NotEqual,
        [Description("Is Numeric")]
        IsNumeric,
        [Description("Regular Expression")]
        Regex,
        [Description("Date Format")]
        Date,
        [Description("Compare")]
        COMPARE,
        [Description("Compare Data With Benchmark")]
        Tableau_CompareDataWithBM
    }
}
