/*
 * Builds provider connection strings from a repository entity's host, port, credentials, database
 * and file fields, and uses registered Database entries to check logins, load user groups, read
 * usage-tracking query text and test connections. Most database-touching methods first call
 * AddDatabase with the repository and then fetch the entry from Databases by Display_name, so
 * Display_name is the key that ties a repository to its connection. Login checks run GetLoginUser,
 * fill the login model from the rows it returns, optionally authenticate against LDAP, and finish
 * with GetUserGroups. The query-text and connection-test paths log their exceptions and return an
 * empty string or false instead of throwing.
 */
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Controls;
using Selvivik.Common.Data;
using Selvivik.Common.Logging;
using Selvivik.Common.Security;
using Selvivik.Entities;
using Devart.Data.Oracle;
using FirebirdSql.Data.FirebirdClient;
using Npgsql;
using Snowflake.Data.Client;
using System;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace Selvivik.Data
{
  public static partial class DBManager
  {
    /// <summary>
    /// Returns a collection holding at most one entry for the repository, keyed by Display_name. An
    /// empty or null Display_name gives an empty collection. The SID template is used when
    /// SID_IsSelected is set, the service template when only Service_IsSelected is set, and the SID
    /// template again when neither is set. Both templates receive user name, password, host, SID or
    /// service name, and port, in that order, so a template must use those argument positions.
    /// </summary>
    public static DatabaseCollection GetDatabase(Selvivik.Entities.Repository repository)
    {
      DatabaseCollection databases = new DatabaseCollection();

      // Holds lockThis while the string is built and the collection filled, so concurrent callers
      // of this method run one at a time.
      lock (lockThis)
      {
        if (!string.IsNullOrEmpty(repository.Display_name))
        {
          string conn = string.Empty;
          if (repository.SID_IsSelected)
          {
            conn = string.Format(
                  connectionTemplate_SID, repository.UserName, repository.Password, repository.Host,
                  repository.SID, repository.Port
                  );
          }
          else if (repository.Service_IsSelected)
          {
            conn = string.Format(
                  connectionTemplate_Service, repository.UserName, repository.Password,
                  repository.Host, repository.Service_Name, repository.Port
              );
          }
          else
          {
            conn = string.Format(
                connectionTemplate_SID, repository.UserName, repository.Password, repository.Host,
                repository.SID, repository.Port
            );
          }

          // For both Firebird types the string from GetFbConnectionString replaces the templated
          // one, whichever of SID or service was selected.
          if (repository.DBType == SupportedDBType.Firebird || repository.DBType == SupportedDBType.FirebirdLocal)
          {
            conn = GetFbConnectionString(repository);
          }
          // A fresh collection is created here, so the returned collection has exactly this one
          // entry.
          databases = new DatabaseCollection();
          databases.Add(repository.Display_name, conn, repository.DBType, connectionTimeout, connectionTimeout, 1000);
        }
      }

      return databases;
    }

    public static string GetAzureSynapseConnectionString(Selvivik.Entities.Repository repository)
    {

      string connectionString = string.Empty;

      // With Host "srv", Port 1433 and Database "db" this yields "Server=srv,1433;Database=db;User
      // ID=...;Password=...;TrustServerCertificate=False;Connection Timeout=30;". Database must be
      // non-null because ToString is called on it.
      connectionString = "Server=" + repository.Host + "," + repository.Port +
        ";Database=" + repository.Database.ToString() +
        ";User ID=" + repository.UserName +
        ";Password=" + repository.Password +
        ";TrustServerCertificate=False;Connection Timeout=30;";
      return connectionString;
    }

    public static string GetSqlConnectionString(Selvivik.Entities.Repository repository)
    {
      string connectionString = string.Empty;
      // Windows authentication is chosen only when sqlserverAuthType equals the integer value of
      // SupportedSQLServerAuthType.WindowsAuthentication; every other value builds a SQL login
      // string.
      if (repository.sqlserverAuthType == (int)SupportedSQLServerAuthType.WindowsAuthentication)
      {
        connectionString = "Server=" + repository.Host + "," + repository.Port +
            ";Database=" + repository.Database.ToString() + ";Integrated Security=SSPI;Connection Timeout=30;";
        // specifying a username and password will allow using our service account for windows authentication across domains
        // or other situations where the windows running this instance do not have which need an alternative account
        if(!string.IsNullOrEmpty(repository.UserName)) {
          // The base string already ends in a semicolon, so UID and PWD are appended without a
          // separator.
          connectionString += "UID="+repository.UserName+";PWD="+repository.Password+";";
        }
      }
      else
      {
        // DBMSSOCN selects the TCP/IP network library, so Host and Port are reached over a socket.
        connectionString = "Data Source=" + repository.Host + "," + repository.Port +
          ";Network Library=DBMSSOCN;Connection Timeout=30;Initial Catalog=" + repository.Database.ToString() +
          ";User ID=" + repository.UserName +
          ";Password=" + repository.Password +
          ";";
      }
      return connectionString;
    }

    /// <summary>
    /// Starts from the DSN and adds UID and PWD only when they are non-blank after trimming. The
    /// values themselves are appended untrimmed. The argument must really be a Repository for the
    /// casts to succeed, and UserName and Password must be non-null because Trim is called on them.
    /// Example: DSN "X", UserName "u", Password "" gives "DSN=X;UID=u;".
    /// </summary>
    private static string GetOdbcConnectionString(Selvivik.Entities.DBModel repository)
    {
      string connectionString = string.Empty;
      connectionString = "DSN=" + repository.DSN + ";";
      if (!string.IsNullOrEmpty(((Selvivik.Entities.Repository)repository).UserName.Trim()))
      {
        connectionString = connectionString + "UID=" + ((Selvivik.Entities.Repository)repository).UserName + ";";
      }
      if (!string.IsNullOrEmpty(((Selvivik.Entities.Repository)repository).Password.Trim()))
      {
        connectionString = connectionString + "PWD=" + ((Selvivik.Entities.Repository)repository).Password + ";";
      }
      return connectionString;
    }

    private static string GetOledbConnectionString(Selvivik.Entities.DBModel repository)
    {
      string connectionString = string.Empty;
      // This flag is fixed at true, so every string produced here carries HDR=Yes.
      bool firstRowHasHeader = true;
      string row = firstRowHasHeader ? "Yes" : "No";
      string path = ((Selvivik.Entities.Repository)repository).Path;
      // The provider is chosen from the text after the last dot, compared in lower case. .xlsx
      // uses the ACE 12.0 provider, while .xls and any other extension use Jet 4.0 with Excel 8.0.
      // The path must contain a dot, or Substring is given -1 and throws.
      if (path.Substring(path.LastIndexOf('.')).ToLower() == ".xlsx")
        connectionString = @"Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + path + ";Extended Properties=\"Excel 12.0;HDR=" + row + @";IMEX=0""";

      else if (path.Substring(path.LastIndexOf('.')).ToLower() == ".xls")
        connectionString = @"Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + path + ";Extended Properties=\"Excel 8.0;HDR=" + row + @";IMEX=0""";

      else if (path.Substring(path.LastIndexOf('.')).ToLower() == ".csv")
        connectionString = @"Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + System.IO.Path.GetDirectoryName(path) + ";Extended Properties=\"Text;HDR=" + row + @";FMT=Delimited""";
      else
        connectionString = @"Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + path + ";Extended Properties=\"Excel 8.0;HDR=" + row + @";IMEX=0""";

      return connectionString;
    }

    /// <summary>
    /// Creates the Firebird database from the same connection string that GetFbConnectionString
    /// builds for connecting to it.
    /// </summary>
    public static void CreateFbDatabase(Selvivik.Entities.Repository repository)
    {
      FbConnection.CreateDatabase(GetFbConnectionString(repository));
    }

    /// <summary>
    /// Doubles every single quote so the value can sit inside a '...' SQL literal; "it's" becomes
    /// "it''s". A null input is returned as null.
    /// </summary>
    private static string EscapeSqlLiteral(string value)
    {
      return value == null ? null : value.Replace("'", "''");
    }

    /// <summary>
    /// The rows GET_LOGIN_USER finds for the user name whose stored password is the given one. The
    /// cipher salts each encryption, so the stored password is decrypted and compared here; one
    /// that does not decrypt under the key matches nothing.
    /// </summary>
    public static DataTable GetLoginUser(Selvivik.Entities.Repository repository, string userName, string password)
    {
      AddDatabase(repository);
      Database adb = Databases[repository.Display_name];
      using (DbCommand cmd = DB.CreateProcedure(adb, "GET_LOGIN_USER"))
      {
        cmd.SetParameter("V_USER_NAME", userName);
        // Only the first table of the cached data set named "Result" is used.
        DataTable dt = DB.CreateCachedDataSet(cmd, "Result").Tables[0];
        if (dt != null)
        {
          // Select() returns a separate array of rows, so rows can be removed from dt inside the
          // loop without disturbing the enumeration.
          foreach (DataRow row in dt.Select())
          {
            string stored = null;
            try
            {
              stored = SecurityCryptography.Crypt(row["V_PASSWORD"].ToString(), ConfigSharedData.Instance.ConfigSettings["SecurityKey"], false);
            }
            catch (System.Security.Cryptography.CryptographicException)
            {
            }
            // The comparison is exact and case-sensitive.
            if (stored != password)
              dt.Rows.Remove(row);
          }
        }
        return dt;
      }
    }

    /// <summary>
    /// Returns true only when GetLoginUser finds at least one row and no LDAP step set an error
    /// message. The message is passed back through Ldaperrmessage. When isLogin is false, rows are
    /// not read and only the row count decides the result.
    /// </summary>
    public static bool ValidateLoginCredentials(Selvivik.Entities.Repository repository, Selvivik.Entities.LoginUserModel model, out string Ldaperrmessage, bool isLogin = true)
    {
      bool result = false;
      string ldaperrmessage = "";

      // The encrypted password is kept on the model for the LDAP write-back below.
      model.LoginPasswordencoded = Selvivik.Common.Security.SecurityCryptography.Crypt(model.LoginPassword, ConfigSharedData.Instance.ConfigSettings["SecurityKey"], true);
      using (DataTable dt = GetLoginUser(repository, model.LoginUserName, model.LoginPassword))
      {

        if (dt != null)
        {
          if (isLogin)
          {
            // Each returned row overwrites the same model fields, so when several rows survive,
            // the last row's values are the ones kept.
            foreach (System.Data.DataRow row in dt.Rows)
            {
              // int.Parse is not guarded here, so a non-numeric V_USER_ID throws out of this
              // method.
              model.UserId = int.Parse(row["V_USER_ID"].ToString().Trim());
              // The admin flag needs exactly "Y" after trimming. IS_LDAP_USER is lowercased first,
              // so "y" or "Y" both count, and any other value, including an empty one, gives
              // false.
              model.AdminAccess = (row["V_IS_ADMIN"].ToString().Trim() == "Y") ? true : false;
              model.FullName = row["V_FULL_NAME"].ToString().Trim();
              model.MailAddress = row["V_MAIL_ADDRESS"].ToString().Trim();
              model.IsLDAPUser = row["IS_LDAP_USER"] != null ? row["IS_LDAP_USER"].ToString().ToLower() == "y" ? true : false : false;
              // The user named admin, in any letter case, is marked as not erasable.
              if (model.LoginUserName.Equals("admin", System.StringComparison.InvariantCultureIgnoreCase))
              {
                model.CanErase = false;
              }
              // Server id and URL are optional. A missing column or a non-numeric id leaves both
              // model values as they were, because the URL assignment comes after the parse.
              try
              {
                model.Server_Id = int.Parse(row["V_SERVER_ID"].ToString());
                model.Server_Url = row["V_SERVER_URL"].ToString();
              }
              catch
              {

              }

              try
              {
                model.Micro_Server_Url = row["V_MICRO_SERVER_URL"].ToString();
              }
              catch
              {

              }
              try
              {
                // Convert.ToString turns a database null into an empty string, which then reads as
                // not a reporting user.
                string IsReportingUser = Convert.ToString(row["IS_REPORTING_USER"]);
                model.IsReportingUser = (IsReportingUser.ToLower() == "y") ? true : false;
              }
              catch
              {

              }
              if (model.IsLDAPUser)
              {
                // The connection id comes from the login row and picks which stored LDAP
                // connection the user is checked against.
                model.Ldap_con_id = row["LDAP_CON_ID"] != null ? int.Parse(row["LDAP_CON_ID"].ToString()) : 0;
                // The LDAP connections are loaded through the application dispatcher before the
                // collection is searched for the row's connection id.
                ApplicationDispatcher.Instance.Dispatch(() => { TreeModelData.Instance.LoadLDAPConnections(repository, model); });
                // When no stored LDAP connection has this id, the error message is set. That
                // message later keeps the final row check from returning true.
                if (TreeModelData.Instance.LDAPConnectionCollection.Where(p => p.Id.Equals(model.Ldap_con_id)).FirstOrDefault() != null)
                {
                  var resr = TreeModelData.Instance.LDAPConnectionCollection.Where(p => p.Id.Equals(model.Ldap_con_id)).FirstOrDefault();
                  model.SelectedLDAP = resr;
                  ///AUTHENTICATE LDAP USERS
                  LDAPConnectivity Ldapcon = new LDAPConnectivity(resr);
                  try
                  {
                    string outval = "";
                    // The plain login password is sent to LDAP; the outval text is not used
                    // afterwards.
                    var ldapresult = Ldapcon.Authenticate(model.LoginUserName, model.LoginPassword, out outval);
                    if (!ldapresult)
                    {
                      result = false;
                      ldaperrmessage = "LDAP authentication failed.";
                    }
                    else
                    {
                      // After a successful LDAP bind, the encrypted password is written back to
                      // t_login_users. The user name is matched case-insensitively by applying
                      // upper() to both sides, and both values pass through EscapeSqlLiteral.
                      result = true;
                      GlobalSharedData.Instance.LoginUserName = model.LoginUserName;
                      GlobalSharedData.Instance.LoginPassword = model.LoginPassword;
                      ExecuteQuery_UpdateLdap_Password(repository, "update t_login_users set \"password\"='" + EscapeSqlLiteral(model.LoginPasswordencoded) + "' where upper(user_name)=upper('" + EscapeSqlLiteral(model.LoginUserName.ToLower()) + "')");
                    }
                  }
                  catch (Exception ex)
                  {
                    // An LDAP exception appends its message to the error text, is logged, and is
                    // shown in an alert that the dispatcher owns to the main window.
                    result = false;
                    ldaperrmessage = "LDAP authentication failed." + ex.Message;
                    Logger4Net.WriteException(ex);
                    ApplicationDispatcher.Instance.Dispatch(new Action(() =>
                        {
                          RadWindow.Alert(new DialogParameters
                          {
                            Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = ex.Message },
                            Header = "Alert",
                            Owner = Application.Current.MainWindow
                          });
                        }));
                  }
                }
                else
                {
                  result = false;
                  ldaperrmessage = "LDAP connection details does not exist in database";
                }
              }
              // The global login name and password are set for every returned row, whether the
              // user is an LDAP user or not.
              GlobalSharedData.Instance.LoginUserName = model.LoginUserName;
              GlobalSharedData.Instance.LoginPassword = model.LoginPassword;
            }
          }
          // This is the final decision. Any row with no LDAP error gives true, and group loading
          // runs only for a real login. Example: one non-LDAP row leaves the message empty, so the
          // method returns true and fills AccessGroups. Zero rows, or an LDAP failure message,
          // leaves result false.
          if (dt.Rows.Count > 0 && string.IsNullOrEmpty(ldaperrmessage))
          {
            result = true;
            if (isLogin)
            {
              GetUserGroups(repository, model);
            }
          }
        }
      }
      Ldaperrmessage = ldaperrmessage;
      return result;
    }

    /// <summary>
    /// Follows the same steps and returns the same result as ValidateLoginCredentials. On LDAP
    /// success, however, it does not set SelectedLDAP, does not write the encrypted password back,
    /// and does not store the login name and password in GlobalSharedData.
    /// </summary>
    public static bool ValidateLoginCredentialsServer(Selvivik.Entities.Repository repository, Selvivik.Entities.LoginUserModel model, out string Ldaperrmessage, bool isLogin = true)
    {
      bool result = false;
      string ldaperrmessage = "";

      // The encrypted password is kept on the model even though this path performs no LDAP
      // write-back.
      model.LoginPasswordencoded = Selvivik.Common.Security.SecurityCryptography.Crypt(model.LoginPassword, ConfigSharedData.Instance.ConfigSettings["SecurityKey"], true);
      using (DataTable dt = GetLoginUser(repository, model.LoginUserName, model.LoginPassword))
      {
        if (dt != null)
        {
          if (isLogin)
          {
            foreach (System.Data.DataRow row in dt.Rows)
            {
              model.UserId = int.Parse(row["V_USER_ID"].ToString().Trim());
              model.AdminAccess = (row["V_IS_ADMIN"].ToString().Trim() == "Y") ? true : false;
              model.FullName = row["V_FULL_NAME"].ToString().Trim();
              model.MailAddress = row["V_MAIL_ADDRESS"].ToString().Trim();
              model.IsLDAPUser = row["IS_LDAP_USER"] != null ? row["IS_LDAP_USER"].ToString().ToLower() == "y" ? true : false : false;
              if (model.LoginUserName.Equals("admin", System.StringComparison.InvariantCultureIgnoreCase))
              {
                model.CanErase = false;
              }
              try
              {
                model.Server_Id = int.Parse(row["V_SERVER_ID"].ToString());
                model.Server_Url = row["V_SERVER_URL"].ToString();
              }
              catch
              {

              }

              try
              {
                model.Micro_Server_Url = row["V_MICRO_SERVER_URL"].ToString();
              }
              catch
              {

              }
              try
              {
                string IsReportingUser = Convert.ToString(row["IS_REPORTING_USER"]);
                model.IsReportingUser = (IsReportingUser.ToLower() == "y") ? true : false;
              }
              catch
              {

              }
              if (model.IsLDAPUser)
              {
                model.Ldap_con_id = row["LDAP_CON_ID"] != null ? int.Parse(row["LDAP_CON_ID"].ToString()) : 0;
                ApplicationDispatcher.Instance.Dispatch(() => { TreeModelData.Instance.LoadLDAPConnections(repository, model); });
                // A missing LDAP connection id sets the error message, which keeps the row check
                // below from returning true.
                if (TreeModelData.Instance.LDAPConnectionCollection.Where(p => p.Id.Equals(model.Ldap_con_id)).FirstOrDefault() != null)
                {
                  var resr = TreeModelData.Instance.LDAPConnectionCollection.Where(p => p.Id.Equals(model.Ldap_con_id)).FirstOrDefault();
                  LDAPConnectivity Ldapcon = new LDAPConnectivity(resr);
                  try
                  {
                    string outval = "";
                    var ldapresult = Ldapcon.Authenticate(model.LoginUserName, model.LoginPassword, out outval);
                    if (!ldapresult)
                    {
                      result = false;
                      ldaperrmessage = "LDAP authentication failed.";
                    }
                    else
                    {
                      result = true;
                    }
                  }
                  catch (Exception ex)
                  {
                    result = false;
                    ldaperrmessage = "LDAP authentication failed." + ex.Message;
                    Logger4Net.WriteException(ex);
                    ApplicationDispatcher.Instance.Dispatch(new Action(() =>
                    {
                      RadWindow.Alert(new DialogParameters
                      {
                        Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = ex.Message },
                        Header = "Alert",
                        Owner = Application.Current.MainWindow
                      });
                    }));
                  }
                }
                else
                {
                  result = false;
                  ldaperrmessage = "LDAP connection details does not exist in database";
                }

              }
            }
          }
          // The outcome follows the same rule as the client login: at least one row and no LDAP
          // error message. Groups are loaded only when isLogin is true.
          if (dt.Rows.Count > 0 && string.IsNullOrEmpty(ldaperrmessage))
          {
            result = true;
            if (isLogin)
            {
              GetUserGroups(repository, model);
            }
          }
        }
      }
      Ldaperrmessage = ldaperrmessage;
      return result;
    }

    /// <summary>
    /// Joins the usage-tracking main and child tables on A.ID = B.LOGICAL_QUERY_ID for the given
    /// guid and concatenates each row's query. QUERY_BLOB is used when it is non-blank, otherwise
    /// QUERY_TEXT, and each is followed by two newlines and the separator, with the final separator
    /// then removed. Example: rows "A" and "B" with separator "--" give "A", two newlines, "--B",
    /// two newlines. subject_area ends up holding the last row's value. Nothing is queried unless
    /// Test_DBConnection passes, and any exception message is returned through message.
    /// </summary>
    public static string GetPhysicalQueryText(BIModel biModel, string guid, ref string subject_area, ref string message)
    {
      string PhysicalQuery_old = string.Empty;
      IDataReader dr = null;
      try
      {
        string Seperator = string.Empty;
        try
        {
          // A missing PhysicalQuerySeperator setting leaves the separator empty. EndsWith("") is
          // then true and the trim removes zero characters.
          Seperator = ConfigSharedData.Instance.ConfigSettings["PhysicalQuerySeperator"].ToString();
        }
        catch
        {
          Seperator = string.Empty;
        }

        if (biModel.AdvancedDetails_DBConnection != null && Test_DBConnection(biModel.AdvancedDetails_DBConnection))
        {
          AddDatabase(biModel.AdvancedDetails_DBConnection);
          Database _Database = Databases[biModel.AdvancedDetails_DBConnection.Display_name];
          string LogicalQueryTable = ConfigSharedData.Instance.ConfigSettings["UsageTrackingTableMain"].ToString().Trim();
          string PhysicalQueryTable = ConfigSharedData.Instance.ConfigSettings["UsageTrackingTableChild"].ToString().Trim();
          string Sql = string.Empty;
          // Oracle tables are qualified with SchemaName; other types use the bare table names from
          // configuration.
          if (biModel.AdvancedDetails_DBConnection.DBType == SupportedDBType.Oracle || biModel.AdvancedDetails_DBConnection.DBType == SupportedDBType.OracleOdbc)
          {
            Sql = "SELECT A.SUBJECT_AREA_NAME AS SUBJECT_AREA,B.QUERY_TEXT,B.QUERY_BLOB FROM " + biModel.AdvancedDetails_DBConnection.SchemaName + "." + LogicalQueryTable + " A," + biModel.AdvancedDetails_DBConnection.SchemaName + "." + PhysicalQueryTable + " B WHERE A.QUERY_SRC_CD='" + EscapeSqlLiteral(guid) + "' AND A.ID=B.LOGICAL_QUERY_ID ";
          }
          else
          {
            Sql = "SELECT A.SUBJECT_AREA_NAME AS SUBJECT_AREA,B.QUERY_TEXT,B.QUERY_BLOB FROM " + LogicalQueryTable + " A," + PhysicalQueryTable + " B WHERE A.QUERY_SRC_CD='" + EscapeSqlLiteral(guid) + "' AND A.ID=B.LOGICAL_QUERY_ID ";
          }
          dr = DB.CreateReader(_Database, Sql);

          while (dr.Read())
          {
            subject_area = dr["SUBJECT_AREA"].ToString();
            string blob = dr["QUERY_BLOB"].ToString();
            if (string.IsNullOrEmpty(blob.Trim()))
            {
              PhysicalQuery_old = PhysicalQuery_old + dr["QUERY_TEXT"].ToString() + Environment.NewLine + Environment.NewLine + Seperator;
            }
            else
            {
              PhysicalQuery_old = PhysicalQuery_old + dr["QUERY_BLOB"].ToString() + Environment.NewLine + Environment.NewLine + Seperator;
            }
          }
          // Removes only the separator appended after the last row. The two newlines before it
          // stay.
          if (PhysicalQuery_old.EndsWith(Seperator))
          {
            PhysicalQuery_old = PhysicalQuery_old.Substring(0, PhysicalQuery_old.Length - Seperator.Length);
          }
        }
      }
      catch (Exception ex)
      {
        message = ex.Message;
        Logger4Net.WriteException(ex);
      }
      return PhysicalQuery_old;
    }

    /// <summary>
    /// Returns true only when a connection opens and a metadata query finds at least one of the two
    /// configured usage-tracking tables; because the query uses OR, one table is enough. Every
    /// exception is caught and gives false.
    /// </summary>
    public static bool Test_DBConnection(Selvivik.Entities.Repository repository)
    {
      Selvivik.Common.Data.Database _database;
      System.Data.Common.DbProviderFactory _factory;
      System.Data.Common.DbConnection _conn;
      bool Valid = false;
      try
      {
        AddDatabase(repository);
        _database = Databases[repository.Display_name];
        _factory = Selvivik.Common.Data.DB.GetFactory(_database.ConnectionStringBuilder);
        _conn = _factory.CreateConnection();
        _conn.ConnectionString = _database.ConnectionStringBuilder.ConnectionString;
        string MainTableName = Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["UsageTrackingTableMain"].ToString().Trim();
        string ChildTableName = Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["UsageTrackingTableChild"].ToString().Trim();
        // This ALL_TABLES query with Display_name as owner is the default for any type not matched
        // below.
        string Query = "SELECT * FROM ALL_TABLES WHERE (TABLE_NAME='" + EscapeSqlLiteral(MainTableName) + "' OR TABLE_NAME='" + EscapeSqlLiteral(ChildTableName) + "') AND OWNER ='" + EscapeSqlLiteral(repository.Display_name.ToUpper()) + "'";
        if (repository.DBType == SupportedDBType.SqlServer)
          Query = "SELECT * FROM INFORMATION_SCHEMA.TABLES WHERE (TABLE_NAME='" + EscapeSqlLiteral(MainTableName) + "' OR TABLE_NAME='" + EscapeSqlLiteral(ChildTableName) + "') AND UPPER(TABLE_CATALOG) ='" + EscapeSqlLiteral(repository.Display_name.ToUpper()) + "'";
        else if (repository.DBType == SupportedDBType.Oracle || repository.DBType == SupportedDBType.OracleOdbc)
        {
          // The Oracle owner is SchemaName in upper case, or Display_name in upper case when
          // SchemaName is empty.
          var schemaname = !string.IsNullOrEmpty(repository.SchemaName) ? repository.SchemaName.ToUpper() : repository.Display_name.ToUpper();
          Query = "SELECT * FROM ALL_TABLES WHERE (TABLE_NAME='" + EscapeSqlLiteral(MainTableName) + "' OR TABLE_NAME='" + EscapeSqlLiteral(ChildTableName) + "') AND OWNER ='" + EscapeSqlLiteral(schemaname) + "'";
        }
        else if (repository.DBType == SupportedDBType.Firebird)
          Query = "SELECT * FROM RDB$RELATIONS WHERE (RDB$RELATION_NAME='" + EscapeSqlLiteral(MainTableName) + "' or RDB$RELATION_NAME='" + EscapeSqlLiteral(ChildTableName) + "') and RDB$OWNER_NAME='" + EscapeSqlLiteral(repository.Display_name.ToUpper()) + "'";
        else if (repository.DBType == SupportedDBType.PostgreSql)
        {
          // PostgreSQL compares the upper-cased TABLE_SCHEMA with SchemaName in upper case, or
          // with Display_name when SchemaName is empty.
          var schemaname = !string.IsNullOrEmpty(repository.SchemaName) ? repository.SchemaName.ToUpper() : repository.Display_name.ToUpper();
          Query = "SELECT * FROM INFORMATION_SCHEMA.TABLES WHERE (TABLE_NAME='" + EscapeSqlLiteral(MainTableName) + "' OR TABLE_NAME='" + EscapeSqlLiteral(ChildTableName) + "') AND UPPER(TABLE_SCHEMA) ='" + EscapeSqlLiteral(schemaname) + "'";
        }
        if (repository.DBType == SupportedDBType.Firebird || repository.DBType == SupportedDBType.FirebirdLocal)
        {
          FbConnection _fbConn = Selvivik.Common.Data.DB.GetFirebirdConnection(_conn);
          try
          {
            _fbConn.Open();
            // For Firebird, the table check runs only after FireBirdUserStatus finds relations
            // owned by the Display_name user.
            Valid = Selvivik.Data.DBManager.FireBirdUserStatus(_database, repository);
            if (Valid)
            {
              DataSet ds = Selvivik.Common.Data.DB.CreateDataSet(_database, Query, MainTableName);
              if (ds.Tables[0].Rows.Count > 0)
              {
                Valid = true;
              }
              else
              {
                Valid = false;
              }
            }
          }
          catch (Exception ex)
          {
            Logger4Net.Write(LogLevel.Error, ex.Message);
            Valid = false;
          }
        }
        else
        {
          try
          {
            _conn.Open();
            // For the other types a successful Open sets Valid, and the table query then settles
            // the final value.
            Valid = true;
            if (Valid)
            {
              DataSet ds = Selvivik.Common.Data.DB.CreateDataSet(_database, Query, MainTableName);
              if (ds.Tables[0].Rows.Count > 0)
              {
                Valid = true;
              }
              else
              {
                Valid = false;
              }
            }
          }
          catch (Exception ex)
          {
            Logger4Net.Write(LogLevel.Error, ex.Message);
            Valid = false;
          }

        }
      }
      catch (Exception)
      {
        ApplicationDispatcher.Instance.Dispatch(new Action(() =>
        {
          Valid = false;
        }));
      }
      return Valid;
    }

    /// <summary>
    /// Returns true when RDB$RELATIONS holds any relation owned by Display_name in upper case, and
    /// false otherwise.
    /// </summary>
    public static bool FireBirdUserStatus(Selvivik.Common.Data.Database _database, Selvivik.Entities.Repository repository)
    {
      bool status = false;
      DataSet ds = Selvivik.Common.Data.DB.CreateDataSet(_database, "SELECT * FROM RDB$RELATIONS WHERE  RDB$OWNER_NAME='" + EscapeSqlLiteral(repository.Display_name.ToUpper()) + "'", "USERS");
      //no rows means FB doesn't contain user available
      if (ds.Tables[0].Rows.Count > 0)
      {
        status = true;
      }
      return status;
    }

    /// <summary>
    /// Builds the same joined text as the overload that reports a message, but queries without
    /// calling Test_DBConnection first and only logs exceptions.
    /// </summary>
    public static string GetPhysicalQueryText(BIModel biModel, string guid, ref string subject_area)
    {
      string PhysicalQuery_old = string.Empty;
      IDataReader dr = null;
      try
      {
        string Seperator = string.Empty;
        try
        {
          Seperator = ConfigSharedData.Instance.ConfigSettings["PhysicalQuerySeperator"].ToString();
        }
        catch
        {
          Seperator = string.Empty;
        }

        // The query runs only when an advanced-details connection is set; otherwise the result is
        // empty.
        if (biModel.AdvancedDetails_DBConnection != null)
        {
          AddDatabase(biModel.AdvancedDetails_DBConnection);
          Database _Database = Databases[biModel.AdvancedDetails_DBConnection.Display_name];
          string LogicalQueryTable = ConfigSharedData.Instance.ConfigSettings["UsageTrackingTableMain"].ToString().Trim();
          string PhysicalQueryTable = ConfigSharedData.Instance.ConfigSettings["UsageTrackingTableChild"].ToString().Trim();
          string Sql = string.Empty;
          if (biModel.AdvancedDetails_DBConnection.DBType == SupportedDBType.Oracle || biModel.AdvancedDetails_DBConnection.DBType == SupportedDBType.OracleOdbc)
          {
            Sql = "SELECT A.SUBJECT_AREA_NAME AS SUBJECT_AREA,B.QUERY_TEXT,B.QUERY_BLOB FROM " + biModel.AdvancedDetails_DBConnection.SchemaName + "." + LogicalQueryTable + " A," + biModel.AdvancedDetails_DBConnection.SchemaName + "." + PhysicalQueryTable + " B WHERE A.QUERY_SRC_CD='" + EscapeSqlLiteral(guid) + "' AND A.ID=B.LOGICAL_QUERY_ID ";
          }
          else
          {
            Sql = "SELECT A.SUBJECT_AREA_NAME AS SUBJECT_AREA,B.QUERY_TEXT,B.QUERY_BLOB FROM " + LogicalQueryTable + " A," + PhysicalQueryTable + " B WHERE A.QUERY_SRC_CD='" + EscapeSqlLiteral(guid) + "' AND A.ID=B.LOGICAL_QUERY_ID ";
          }

          dr = DB.CreateReader(_Database, Sql);
          while (dr.Read())
          {
            subject_area = dr["SUBJECT_AREA"].ToString();
            string blob = dr["QUERY_BLOB"].ToString();
            if (string.IsNullOrEmpty(blob.Trim()))
            {
              PhysicalQuery_old = PhysicalQuery_old + dr["QUERY_TEXT"].ToString() + Environment.NewLine + Environment.NewLine + Seperator;
            }
            else
            {
              PhysicalQuery_old = PhysicalQuery_old + dr["QUERY_BLOB"].ToString() + Environment.NewLine + Environment.NewLine + Seperator;
            }
          }
          // Removes the separator left after the last row. An empty separator leaves the text
          // unchanged.
          if (PhysicalQuery_old.EndsWith(Seperator))
          {
            PhysicalQuery_old = PhysicalQuery_old.Substring(0, PhysicalQuery_old.Length - Seperator.Length);
          }
        }
      }
      catch (Exception ex)
      {
        Logger4Net.WriteException(ex);
      }
      return PhysicalQuery_old;
    }

    /// <summary>
    /// Loads the groups returned by GET_USER_GROUPS for the model's UserId and login name into a
    /// new collection that replaces model.AccessGroups. UserId must already be filled, as the login
    /// validation does before calling this. When no table comes back, the existing groups are left
    /// unchanged.
    /// </summary>
    public static void GetUserGroups(Selvivik.Entities.Repository repository, Selvivik.Entities.LoginUserModel model)
    {
      AddDatabase(repository);
      Database adb = Databases[repository.Display_name];
      using (DbCommand cmd = DB.CreateProcedure(adb, "GET_USER_GROUPS"))
      {
        cmd.SetParameter("V_USER_ID", model.UserId);
        cmd.SetParameter("V_USER_NAME", model.LoginUserName);
        DataTable dt = DB.CreateCachedDataSet(cmd, "Result").Tables[0];
        if (dt != null)
        {
          AccessGroupsModelCollection groups = new AccessGroupsModelCollection();
          foreach (System.Data.DataRow row in dt.Rows)
          {
            AccessGroupsModel model1 = new AccessGroupsModel
            {
              GroupId = int.Parse(row["V_GROUP_ID"].ToString()),
              GroupName = row["V_GROUP_NAME"].ToString()
            };
            // The group named Administrator, in any letter case, is marked as not erasable.
            if (model1.GroupName.Equals("Administrator", System.StringComparison.InvariantCultureIgnoreCase))
            {
              model1.CanErase = false;
            }
            groups.Add(model1);
          }
          model.AccessGroups = groups;
        }
      }
    }

    /// <summary>
    /// Returns true when VERIFY_CONNECTION_NAME reports a count above zero for the model's name.
    /// The count is read back from the CONN_COUNT parameter after execution.
    /// </summary>
    public static bool ConnectionNameExists(Selvivik.Entities.BIModel model)
    {
      bool result = false;

      AddDatabase(model.Repository);
      Database database = Databases[model.Repository.Display_name];

      using (DbCommand cmd = DB.CreateProcedure(database, "VERIFY_CONNECTION_NAME"))
      {
        cmd.SetParameter("V_CONN_NAME", model.Name);
        // CONN_COUNT is seeded with 0 and read back after ExecuteNonQuery; int.Parse throws if the
        // value returned is not numeric.
        cmd.SetParameter("CONN_COUNT", 0);
        cmd.ExecuteNonQuery();

        int connectioncount = int.Parse(cmd.GetParameterValue("CONN_COUNT").ToString());
        if (connectioncount > 0)
        {
          result = true;
        }
        DB.Close(cmd);
      }
      return result;
    }
  }
}
