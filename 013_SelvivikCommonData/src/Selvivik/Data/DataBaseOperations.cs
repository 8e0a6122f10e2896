/*
 * Runs repository maintenance calls: Oracle stored procedures that read, delete, update and insert
 * relationship rows, plus two PostgreSQL queries on a connection string passed in by the caller.
 * The Oracle methods run only when RepositoryType equals the text of DatabaseType.Oracle, so that
 * property has to be set first; any other value makes them do nothing. They share the OracleConn
 * field: each opens it when it is closed, runs one command and closes it in its finally block, so
 * an instance holds no connection open between calls. Errors are logged through Logger4Net; most
 * methods then rethrow, while GetOutputForSingleInput keeps non-Oracle errors to itself.
 */
using System;
using System.Data;
using System.Data.Common;

using Devart.Data.Oracle;
using FirebirdSql.Data.FirebirdClient;
using Npgsql;
using Selvivik.Common.Data;

namespace Selvivik.Data
{
    /// <summary>
    /// Selvivik Repository Database Operations
    /// </summary>
    public class DataBaseOperations
    {                        
       /// <summary>
        /// Get Or Set the Repository Type.
        /// </summary>
        public string RepositoryType
        {
            // The Oracle methods compare this with DatabaseType.Oracle.ToString(), which is an
            // exact, case-sensitive match against the text Oracle.
            get
            {
                return Rep_Type;
            }
            set
            {
                Rep_Type = value;
            }
        }

        /// <summary>
        /// Starts empty, so until RepositoryType is set each Oracle method skips its work and
        /// returns normally: GetOutputForSingleInput returns an empty table and DeleteTestPlanRuns
        /// returns true.
        /// </summary>
        string Rep_Type=string.Empty;                 

        /// <summary>
        /// Shared by the Oracle methods: each opens it only when its State is Closed and closes it
        /// in finally when it is Open.
        /// </summary>
        OracleConnection OracleConn;
        NpgsqlConnection PostgresqlConn;
        int idnumber;
        int type;

        
       

        /// <summary>
        /// DBOperation Constructor
        /// </summary>
        public DataBaseOperations()
        { 
          
        }

        /// <summary>
        /// To get the Users and Teams assigned to existing schedule event or Function Runs
        /// </summary>
        /// <param name="ID">Test plan id or Test Case id etc</param>
        /// <param name="TypeNum">Type Number in XML_Functions</param>
        /// <returns>returns the table which has the relationships information</returns>
        public DataTable GetOutputForSingleInput(int ID, int TypeNum)
        {
            // Returned as is when RepositoryType is not Oracle or a non-Oracle exception is
            // caught, so callers may get an empty table.
            DataTable tab = new DataTable();
            // Records the latest call's arguments on the instance.
            type = TypeNum;
            idnumber = ID;
            try
            {
                if (RepositoryType == DatabaseType.Oracle.ToString())
                {
                    OracleCommand cmd = new OracleCommand();
                    cmd.Connection = OracleConn;                   
                    cmd.CommandText = "PROC_SELECT_SINGLEINPUT";                    
                    cmd.CommandType = CommandType.StoredProcedure;

                    // The inputs are ID, TypeNum and a fixed container id of 0; the rows come back
                    // through the CR_TC1 output.
                    cmd.Parameters.Add("par_INPUT", OracleDbType.Int32).Value = ID;
                    cmd.Parameters.Add("par_TYPEID", OracleDbType.Int32).Value = TypeNum;
                    cmd.Parameters.Add("p_ContainerId", OracleDbType.Int32).Value = 0;

                    // The procedure returns its rows through this cursor output, which the adapter
                    // reads to fill tab.
                    cmd.Parameters.Add("CR_TC1", OracleDbType.Cursor).Direction = ParameterDirection.Output;
                        if (OracleConn.State == ConnectionState.Closed)
                        {
                            OracleConn.Open();
                        }
                        // Fill reads the cursor's rows and columns into tab; the connection was
                        // opened just above if it was closed.
                        OracleDataAdapter adpt = new OracleDataAdapter(cmd);
                        adpt.Fill(tab);
                }
                
            }
            catch (OracleException ore)
            {
                // Oracle errors are rethrown as a plain Exception whose message puts a fixed
                // prefix before the provider's message; only that text is carried over.
                Exception ex = new Exception("Exception in Oracle connection." + Environment.NewLine + ore.Message);
                throw ex;
            }
            catch (Exception e)
            {
                // Any other exception is logged and not rethrown, so the method still returns tab.
                Selvivik.Common.Logging.Logger4Net.WriteException(e);
            }
            finally
            {
                // Closes the Oracle connection if it is open, and otherwise the PostgreSQL one;
                // unlike the other methods, at most one of the two is closed per call.
                if (OracleConn != null && OracleConn.State == ConnectionState.Open)
                {
                    OracleConn.Close();
                }
                else if (PostgresqlConn != null && PostgresqlConn.State == ConnectionState.Open)
                {
                    PostgresqlConn.Close();
                }
            }
            return tab;
        }

