/*
 * Lists model versions with explicit codes 0 to 12 in declaration order; some carry a Description
 * label.
 */
using System.ComponentModel;

namespace Selvivik.Entities
{
    public enum BIModelVersion
    {
        [Description("10 G")]
        Ten_G = 0,
        [Description("11 G")]
        Eleven_G = 1,
        [Description("4.0")]
        Four_Zero_G = 2,
        [Description("12 C")]
        Twelve_C = 3,
        /// <summary>
        /// The six members from 4 to 9 have no label, so a label lookup on them finds no attribute.
        /// </summary>
        OBIEE = 4,
        Old = 5,
        SelfService = 6,
        CMC = 7,
        MSTR_9 = 8,
        OBIEE12c_v2 = 9,
        [Description("V1")]
        V1 = 10,
        [Description("BO11G")]
        BO11G = 11,
        [Description("BIP4X")]
        BIP4X = 12
    }
}
