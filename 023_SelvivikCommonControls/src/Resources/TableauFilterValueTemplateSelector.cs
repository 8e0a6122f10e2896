/*
 * Chooses a DataTemplate for a Tableau filter value by its runtime type, with one template each
 * for categorical, quantitative, hierarchical and relative-date values. Unlike the connection
 * selectors, it does not check the container. Null items and other types go to the base selector.
 */
using Selvivik.Entities;
using System.Windows;
using System.Windows.Controls;

namespace Selvivik.CommonControls.Resources
{
    public class TableauFilterValueTemplateSelector : DataTemplateSelector
    {
        public DataTemplate CategoricalTemplate { get; set; }
        public DataTemplate QuantitativeTemplate { get; set; }
        public DataTemplate RelativeDateTemplate { get; set; }
        public DataTemplate HierarchicalTemplate { get; set; }
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
          
            if (item != null)
            {
                // These `is` tests also match subclasses, so if a type derived from two of these,
                // the earlier test would decide the template.
                if (item is CategoricalFilterValue)
                {
                    return CategoricalTemplate;
                }

                if (item is QuantitativeFilterValue)
                {
                    return this.QuantitativeTemplate;
                }
                if (item is HierarchicalFilterValue)
                {
                    return this.HierarchicalTemplate;
                }

                if (item is RelativeDateFilterValue)
                {
                    return this.RelativeDateTemplate;
                }

                // A value of any other type goes to the base DataTemplateSelector, which returns
                // null, so no template is chosen for it.
                return base.SelectTemplate(item, container);
            }
            return base.SelectTemplate(item, container);

        }
    }
}
