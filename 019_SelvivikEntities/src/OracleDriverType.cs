/*
 * Lists driver modes 0 to 2; Direct is the default, and the other two labels add words to their
 * names.
 */
using System.ComponentModel;

namespace Selvivik.Entities
{
    public enum OracleDriverType
    {
        [Description("Direct")]
        Direct,
        [Description("Oracle Call Interface (OCI)")]
        Oracle_Call_Interface,
        [Description("Autonomous Database")]
        Autonomous
    }
}
