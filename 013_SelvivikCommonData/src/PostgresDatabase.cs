/*
 * Supplies PostgreSQL SQL text to the Database base: current_date, substr, unquoted identifiers,
 * to_date and to_timestamp_tz literals, and a clock query. Both constructors tag the instance as
 * DatabaseType.PostgreSql; the second also passes isSysDba on.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Linq;
using Microsoft.Win32;

namespace Selvivik.Common.Data
{
  public class PostgresDatabase : Database
  {
    public PostgresDatabase(string name, string connectionString, int connectionTimeout, int commandTimeout, int fetchRowCount)
      : base(name, connectionString, DatabaseType.PostgreSql, connectionTimeout, commandTimeout, fetchRowCount)
    {
    }

    public PostgresDatabase(string name, string connectionString, int connectionTimeout, int commandTimeout, bool isSysDba, int fetchRowCount)
      : base(name, connectionString, DatabaseType.PostgreSql, connectionTimeout, commandTimeout, isSysDba, fetchRowCount)
    {
    }

    public override string CurrentDateFunction
    {    
        get
      {
        return "current_date";
      }
    }

    /// <summary>
    /// Identifiers come back unchanged, with no quoting added.
    /// </summary>
    public override string EscapeIdentifier(string identifier)
    {
      return identifier;
    }

    public override bool IsColumn(string schemaName, string tableName, string columnName)
    {
      throw new NotImplementedException();
    }

    public override bool IsTable(string schemaName, string tableName)
    {
      throw new NotImplementedException();
    }

    public override string SubstringFunction
    {
      get { return "substr"; }
    }

    public override DateTime GetCurrentDate()  
    {
      DateTime datetime = new DateTime();
      // PostgreSQL folds unquoted names to lower case, so the alias is quoted to keep the exact
      // name CurrentDate used by the lookup below; with no row, the default DateTime is returned.
      using (DbDataReader reader = DB.CreateReader(this, "select current_timestamp as \"CurrentDate\";"))  
      {
        if (reader.Read())
          datetime = reader.GetDateTime("CurrentDate");
      }  
      return datetime;
    }

    public override string SqlDate(DateTime date)
    {
      // HH is the 24-hour clock, matching hh24 in the mask, so 2:05:09 pm becomes 14:05:09.
      return "to_date('" + date.ToString("yyyy-MM-dd HH:mm:ss") + "', 'yyyy-mm-dd hh24:mi:ss')";
    }

    public override string SqlTimeStamp(System.DateTime date)
    {
      // The session offset from systimestamp is appended after a space, so date, time and zone are
      // parsed together.
      return "to_timestamp_tz('" + date.ToString("yyyy-MM-dd HH:mm:ss") + " ' || to_char(systimestamp,'TZH:TZM'), 'yyyy-mm-dd hh24:mi:ss TZH:TZM')";
    }
  }
}
