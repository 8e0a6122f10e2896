using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Selvivik.Common.Helper
{
    /// <summary>
    /// Searches of the visual tree, down to all descendants of a type or up to the nearest one.
    /// </summary>
    public static class VisualHelper
    {
        /// <summary>
        /// Every descendant of that type, depth first; the element itself is not included.
        /// </summary>
        public static IEnumerable<T> FindVisualChildren<T>(DependencyObject parent) where T : DependencyObject
        {
            if (parent == null)
                yield break;
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                if (child is T)
                    yield return (T)child;
                foreach (T descendant in FindVisualChildren<T>(child))
                    yield return descendant;
            }
        }

        /// <summary>
        /// The element itself when it is of that type, else its nearest visual ancestor that is;
        /// null when there is none.
        /// </summary>
        public static T FindUpVisualTree<T>(DependencyObject element) where T : DependencyObject
        {
            while (element != null && !(element is T))
                element = VisualTreeHelper.GetParent(element);
            return element as T;
        }
    }
}
