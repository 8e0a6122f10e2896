/*
 * Builds data-compare test cases from a text file of report entries and saves them. ImportPageUrls
 * reads the file line by line, splits each line on '*' and fills a DataCompareModel whose defaults
 * depend on BIModel_One's software type. The query strings of the paths become source and target
 * parameter items. For each query-generator parameter of the connection, runtime parameters are
 * built with the values found. Each model gets the next ordinal from currentPageRowNumber and goes
 * to SaveTestCases_Import, which inserts or edits it on a worker thread and raises change events.
 */
using System;
using System.Runtime.CompilerServices;
using System.IO;
using System.Net;
using System.Xml;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Telerik.Windows.Controls;
using System.Windows.Controls;
using System.ComponentModel;
using System.Windows;
using Selvivik.CommonControls.Model;
using Selvivik.Entities;
using Selvivik.Common;
using Selvivik.CommonControls.Model.DataCompare;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.Common.Helper;
using Selvivik.CommonControls.Views;
using Telerik.Windows.Data;
using System.Diagnostics;
using Microsoft.Win32;
using Selvivik.Common.Behaviors;
using Microsoft.PowerBI.Api.Models;
using System.Data;
using System.Web;
using System.Windows.Controls.Primitives;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Selvivik.TestPlans.BIDataCompare.ViewModel
{
    public partial class SelectPagesViewModel : SelvivikViewModelBase, IViewModel
    {
        #region Private Methods

        /// <summary>
        /// The service is resolved from the Ioc container on each call, and an item that is not a
        /// SourceTargetControl is passed on as null.
        /// </summary>
        private async void EditParametersTargetAction(object item)
        {
            await Ioc.Default.GetOrResolve<IParameterExecutionService>().EditParametersAsync(item as SourceTargetControl, TestPlan_Details);
        }

    
        /// <summary>
        /// ImportPageUrls is async void, so this call returns at its first await and the caller
        /// cannot wait for the import or see its errors.
        /// </summary>
        private void RunImportPageUrls()
        {
            ImportPageUrls();
        }


        /// <summary>
        /// This field is not reset in the code shown, so numbering carries across imports on the
        /// same view model: a file of 3 lines then a file of 2 gives ordinals 1 to 3, then 4 and 5.
        /// </summary>
        int currentPageRowNumber = 0;

        private async void ImportPageUrls()
        {
            try
            {
                Is_BusyModel.SetBusyIndicator(true, $"Importing dashboards/reports..");
                EventsHandler.RaiseOnBusyCursorChanged(TestPlan_Details, new CommonEventArgs { Data = TestPlan_Details, IsBusy = true });
                Logger4Net.Write(LogLevel.Debug, $"Importing dashboards/reports..");

                var OpenFile = new OpenFileDialog
                {
                    DefaultExt = "*.txt|*.TXT",
                    Filter = "Files (*.txt)|*.txt"
                };

                // Value is false when the dialog is cancelled, so nothing is read and the final
                // alert is skipped.
                if (OpenFile.ShowDialog().Value)
                {
                    using (FileStream fileStream = new FileStream(OpenFile.FileName, FileMode.Open, System.IO.FileAccess.Read))
                    using (StreamReader streamReader = new StreamReader(fileStream))
                    {
                        string line = string.Empty;
                        var cancelToken = Task_Canceller.Token;
                        while ((line = streamReader.ReadLine()) != null)
                        {
                            // The one connection, BIModel_One, feeds every line; for TABLEAU it
                            // serves as both the source and the target connection.
                            var model = BIModel_One;
                            DataCompareModel DataCompare_Model = null;
                            // Each of the four branches tests a different softwareType value, so
                            // at most one of them builds the model for a line.
                            if (BIModel_One.BI_Type.softwareType == BISoftware.OBIEE)
                            {
                                DataCompare_Model = new DataCompareModel();
                                DataCompare_Model.BORuntime = false;
                                // Only the OBIEE branch copies the connection's BIQE configuration
                                // path and content onto the model.
                                DataCompare_Model.BORuntimeConfigPath = model.BIQEConfigPath;
                                DataCompare_Model.BORuntimeConfig = model.BIQEConfig;
                                DataCompare_Model.BIConnectionName1 = model.Name;
                                DataCompare_Model.BIConnectionName2 = model.Name;
                                DataCompare_Model.Type = BISoftware.OBIEE;
                                DataCompare_Model.Source_Report_Type = "Comparison"; //Report sub-type is always comparison for business objects
                                DataCompare_Model.SubType = ReportSubTypeEnum.Comparison;
                                DataCompare_Model.BICONN_ID_ONE = model;
                                // For OBIEE, BUSINESS_OBJECTS and COGNOS only BICONN_ID_ONE is
                                // set; TABLEAU alone sets both connections.
                                DataCompare_Model.BICONN_ID_TWO = null;
                                DataCompare_Model.TestcaseGroup_Id = TestPlan_Details.TestcaseGroup;
                                DataCompare_Model.IsSelected = true;
                                DataCompare_Model.DBCONN_ID_ONE = null;
                                DataCompare_Model.Source_Case_Sensitive = BICase_SensitiveEnum.Nocase;
                                DataCompare_Model.Target_Case_Sensitive = BICase_SensitiveEnum.Nocase;
                                DataCompare_Model.DashboardsOrReports = DataCompareModel.Data_Source.Main_Source_Target; ;
                            }

                            if (BIModel_One.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
                            {
                                DataCompare_Model = new DataCompareModel
                                {
                                    BIConnectionName1 = model.Name,
                                    BIConnectionName2 = model.Name,
                                    Type = BISoftware.BUSINESS_OBJECTS,
                                    Source_Report_Type = "Comparison", //Report sub-type is always comparison for business objects
                                    SubType = ReportSubTypeEnum.Comparison,
                                    BICONN_ID_ONE = model,
                                    BICONN_ID_TWO = null,
                                    TestcaseGroup_Id = TestPlan_Details.TestcaseGroup,
                                    IsSelected = true,
                                    DBCONN_ID_ONE = null,
                                    Source_Case_Sensitive = BICase_SensitiveEnum.Nocase,
                                    Target_Case_Sensitive = BICase_SensitiveEnum.Nocase,
                                    DashboardsOrReports = DataCompareModel.Data_Source.Main_Source_Target
                                };
                            }

                            if (BIModel_One.BI_Type.softwareType == BISoftware.COGNOS)
                            {
                                DataCompare_Model = new DataCompareModel();
                                DataCompare_Model.BIConnectionName1 = model.Name;
                                DataCompare_Model.BIConnectionName2 = model.Name;
                                DataCompare_Model.Type = BISoftware.COGNOS;
                                DataCompare_Model.Source_Report_Type = "Comparison";
                                DataCompare_Model.SubType = ReportSubTypeEnum.Comparison;
                                DataCompare_Model.BICONN_ID_ONE = model;
                                DataCompare_Model.BICONN_ID_TWO = null;
                                DataCompare_Model.TestcaseGroup_Id = TestPlan_Details.TestcaseGroup;
                                DataCompare_Model.IsSelected = true;
                                DataCompare_Model.DBCONN_ID_ONE = null;
                                DataCompare_Model.Source_Case_Sensitive = BICase_SensitiveEnum.Nocase;
                                DataCompare_Model.Target_Case_Sensitive = BICase_SensitiveEnum.Nocase;
                                DataCompare_Model.DashboardsOrReports = DataCompareModel.Data_Source.Main_Source_Target; ;
                            }

                            if (BIModel_One.BI_Type.softwareType == BISoftware.TABLEAU)
                            {
                                // The TABLEAU model is built with the connection's
                                // Executable_Folder, unlike the other types, which use the default
                                // constructor.
                                DataCompare_Model = new DataCompareModel(BIModel_One.Executable_Folder);
                                if (BIModel_One.IsProxyConnection)
                                {
                                    DataCompare_Model.ProxyConnection = new NetworkCredential(model.UserName, model.Password);
                                    DataCompare_Model.ProxyConnection = new NetworkCredential(model.ProxyUserName, model.ProxyPassword, model.ProxyServer);
                                }

                                //--------------------
                                // DataCompare Model 1
                                //--------------------
                                DataCompare_Model.BIConnectionName1 = model.Name;
                                DataCompare_Model.Istestcasename_readonly = true;
                                DataCompare_Model.Iswebservice_url_one = true;
                                DataCompare_Model.Type = BISoftware.TABLEAU;
                                DataCompare_Model.SubType = ReportSubTypeEnum.Comparison;
                                DataCompare_Model.BICONN_ID_ONE = model;
                                //--------------------
                                // DataCompare Model 2
                                //--------------------
                                DataCompare_Model.BIConnectionName2 = model.Name;
                                // The credential is Base64 of ASCII "user:password". The account's
                                // own credentials are used when Trust_AllSSL is set or no proxy is
                                // used, and the proxy credentials otherwise. For example, "u" and
                                // "p" give "u:p", which encodes to "dTpw".
                                if (model.Trust_AllSSL || !model.IsProxyConnection)
                                {
                                    DataCompare_Model.TargetChangeCredentials =
                                                                                                            Convert.ToBase64String(
                                                                                                                    System.Text.ASCIIEncoding.ASCII.GetBytes(
                                                                                                                            string.Format("{0}:{1}", model.UserName, model.Password)));
                                }
                                else
                                {
                                    DataCompare_Model.TargetChangeCredentials =
                                                                                                            Convert.ToBase64String(
                                                                                                                    System.Text.ASCIIEncoding.ASCII.GetBytes(
                                                                                                                            string.Format("{0}:{1}", model.ProxyUserName, model.ProxyPassword)));
                                }

                                DataCompare_Model.BICONN_ID_TWO = model;
                                DataCompare_Model.TestcaseGroup_Id = TestPlan_Details.TestcaseGroup;
                                DataCompare_Model.IsSelected = true;

                                DataCompare_Model.Source_Report_Type = "Comparison";
                                DataCompare_Model.SubType = ReportSubTypeEnum.Comparison;
                                DataCompare_Model.Iswebservice_url_one = true;
                                DataCompare_Model.Istestcasename_readonly = true;

                                DataCompare_Model.DBCONN_ID_ONE = null;
                                DataCompare_Model.Source_Case_Sensitive = BICase_SensitiveEnum.Nocase;

                                // Whether the model is hidden or disabled follows the plan's
                                // subscription setting.
                                DataCompare_Model.Is_hide_disable = TestPlan_Details.Is_SubscriptionEnabled;

                                // Source and target both start with a Percentage model type on
                                // Table rows and a Nocase value comparison.
                                DataCompare_Model.Source_Model_Type = "Percentage";
                                DataCompare_Model.Source_Model_Type_SelectedItem = "Table rows";

                                DataCompare_Model.Target_Model_Type = "Percentage";
                                DataCompare_Model.Target_Model_Type_SelectedItem = "Table rows";

                                DataCompare_Model.Source_Value_Case_Sensitive = Selvivik.BIDataCompare.Datacompare.BICase_SensitiveEnum.Nocase;
                                DataCompare_Model.Source_Value_Case_SelectedItem = "Nocase";

                                DataCompare_Model.Target_Value_Case_Sensitive = Selvivik.BIDataCompare.Datacompare.BICase_SensitiveEnum.Nocase;
                                DataCompare_Model.Target_Value_Case_SelectedItem = "Nocase";

                                DataCompare_Model.DBCONN_ID_TWO = null;
                                DataCompare_Model.Target_Case_Sensitive = BICase_SensitiveEnum.Nocase;

                                DataCompare_Model.Is_External = false;
                                DataCompare_Model.IsShowSortable = true;

                                DataCompare_Model.DashboardsOrReports = DataCompareModel.Data_Source.Main_Source_Target;
                            }

                            // Fields have fixed places: [1] is the name, [2] the source path and
                            // [3] the target path. TABLEAU also reads [5] to [7] and [12] to [21],
                            // and the other types read up to [5]. A short line throws an
                            // out-of-range exception, which the outer catch logs, ending the
                            // import after the lines already saved and without the success alert.
                            string[] details = line.Split(new char[] { '*' });

                            //-----------------------
                            // Source
                            //-----------------------
                            DataCompare_Model.Source_Path = details[2];
                            // The raw source path is the default change URL; only TABLEAU replaces
                            // it below.
                            DataCompare_Model.SourceChangeURL = details[2];

                            if (BIModel_One.BI_Type.softwareType == BISoftware.TABLEAU)
                            {
                                DataCompare_Model.Source_Name = details[1];
                                // For example, "/views/x" with [20] = "WB" and [21] = "Sales"
                                // gives "/views/x?workbookname=WB&viewname=Sales".
                                DataCompare_Model.SourceChangeURL = details[2] + "?" + "workbookname=" + details[20] + "&viewname=" + details[21];
                                DataCompare_Model.Source_SAP_REPORT_CUID = details[5];
                                DataCompare_Model.Source_CUID = details[12];
                                DataCompare_Model.Source_Type = details[18];
                                DataCompare_Model.Source_Tab_Ws_Name = details[7];
                                DataCompare_Model.Source_Project_Id = details[15];
                                DataCompare_Model.Source_Workbook_id = details[14];
                                DataCompare_Model.Source_View_id = details[13];
                                DataCompare_Model.Source_Tab_User_id = details[6];
                                DataCompare_Model.Source_SiteId = details[16];
                                // The source metadata is a View whose viewName is the line's name
                                // field.
                                DataCompare_Model.MetaData_source = new View();
                                ((View)DataCompare_Model.MetaData_source).viewName = details[1];
                                DataCompare_Model.Navigation_Url_One = details[17];
                            }
                            else
                            {
                                // Outside TABLEAU, field [1] holds "name--id", split on "--" with
                                // empty parts removed: "Sales--AB12" gives name "Sales" and CUID
                                // "AB12". A field without "--" throws when [1] is read.
                                DataCompare_Model.Source_Name = details[1].Split(new string[] { "--" }, StringSplitOptions.RemoveEmptyEntries)[0];
                                DataCompare_Model.Source_CUID = details[1].Split(new string[] { "--" }, StringSplitOptions.RemoveEmptyEntries)[1];

                                DataCompare_Model.Source_Parameters = line.Split(new string[] { "?" }, StringSplitOptions.RemoveEmptyEntries).LastOrDefault();

                                if (BIModel_One.BI_Type.softwareType == BISoftware.OBIEE)
                                {
                                    DataCompare_Model.Source_Report_Type = "Comparison"; //Report sub-type is always comparison for business objects
                                    DataCompare_Model.SubType = ReportSubTypeEnum.Comparison;
                                }
                                else if (BIModel_One.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS ||
                                            BIModel_One.BI_Type.softwareType == BISoftware.COGNOS
                                            )
                                {
                                    // BUSINESS_OBJECTS and COGNOS read the report sub-type from
                                    // field [5]. A value other than the three below keeps the
                                    // Comparison sub-type set earlier.
                                    DataCompare_Model.Source_Report_Type = details[5];

                                    if (DataCompare_Model.Source_Report_Type == "Comparison")
                                    {
                                        DataCompare_Model.SubType = ReportSubTypeEnum.Comparison;
                                    }
                                    else if (DataCompare_Model.Source_Report_Type == "Document")
                                    {
                                        DataCompare_Model.SubType = ReportSubTypeEnum.Document;
                                    }
                                    else if (DataCompare_Model.Source_Report_Type == "Structural")
                                    {
                                        DataCompare_Model.SubType = ReportSubTypeEnum.Structural;
                                    }

                                    // Only BUSINESS_OBJECTS and COGNOS get a navigation URL, from
                                    // field [4], on this branch; TABLEAU takes its URL from field
                                    // [17] above.
                                    DataCompare_Model.Navigation_Url_One = details[4];
                                }

                                // The stored source parameters are the text after the last '?' of
                                // the source path. If the path has no '?', LastOrDefault returns
                                // the whole path, which is then parsed as parameters.
                                DataCompare_Model.Source_Parameters = details[2].Split(new string[] { "?" }, StringSplitOptions.RemoveEmptyEntries).LastOrDefault();
                            }

                            //-----------------------
                            // Target
                            //-----------------------
                            DataCompare_Model.Target_Path = details[3];
                            // The target mirrors the source, using the target path in field [3];
                            // TABLEAU again appends the workbook and view names from [20] and
                            // [21].
                            DataCompare_Model.TargetChangeURL = details[3];
                            if (BIModel_One.BI_Type.softwareType == BISoftware.TABLEAU)
                            {
                                DataCompare_Model.Target_Name = details[1];
                                DataCompare_Model.TargetChangeURL = details[3] + "?" + "workbookname=" + details[20] + "&viewname=" + details[21];
                                DataCompare_Model.Target_SAP_REPORT_CUID = details[5];
                                DataCompare_Model.Target_CUID = details[12];
                                DataCompare_Model.Target_Type = details[18];
                                DataCompare_Model.Target_Tab_Ws_Name = details[7];
                                DataCompare_Model.Target_Project_Id = details[15];
                                DataCompare_Model.Target_Workbook_id = details[14];
                                DataCompare_Model.Target_Tab_User_id = details[6];
                                DataCompare_Model.Target_View_id = details[13];
                                DataCompare_Model.Target_SiteId = details[16];
                                DataCompare_Model.MetaData_Target = new View();
                                ((View)DataCompare_Model.MetaData_Target).viewName = details[2];
                            }
                            else
                            {
                                DataCompare_Model.Target_Name = details[2].Split(new string[] { "--" }, StringSplitOptions.RemoveEmptyEntries)[0];
                                DataCompare_Model.Target_CUID = details[2].Split(new string[] { "--" }, StringSplitOptions.RemoveEmptyEntries)[1];

                                DataCompare_Model.Target_Parameters = line.Split(new string[] { "?" }, StringSplitOptions.RemoveEmptyEntries).LastOrDefault();
                                // The final target parameters are the text after the last '?' of
                                // the target path, the same rule the source follows.
                                DataCompare_Model.Target_Parameters = details[3].Split(new string[] { "?" }, StringSplitOptions.RemoveEmptyEntries).LastOrDefault();
                            }

                            //-----------------------
                            // DataCompare
                            //-----------------------

                            if (DataCompare_Model.Source_Parameters == DataCompare_Model.Target_Parameters)
                            {
                                // The flag is only ever set to true here, and two null parameter
                                // strings also count as equal.
                                DataCompare_Model.Is_Common_Parameters = true;
                            }

                            if (String.IsNullOrEmpty(DataCompare_Model.Source_Parameters) == false)
                            {
                                // Pairs split on '&' and then on '='. "a=1&b=2" gives (a, 1) and
                                // (b, 2). A pair without '=' uses its whole text as both name and
                                // value ("x" gives x, x), and "k=a=b" gives name k and value b.
                                string[] arr = DataCompare_Model.Source_Parameters.Split('&');
                                foreach (string ar in arr)
                                {
                                    DataCompare_Model.Source_Parameters_Items.Add(new Parameter()
                                    {
                                        Parameter_Name = ar.Split('=').FirstOrDefault(),
                                        Parameter_Value = ar.Split('=').LastOrDefault(),
                                        Type = DataCompare_Model.DatasourceModel.SOURCE.ToString()
                                    });
                                }
                            }

                            // Target parameters are parsed the same way and tagged TARGET instead
                            // of SOURCE.
                            if (String.IsNullOrEmpty(DataCompare_Model.Target_Parameters) == false)
                            {
                                string[] arr = DataCompare_Model.Target_Parameters.Split('&');
                                foreach (string ar in arr)
                                {
                                    DataCompare_Model.Target_Parameters_Items.Add(new Parameter()
                                    {
                                        Parameter_Name = ar.Split('=').FirstOrDefault(),
                                        Parameter_Value = ar.Split('=').LastOrDefault(),
                                        Type = DataCompare_Model.DatasourceModel.TARGET.ToString()
                                    });
                                }
                            }


                            // Each query-generator parameter of BICONN_ID_ONE is looked up by name
                            // among the parsed source and target items, taking the first match on
                            // each side.
                            for (int i = 0; i < DataCompare_Model.BICONN_ID_ONE.QueryGeneratorParameter.Cast<Parameter>().Count(); i++)
                            {
                                string Parameter_Value_Source = DataCompare_Model.Source_Parameters_Items.Where(c => c.Parameter_Name == DataCompare_Model.BICONN_ID_ONE.QueryGeneratorParameter[i].Parameter_Name).Select(d => d.Parameter_Value).FirstOrDefault();
                                string Parameter_Value_Target = DataCompare_Model.Target_Parameters_Items.Where(c => c.Parameter_Name == DataCompare_Model.BICONN_ID_ONE.QueryGeneratorParameter[i].Parameter_Name).Select(d => d.Parameter_Value).FirstOrDefault();
                                // A value found on only one side is copied to the other, so
                                // "region=EU" in the source URL alone fills both. A name found on
                                // neither side stays null on both.
                                if (Parameter_Value_Source != null && Parameter_Value_Target == null)
                                {
                                    Parameter_Value_Target = Parameter_Value_Source;
                                }

                                if (Parameter_Value_Target != null && Parameter_Value_Source == null)
                                {
                                    Parameter_Value_Source = Parameter_Value_Target;
                                }

                                // The runtime parameter starts as a copy of the connection's
                                // parameter definition, taken field by field.
                                DataCompare_Model.Source_Params_Items.Add(new RuntimeParameter()
                                {
                                    Id = DataCompare_Model.BICONN_ID_ONE.QueryGeneratorParameter[i].Id,
                                    Parameter_Name = DataCompare_Model.BICONN_ID_ONE.QueryGeneratorParameter[i].Parameter_Name,
                                    Parameter_Type = DataCompare_Model.BICONN_ID_ONE.QueryGeneratorParameter[i].Parameter_Type,
                                    UIParameter = DataCompare_Model.BICONN_ID_ONE.QueryGeneratorParameter[i].UIParameter,
                                    Control_Value = DataCompare_Model.BICONN_ID_ONE.QueryGeneratorParameter[i].Control_Value,
                                    Parameter_Value = DataCompare_Model.BICONN_ID_ONE.QueryGeneratorParameter[i].Parameter_Value,
                                    Modified_Parameter_Value = DataCompare_Model.BICONN_ID_ONE.QueryGeneratorParameter[i].Modified_Parameter_Value,
                                    Ordinal = DataCompare_Model.BICONN_ID_ONE.QueryGeneratorParameter[i].Ordinal,
                                    Dependent_On = DataCompare_Model.BICONN_ID_ONE.QueryGeneratorParameter[i].Dependent_On,
                                    No_Of_Values = DataCompare_Model.BICONN_ID_ONE.QueryGeneratorParameter[i].No_Of_Values,
                                    Multi_Value = DataCompare_Model.BICONN_ID_ONE.QueryGeneratorParameter[i].Multi_Value,
                                    Include_All = DataCompare_Model.BICONN_ID_ONE.QueryGeneratorParameter[i].Include_All,
                                    Exclude_Discrete_Value = DataCompare_Model.BICONN_ID_ONE.QueryGeneratorParameter[i].Exclude_Discrete_Value,
                                    Parameter_Order = DataCompare_Model.BICONN_ID_ONE.QueryGeneratorParameter[i].Parameter_Order,
                                    ParameterIndex = DataCompare_Model.BICONN_ID_ONE.QueryGeneratorParameter[i].ParameterIndex,
                                    DataType = DataCompare_Model.BICONN_ID_ONE.QueryGeneratorParameter[i].DataType,
                                    AllowNullValue = DataCompare_Model.BICONN_ID_ONE.QueryGeneratorParameter[i].AllowNullValue,
                                    EndValue = DataCompare_Model.BICONN_ID_ONE.QueryGeneratorParameter[i].EndValue,
                                    StartValue = DataCompare_Model.BICONN_ID_ONE.QueryGeneratorParameter[i].StartValue,
                                    DefaultValue = DataCompare_Model.BICONN_ID_ONE.QueryGeneratorParameter[i].DefaultValue,
                                    AllowMultipleValues = DataCompare_Model.BICONN_ID_ONE.QueryGeneratorParameter[i].AllowMultipleValues,
                                    Step = DataCompare_Model.BICONN_ID_ONE.QueryGeneratorParameter[i].Step,
                                    ResourceItems = DataCompare_Model.BICONN_ID_ONE.QueryGeneratorParameter[i].ResourceItems

                                });

                                // The three value fields then replace the copied definition values
                                // with the looked-up value, which may be null.
                                DataCompare_Model.Source_Params_Items[i].Control_Value = Parameter_Value_Source;
                                DataCompare_Model.Source_Params_Items[i].Parameter_Value = Parameter_Value_Source;
                                DataCompare_Model.Source_Params_Items[i].Modified_Parameter_Value = Parameter_Value_Source;

                                // The target runtime parameter copies the definition at the same
                                // index from BICONN_ID_TWO, which for TABLEAU is the same
                                // connection as the source.
                                DataCompare_Model.Target_Params_Items.Add(new RuntimeParameter()
                                {
                                    Id = DataCompare_Model.BICONN_ID_TWO.QueryGeneratorParameter[i].Id,
                                    Parameter_Name = DataCompare_Model.BICONN_ID_TWO.QueryGeneratorParameter[i].Parameter_Name,
                                    Parameter_Type = DataCompare_Model.BICONN_ID_TWO.QueryGeneratorParameter[i].Parameter_Type,
                                    UIParameter = DataCompare_Model.BICONN_ID_TWO.QueryGeneratorParameter[i].UIParameter,
                                    Control_Value = DataCompare_Model.BICONN_ID_TWO.QueryGeneratorParameter[i].Control_Value,
                                    Parameter_Value = DataCompare_Model.BICONN_ID_TWO.QueryGeneratorParameter[i].Parameter_Value,
                                    Modified_Parameter_Value = DataCompare_Model.BICONN_ID_TWO.QueryGeneratorParameter[i].Modified_Parameter_Value,
                                    Ordinal = DataCompare_Model.BICONN_ID_TWO.QueryGeneratorParameter[i].Ordinal,
                                    Dependent_On = DataCompare_Model.BICONN_ID_TWO.QueryGeneratorParameter[i].Dependent_On,
                                    No_Of_Values = DataCompare_Model.BICONN_ID_TWO.QueryGeneratorParameter[i].No_Of_Values,
                                    Multi_Value = DataCompare_Model.BICONN_ID_TWO.QueryGeneratorParameter[i].Multi_Value,
                                    Include_All = DataCompare_Model.BICONN_ID_TWO.QueryGeneratorParameter[i].Include_All,
                                    Exclude_Discrete_Value = DataCompare_Model.BICONN_ID_TWO.QueryGeneratorParameter[i].Exclude_Discrete_Value,
                                    Parameter_Order = DataCompare_Model.BICONN_ID_TWO.QueryGeneratorParameter[i].Parameter_Order,
                                    ParameterIndex = DataCompare_Model.BICONN_ID_TWO.QueryGeneratorParameter[i].ParameterIndex,
                                    DataType = DataCompare_Model.BICONN_ID_TWO.QueryGeneratorParameter[i].DataType,
                                    AllowNullValue = DataCompare_Model.BICONN_ID_TWO.QueryGeneratorParameter[i].AllowNullValue,
                                    EndValue = DataCompare_Model.BICONN_ID_TWO.QueryGeneratorParameter[i].EndValue,
                                    StartValue = DataCompare_Model.BICONN_ID_TWO.QueryGeneratorParameter[i].StartValue,
                                    DefaultValue = DataCompare_Model.BICONN_ID_TWO.QueryGeneratorParameter[i].DefaultValue,
                                    AllowMultipleValues = DataCompare_Model.BICONN_ID_TWO.QueryGeneratorParameter[i].AllowMultipleValues,
                                    Step = DataCompare_Model.BICONN_ID_TWO.QueryGeneratorParameter[i].Step,
                                    ResourceItems = DataCompare_Model.BICONN_ID_TWO.QueryGeneratorParameter[i].ResourceItems

                                });
                                // The target value fields are overwritten the same way, with the
                                // value from the target side or the one copied from the source.
                                DataCompare_Model.Target_Params_Items[i].Control_Value = Parameter_Value_Target;
                                DataCompare_Model.Target_Params_Items[i].Parameter_Value = Parameter_Value_Target;
                                DataCompare_Model.Target_Params_Items[i].Modified_Parameter_Value = Parameter_Value_Target;
                            }

                            // Pre-increment means the first line saved in a fresh view model gets
                            // ordinal 1.
                            DataCompare_Model.Ordinal = ++currentPageRowNumber;

                            // Each line is saved and awaited before the next line is read, so the
                            // ordinals and the plan's Run_Order follow file order.
                            await SaveTestCases_Import(DataCompare_Model);
                        }
                    }

                    // The success message appears only when the whole file has been read without
                    // an exception.
                    RadWindow.Alert(new DialogParameters { Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.InfoMessageCodeCollection.GetMessage("0xBIV50022").ToString() }, Header = "Information", Owner = System.Windows.Application.Current.MainWindow });
                }
            }
            catch (Exception ex)
            {
                // Errors here are only logged, with no dialog, and the finally block still clears
                // both busy signals.
                Logger4Net.WriteException(ex);
            }
            finally
            {
                Is_BusyModel.SetBusyIndicator(false);
                EventsHandler.RaiseOnBusyCursorChanged(TestPlan_Details, new CommonEventArgs { Data = TestPlan_Details, IsBusy = false });
            }
        }

        /// <summary>
        /// The whole save runs inside Task.Run. It writes only when Id is 0 (insert) or IsDirty is
        /// set (edit), and does nothing for a saved, unchanged model.
        /// </summary>
        private async Task SaveTestCases_Import(DataCompareModel DataCompare_Model)
        {
            await Task.Run(async () =>
            {
                try
                {
                    if (DataCompare_Model.Id == 0 || DataCompare_Model.IsDirty == true)
                    {
                        // A serialized data string is rebuilt from Source_Data only when it
                        // already has a value; a null string stays null.
                        if (DataCompare_Model.Source_Data_String != null)
                        {
                            var sourceData = DataCompare_Model.Source_Data;
                            DataCompare_Model.Source_Data_String = JsonConvert.SerializeObject(DataCompare_Model.Source_Data);
                        }

                        if (DataCompare_Model.Target_Data_String != null)
                        {
                            var targetData = DataCompare_Model.Target_Data;
                            DataCompare_Model.Target_Data_String = JsonConvert.SerializeObject(DataCompare_Model.Target_Data);
                        }

                        if (DataCompare_Model.Id == 0)
                        {
                            // Id 0 means the row is not yet in the repository, so it is inserted and
                            // gets the test-case id the repository gives it.
                            var TestCaseResult = AddTestCase(DataCompare_Model);

                            // A null result means the insert failed; the model keeps Id 0 and the
                            // error branch below runs.
                            if (TestCaseResult != null)
                            {
                                DataCompare_Model.Id = TestCaseResult.Id;
                                // The new id is appended to the plan's comma-separated Run_Order:
                                // null or empty with id 57 gives "57", and "12,34" gives
                                // "12,34,57".
                                TestPlan_Details.Run_Order = TestPlan_Details.Run_Order != string.Empty && TestPlan_Details.Run_Order != null ? TestPlan_Details.Run_Order + "," + TestCaseResult.Id : TestCaseResult.Id.ToString();

                                // Every successful insert or edit adds one to the model's
                                // Report_Count and one to the plan's Total_Count.
                                DataCompare_Model.Report_Count = DataCompare_Model.Report_Count + 1;

                                int count = DataCompare_Model.Report_Count;
                                DataCompare_Model.Report_Count = count;
                                TestPlan_Details.Total_Count = TestPlan_Details.Total_Count + 1;

                                // The display name joins the stored name and id, so "Sales" with
                                // id 57 becomes "Sales(57)".
                                DataCompare_Model.TestcaseName = TestCaseResult.Name + "(" + TestCaseResult.Id + ")";
                                DataCompare_Model.TestplanId = TestPlan_Details.Id;
                                DataCompare_Model.TestplanName = TestPlan_Details.Name;
                                // A null source or target value is stored as "[]", an empty JSON
                                // array.
                                if (DataCompare_Model.Source_Value == null)
                                {
                                    DataCompare_Model.Source_Value = "[]";
                                }

                                if (DataCompare_Model.Target_Value == null)
                                {
                                    DataCompare_Model.Target_Value = "[]";
                                }

                                // Clearing IsDirty, together with the nonzero Id, makes a later
                                // call with the same unchanged model write nothing.
                                DataCompare_Model.IsDirty = false;

                                // Listeners receive the saved model through the change event
                                // before the information dialog is shown.
                                EventsHandler.RaiseOnChange(DataCompare_Model, new CommonEventArgs { Data = DataCompare_Model });

                                Telerik.Windows.Controls.RadWindow.Alert(new DialogParameters { Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.InfoMessageCodeCollection.GetMessage("0xBIV020").ToString() }, Header = "Information", Owner = System.Windows.Application.Current.MainWindow });

                                Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Info, GlobalSharedData.Instance.InfoMessageCodeCollection.GetMessage("0xBIV020").ToString());
                            }
                            else
                            {
                                // On a failed insert the error goes to the log and, through a
                                // change event named ERRORMESSAGE, to listeners, and the busy
                                // indicator is switched off; unlike a failed edit, no dialog is
                                // shown.
                                Selvivik.Common.Logging.Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV007"));
                                EventsHandler.RaiseOnChange(DataCompare_Model, new CommonEventArgs { Data = DataCompare_Model, Name = BIDataCompareConstants.ERRORMESSAGE, Message = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV007") });
                                EventsHandler.RaiseBusyIndicatorOnOff(DataCompare_Model, new CommonEventArgs { Data = DataCompare_Model, IsBusy = false });
                            }
                        }
                        else
                        {
                            // EditTestCase reports success as a bool; the counters change and
                            // IsDirty is cleared only when it returns true.
                            if (EditTestCase(DataCompare_Model))
                            {
                                DataCompare_Model.Report_Count = DataCompare_Model.Report_Count + 1;

                                int count = DataCompare_Model.Report_Count;
                                DataCompare_Model.Report_Count = count;
                                TestPlan_Details.Total_Count = TestPlan_Details.Total_Count + 1;

                                DataCompare_Model.IsDirty = false;
                                EventsHandler.RaiseOnChange(DataCompare_Model, new CommonEventArgs { Data = DataCompare_Model });

                                Telerik.Windows.Controls.RadWindow.Alert(new DialogParameters { Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.InfoMessageCodeCollection.GetMessage("0xBIV020").ToString() }, Header = "Information", Owner = System.Windows.Application.Current.MainWindow });

                                Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Info, GlobalSharedData.Instance.InfoMessageCodeCollection.GetMessage("0xBIV020").ToString());
                            }
                            else
                            {
                                // A failed edit sends the error event, switches the busy indicator
                                // off, logs the error and shows an error dialog.
                                EventsHandler.RaiseOnChange(DataCompare_Model, new CommonEventArgs { Data = DataCompare_Model, Name = BIDataCompareConstants.ERRORMESSAGE, Message = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV004").ToString() });
                                EventsHandler.RaiseBusyIndicatorOnOff(DataCompare_Model, new CommonEventArgs { Data = DataCompare_Model, IsBusy = false });
                                Selvivik.Common.Logging.Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV004"));
                                RadWindow.Alert(new DialogParameters { Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV004").ToString() }, Header = "Error", Owner = System.Windows.Application.Current.MainWindow });
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The exception is logged with the test case name and reported by dialog and
                    // by event, but it is not rethrown, so the caller's await completes normally
                    // and the import goes on to the next line.
                    Logger4Net.WriteException(ex);
                    Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV007") + DataCompare_Model.TestcaseName);
                    RadWindow.Alert(new DialogParameters { Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV007").ToString() }, Header = "Error", Owner = System.Windows.Application.Current.MainWindow });
                    EventsHandler.RaiseOnChange(DataCompare_Model, new CommonEventArgs { Data = DataCompare_Model, Name = BIDataCompareConstants.ERRORMESSAGE, Message = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV007") });
                }
            });
        }

        #endregion
    }
}
