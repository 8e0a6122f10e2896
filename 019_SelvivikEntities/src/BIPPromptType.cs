/*
 * Lists prompt kinds numbered 0 to 8 by position, each labeled; Date is 0 and the default, and
 * MultipleSelection (3) and DefaultValue (5) gain spaces in their labels.
 */
using System.ComponentModel;

namespace Selvivik.Entities
{
    public enum BIPPromptType
    {
        [Description("Date")]
        Date,
        [Description("Menu")]
        Menu,
        [Description("Text")]
        Text,
        [Description("Multiple Selection")]
        MultipleSelection,
        [Description("Value")]
        Value,
        [Description("Default Value")]
        DefaultValue,
        [Description("Boolean")]
        Boolean,
        [Description("String")]
        String,
        [Description("Number")]
        Number
    }
}
