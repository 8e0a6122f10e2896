namespace Selvivik.Entities
{
    public partial class BIModel
    {
        /// <summary>The release and environment names of the connection, written onto it when a run's results are saved.</summary>
        public string OBIEEProductName { get; set; }

        public string Environment { get; set; }

        /// <summary>The ALM server a run's pass/fail status is posted to, with its sign-in, domain and project.</summary>
        public string Alm_Server { get; set; }

        public string Alm_User { get; set; }

        public string Alm_Password { get; set; }

        public string Alm_Domain { get; set; }

        public string Alm_Project { get; set; }
    }
}
