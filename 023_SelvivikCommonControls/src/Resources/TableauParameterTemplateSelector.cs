/*
 * Chooses a DataTemplate for a TableauParameter from its AllowableValuesType text: "list", "range"
 * or "all". Any other value gets ListTemplate. A null item, or a container that is not a
 * FrameworkElement, gives no template.
 */
using System.Windows;
using System.Windows.Controls;
using Selvivik.Entities;

namespace Selvivik.CommonControls.Resources
{
    public class TableauParameterTemplateSelector : DataTemplateSelector
    {
        public DataTemplate ListTemplate { get; set; }
        public DataTemplate RangeTemplate { get; set; }
        public DataTemplate AllTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is null) return null;
            FrameworkElement element = container as FrameworkElement;
            if (element == null)
            {
                return null;
            }

            var t = item.GetType();

            if (item != null)
            {
                // `as` returns null for an item that is not a TableauParameter, and reading
                // AllowableValuesType from null then throws NullReferenceException.
                TableauParameter tableauParam = item as TableauParameter;
                // A string switch is case-sensitive, so "List" or a null value does not match
                // "list" and falls to the default, which also returns ListTemplate.
                switch (tableauParam.AllowableValuesType)
                {
                    case "list":
                        {
                            return ListTemplate;
                        }
                    case "range":
                        {
                            return RangeTemplate;
                        }
                    case "all":
                        {
                            return AllTemplate;
                        }
                    default:
                        {
                            return ListTemplate;
                        }
                }

            }
         
            return base.SelectTemplate(item, container);
        }
    }
}
