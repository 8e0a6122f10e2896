using Selvivik.BIDataCompare.BI;
using Selvivik.Common;
using Selvivik.Common.Schema;
using Selvivik.Controls.ExpertControls;
using Selvivik.Entities;
using Selvivik.TestPlans.BIDataCompare.VisualAggregator;
using Microsoft.PowerBI.Api.Models;
using Microsoft.PowerBI.Api;
using Microsoft.Rest;
using System.Dynamic;
using System.Runtime.CompilerServices;
using Telerik.Windows.Controls;

namespace Selvivik.TestPlans.BIDataCompare.ViewModel
{
    public partial class SelectPagesViewModel : SelvivikViewModelBase, IViewModel
    {
    }
}
