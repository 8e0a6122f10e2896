/*
 * Lists app and login modes numbered 0 to 17 by position, plus a one-member login type.
 */
using Selvivik.Common;
using System.ComponentModel;

namespace Selvivik.Entities
{
    public enum PowerBiAppType
    {
        [Description("Master User")]
        Master_User,
        [Description("Service Principal")]
        Service_Principal,
        [Description("Interactive")]
        Interactive_Login,
        [Description("Power Shell")]
        Power_Shell,
        /// <summary>
        /// These ten members, values 4 to 13, carry no Description; labeling resumes with WorkSpace
        /// at 14.
        /// </summary>
        BI_POWERBI_FORGO_AUTH_AND_SERVICE_ACCOUNT,
        BI_POWERBI_USER_AUTHENTICATION,
        EMBED,
        PaginatedReport,
        App,
        Desktop_Server,
        EmbedBasic,
        ON_PREMIUM,
        Private,
        open,
        [Description("Work Space")]
        WorkSpace,
        [Description("PBI Desktop")]
        PBI_Desktop,
        [Description("App Owns Data")]
        App_Owns_Data,
        [Description("BI Model App")]
        BIModelApp

    }
    /// <summary>
    /// Its only member is explicitly 1, so an unset PowerBiLoginType is 0 and names no member.
    /// </summary>
    public enum PowerBiLoginType
    {
        Non_Interactive = 1
    }
}
