namespace Selvivik.Data {
    using Selvivik.Entities;
    using System.Linq;

    public partial class TreeModelData
    {
        /// <summary>
        /// The database connection of the tree (below the DBConnections folder) with this id, or null.
        /// </summary>
        public DBModel GetDBConnection(int connectionId)
        {
            if (DBConnections == null || DBConnections.Children == null)
                return null;
            return DBConnections.Children.FirstOrDefault(c => c.Id == connectionId);
        }
    }
}
