/*
 * A non-visual element that, once loaded, climbs the visual tree from itself to find the Telerik
 * grid it sits inside, and exposes that grid as ParentGridView.
 */
using System.Windows;
using System.Windows.Media;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace Selvivik.CommonControls.Model.Upgrade
{
    public class GridFinder : FrameworkElement
    {
        public GridFinder()
        {
            // The visual parent chain is only in place after Loaded, so the lookup runs here.
            // Before then, ParentGridView stays null.
            this.Loaded += (s, re) => { this.ParentGridView = GetContainingGrid(this); };
        }

        public GridViewDataControl ParentGridView { get; private set; }

        private GridViewDataControl GetContainingGrid(DependencyObject value)
        {
            if (value != null)
            {
                var parentValue = VisualTreeHelper.GetParent(value);
                if (parentValue != null)
                {
                    // A row hands back its owning grid directly. Otherwise the walk keeps
                    // climbing, and reaching the tree root yields null.
                    if (parentValue is GridViewRow gvr)
                    {
                        return gvr.GridViewDataControl;
                    }
                    else if (parentValue is GridViewDataControl gvdc)
                    {
                        return gvdc;
                    }
                    else
                    {
                        return GetContainingGrid(parentValue);
                    }
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
        }
    }
}
