/*
 * Supplies SQL Server syntax to the Database base: bracket-quoted identifiers, getdate(),
 * substring, quoted date literals, and table and column existence checks run as count queries on
 * INFORMATION_SCHEMA. The two-argument constructor leaves timeouts and fetch size to the base
 * constructor it calls.
 */
using System;
using System.Data.Common;
using System.Data.SqlClient;
using System.Linq;
using Microsoft.Win32;

namespace Selvivik.Common.Data
{
  public class SqlDatabase : Database
  {
    public SqlDatabase(string name, string connectionString)
        : base(name, connectionString, DatabaseType.SqlServer)
    {
    }

    public SqlDatabase(string name, string connectionString, int connectionTimeout, int commandTimeout, int fetchRowCount)
      : base(name, connectionString, DatabaseType.SqlServer, connectionTimeout, commandTimeout, fetchRowCount)
    {
    }

    public override string CurrentDateFunction
    {    
        get
      {
        return "getdate()";
      }
    }

    public override string EscapeIdentifier(string identifier)
    {
      // Wraps the name in square brackets, so Order Details becomes [Order Details].
      return "[" + identifier + "]";
    }

    public override bool IsColumn(string schemaName, string tableName, string columnName)
    {
      bool exists = false;
      // Each name goes through DB.EscQuote before being placed inside single quotes. The result is
      // true only when the count is exactly 1; a count of 0, or no row read, gives false.
      using (DbDataReader reader = DB.CreateReader(this, "select count(*) as [Count] from INFORMATION_SCHEMA.COLUMNS where Table_Schema = '" + DB.EscQuote(schemaName) + "' and Table_Name = '" + DB.EscQuote(tableName) + "' and Column_Name = '" + DB.EscQuote(columnName) + "'"))
      {
        if (reader.Read())
          exists = reader.GetInt("Count") == 1;
      }
      return exists;
    }

    public override bool IsTable(string schemaName, string tableName)
    {
      bool exists = false;
      // Same count rule as IsColumn: exactly one matching schema and table row gives true.
      using (DbDataReader reader = DB.CreateReader(this, "select count(*) as [Count] from INFORMATION_SCHEMA.TABLES where Table_Schema = '" + DB.EscQuote(schemaName) + "' and Table_Name = '" + DB.EscQuote(tableName) + "'"))
      {
        if (reader.Read())
          exists = reader.GetInt("Count") == 1;
      }
      return exists;
    }

    public override string SubstringFunction
    {
      get { return "substring"; }
    }

    public override DateTime GetCurrentDate()  
    {
      DateTime datetime = new DateTime();
      // If no row is read, the default DateTime is returned.
      using (DbDataReader reader = DB.CreateReader(this, "select getdate() as CurrentDate"))  
      {
        if (reader.Read())
          datetime = reader.GetDateTime("CurrentDate");
      }  
      return datetime;
    }

    public override string SqlDate(DateTime date)
    {
      // No conversion function is used: the server interprets the quoted text, and SqlTimeStamp
      // produces the identical string.
      return "'" + date.ToString("yyyy-MM-dd HH:mm:ss") + "'";
    }

    public override string SqlTimeStamp(System.DateTime date)
    {
      return "'" + date.ToString("yyyy-MM-dd HH:mm:ss") + "'";
    }
  }
}
