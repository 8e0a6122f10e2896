/*
 * Lists PDF comparison modes 0 to 2; Text is the default, and Y_PDF is labeled "Y PDF".
 */
using Selvivik.Common;
using System.ComponentModel;


namespace Selvivik.Entities
{
    public enum EPDFCompare
    {
        [Description("Text")]
        Text,
        [Description("Appearance")]
        Appearance,
        [Description("Y PDF")]
        Y_PDF
    }
}
