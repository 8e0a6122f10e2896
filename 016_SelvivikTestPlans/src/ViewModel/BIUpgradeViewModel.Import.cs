using Selvivik.Common.Helper;
using Selvivik.CommonControls.Model;
using Selvivik.Lib;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIUpgradeViewModel : SchedulerViewModelBase
    {
        /// <summary>
        /// The model type of an imported URL's line ("model_type" in a Tableau URL), in any case.
        /// </summary>
        private static bool IsModelTypeKey(KeyVal k)
        {
            return k.Key.ToUpper() == "MODEL_TYPE";
        }

        /// <summary>
        /// A format of the report's list is the one the line names when both are spelled alike.
        /// </summary>
        private static bool MatchesFormat(string format, string selectedFormat)
        {
            return format == selectedFormat;
        }

        /// <summary>
        /// A view or column of a copied selector list is the original's when both have the same
        /// name.
        /// </summary>
        private static bool IsSameView(ViewSelector x, ViewSelector view)
        {
            return x.Name == view.Name;
        }

        private static bool IsSameColumn(ColumnViewSelector x, ColumnViewSelector column)
        {
            return x.Name == column.Name;
        }
    }
}