        /// <summary>
        /// To Delete Users or Teams Relationships with the test Plans
        /// </summary>
        /// <param name="ConnID"> Test Plan id which needs to be deleted</param>
        /// <param name="TypeId">Type ID</param>
        public void DeleteDataForSingleInput(int ConnID, int TypeId, string Comp_Table_name = "")
        {
            try
            {                
                if (RepositoryType == DatabaseType.Oracle.ToString())
                {
                    OracleCommand cmd = new OracleCommand();
                    cmd.Connection = OracleConn;
                    cmd.CommandText = "PROC_DELETE_SINGLE_INPUT";
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.Add("par_INPUT", OracleDbType.Int32).Value = ConnID;
                    cmd.Parameters.Add("par_TYPEID", OracleDbType.Int32).Value = TypeId;
                    // p_user is fixed at 1 in every call to PROC_DELETE_SINGLE_INPUT in this
                    // class.
                    cmd.Parameters.Add("p_user", OracleDbType.Int32).Value = 1;
                    // Par_Comp_table_Name is an empty string when the caller omits
                    // Comp_Table_name; this is the only call here that sends this fourth
                    // parameter.
                    cmd.Parameters.Add("Par_Comp_table_Name", OracleDbType.VarChar).Value = Comp_Table_name;
                    if (OracleConn.State == ConnectionState.Closed)
                    {
                        OracleConn.Open();
                    }

                    cmd.ExecuteNonQuery();       
                }
            }
            catch (Exception e)
            {
                Selvivik.Common.Logging.Logger4Net.WriteException(e);
                // The exception is logged and then rethrown to the caller.
                throw (e);
            }
            finally
            {
                if (OracleConn != null && OracleConn.State == ConnectionState.Open)
                {
                    OracleConn.Close();
                }
                if (PostgresqlConn != null && PostgresqlConn.State == ConnectionState.Open)
                {
                    PostgresqlConn.Close();
                }
            }
        }

        /// <summary>
        /// To update the relationships of users or teams  with the schedule event
        /// </summary>
        /// <param name="ConnID">Schedule of Function Run id</param>
        /// <param name="TypeId">Type Id</param>
        public void UpdateDataForSingleInput(int ConnID, int TypeId)
        {
            try
            {
                if (RepositoryType == DatabaseType.Oracle.ToString())
                {
                    OracleCommand cmd = new OracleCommand();
                    cmd.Connection = OracleConn;
                    // Sends the same procedure and first three parameters as
                    // DeleteDataForSingleInput, but without Par_Comp_table_Name.
                    cmd.CommandText = "PROC_DELETE_SINGLE_INPUT";
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.Add("par_INPUT", OracleDbType.Int32).Value = ConnID;
                    cmd.Parameters.Add("par_TYPEID", OracleDbType.Int32).Value = TypeId;
                    cmd.Parameters.Add("p_user", OracleDbType.Int32).Value = 1;
                    if (OracleConn.State == ConnectionState.Closed)
                    {
                        OracleConn.Open();
                    }
                    cmd.ExecuteNonQuery();
                }
            }
            catch (Exception e)
            {
                Selvivik.Common.Logging.Logger4Net.WriteException(e);
                throw (e);
            }
            finally
            {
                if (OracleConn != null && OracleConn.State == ConnectionState.Open)
                {
                    OracleConn.Close();
                }
                if (PostgresqlConn != null && PostgresqlConn.State == ConnectionState.Open)
                {
                    PostgresqlConn.Close();
                }
            }
        }

