/*
 * Enumerates driver choices; SQL_SERVER, with value 0, is the only member.
 */
namespace ODBCMngr
{
    public enum ODBC_DRIVERS
    {
        SQL_SERVER,
    }
}
