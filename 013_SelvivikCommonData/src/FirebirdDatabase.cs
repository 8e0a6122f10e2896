/*
 * Supplies Firebird SQL text to the Database base: current-date and substring function names,
 * identifier escaping, date and timestamp literals, and a query for the server's clock. Both
 * constructors tag the instance as DatabaseType.Firebird; the second also passes isSysDba on.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Linq;
using Microsoft.Win32;

namespace Selvivik.Common.Data
{
  public class FirebirdDatabase : Database
  {
    public FirebirdDatabase(string name, string connectionString, int connectionTimeout, int commandTimeout, int fetchRowCount)
      : base(name, connectionString, DatabaseType.Firebird, connectionTimeout, commandTimeout, fetchRowCount)
    {
    }

    public FirebirdDatabase(string name, string connectionString, int connectionTimeout, int commandTimeout, bool isSysDba, int fetchRowCount)
      : base(name, connectionString, DatabaseType.Firebird, connectionTimeout, commandTimeout, isSysDba, fetchRowCount)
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

    /// <summary>
    /// Reads current_timestamp through DB.CreateReader; if no row is read, the default DateTime is
    /// returned.
    /// </summary>
    public override DateTime GetCurrentDate()  
    {
      DateTime datetime = new DateTime();
      using (DbDataReader reader = DB.CreateReader(this, "select current_timestamp as CurrentDate from rdb$database;"))  
      {
        if (reader.Read())
          datetime = reader.GetDateTime("CurrentDate");
      }  
      return datetime;
    }

    public override string SqlDate(DateTime date)
    {
      // HH is the 24-hour clock, matching hh24 in the SQL mask, so 2:05:09 pm becomes 14:05:09.
      return "to_date('" + date.ToString("yyyy-MM-dd HH:mm:ss") + "', 'yyyy-mm-dd hh24:mi:ss')";
    }

    public override string SqlTimeStamp(System.DateTime date)
    {
      // The SQL appends the session offset from systimestamp after a space, and the mask parses
      // date, time and zone together.
      return "to_timestamp_tz('" + date.ToString("yyyy-MM-dd HH:mm:ss") + " ' || to_char(systimestamp,'TZH:TZM'), 'yyyy-mm-dd hh24:mi:ss TZH:TZM')";
    }
  }
}