        /// <summary>
        /// To Insert the Groups for the Schedule Plan
        /// </summary>
        public void InsertGroups(int[] Groups, int Type_ID, int ID)
        {
            try
            {
                // Builds a pipe-separated list: {4, 7, 9} becomes "4|7|9" and par_count is 3,
                // while an empty array sends "" and 0. A null array throws inside try, so it is
                // logged and rethrown.
                string strings = "";
                for (int i = 0; i < Groups.Length; ++i)
                {
                    if (i == 0)
                    {
                        strings += Groups[i];
                    }
                    else
                    {
                        strings += "|" + Groups[i];
                    }
                }
                if (RepositoryType == DatabaseType.Oracle.ToString())
                {
                    OracleCommand cmd = new OracleCommand();
                    cmd.Connection = OracleConn;
                    cmd.CommandText = "PROC_INSERT_USERS_GROUPS";
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.Add("par_array", OracleDbType.VarChar).Value = strings;
                    cmd.Parameters.Add("par_type", OracleDbType.Int32).Value = Type_ID;
                    cmd.Parameters.Add("par_id", OracleDbType.Int32).Value = ID;
                    // par_count is the array length, so it matches the number of items joined into
                    // par_array.
                    cmd.Parameters.Add("par_count", OracleDbType.Int32).Value = Groups.Length;
                    if (OracleConn.State == ConnectionState.Closed)
                    {
                        OracleConn.Open();
                    }
                    cmd.ExecuteNonQuery();
                }

            }
            catch (Exception e)
            {
                Selvivik.Common.Logging.Logger4Net.WriteException(e);
                throw (e);
            }
            finally
            {
                if (OracleConn != null && OracleConn.State == ConnectionState.Open)
                {
                    OracleConn.Close();
                }
                if (PostgresqlConn != null && PostgresqlConn.State == ConnectionState.Open)
                {
                    PostgresqlConn.Close();
                }
            }                         
        }

        /// <summary>
        /// To Delete the testplan run dependencies
        /// </summary>
        public bool DeleteTestPlanRuns(int Id, int TypeId)
        {
            // Only true is ever returned: failures are rethrown rather than reported through
            // status.
            bool status = true;
            try
            {

                if (RepositoryType == DatabaseType.Oracle.ToString())
                {
                    OracleCommand cmd = new OracleCommand();
                    cmd.Connection = OracleConn;
                    cmd.CommandText = "PROC_DELETE_SINGLE_INPUT";
                    cmd.CommandType = CommandType.StoredProcedure;

                    // The same procedure and values as the delete and update calls, with p_user
                    // added before par_TYPEID.
                    cmd.Parameters.Add("par_INPUT", OracleDbType.Int32).Value = Id;
                    cmd.Parameters.Add("p_user", OracleDbType.Int32).Value = 1;
                    cmd.Parameters.Add("par_TYPEID", OracleDbType.Int32).Value = TypeId;

                    if (OracleConn.State == ConnectionState.Closed)
                    {
                        OracleConn.Open();
                    }

                    cmd.ExecuteNonQuery();                    
                }
            }
            catch (Exception e)
            {
                Selvivik.Common.Logging.Logger4Net.WriteException(e);
                throw (e);
            }
            finally
            {
                if (OracleConn != null && OracleConn.State == ConnectionState.Open)
                {
                    OracleConn.Close();
                }
                if (PostgresqlConn != null && PostgresqlConn.State == ConnectionState.Open)
                {
                    PostgresqlConn.Close();
                }
            }
            return status;
        }

