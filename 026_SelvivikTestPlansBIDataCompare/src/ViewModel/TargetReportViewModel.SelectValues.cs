/*
 * Maps a KeyVal to the value it carries: each private static selector here returns k.Value as
 * object and does nothing else, so every one gives the same result for the same input. They keep
 * no state and need no call order.
 */
namespace Selvivik.TestPlans.BIDataCompare.ViewModel;

using System;
using System.Security;
using System.Windows;
using System.Windows.Input;

using Selvivik.Common.Helper;
using Selvivik.Entities;
using Selvivik.Common.Data;
using Snowflake.Data.Client;
using Selvivik.Common;

public partial class TargetReportViewModel : SelvivikViewModelBase, IViewModel
{

        /// <summary>
        /// Returns Value unchanged; if Value is a value type, returning it as object boxes it.
        /// </summary>
        private static object SelectUiObjectValue(KeyVal k)
            {
                return k.Value;
            }
        
        private static object SelectPagePathValue(KeyVal k)
            {
                return k.Value;
            }
        
        private static object SelectTableauContentUrlValue(KeyVal k)
            {
                return k.Value;
            }
        
        private static object SelectProjectIdValue(KeyVal k)
            {
                return k.Value;
            }
        
        private static object SelectWorkbookIdValue(KeyVal k)
            {
                return k.Value;
            }
        
        private static object SelectTabUserIdValue(KeyVal k)
            {
                return k.Value;
            }
        
        private static object SelectViewIdValue(KeyVal k)
            {
                return k.Value;
            }
        
        /// <summary>
        /// Same body as the selectors above, so an edit here must be repeated in each of them to
        /// keep them alike.
        /// </summary>
        private static object SelectSiteIdValue(KeyVal k)
            {
                return k.Value;
            }
}
