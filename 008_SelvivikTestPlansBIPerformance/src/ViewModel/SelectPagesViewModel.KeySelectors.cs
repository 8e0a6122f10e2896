/*
 * Static and instance helpers shaped as delegates: predicates test a KeyVal's key, or a user or
 * format string, against fixed text or current state, and selectors project a KeyVal to its Value
 * as object.
 */
namespace Selvivik.TestPlans.BIPerformance.ViewModel
{
	public partial class SelectPagesViewModel : Selvivik.Lib.SchedulerViewModelBase, Selvivik.Entities.IViewModel
    {
        /// <summary>
        /// Like the other Select helpers, returns Value unchanged, boxed as object.
        /// </summary>
        private static object SelectPageValue(Selvivik.Common.Helper.KeyVal k)
        {
            return k.Value;
        }
        
        /// <summary>
        /// Compares against the ActualUserName of this view model's own BIModel.
        /// </summary>
        private bool IsSameUser(Selvivik.Entities.BIModel u)
        {
            return u.ActualUserName == BIModel.ActualUserName;
        }
        
        /// <summary>
        /// A null f throws here, because Equals is called on it; the match is case-sensitive.
        /// </summary>
        private bool IsDefaultFormat(string f)
        {
            return f.Equals(Settings.DefaultFormat);
        }
        
        private static object SelectPortalPathValue(Selvivik.Common.Helper.KeyVal k)
        {
            return k.Value;
        }
        
        private static bool IsRunPageKey(Selvivik.Common.Helper.KeyVal k)
        {
            // The key is bound at runtime and gets no ToString, so it must itself have a ToUpper
            // method.
            return ((dynamic)k.Key).ToUpper() == "PAGE";
        }
        
        private static object SelectRunPageValue(Selvivik.Common.Helper.KeyVal k)
        {
            return k.Value;
        }
        
        private static object SelectRunFormatValue(Selvivik.Common.Helper.KeyVal k)
        {
            return k.Value;
        }
        
        private bool IsDefaultRunFormat(string f)
        {
            return f.Equals(Settings.DefaultFormat);
        }
        
        private static bool IsDocIdKey(Selvivik.Common.Helper.KeyVal k)
        {
            // ToString runs before upper-casing, so any key type works and "iDocId" or "IDOCID"
            // both match.
            return ((dynamic)k.Key).ToString().ToUpper() == "IDOCID";
        }
        
        private static object SelectDocIdValue(Selvivik.Common.Helper.KeyVal k)
        {
            return k.Value;
        }
        
        private static bool IsSidTypeKey(Selvivik.Common.Helper.KeyVal k)
        {
            return ((dynamic)k.Key).ToString().ToUpper() == "SIDTYPE";
        }
        
        private static object SelectSidTypeValue(Selvivik.Common.Helper.KeyVal k)
        {
            return k.Value;
        }
        
        private static object SelectReportTypeValue(Selvivik.Common.Helper.KeyVal k)
        {
            return k.Value;
        }
    }
}
