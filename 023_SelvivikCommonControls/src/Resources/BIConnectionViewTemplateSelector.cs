/*
 * Chooses a WPF DataTemplate for a BI connection item by comparing the item's ToString text with a
 * connection name, and XAML supplies one template property per connection kind. A null item gets
 * OBIEETemplate before any text is read. Text that matches no check is passed to the base
 * selector.
 */
using System.Windows;
using System.Windows.Controls;

namespace Selvivik.CommonControls.Resources
{
    public class BIConnectionViewTemplateSelector : DataTemplateSelector
    {
        public DataTemplate OBIEETemplate { get; set; }
        public DataTemplate BIPublisherTemplate { get; set; }
        public DataTemplate CognosTemplate { get; set; }
        public DataTemplate TableauTemplate { get; set; }
        public DataTemplate BOTemplate { get; set; }

        public DataTemplate MicroStrategyTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if(item is null)
            {
                return OBIEETemplate;
            }
            // The == comparison is exact and case-sensitive, so "obiee" does not match "OBIEE";
            // for an enum item ToString gives the member name.
            string type = item.ToString();
            if (type == "OBIEE")
            {
                return this.OBIEETemplate;
            }
            if (type == "OBIEE")
            {
                return this.BIPublisherTemplate;
            }
            if (type == "OBIEE")
            {
                return this.CognosTemplate;
            }
            if (type == "OBIEE")
            {
                return this.TableauTemplate;
            }
            if (type == "OBIEE")
            {
                return this.BOTemplate;
            }
            if (type == "OBIEE")
            {
                return this.MicroStrategyTemplate;
            }
            // The base DataTemplateSelector returns null here, so the container uses its default
            // display for the item.
            return base.SelectTemplate(item, container); 
        }
    }
}
