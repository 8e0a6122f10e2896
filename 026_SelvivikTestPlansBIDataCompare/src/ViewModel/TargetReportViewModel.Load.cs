using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.DataCompare;
using Selvivik.Entities;
using Selvivik.Common.Behaviors;

namespace Selvivik.TestPlans.BIDataCompare.ViewModel
{
    // The target report step's share of the test case while it is shown, and its ETL reload.
    public partial class TargetReportViewModel
    {
        /// <summary>The test case shown shares the step's busy indicator (as on the source step).</summary>
        private void InitializeData()
        {
            if (DataCompare_Model != null)
                DataCompare_Model._Is_busyModel = Is_BusyModel;
        }

        /// <summary>Once the test case is saved and left, it no longer reports to this step's busy indicator.</summary>
        private void UnInitializeData()
        {
            if (DataCompare_Model != null && DataCompare_Model._Is_busyModel == Is_BusyModel)
                DataCompare_Model._Is_busyModel = null;
        }

        /// <summary>
        /// One entry of the RLS screen's model list: "table name,id,partition"; an entry without a
        /// table name, or with an id that is no number, gives none.
        /// </summary>
        private RLS_PowerBI_Model CreateRLSModelObjectFromString(string entry)
        {
            if (string.IsNullOrWhiteSpace(entry))
                return null;
            var parts = entry.Split(',');
            if (string.IsNullOrWhiteSpace(parts[0]))
                return null;
            int id = 0;
            if (parts.Length > 1 && !string.IsNullOrWhiteSpace(parts[1]) && !int.TryParse(parts[1].Trim(), out id))
                return null;
            return new RLS_PowerBI_Model
            {
                TableName = parts[0].Trim(),
                Id = id,
                Partition = parts.Length > 2 ? parts[2].Trim() : null,
            };
        }

        /// <summary>
        /// Reads the target connection's ETL sessions again and reloads the test suites of its
        /// repository; a connection that is no ETL repository has none.
        /// </summary>
        private void LoadTargetETLConnetionData()
        {
            try
            {
                if (DataCompare_Model == null)
                    return;
                ETLService.Instance.GetEtlSessionsAndMappings();
                object connection = (object)DataCompare_Model.Target_DBCONN_ID ?? DataCompare_Model.DBCONN_ID_TWO;
                var suites = ETLService.Instance.LoadEtlTestSuite(connection);
                ApplicationDispatcher.Instance.Dispatch(new Action(() =>
                {
                    TestSuiteCollection = suites ?? new ObservableCollection<IETLTestCaseModel>();
                }));
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }
    }

    /// <summary>A report parameter as another screen returns it in its query string.</summary>
    public class Parameter_Collection_Model
    {
        public string Text { get; set; }
        public string Value { get; set; }
        public bool Required { get; set; }
        public bool Selected { get; set; }
    }

    public class Parameter_Collection_ModelCollection : List<Parameter_Collection_Model>
    {
    }

    /// <summary>The keys of the query string another screen (the RLS screen) returns with.</summary>
    public static class QueryStringParams
    {
        public const string Component_Id = "component_id";
        public const string RLS_SelectedModel = "rls_selectedmodel";
        public const string RLS_ModelList = "rls_modellist";
        public const string TestCaseId = "testcase_id";
        public const string TestSuiteId = "testsuite_id";
        public const string ParametersCollection = "parameters_collection";
    }

    /// <summary>Fills a test case's database side from what the ETL repository returned.</summary>
    public static class DataCompareParams
    {
        /// <summary>
        /// Takes the work-schema connections of the target's ETL repository (the XML of a
        /// MappingModel list, as ETLService gives them) as the target's database mappings, kept
        /// under the target connection's key too.
        /// </summary>
        public static void FillTargetDBModelAction(string connections_xml, DataCompareModel dc_model)
        {
            if (dc_model == null || string.IsNullOrEmpty(connections_xml))
                return;
            var connections = XmlHelper.Deserialize<List<MappingModel>>(connections_xml);
            if (connections == null)
                return;
            if (dc_model.Target_DB_Mapping == null)
                dc_model.Target_DB_Mapping = new List<MappingModel>();
            dc_model.Target_DB_Mapping.Clear();
            dc_model.Target_DB_Mapping.AddRange(connections);
            if (dc_model.Target_DB_Mappings == null)
                dc_model.Target_DB_Mappings = new Dictionary<string, List<MappingModel>>();
            if (!string.IsNullOrEmpty(dc_model.Target_DBCONN_Id))
                dc_model.Target_DB_Mappings[dc_model.Target_DBCONN_Id] = new List<MappingModel>(connections);
        }
    }
}
