using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Selvivik.Common.Helper;

namespace Selvivik.CommonControls.Helpers
{
    /// <summary>Walks the visual tree under an element.</summary>
    public static class VisualTreeHelper
    {
        /// <summary>Every element under the given one, depth first; empty for null.</summary>
        public static List<DependencyObject> GetDependencyObjects(DependencyObject parent)
        {
            return VisualHelper.FindVisualChildren<DependencyObject>(parent).ToList();
        }
    }
}
