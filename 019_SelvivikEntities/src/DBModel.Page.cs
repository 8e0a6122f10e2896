namespace Selvivik.Entities
{
    public partial class DBModel
    {
        /// <summary>The database's address: its host.</summary>
        public string URL
        {
            get { return Host; }
        }

        /// <summary>Further connection settings the page-data reader is handed, as text.</summary>
        public string AdditionalParams { get; set; }
    }
}
