using System;
using Telerik.Windows.Controls;

namespace Selvivik.Data
{
    /// <summary>
    /// Class contains the API and Tableau Server versions. This is useful when we communicate with Tableau Server for all Meta-API calls.
    /// These Meta-API calls like Sites-query, Views-query, Videos-query requires which version of API to use. 
    /// </summary>
    [Serializable]
    public class TableauVersionInfo : ViewModelBase
    {
        private string _server;
        public string Server
        {
            get { return _server; }

            set
            {
                _server = value;
                OnPropertyChanged(() => Server);
            }
        }

        /// <summary>
        /// Starts at "3.20" until a caller sets RestApi.
        /// </summary>
        private string _restApi = "3.20";
        public string RestApi
        {
            get { return _restApi;}
            
            set
            {
                _restApi = value;
                OnPropertyChanged(() => RestApi);
            }
        }

        /// <summary>
        /// DisplayText for ComboBox.
        /// </summary>
        private string _displayText;
        /// <summary>
        /// Built from RestApi and Server on every read, e.g. RestApi "3.20" and Server "2023.3"
        /// give "API 3.20 ( Tableau Server 2023.3 )".
        /// </summary>
        public string DisplayText { get { return string.Format("API {0} ( Tableau Server {1} )", RestApi, Server); } }

        public TableauVersionInfo()
        {
        }

        /// <summary>
        /// This constructor initialises all the properties.
        /// </summary>
        /// <param name="_server">The server version</param>
        /// <param name="restapi">API Version</param>
        public TableauVersionInfo(string _server, string restapi)
        {
            // Assigns through the properties, so both raise change notifications during
            // construction.
            Server = _server;
            RestApi = restapi;
        }        
    }
}