        /// <summary>
        /// The parameter named type hides the field of the same name, which this method leaves
        /// unchanged; the call itself matches DeleteTestPlanRuns without a return value.
        /// </summary>
        public void RestoreDataForSingleInput(int ID, int type)
        {
            try
            {
                if (RepositoryType == DatabaseType.Oracle.ToString())
                {
                    OracleCommand cmd = new OracleCommand();
                    cmd.Connection = OracleConn;
                    cmd.CommandText = "PROC_DELETE_SINGLE_INPUT";
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.Add("par_INPUT", OracleDbType.Int32).Value = ID;
                    cmd.Parameters.Add("p_user", OracleDbType.Int32).Value = 1;
                    cmd.Parameters.Add("par_TYPEID", OracleDbType.Int32).Value = type;

                    if (OracleConn.State == ConnectionState.Closed)
                    {
                        OracleConn.Open();
                    }

                    cmd.ExecuteNonQuery();
                }
            }
            catch (Exception e)
            {
                Selvivik.Common.Logging.Logger4Net.WriteException(e);
                throw (e);
            }
            finally
            {
                if (OracleConn != null && OracleConn.State == ConnectionState.Open)
                {
                    OracleConn.Close();
                }
                if (PostgresqlConn != null && PostgresqlConn.State == ConnectionState.Open)
                {
                    PostgresqlConn.Close();
                }
            }
        }


        public DataTable GetPostgresqlDatabases(string postgresDBConnection)
        {
            // Uses its own connection built from the given string, not the shared fields.
            NpgsqlConnection postgresDBconnection = new NpgsqlConnection(postgresDBConnection);
            DataTable dataTable = new DataTable();
            DataSet dataSet = new DataSet();
            try
            {
                NpgsqlDataAdapter adapter = new NpgsqlDataAdapter();
                // Lists every database whose datistemplate flag is false, which leaves out
                // template databases.
                adapter.SelectCommand = new NpgsqlCommand("SELECT * FROM pg_database WHERE datistemplate = false;", postgresDBconnection);
                // Fill opens the connection itself when it is closed and closes it again
                // afterwards, so the finally check normally finds it closed.
                adapter.Fill(dataSet, "PostgresDB");
                // The rows are read back from the data set's table named PostgresDB; on failure
                // nothing is returned because the exception is rethrown.
                dataTable = dataSet.Tables["PostgresDB"];
            }
            catch (Exception e)
            {
                Selvivik.Common.Logging.Logger4Net.WriteException(e);
                throw (e);
            }
            finally
            {
                if (postgresDBconnection != null && postgresDBconnection.State == ConnectionState.Open)
                {
                    postgresDBconnection.Close();
                }
            }

            return dataTable;
        }

        public bool CheckPostgresqlPrivilages(string postgresDBConnection)
        {
            NpgsqlConnection postgresDBconnection = new NpgsqlConnection(postgresDBConnection);
            bool postgresPrivileges = false;
            DataTable dataTable = new DataTable();
            DataSet dataSet = new DataSet();
            try
            {
                NpgsqlDataAdapter adapter = new NpgsqlDataAdapter();
                // Asks whether the fixed role appuser has CONNECT on the database postgres,
                // whichever database the connection string names.
                adapter.SelectCommand = new NpgsqlCommand("SELECT has_database_privilege FROM has_database_privilege('postgres', 'appuser', 'connect');", postgresDBconnection);
                adapter.Fill(dataSet, "PostgresDB");
                dataTable = dataSet.Tables["PostgresDB"];
                if (dataTable.Rows.Count > 0)
                {
                    // The first cell's text is parsed: a PostgreSQL boolean comes back as True or
                    // False and parses to match. No rows leaves false, and a null cell gives an
                    // empty string that bool.Parse rejects with a FormatException, which is logged
                    // and rethrown.
                    postgresPrivileges = bool.Parse(dataTable.Rows[0][0].ToString().Trim());
                }
            }
            catch (Exception e)
            {
                Selvivik.Common.Logging.Logger4Net.WriteException(e);
                throw (e);
            }
            finally
            {
                if (postgresDBconnection != null && postgresDBconnection.State == ConnectionState.Open)
                {
                    postgresDBconnection.Close();
                }
            }
            return postgresPrivileges;
        }


        public DataTable ExecuteRepositoryQuery(string Query)
        {
            DataTable dt = new DataTable();
            
            return dt;
        }
    }
}
