namespace Selvivik.Entities
{
    public partial class BIModel
    {
        private bool _use_UI;
        private string _downloadedFilePath;

        /// <summary>
        /// True when the report's output is taken through the server's own pages in a browser
        /// (saved as DownloadedFilePath) rather than requested from its address.
        /// </summary>
        public bool Use_UI
        {
            get { return _use_UI; }
            set
            {
                _use_UI = value;
                OnPropertyChanged(() => Use_UI);
            }
        }

        /// <summary>
        /// The file the browser saved the report's or dashboard's output to.
        /// </summary>
        public string DownloadedFilePath
        {
            get { return _downloadedFilePath; }
            set
            {
                _downloadedFilePath = value;
                OnPropertyChanged(() => DownloadedFilePath);
            }
        }
    }
}
