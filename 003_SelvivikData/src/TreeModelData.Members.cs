namespace Selvivik.Data {
    using Selvivik.Entities;
    using System.Collections.Generic;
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
    }
}
