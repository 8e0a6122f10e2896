/*
 * Picks the DataTemplate for a database-type item by its lowercased ToString() name, returning the
 * matching template assigned to this selector's properties.
 */
using System.Windows;
using System.Windows.Controls;

namespace Selvivik.Controls.Converter
{
    public class DBUITemplateSelector : DataTemplateSelector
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
                // The item must be castable to SupportedDBType; any other non-null item throws
                // here before a template is chosen.
                Selvivik.Entities.SupportedDBType supportedType = (Selvivik.Entities.SupportedDBType)item;
                // Matching ignores case: an item whose ToString() is "SqlServer" becomes
                // "sqlserver" and gets SqlServerTemplate. An unassigned template property yields
                // null, and names not listed fall back to the base selector.
                switch (item.ToString().ToLower())
                {
                    case "oracle":
                        selectedTemplate =
                            this.OracleTemplate;
                        break;
                    case "postgresql":
                        selectedTemplate = this.PostgresTemplate;
                        break;
                    case "sqlserver":
                            selectedTemplate = this.SqlServerTemplate; break;
                    case "oledb":
                        selectedTemplate = this.OledbTemplate; break;
                    case "odbc":
                        selectedTemplate = this.OdbcTemplate; break;
                    default:
                        selectedTemplate = base.SelectTemplate(item, container);
                        break;
                }
            }
            else
            {
                // A null item skips the name match and goes straight to the base selector.
                selectedTemplate = base.SelectTemplate(item, container);
            }
            return selectedTemplate;
        }
    }
}
