namespace Selvivik.Data {
    using System.Collections.Generic;
    using System.Linq;
    using Selvivik.Entities;

    public partial class TreeModelData
    {
        /// <summary>
        /// The database connection with the given id, looked up in the connection tree (the roots
        /// and all their children); null when there is none.
        /// </summary>
        public DBModel GetDBConnection(int id)
        {
            return AllDBConnections(DB_Collection).FirstOrDefault(d => d.Id == id);
        }

        private static IEnumerable<DBModel> AllDBConnections(IEnumerable<DBModel> models)
        {
            if (models == null)
            {
                yield break;
            }
            foreach (DBModel model in models)
            {
                yield return model;
                foreach (DBModel child in AllDBConnections(model.Children))
                {
                    yield return child;
                }
            }
        }
    }
}
