/*
 * Picks the DataTemplate for a server database-type item by its lowercased ToString() name,
 * returning the matching template assigned to this selector's properties.
 */
using System.Windows;
using System.Windows.Controls;

namespace Selvivik.Controls.Converter
{
    public class DBUITemplateSelectorServer : DataTemplateSelector
    {
        public DataTemplate OracleTemplate { get; set; }
        public DataTemplate PostgresTemplate { get; set; }
        public DataTemplate SqlServerTemplate { get; set; }
        public DataTemplate OledbTemplate { get; set; }
        public DataTemplate OdbcTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            DataTemplate selectedTemplate = null;
            if (item != null)
            {
                // The item must be castable to SupportedDBTypeServer; any other non-null item
                // throws here before a template is chosen.
                Selvivik.Entities.SupportedDBTypeServer supportedType = (Selvivik.Entities.SupportedDBTypeServer)item;
                // Case-insensitive match: an item whose ToString() is "Oracle" becomes "oracle"
                // and gets OracleTemplate. An unassigned template property yields null, and names
                // not listed fall back to the base selector.
                switch (item.ToString().ToLower())
                {
                    case "oracle":
                        selectedTemplate = OracleTemplate;
                        break;

                    case "postgresql":
                        selectedTemplate = PostgresTemplate;
                        break;

                    case "sqlserver":
                        selectedTemplate = SqlServerTemplate;
                        break;

                    case "oledb":
                        selectedTemplate = OledbTemplate;
                        break;

                    case "odbc":
                        selectedTemplate = OdbcTemplate;
                        break;

                    default:
                        selectedTemplate = base.SelectTemplate(item, container);
                        break;
                }
            }
            else
            {
                // A null item goes straight to the base selector.
                selectedTemplate = base.SelectTemplate(item, container);
            }
            return selectedTemplate;
        }
    }
}
