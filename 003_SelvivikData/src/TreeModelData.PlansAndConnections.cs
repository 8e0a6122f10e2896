namespace Selvivik.Data
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using Selvivik.Common.Behaviors;
    using Selvivik.Entities;

    public partial class TreeModelData
    {
        /// <summary>
        /// Reads the repository's plans again and puts them under one node per plan type (every
        /// type of the plan-type list, with its name, text, task, image and description, and any
        /// other type id a plan has), which replaces the repository's earlier nodes; then the tree's
        /// plan list, the flat list of the plans (TestPlan_Collection_List) and the plan types the
        /// home page offers (PlanData) are rebuilt.
        /// </summary>
        public void RefreshTestPlans(Repository repository)
        {
            TestPlan_Collection plans = DBManager.GetTestPlans(repository);
            List<TestPlan> roots = TestPlans.Where(t => !(t.Tag is Repository) || ((Repository)t.Tag).Name != repository.Name).ToList();
            foreach (int typeId in TestPlansData.Instance.Collection.Select(t => t.TestPlanId).Union(plans.Select(p => p.TestPlanId)).ToList())
            {
                List<TestPlan> group = plans.Where(p => p.TestPlanId == typeId).ToList();
                TestPlan type = TestPlansData.Instance.Collection.FirstOrDefault(t => t.TestPlanId == typeId);
                TestPlan root = new TestPlan
                {
                    TestPlanId = typeId,
                    Name = type == null ? typeId.ToString() : type.Name,
                    Text = type == null ? null : type.Text,
                    TaskName = type == null ? null : type.TaskName,
                    Image = type == null ? null : type.Image,
                    Description = type == null ? null : type.Description,
                    Tag = repository,
                };
                foreach (TestPlan plan in group)
                {
                    plan.Parent = root;
                    plan.TaskName = root.TaskName;
                }
                root.Children = new TestPlan_Collection(group);
                roots.Add(root);
            }
            TestPlans = new TestPlan_Collection(roots);
            TestPlan_Collection_List = new TestPlan_Collection(plans);
            LoadTestPlansTree(repository);
            PlanData = new ObservableCollection<TestPlan>(TestPlanCollection);
        }

        /// <summary>
        /// The home page's recent plans: the repository's plans that have runs, the most recently
        /// run first.
        /// </summary>
        public void FillHomeGridTestPlans(Repository repository)
        {
            List<TestPlan> plans = TestPlans.Where(t => t.Children != null && t.Tag is Repository && ((Repository)t.Tag).Name == repository.Name).SelectMany(t => t.Children).ToList();
            List<TestPlan> recent = DBManager.GetRecentTestPlanIds(repository).Select(id => plans.FirstOrDefault(p => p.Id == id)).Where(p => p != null).ToList();
            ApplicationDispatcher.Instance.Dispatch(() => RecentTestPlansCollection = new TestPlan_Collection(recent));
        }

        /// <summary>
        /// Reads the repository's labels, each with the plan it is put on, into Label_Tree_Collection.
        /// </summary>
        public void LoadLabelsTreeCollection(Repository repository)
        {
            Label_Tree_Collection = DBManager.GetLabels(repository);
        }

        /// <summary>
        /// Reads every BI connection the login user may see (see the overload).
        /// </summary>
        public void LoadBiConnections(Repository repository, bool refresh)
        {
            LoadBiConnections(repository, new List<string>(), refresh);
        }

        /// <summary>
        /// Reads the BI connections with the given ids (none given: every one the user's groups
        /// reach) into connection nodes, one per Mapping (a copy of its first stored row, with that
        /// row's id), holding the connection's users with their
        /// menus and default folders. With refresh the read connections replace the loaded ones;
        /// without, only connections not loaded yet are added. The tree around them is built by
        /// LoadTreeData or LoadBIConnectionsTreeData.
        /// </summary>
        public void LoadBiConnections(Repository repository, List<string> ids, bool refresh)
        {
            if (ids == null || ids.Count == 0)
                ids = DBManager.GetBIConnectionsIds(repository);
            BIModelCollection users = DBManager.GetBIConnections(repository, ids);

            List<BIModel> loaded = new List<BIModel>();
            if (!refresh && Collection != null && Collection.Count > 0)
                loaded = (Collection[0] == BIConnections ? Collection[0].Children : Collection).ToList();

            List<BIModel> connections = new List<BIModel>(loaded);
            List<BIModel> allUsers = refresh || BI_Connections_List == null ? new List<BIModel>() : BI_Connections_List.ToList();
            foreach (IGrouping<string, BIModel> group in users.GroupBy(u => u.Mapping))
            {
                if (loaded.Any(c => c.Mapping == group.Key))
                    continue;
                // The connection node is its first stored row (its repository id and settings),
                // so the actions on a connection (edit, clone, delete) and the lookups by a plan's
                // connection id find it.
                BIModel connection = (BIModel)group.First().Clone();
                connection.Repository = repository;
                connection.ModelType = BIModelType.Connection;
                foreach (BIModel user in group)
                {
                    user.Parent = connection;
                    connection.Children.Add(user);
                    allUsers.Add(user);
                    ApplicationDispatcher.Instance.Dispatch(() => SetWebBIProperties(user));
                    AddBIFolders(user);
                }
                connections.Add(connection);
            }
            BI_Connections_List = new BIModelCollection(allUsers);
            Collection = new BIModelCollection(connections);
        }

        /// <summary>
        /// Deletes every stored user of the model's connection (the rows with its Mapping) and the
        /// connection's group sharing, and takes the connection out of the tree.
        /// </summary>
        public void RemoveBiConnection(BIModel model)
        {
            foreach (BIModel user in BI_Connections_List.Where(u => u.Mapping == model.Mapping).ToList())
            {
                DBManager.DeleteBIConnection(user);
                BI_Connections_List.Remove(user);
            }
            DBManager.DeleteConnetionMappings(model);
            ApplicationDispatcher.Instance.Dispatch(() =>
            {
                if (BIConnections != null)
                    foreach (BIModel connection in BIConnections.Children.Where(c => c.Mapping == model.Mapping).ToList())
                        BIConnections.Children.Remove(connection);
            });
        }

        /// <summary>
        /// Deletes one stored user of a connection and takes it out of the tree; the connection
        /// and its other users stay. A null model does nothing.
        /// </summary>
        public void DropUser(BIModel model)
        {
            if (model == null)
                return;
            DBManager.DeleteBIConnection(model);
            BI_Connections_List.Remove(model);
            ApplicationDispatcher.Instance.Dispatch(() =>
            {
                if (model.Parent != null)
                    model.Parent.Children.Remove(model);
            });
        }

        /// <summary>
        /// Deletes a stored DB connection and takes it out of the DB connections tree.
        /// </summary>
        public void RemoveDBConnection(DBModel model)
        {
            DBManager.DeleteDBConnection(model.Repository ?? SelectedRepository, model);
            ApplicationDispatcher.Instance.Dispatch(() =>
            {
                if (DBConnections != null)
                    DBConnections.Children.Remove(model);
                DB_Collection.Remove(model);
            });
        }

        /// <summary>
        /// Saves a plan's notification (mode Insert, Update or Delete, see
        /// DBManager.InsertUpdateNotification) and returns the row id the save gives.
        /// </summary>
        public int InsertUpdateNotification(Repository repository, string mode, NotifyModel model, TestPlan plan)
        {
            if (plan != null)
                model.TestPlan_ID = plan.Id;
            return DBManager.InsertUpdateNotification(repository, mode, model);
        }

        /// <summary>
        /// Saves a plan's notifications (a new one inserted, a saved one updated) and deletes the
        /// plan's others. The licensed name is not stored.
        /// </summary>
        public void UpdateNotificationSchedule(int testPlanId, List<Notification> notifications, string licensedName)
        {
            TestPlan plan = new TestPlan { Id = testPlanId };
            List<string> ids = new List<string>();
            foreach (Notification notification in notifications.Where(n => !string.IsNullOrEmpty(n.Name) && !string.IsNullOrEmpty(n.EmailAddress)))
            {
                NotifyModel model = new NotifyModel { ID = notification.ID, NAME = notification.Name, EMAIL_ADDRESS = notification.EmailAddress, NOTIFY_LEVEL = "High" };
                notification.ID = InsertUpdateNotification(SelectedRepository, notification.ID == 0 ? "Insert" : "Update", model, plan);
                ids.Add(notification.ID.ToString());
            }
            InsertUpdateNotification(SelectedRepository, "Delete", new NotifyModel { EMAIL_ADDRESS = string.Join(",", ids) }, plan);
        }

        /// <summary>
        /// The notifications saved for a plan, from the plan's repository.
        /// </summary>
        public ObservableCollection<NotifyModel> GetNotificaitons(TestPlan plan)
        {
            Repository repository = plan.BIModel != null && plan.BIModel.Repository != null ? plan.BIModel.Repository : SelectedRepository;
            return DBManager.GetNotifications(repository, plan);
        }

        /// <summary>
        /// Drops a user's session and its folder nodes and gives it its default folders again, so
        /// the next browse reads the server afresh.
        /// </summary>
        public void RefershUser(BIModel model)
        {
            model.SessionId = string.Empty;
            ApplicationDispatcher.Instance.Dispatch(() => model.Children.Clear());
            AddBIFolders(model);
        }

        /// <summary>
        /// Reads one favourite of the user again and puts it in place of the loaded one (or adds
        /// it when it is not loaded).
        /// </summary>
        public void ReLoadFavouritesConnections_FavId(Repository repository, LoginUserModel user, int favId)
        {
            BIFavourite favourite = DBManager.GetBIFavouritesWithFAV_ID(repository, user, favId);
            ApplicationDispatcher.Instance.Dispatch(() =>
            {
                BIFavourite loaded = FavouritesCollection.FirstOrDefault(f => f.Fav_Id == favId);
                if (loaded != null)
                    FavouritesCollection[FavouritesCollection.IndexOf(loaded)] = favourite;
                else
                    FavouritesCollection.Add(favourite);
            });
        }
    }
}
