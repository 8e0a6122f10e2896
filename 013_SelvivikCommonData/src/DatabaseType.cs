/*
 * The two enums share numbers for matching names except ODBC, which is 6 in DatabaseType and 3 in
 * DatabaseType_Connection.
 */
namespace Selvivik.Common.Data
{

	public enum DatabaseType
	{
		Unknown = 0,
		SqlServer = 1,
		Oracle = 2,
		Firebird = 3,
		FirebirdLocal = 4,
		ODBC = 6,
		PostgreSql = 7,
		OLEDB = 8,
		Snowflake = 9
	}

	public enum DatabaseType_Connection
	{
		Unknown = 0,
		SqlServer = 1,
		Oracle = 2,
		ODBC = 3,
		PostgreSql = 7,
		OLEDB = 8,
		Snowflake = 9,
		AzureSynapse = 10
	}
}
