using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Common.Logging;
using System.Management.Automation;
using System.Runtime.CompilerServices;
using System.Web.Script.Serialization;

namespace Selvivik.Data
{
    #region " PowerBIServiceContext "

    public partial class PowerBIServiceContext: IViewModel
    {
    }

    #endregion
}
