namespace Selvivik.Data {
    using Selvivik.Common;
    using Selvivik.Common.Configuration;
    using Selvivik.Common.Helper;
    using Selvivik.Common.Security;
    using Selvivik.Entities;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;

    public partial class TreeModelData
    {
        /// <summary>
        /// The start-up load steps in their order; a new collection replaces the old one so bound
        /// views are notified.
        /// </summary>
        public InitLoadDataCollection DataLoad_Collection
        {
            get { return _dataLoad_Collection; }
            set
            {
                _dataLoad_Collection = value;
                OnPropertyChanged(() => DataLoad_Collection);
            }
        }

        /// <summary>
        /// Reads the directory-server connections the user may use into LDAPConnectionCollection.
        /// </summary>
        public void LoadLDAPConnections(Repository repository, LoginUserModel model)
        {
            LDAPConnectionCollection = DBManager.GetLdapConnections(repository, model);
        }

        /// <summary>
        /// The ids of the logged-in user's access groups, the groups connections are shared with;
        /// the groups are read from the repository when the user has none loaded yet.
        /// </summary>
        public List<string> GetConnectionIds(Repository repository)
        {
            if (LoginCredentials.AccessGroups == null)
                DBManager.GetUserGroups(repository, LoginCredentials);
            if (LoginCredentials.AccessGroups == null)
                return new List<string>();
            return LoginCredentials.AccessGroups.Select(g => g.GroupId.ToString()).ToList();
        }

        /// <summary>
        /// The BI connection of the tree (below the BIConnections folder) with this id, or null.
        /// </summary>
        public BIModel GetBIConnection(int connectionId)
        {
            if (BIConnections == null || BIConnections.Children == null)
                return null;
            return BIConnections.Children.FirstOrDefault(c => c.Id == connectionId);
        }

        /// <summary>
        /// Reads the stored catalogs of one BI connection and its user into BICatalog_Collection,
        /// each with the models of its stored sections in BI_Collection (JSON, as the start-up load
        /// reads them), which the callers browse.
        /// </summary>
        public void LoadBICatalogsByConnection(BIModel model)
        {
            foreach (BICatalog catalog in DBManager.GetBICatalogsByConnection(SelectedRepository, model))
            {
                foreach (string section in new[] { catalog.Bi_catalog_prj1, catalog.Bi_catalog_prj2, catalog.Bi_catalog_wrk1, catalog.Bi_catalog_wrk2, catalog.Bi_catalog_wrk3, catalog.Bi_catalog_view1, catalog.Bi_catalog_view2, catalog.Bi_catalog_view3 })
                    if (!string.IsNullOrEmpty(section))
                        catalog.BI_Collection.AddRange(Newtonsoft.Json.JsonConvert.DeserializeObject<BIModelCollection>(section));
                BICatalog_Collection.Add(catalog);
            }
        }

        /// <summary>
        /// Deletes the connection's stored catalog and drops it from the cached catalogs.
        /// </summary>
        public void RemoveCatalogFromDatabase(BIModel model)
        {
            DeleteSQLServerConnection(model);
        }

        /// <summary>
        /// Fills Repositories: with the given list, or, for null, with Repository.xml of the
        /// application directory, its stored passwords decrypted as the other readers of that file
        /// do. A missing file gives an empty list.
        /// </summary>
        public void LoadRepositoryData(RepositoryCollection repositories)
        {
            if (repositories == null)
            {
                string filePath = Path.Combine(ConfigurationHelper.AppDirectory, "Repository", "Repository.xml");
                if (File.Exists(filePath))
                {
                    repositories = XmlHelper.Deserialize<RepositoryCollection>(File.ReadAllText(filePath));
                    foreach (Repository repository in repositories)
                    {
                        repository.Password = SecurityCryptography.Crypt(repository.Password, ConfigSharedData.Instance.ConfigSettings["SecurityKey"], false);
                        repository.Login_Password = SecurityCryptography.Crypt(repository.Login_Password, ConfigSharedData.Instance.ConfigSettings["SecurityKey"], false);
                    }
                }
            }
            Repositories = repositories ?? new RepositoryCollection();
        }
    }
}
