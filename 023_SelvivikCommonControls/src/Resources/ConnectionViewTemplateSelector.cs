/*
 * Chooses a DataTemplate for a Repository or DBModel by its SupportedDBType, so Oracle, PostgreSql
 * and Firebird connections each get their own view. The container must be a FrameworkElement, or
 * no template is returned. A null item goes straight to the base selector.
 */
using Selvivik.Entities;
using System.Windows;
using System.Windows.Controls;

namespace Selvivik.CommonControls.Resources
{
    public class ConnectionViewTemplateSelector : DataTemplateSelector
    {
        public DataTemplate OracleDBTemplate { get; set; }
        public DataTemplate PostgresDBTemplate { get; set; }
        public DataTemplate FireBirdDBTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, System.Windows.DependencyObject container)
        {
            // When the container is null or not a FrameworkElement, the method returns null before
            // the item is examined.
            FrameworkElement element = container as FrameworkElement;
            if (element == null)
            {
                return null;
            }

            if (item != null)
            {
                // PostgreSql is the starting value, so an item that is neither a Repository nor a
                // DBModel ends up with PostgresDBTemplate.
                SupportedDBType type = SupportedDBType.PostgreSql;
                if(item is Repository)
                {
                    Repository repository = item as Repository;
                    type = repository.DBType;
                }
               else if (item is DBModel)
                {
                    DBModel dbModel = item as DBModel;
                    // The DBModel's DBType is read through a cast to Repository.
                    type= ((Repository)dbModel).DBType;
                }
                if (type == SupportedDBType.Oracle)
                {
                    return OracleDBTemplate;
                }
                if (type == SupportedDBType.PostgreSql)
                {
                    return PostgresDBTemplate;
                }
                if(type == SupportedDBType.Firebird)
                {
                    return FireBirdDBTemplate;
                }
                // Any other SupportedDBType value goes to the base selector, which is passed the
                // enum value instead of the item and returns null.
                return base.SelectTemplate(type, container);
            }
            return base.SelectTemplate(item, container); 
        }
    }
}
