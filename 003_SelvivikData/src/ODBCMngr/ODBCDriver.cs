namespace ODBCMngr
{
    /// <summary>
    /// One installed ODBC driver, known by its registered name.
    /// </summary>
    public class ODBCDriver
    {
        private readonly string name;

        public ODBCDriver(string name)
        {
            this.name = name;
        }

        public string GetODBCDriverName() => name;
    }
}
