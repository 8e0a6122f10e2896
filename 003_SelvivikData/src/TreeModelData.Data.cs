namespace Selvivik.Data
{
    using System.Linq;
    using Selvivik.Common.Behaviors;
    using Selvivik.Common.Logging;
    using Selvivik.Entities;

    public partial class TreeModelData
    {
        /// <summary>
        /// Reads the repository's DB connections the login user may see into DB_Collection; the
        /// tree around them is built by LoadTreeData.
        /// </summary>
        public void LoadDBConnections(Repository repository)
        {
            DB_Collection = DBManager.GetDBConnections(repository);
        }

        /// <summary>
        /// Rebuilds the root "BI Connections" node around the current connection nodes (the root
        /// of an earlier call is unwrapped, not nested) and makes Collection hold just that root.
        /// The root is a Connection node: the connection actions act on nodes below one.
        /// </summary>
        private void LoadConnectionTree(Repository repository)
        {
            BIModel previous = BIConnections;
            BIConnections = new BIModel()
            {
                Name = " BI Connections",
                ModelType = BIModelType.Connection,
                Repository = repository,
                Image = "/Selvivik.Controls;component/Resources/Icons/Folder.png",
            };

            if (Collection != null && Collection.Count > 0)
            {
                BIModelCollection current = Collection;
                BIConnections.Children = new BIModelCollection((current[0] == previous ? current[0].Children : current).ToList());
            }

            BIConnections.ContextMenuCollection = GetMenuItems(BIConnections);

            if (repository != null)
            {
                Logger4Net.Write(LogLevel.Debug, string.Format("Available BI connections({0}) for repository - {1}", BIConnections.Children.Count, repository.Name));
                foreach (BIModel connection in BIConnections.Children)
                {
                    connection.Parent = BIConnections;
                    connection.Repository = repository;
                    connection.ContextMenuCollection = GetMenuItems(connection);
                }
            }

            Collection = new BIModelCollection(BIConnections);
        }

        /// <summary>
        /// The context menus of a web BI user's node (built on the UI thread by the caller).
        /// </summary>
        private void SetWebBIProperties(BIModel model)
        {
            model.ContextMenuCollection = GetMenuItems(model);
            model.ContextMenuCollection_Group = GetMenuItemsGroup(model);
        }

        /// <summary>
        /// Puts the user under its connection in the tree (the connection with the user's
        /// Mapping, as GetUserCollection finds it) and gives it the platform's default folders; a
        /// user whose connection is not in the tree is left out of it.
        /// </summary>
        private void AddBIUser(BIModel model)
        {
            BIModel connection = BIConnections == null ? null : BIConnections.Children.FirstOrDefault(c => c.Mapping == model.Mapping);
            if (connection == null)
                return;
            ApplicationDispatcher.Instance.Dispatch(() =>
            {
                model.Parent = connection;
                connection.Children.Add(model);
            });
            AddBIFolders(model);
        }

        /// <summary>
        /// Adds a new connection to the flat list of BI connections (the tree node is added by
        /// the caller).
        /// </summary>
        public void AddToBICollection(BIModel model)
        {
            BI_Connections_List.Add(model);
        }

        /// <summary>
        /// Forgets the connections, catalogs and test plans read for the last login, before
        /// another login reads them again.
        /// </summary>
        public void Clear()
        {
            BIConnections = null;
            Collection = new BIModelCollection();
            BI_Connections_List = new BIModelCollection();
            DBConnections = null;
            DB_Collection = new DBModelCollection();
            BICatalog_Collection = new BICatalogCollection();
            BI_Model_Collection_Data = null;
            TestPlans = new TestPlan_Collection();
            TestPlanCollection = new TestPlan_Collection();
            RecentTestPlansCollection = new TestPlan_Collection();
        }
    }
}
