using System.Collections.Generic;
using System.Windows;

namespace Selvivik.CommonControls.Helpers
{
    /// <summary>Walks the visual tree under an element.</summary>
    public static class VisualTreeHelper
    {
        /// <summary>Every element under the given one, depth first; empty for null.</summary>
        public static List<DependencyObject> GetDependencyObjects(DependencyObject parent)
        {
            List<DependencyObject> found = new List<DependencyObject>();
            if (parent == null)
                return found;
            int count = System.Windows.Media.VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++)
            {
                DependencyObject child = System.Windows.Media.VisualTreeHelper.GetChild(parent, i);
                found.Add(child);
                found.AddRange(GetDependencyObjects(child));
            }
            return found;
        }
    }
}
