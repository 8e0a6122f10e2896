namespace Selvivik.Data {

    public partial class TreeModelData
    {
        /// <summary>
        /// Reads the logged-in user's access groups again from the selected repository.
        /// </summary>
        public void RefreshUserGroups()
        {
            DBManager.GetUserGroups(SelectedRepository, LoginCredentials);
        }
    }
}
