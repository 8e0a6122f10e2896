namespace ODBCMngr
{
    /// <summary>
    /// One ODBC data source name: the driver it uses (name and library path), the server it names
    /// and the user who last connected through it. Values the DSN does not hold read as empty.
    /// </summary>
    public class ODBCDSN
    {
        private readonly string name;
        private readonly string driverName;
        private readonly string driverPath;
        private readonly string serverName;
        private readonly string lastUser;

        public ODBCDSN(string name, string driverName, string driverPath, string serverName, string lastUser)
        {
            this.name = name ?? string.Empty;
            this.driverName = driverName ?? string.Empty;
            this.driverPath = driverPath ?? string.Empty;
            this.serverName = serverName ?? string.Empty;
            this.lastUser = lastUser ?? string.Empty;
        }

        public string GetDSNName() => name;

        public string GetDSNDriverName() => driverName;

        public string GetDSNDriverPath() => driverPath;

        public string GetDSNServerName() => serverName;

        public string GetDSNLastUser() => lastUser;
    }
}
