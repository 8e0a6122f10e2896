using System.Linq;
using Selvivik.Data;
using Selvivik.Entities;

namespace Selvivik.Controls.ViewModel
{
    /// <summary>
    /// Loading the wizard for the step it was opened with (Current_Parameters): the connection
    /// passed as BI_ConnectionObject, new or to edit.
    /// </summary>
    public partial class BIConnectionViewModel_New
    {
        public BIConnectionViewModel_New()
        {
        }

        /// <summary>
        /// A wizard for the given connection, new or to edit, made by the view that shows it.
        /// </summary>
        public BIConnectionViewModel_New(BIModel connectionModel)
        {
            if (connectionModel != null)
                OpenConnection(connectionModel);
        }

        public void OnViewModelLoaded()
        {
            LoadConnection();
        }

        public void RefreshModelLoaded()
        {
            Radwizard_selectedpageindex = 0;
            LoadConnection();
        }

        public void DisposeViewModel()
        {
        }

        private void LoadConnection()
        {
            if (Current_Parameters == null || !Current_Parameters.Parameters.ContainsKey("BI_ConnectionObject"))
                return;
            var model = Current_Parameters.Parameters["BI_ConnectionObject"] as BIModel;
            if (model != null)
                OpenConnection(model);
        }

        private void OpenConnection(BIModel model)
        {
            // The wizard edits its own copy; the connection it was opened with keeps its values
            // (and gives a new connection its repository).
            if (model.Repository == null)
                model.Repository = TreeModelData.Instance.SelectedRepository;
            ParentBIConnection = model;
            BIConnection = (BIModel)model.Clone();
            IsConnectionValid = false;
            ApiErrorMessage = new MessageModel();
            // A new user of a connection is a new stored row under the connection's name and
            // mapping, with its own credentials.
            if (Current_Parameters != null && Current_Parameters.Text == "BI_New_User_Connection")
            {
                BIConnection.Id = 0;
                BIConnection.UserName = string.Empty;
                BIConnection.Password = string.Empty;
                ModelType = BIModelType.User;
            }
            Repository = model.Repository;
            // The groups the connection is shared with, chosen among the login's groups.
            GroupsCollection = new AccessGroupsModelCollection((TreeModelData.Instance.LoginCredentials.AccessGroups ?? new AccessGroupsModelCollection()).ToList());
            LoadWizardSteps();
        }
    }
}
