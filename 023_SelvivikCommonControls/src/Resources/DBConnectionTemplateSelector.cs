/*
 * Chooses a DataTemplate for a database connection kind by comparing the item's ToString text with
 * fixed names: Oracle, ODBC, OLEDB, SqlServer, PostgreSql, Firebird and FirebirdLocal. Each name
 * maps to one template property that XAML fills in. A null item, or a container that is not a
 * FrameworkElement, yields no template. Names outside the list go to the base selector.
 */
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
        /// Chooses the database connection screen from the item's database kind.
        /// </summary>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // This check comes before the container check, so a null item returns null whatever
            // the container is.
            if (item is null) return null;
            // With a null container, or one that is not a FrameworkElement, the method returns
            // null and no template applies.
            FrameworkElement element = container as FrameworkElement;
            if (element == null)
            {
                return null;
            }

            if (item != null)
            {
                // Each check is an exact, case-sensitive match against the name of the database kind.
                if (item.ToString().Equals("Oracle"))
                {
                    return OracleTemplate;
                }

                // ToString is called again for each check, so an enum item compares by its member
                // name.
                if (item.ToString().Equals("ODBC"))
                {
                    return OdbcTemplate;
                }

                if (item.ToString().Equals("OLEDB"))
                {
                    return OledbTemplate;
                }

                if (item.ToString().Equals("SqlServer"))
                {
                    // The text "SqlServer" maps to the template named MSSqlTemplate.
                    return MSSqlTemplate;
                }

                if (item.ToString().Equals("PostgreSql"))
                {
                    return PostgresTemplate;
                }
                if (item.ToString().Equals("Firebird"))
                {
                    return FireBirdTemplate;
                }
                // Equals is exact, so "FirebirdLocal" does not match the "Firebird" check above
                // and gets its own template.
                if (item.ToString().Equals("FirebirdLocal"))
                {
                    return FireBirdLocalTemplate;
                }
                // Any other database kind has no screen here and is left to the base selector.
                return base.SelectTemplate(item, container);
            }

          
            return base.SelectTemplate(item, container);

            }
    }
}
