/*
 * Reads model metadata from a Power BI dataset over its XMLA endpoint using ADOMD.NET. A
 * constructor stores the workspace, dataset and credentials, plus a BIModel whose App_Type
 * decides, at query time, whether the service-principal or the user connection string is built.
 * Each query method opens its own connection, runs two $SYSTEM DMV queries, adds one DataTable per
 * query to a new DataSet and closes the connection. Failures are logged and rethrown.
 */
using Selvivik.Data;
using Selvivik.Common.Logging;
using Selvivik.Entities;
using Microsoft.AnalysisServices.AdomdClient;
using System;
using System.Configuration.Provider;
using System.Data;

namespace Selvivik.Data
{

    #region "  DaxManager"
    public class DaxManager
    {
        /// <summary>
        /// After construction only App_Type is read from this model; the string constructor sets no
        /// other property on it.
        /// </summary>
        private BIModel BIModel;

        private string dataset = "";
        private string userId = "";
        private string password = "";
        private string tenantId = "";
        private string appId = "";
        private string appSecret = "<app-secret>";
        private string Workspace = string.Empty;
        private string ConnType = string.Empty;

        /// <summary>
        /// Stores both credential pairs exactly as passed; which pair reaches the connection string
        /// depends only on the App_Type parsed from Conntype.
        /// </summary>
        public DaxManager(string AppId, string AppSecret, string UserName, string Password, string TenantId, string dataSetName, string WorkSpace, string Conntype)
        {
            dataset = dataSetName;
            appId = AppId;
            appSecret = AppSecret;
            tenantId = TenantId;
            userId = UserName;
            password = Password;
            Workspace = WorkSpace;
            ConnType = Conntype;
            // Conntype names the app type by its description, e.g. "Service Principal"; text that
            // names none gives a master user.
            BIModel = new BIModel { App_Type = EnumExtensions.GetEnumValueFromDescription<PowerBiAppType>(Conntype) };
        }

        /// <summary>
        /// Copies only the credential pair that matches App_Type, so the other pair keeps its field
        /// initializer.
        /// </summary>
        public DaxManager(BIModel BIModel, string Dataset_Name, string WorkspaceName)
        {
            this.BIModel = BIModel;
            Workspace = WorkspaceName;
            appId = this.BIModel.ApplicationId;
            if (this.BIModel.App_Type.Equals(PowerBiAppType.Service_Principal))
            {
                appSecret = this.BIModel.ApplicationSecret;
                tenantId = this.BIModel.Tenant_Id;
            }
            else
            {
                userId = this.BIModel.UserName;
                password = this.BIModel.Password;
            }
            dataset = Dataset_Name;
        }

        /// <summary>
        /// Master-user form: the workspace name is appended to the myorg base path, the dataset
        /// becomes the catalog, and userId and password are inserted as given.
        /// </summary>
        private string GetConnectStringForUser()
        {
            var baseUrl = "powerbi://api.powerbi.com/v1.0/myorg/" + Workspace;
            return "DataSource=" + baseUrl + ";Catalog=" + dataset + ";User ID=" + userId + ";Password=" + password + ";";
        }


        private string GetConnectStringForServicePrincipal()
        {
            var baseUrl = "powerbi://api.powerbi.com/v1.0/myorg/" + Workspace;
            return "DataSource=" + baseUrl + ";Catalog=" + dataset + ";" + "User ID=app:" + appId + "@" + tenantId + ";Password=" + appSecret + ";";
        }

        /// <summary>
        /// This Method returns all the Roles and the Role Memberships
        /// </summary>
        /// <returns></returns>
        public DataSet GetUsersand_Roles()
        {
            DataSet dataSet = new DataSet();
            try
            {
                string connectionString = string.Empty;
                // The choice is made on each call; any App_Type other than Service_Principal sends
                // the user name and password.
                if (BIModel.App_Type.Equals(PowerBiAppType.Service_Principal))
                {
                    connectionString = GetConnectStringForServicePrincipal();
                }
                else
                {
                    connectionString = GetConnectStringForUser();
                }
                using (var conn = new AdomdConnection(connectionString))
                {
                    conn.Open();

                    // 1. Get Info of Roles
                    DataTable roles = new DataTable();
                    DataTable rolemembers = new DataTable();

                    var ss = new AdomdDataAdapter(@"select * from $SYSTEM.TMSCHEMA_ROLES", conn);
                    ss.Fill(roles);
                    // Roles are added first, so Tables[0] holds roles and Tables[1] holds role
                    // memberships.
                    dataSet.Tables.Add(roles);

                    // 2. Get Users Assigned to Role
                    var aa = new AdomdDataAdapter(@"select * from $SYSTEM.TMSCHEMA_ROLE_MEMBERSHIPS", conn);
                    aa.Fill(rolemembers);
                    dataSet.Tables.Add(rolemembers);
                    conn.Close();
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                // Because the DataSet is returned only after both fills succeed, callers never
                // receive a partial result.
                throw ex;
            }
            return dataSet;
        }

        /// <summary>
        /// This method returns all Tables,Columns list with it's DataType of the PowerBI Dataset
        /// </summary>
        /// <returns></returns>
        public async System.Threading.Tasks.Task<DataSet> GetTablesand_Columns()
        {
            DataSet dataSet = new DataSet();
            try
            {
                string connectionString = string.Empty;
                if (BIModel.App_Type.Equals(PowerBiAppType.Service_Principal))
                {
                    connectionString = GetConnectStringForServicePrincipal();
                }
                else
                {
                    connectionString = GetConnectStringForUser();
                }

                using (var conn = new AdomdConnection(connectionString))
                {
                    conn.Open();

                    // 1. Get the Tables
                    DataTable table = new DataTable();
                    DataTable columnTable = new DataTable();
                    // Only Name and ID of tables that are not hidden are fetched; this becomes
                    // Tables[0].
                    var ss = new AdomdDataAdapter(@"select [Name],[ID] from $SYSTEM.TMSCHEMA_TABLES where not IsHidden", conn);
                    ss.Fill(table);
                    dataSet.Tables.Add(table);

                    // 2. Get Columns of the Tables
                    var ss1 = new AdomdDataAdapter(@"select * from  $SYSTEM.TMSCHEMA_COLUMNS  where not [IsHidden]   and [State] = 1", conn);
                    ss1.Fill(columnTable);
                    dataSet.Tables.Add(columnTable);
                    conn.Close();
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                throw ex;
            }
            finally
            {
            }

            return dataSet;
        }




    }

    #endregion

}
