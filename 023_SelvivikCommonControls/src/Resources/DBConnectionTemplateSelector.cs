using System.Windows;
using System.Windows.Controls;

namespace Selvivik.CommonControls.Resources
{
    public class DBConnectionTemplateSelector : DataTemplateSelector
    {
        public DataTemplate OracleTemplate { get; set; }
        public DataTemplate MSSqlTemplate { get; set; }
        public DataTemplate OdbcTemplate { get; set; }
        public DataTemplate OledbTemplate { get; set; }

        public DataTemplate PostgresTemplate { get; set; }
        public DataTemplate FireBirdTemplate { get; set; }
        public DataTemplate FireBirdLocalTemplate { get; set; }

        /// <summary>
        /// Chooses the database connection screen from the item's value.
        /// </summary>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // A null item or a non-FrameworkElement container gets no template.
            if (item is null) return null;
            FrameworkElement element = container as FrameworkElement;
            if (element == null)
            {
                return null;
            }

            if (item != null)
            {
                // Each check is an exact, case-sensitive match against a string.
                if (item.Equals("String"))
                {
                    return OracleTemplate;
                }

                if (item.Equals("Boolean"))
                {
                    return OdbcTemplate;
                }

                if (item.Equals("Integer"))
                {
                    return MSSqlTemplate;
                }

                if (item.Equals("Float"))
                {
                    return PostgresTemplate;
                }
                if (item.Equals("Date"))
                {
                    return FireBirdTemplate;
                }
                if (item.Equals("DateTime"))
                {
                    return FireBirdLocalTemplate;
                }
                // Any unmatched value, including non-string items, falls back to the Oracle
                // template.
                return OracleTemplate;
            }

          
            return base.SelectTemplate(item, container);

            }
    }
}
