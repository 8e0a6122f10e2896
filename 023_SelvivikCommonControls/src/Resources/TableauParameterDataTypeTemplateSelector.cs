/*
 * Chooses an input template for a Tableau parameter from its data type name, such as "String",
 * "Integer" or "DateTime". A null item, or a container that is not a FrameworkElement, gives no
 * template. Any name not in the list falls back to StringTemplate.
 */
using System.Windows;
using System.Windows.Controls;

namespace Selvivik.CommonControls.Resources
{
    public class TableauParameterDataTypeTemplateSelector : DataTemplateSelector
    {
        public DataTemplate StringTemplate { get; set; }
        public DataTemplate IntegerTemplate { get; set; }
        public DataTemplate BooleanTemplate { get; set; }
        public DataTemplate FloatTemplate { get; set; }
        public DataTemplate DateTemplate { get; set; }
        public DataTemplate DateTimeTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is null) return null;
            FrameworkElement element = container as FrameworkElement;
            if (element == null)
            {
                return null;
            }

            if (item != null)
            {
                // The item's own Equals is used; a string item matches by exact, case-sensitive
                // value, while an item of another type, such as an enum, never equals these
                // strings.
                if (item.Equals("String"))
                {
                    return StringTemplate;
                }

                if (item.Equals("Boolean"))
                {
                    return BooleanTemplate;
                }

                if (item.Equals("Integer"))
                {
                    return IntegerTemplate;
                }

                if (item.Equals("Float"))
                {
                    return FloatTemplate;
                }
                if (item.Equals("Date"))
                {
                    return DateTemplate;
                }
                if (item.Equals("DateTime"))
                {
                    return DateTimeTemplate;
                }
                // Unmatched items end here. For example, "string", "Decimal" or an enum value each
                // get StringTemplate.
                return StringTemplate;
            }
            return base.SelectTemplate(item, container);
        }
    }
}
