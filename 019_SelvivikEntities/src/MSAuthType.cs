/*
 * Maps authentication modes to explicit int codes, mostly single bits from 1 to 128, each labeled
 * mostly with its own name.
 */
using Selvivik.Common;
using System.ComponentModel;

namespace Selvivik.Entities
{
    public enum MSAuthType
    {
        [Description("MWSStandard")]
        MWSStandard = 1,
        [Description("MWSNTCredential")]
        MWSNTCredential = 2,
        [Description("MWSPassThru")]
        MWSPassThru = 4,
        [Description("MWSAnonymous")]
        MWSAnonymous = 8,
        [Description("MWSLDAP")]
        MWSLDAP = 16,
        [Description("MWSWarehousePassthru")]
        MWSWarehousePassthru = 32,
        [Description("MWSSimpleSecurityPlugIn")]
        MWSSimpleSecurityPlugIn_MWSAuthTrusted = 64,
        [Description("MWSIntegrated")]
        MWSIntegrated = 128,
        /// <summary>
        /// MWSNone is 9, which equals MWSStandard | MWSAnonymous (1 | 8), and no member is 0, so
        /// the default value names no member.
        /// </summary>
        [Description("MWSNone")]
        MWSNone = 9
    }
}
