/*
 * Holds one shared, lazily created object that supplies test-plan collections, a fixed list of
 * tool features, HTML report templates and lists of placeholder names to the rest of the program.
 * On the first read of Instance, the constructor does three things in order. It reads two XML
 * configuration files into collections and builds nine tool-feature entries whose texts come from
 * the message lookup. It then assigns a default summary template and pass/fail row templates for
 * each test type, and fills the placeholder-name lists for each type. Later, LoadDefaultTemplate
 * picks one template by a type string and a summary/pass/fail choice, collapses doubled
 * apostrophes, stores that result back, and tries to re-indent it as XML. Collection and
 * running-state properties report every assignment through OnPropertyChanged.
 */
using Selvivik.Common;
using Selvivik.Common.Configuration;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.Entities;
using Microsoft.AnalysisServices.AdomdClient;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows;
using System.Xml.Linq;

namespace Selvivik.Data
{
    /// <summary>
    /// Singleton: the constructor is private, so the only object is the one Instance creates. All
    /// template strings and placeholder lists are public and writable. A caller that changes one
    /// therefore changes it for every later reader and for every later LoadDefaultTemplate call.
    /// </summary>
    public class TestPlansData : SelvivikViewModelBase
    {
        /// <summary>
        /// Backing field for Instance. It stays null until the first read of Instance completes the
        /// constructor.
        /// </summary>
        private static TestPlansData instance;
        /// <summary>
        /// Starts as an empty collection, so readers get an empty collection rather than null when
        /// WizardConfiguration.xml does not exist.
        /// </summary>
        private TestPlan_Collection _collection = new TestPlan_Collection();
        /// <summary>
        /// Starts empty for the same reason as the wizard collection. It is only replaced when
        /// TransitionConfiguration.xml exists.
        /// </summary>
        private TestPlan_Collection _TransitionCollection = new TestPlan_Collection();
        /// <summary>
        /// Filled in code by LoadToolFeatureDescription, which clears and refills this same object
        /// instead of assigning a new one.
        /// </summary>
        private TestPlan_Collection _toolDescriptioncollection = new TestPlan_Collection();
        /// <summary>
        /// Only changed through IsStressRunning, so every change goes through the notifying setter.
        /// </summary>
        private bool _isStressRunning;
        /// <summary>
        /// Holds 0 until a caller sets CurrentRunningTestPlanId. Nothing in this class reads it.
        /// </summary>
        private int _currentRunningTestPlanId;
        #region Report DashboardLists Variables 
        /// <summary>
        /// Each Summary/Details list pair names the values a test type offers for its summary page
        /// and its detail rows. The names are written without brackets, e.g. "TestPlanName" for the
        /// [TestPlanName] token. GetDynamicProperties clears and refills every pair, so entries
        /// added by callers are lost when it runs again.
        /// </summary>
        public List<string> DashboardSummaryTpList = new List<string>();

        /// <summary>
        /// Row-level names for the dashboard type. Several of them, such as "Dashboard", "Run
        /// Status", "Error" and "DiffFilePath", appear in brackets in the default dashboard row
        /// template.
        /// </summary>
        public List<string> DashboardDetailsTpList = new List<string>();

        public List<string> ReportSummaryTpList = new List<string>();

        /// <summary>
        /// Row-level names for the "BI_Report" type. This list is longer than the set of tokens
        /// used by the default report row, so a custom row template can draw on more names.
        /// </summary>
        public List<string> ReportDetailsTpList = new List<string>();

        /// <summary>
        /// Lists for the "BI_Upgrade" type. Its detail names carry "(Pre)" and "(Post)" pairs for
        /// the two sides being compared.
        /// </summary>
        public List<string> UpgradeSummaryTpList = new List<string>();
        public List<string> UpgradeDetailsTpList = new List<string>();

        /// <summary>
        /// Lists for the "BI_Stress" type. The PowerBI stress lists further down are filled with
        /// the same names.
        /// </summary>
        public List<string> StressSummaryTpList = new List<string>();

        public List<string> StressDetailsTpList = new List<string>();

        /// <summary>
        /// Lists for the "BI_Catalog" type. Its detail names come in "(One)"/"(Two)" pairs plus a
        /// differences column per pair.
        /// </summary>
        public List<string> CatalogSummaryTpList = new List<string>();

        public List<string> CatalogDetailsTpList = new List<string>();

        public List<string> PhyQuerySummaryTpList = new List<string>();

        public List<string> PhyQueryDetailsTpList = new List<string>();

        /// <summary>
        /// Lists for the "BI_SubjectArea" type, whose templates are the SA properties.
        /// </summary>
        public List<string> SASummaryTpList = new List<string>();
        public List<string> SADetailsTpList = new List<string>();

        /// <summary>
        /// Lists for the "BI_Security" type.
        /// </summary>
        public List<string> SecuritySummaryTpList = new List<string>();
        public List<string> SecurityDetailsTpList = new List<string>();


        /// <summary>
        /// Lists for the "BI_Performance" type. These are named Perf while the matching templates
        /// are named Performance.
        /// </summary>
        public List<string> PerfSummaryTpList = new List<string>();
        public List<string> PerfDetailsTpList = new List<string>();

        /// <summary>
        /// Lists for the "BI_DataCompare" type. LoadDefaultTemplate maps that type string to the
        /// dctp templates.
        /// </summary>
        public List<string> dctpSummaryTpList = new List<string>();
        public List<string> dctpDetailsTpList = new List<string>();

        /// <summary>
        /// Lists for the "PowerBI_Report" type.
        /// </summary>
        public List<string> PBIReportSummaryTpList = new List<string>();

        public List<string> PBIReportDetailsTpList = new List<string>();

        /// <summary>
        /// Lists for the "PowerBI_Stress" type.
        /// </summary>
        public List<string> PBIStressSummaryTpList = new List<string>();

        public List<string> PBIStressDetailsTpList = new List<string>();

        /// <summary>
        /// Unlike the other templates, the three dashboard templates are public fields rather than
        /// properties. They start empty and the constructor replaces them through
        /// loadDefaultScript.
        /// </summary>
        public string DashboardSummaryTemp = "";

        /// <summary>
        /// Row template for passed dashboard cases. It is chosen when LoadDefaultTemplate gets
        /// issummary false and isfail false.
        /// </summary>
        public string DashboardDetailsPassTemp = "";

        /// <summary>
        /// Row template for failed dashboard cases. By default its text equals the pass row.
        /// </summary>
        public string DashboardDetailsFailTemp = "";

        #endregion
        /// <summary>
        /// Runs all loading steps, so the first read of Instance performs file reads, XML
        /// deserialisation and message lookups through GlobalSharedData.Instance. If any step
        /// throws, the exception leaves the Instance getter before the field is assigned. The field
        /// then stays null, and the next read of Instance starts the whole construction again.
        /// </summary>
        private TestPlansData()
        {
            // Fills Collection, TransitionCollection and the tool-feature list.
            LoadTestPlans();
            // Sets every default template. It does not depend on the loaded collections, so its
            // position after LoadTestPlans is not required by this class.
            loadDefaultScript();
            // Fills the placeholder-name lists. The lists are not derived from the templates; both
            // are written out by hand.
            GetDynamicProperties();
        }

        /// <summary>
        /// Lazily creates the single object on first read and returns that same object on every
        /// later read.
        /// </summary>
        public static TestPlansData Instance
        {
            get
            {
                // The null check is the only guard. Creation happens once, as long as the
                // constructor completes.
                if (instance == null)
                {
                    instance = new TestPlansData();
                }
                return instance;
            }
        }

        /// <summary>
        /// Wizard test plans. Load replaces the whole collection from WizardConfiguration.xml. The
        /// setter raises OnPropertyChanged on every assignment, even when the same object is
        /// assigned again.
        /// </summary>
        public TestPlan_Collection Collection
        {
            get { return _collection; }
            set
            {
                _collection = value;
                OnPropertyChanged(() => Collection);
            }
        }

        /// <summary>
        /// Transition test plans, replaced wholesale from TransitionConfiguration.xml. The setter
        /// notifies on every assignment, even when the value is unchanged.
        /// </summary>
        public TestPlan_Collection TransitionCollection
        {
            get { return _TransitionCollection; }
            set
            {
                _TransitionCollection = value;
                OnPropertyChanged(() => TransitionCollection);
            }
        }

        /// <summary>
        /// Tool-feature entries built in code. LoadToolFeatureDescription works on the backing
        /// field, so refilling the list does not pass through this setter and does not raise its
        /// notification.
        /// </summary>
        public TestPlan_Collection ToolDescriptioncollection
        {
            get { return _toolDescriptioncollection; }
            set
            {
                _toolDescriptioncollection = value;
                OnPropertyChanged(() => ToolDescriptioncollection);
            }
        }

        /// <summary>
        /// Running flag for stress runs. It is not read anywhere in this class. The setter notifies
        /// on every assignment, including when the value is unchanged.
        /// </summary>
        public bool IsStressRunning
        {
            get { return _isStressRunning; }
            set
            {
                _isStressRunning = value;
                OnPropertyChanged(() => IsStressRunning);
            }
        }

        /// <summary>
        /// Id of the test plan currently running. It is 0 until set, and the setter notifies on
        /// every assignment.
        /// </summary>
        public int CurrentRunningTestPlanId
        {
            get { return _currentRunningTestPlanId; }
            set
            {
                _currentRunningTestPlanId = value;
                OnPropertyChanged(() => CurrentRunningTestPlanId);
            }
        }

        /// <summary>
        /// Public so callers can reload. A reload replaces Collection and TransitionCollection only
        /// when their files exist; otherwise the previous contents stay. The tool-feature list is
        /// always rebuilt from scratch.
        /// </summary>
        public void LoadTestPlans()
        {

            // Reads the two configuration files, if present.
            Load();
            // Rebuilds the nine fixed tool-feature entries.
            LoadToolFeatureDescription();

        }


        /// <summary>
        /// Reads both configuration files from the Configuration folder beside the executable. Each
        /// one that exists is deserialised into a TestPlan_Collection.
        /// </summary>
        private void Load()
        {

            #region Gen2 Entity

            // Example: with ExecutingDirectory "<exe dir>", the file read is "<exe
            // dir>/Configuration/WizardConfiguration.xml".
            string wizardConfigFile = Path.Combine(ConfigurationHelper.ExecutingDirectory, "Configuration", "WizardConfiguration.xml");
            
            // Ensures the Configuration folder exists. Only the folder is created, never the file,
            // so on a fresh install the read below is skipped.
            if (!Directory.Exists(Path.GetDirectoryName(wizardConfigFile)))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(wizardConfigFile));
            }

            // When the file is missing, Collection keeps its earlier value. On the first load that
            // is the empty collection from the field initializer.
            if (File.Exists(wizardConfigFile))
            {
                // Reads the whole file as one string and deserialises it with XmlHelper. Assigning
                // through the property raises the change notification.
                Collection = XmlHelper.Deserialize<TestPlan_Collection>(File.ReadAllText(wizardConfigFile));
            }

            // Same folder and existence rules as the wizard file. The result goes to
            // TransitionCollection instead.
            string transitionConfigFile = Path.Combine(ConfigurationHelper.ExecutingDirectory, "Configuration", "TransitionConfiguration.xml");
            // The folder check repeats the one above; both files share the same folder.
            if (!Directory.Exists(Path.GetDirectoryName(transitionConfigFile)))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(transitionConfigFile));
            }
            // When this file is missing, TransitionCollection keeps its earlier contents.
            if (File.Exists(transitionConfigFile))
            {
                // Replaces the transition collection wholesale and notifies through the property
                // setter.
                TransitionCollection = XmlHelper.Deserialize<TestPlan_Collection>(File.ReadAllText(transitionConfigFile));
            }
            #endregion
        }

        /// <summary>
        /// Builds the fixed list of nine tool features with TestPlanId 1 to 9 in order. Every entry
        /// uses TestType MigrationTesting and RegionControlName "HomeRegion,HomeControl". Text and
        /// Description are looked up through GetMessage with a per-entry key and converted with
        /// ToString, so the message collection must be loaded before this runs.
        /// </summary>
        private void LoadToolFeatureDescription()
        {
            // Clearing first makes repeated calls replace the nine entries instead of appending a
            // second set of nine.
            _toolDescriptioncollection.Clear();
            // Entry 1. It uses the stress icon and IsCloud false, like most entries.
            _toolDescriptioncollection.Add(new TestPlan()
            {
                TestPlanId = 1,
                TestType = TPType.MigrationTesting,
                IsCloud = false,
                Image = "/Selvivik.Controls;component/Resources/Icons/Stress_Testing.png",
                RegionControlName = "HomeRegion,HomeControl",
                Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV1077").ToString(),
                Name = "Migration_Testing",
                TaskName = "Migration Testing",
                Description = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV1078").ToString(),
            });
            // Entry 2 has the same Name and TaskName as entry 1. Only TestPlanId and the two
            // message keys tell them apart, so lookups must use TestPlanId rather than Name.
            _toolDescriptioncollection.Add(new TestPlan()
            {
                TestPlanId = 2,
                TestType = TPType.MigrationTesting,
                IsCloud = false,
                Image = "/Selvivik.Controls;component/Resources/Icons/Stress_Testing.png",
                RegionControlName = "HomeRegion,HomeControl",
                Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV1079").ToString(),
                Name = "Migration_Testing",
                TaskName = "Migration Testing",
                Description = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV1080").ToString(),
            });
            // Entry 3 is the only entry with IsCloud true and the only one using the dashboard
            // icon.
            _toolDescriptioncollection.Add(new TestPlan()
            {
                TestPlanId = 3,
                TestType = TPType.MigrationTesting,
                IsCloud = true,
                Image = "/Selvivik.Controls;component/Resources/Icons/Dashboard_Testing.png",
                RegionControlName = "HomeRegion,HomeControl",
                Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV103").ToString(),
                Name = "Regression_Testing",
                TaskName = "RegressionTesting",
                Description = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV104").ToString(),
            });
            // Name and TaskName are kept exactly as written, and their casing differs between
            // entries ("upgrade_Testing" here, "Performance_Testing" later). Any string comparison
            // against them has to match the case.
            _toolDescriptioncollection.Add(new TestPlan()
            {
                TestPlanId = 4,
                TestType = TPType.MigrationTesting,
                IsCloud = false,
                Image = "/Selvivik.Controls;component/Resources/Icons/Stress_Testing.png",
                RegionControlName = "HomeRegion,HomeControl",
                Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV1081").ToString(),
                Name = "upgrade_Testing",
                TaskName = "upgradeTesting",
                Description = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV1082").ToString(),
            });
            // Entry 5. Like entry 4, it starts both Name and TaskName with a lower-case letter.
            _toolDescriptioncollection.Add(new TestPlan()
            {
                TestPlanId = 5,
                TestType = TPType.MigrationTesting,
                IsCloud = false,
                Image = "/Selvivik.Controls;component/Resources/Icons/Stress_Testing.png",
                RegionControlName = "HomeRegion,HomeControl",
                Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV1083").ToString(),
                Name = "catalog_Testing",
                TaskName = "catalogTesting",
                Description = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV1084").ToString(),
            });

            // Entry 6 is the only entry whose Name and TaskName are the same string.
            _toolDescriptioncollection.Add(new TestPlan()
            {
                TestPlanId = 6,
                TestType = TPType.MigrationTesting,
                IsCloud = false,
                Image = "/Selvivik.Controls;component/Resources/Icons/Stress_Testing.png",
                RegionControlName = "HomeRegion,HomeControl",
                Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV1092").ToString(),
                Name = "Adhoc_Reportings",
                TaskName = "Adhoc_Reportings",
                Description = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV1093").ToString(),
            });

            // Entry 7. From here on, the initializers end without a trailing comma after
            // Description; this makes no difference to the result.
            _toolDescriptioncollection.Add(new TestPlan()
            {
                TestPlanId = 7,
                TestType = TPType.MigrationTesting,
                IsCloud = false,
                Image = "/Selvivik.Controls;component/Resources/Icons/Stress_Testing.png",
                RegionControlName = "HomeRegion,HomeControl",
                Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV1085").ToString(),
                Name = "functional_Testing",
                TaskName = "functionalTesting",
                Description = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV1086").ToString()
            });

            // Entry 8. Its message keys are shorter than most of the others; they are passed to
            // GetMessage as written.
            _toolDescriptioncollection.Add(new TestPlan()
            {
                TestPlanId = 8,
                TestType = TPType.MigrationTesting,
                IsCloud = false,
                Image = "/Selvivik.Controls;component/Resources/Icons/Stress_Testing.png",
                RegionControlName = "HomeRegion,HomeControl",
                Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV105").ToString(),
                Name = "Performance_Testing",
                TaskName = "PerformanceTesting",
                Description = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV106").ToString()
            });
            // Entry 9, the last one, so the list always ends with TestPlanId 9.
            _toolDescriptioncollection.Add(new TestPlan()
            {
                TestPlanId = 9,
                TestType = TPType.MigrationTesting,
                IsCloud = false,
                Image = "/Selvivik.Controls;component/Resources/Icons/Stress_Testing.png",
                RegionControlName = "HomeRegion,HomeControl",
                Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV1090").ToString(),
                Name = "Enterprise_Collaboration",
                TaskName = "EnterpriseCollaboration",
                Description = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV1091").ToString()
            });
        }
        #region ReportTemplates
        /// <summary>
        /// Templates for the "BI_Report" type. Like every template property below, they are null
        /// until loadDefaultScript runs in the constructor and can be overwritten by callers. If a
        /// caller sets one to null, LoadDefaultTemplate fails on it, logs the exception and returns
        /// an empty summary.
        /// </summary>
        public string ReportSummaryTemp { get; set; }

        /// <summary>
        /// Row template for passed report cases, selected with issummary false and isfail false.
        /// </summary>
        public string ReportDetailsPassTemp { get; set; }

        /// <summary>
        /// Row template for failed report cases, selected with issummary false and isfail true.
        /// </summary>
        public string ReportDetailsFailTemp { get; set; }

        /// <summary>
        /// Templates for the "BI_Upgrade" type.
        /// </summary>
        public string UpgradeSummaryTemp { get; set; }

        public string UpgradeDetailsPassTemp { get; set; }

        public string UpgradeDetailsFailTemp { get; set; }

        /// <summary>
        /// Templates for the "BI_Catalog" type.
        /// </summary>
        public string CatalogSummaryTemp { get; set; }

        public string CatalogDetailsPassTemp { get; set; }

        public string CatalogDetailsFailTemp { get; set; }

        /// <summary>
        /// Templates for the "BI_PhysicalQuery" type, which use the PhyQuery lists.
        /// </summary>
        public string PhyQuerySummaryTemp { get; set; }

        public string PhyQueryDetailsPassTemp { get; set; }

        public string PhyQueryDetailsFailTemp { get; set; }

        /// <summary>
        /// Templates for the "BI_SubjectArea" type.
        /// </summary>
        public string SASummaryTemp { get; set; }

        public string SADetailsPassTemp { get; set; }

        public string SADetailsFailTemp { get; set; }

        /// <summary>
        /// Templates for the "BI_Security" type.
        /// </summary>
        public string SecuritySummaryTemp { get; set; }

        public string SecurityDetailsPassTemp { get; set; }

        public string SecurityDetailsFailTemp { get; set; }

        /// <summary>
        /// Templates for the "BI_Performance" type.
        /// </summary>
        public string PerformanceSummaryTemp { get; set; }

        public string PerformanceDetailsPassTemp { get; set; }

        public string PerformanceDetailsFailTemp { get; set; }

        /// <summary>
        /// Templates for the "BI_DataCompare" type.
        /// </summary>
        public string dctpSummaryTemp { get; set; }

        public string dctpDetailsPassTemp { get; set; }

        public string dctpDetailsFailTemp { get; set; }

        /// <summary>
        /// Templates for the "BI_Stress" type. By default they hold the same text as the PowerBI
        /// stress templates.
        /// </summary>
        public string StressSummaryTemp { get; set; }

        public string StressDetailsPassTemp { get; set; }

        public string StressDetailsFailTemp { get; set; }

        /// <summary>
        /// These two lists have no initializer, and no method of this class creates them. They are
        /// null until a caller assigns them, unlike the list fields above.
        /// </summary>
        public List<string> FTPDetailsTpList { get; set; }

        public List<string> FTPSummaryTpList { get; set; }

        /// <summary>
        /// Templates for the "PowerBI_Report" type.
        /// </summary>
        public string PBIReportSummaryTemp { get; set; }

        public string PBIReportDetailsPassTemp { get; set; }

        public string PBIReportDetailsFailTemp { get; set; }

        /// <summary>
        /// Templates for the "PowerBI_Stress" type. loadDefaultScript sets them to the same strings
        /// as the "BI_Stress" templates.
        /// </summary>
        public string PBIStressSummaryTemp { get; set; }

        public string PBIStressDetailsPassTemp { get; set; }

        public string PBIStressDetailsFailTemp { get; set; }
        #endregion
        /// <summary>
        /// Assigns the built-in summary, pass-row and fail-row templates for every test type.
        /// Because it is public and unconditional, calling it again overwrites any custom template
        /// a caller has set. Tokens in square brackets, such as [TestPlanName] or [Run Status],
        /// mark where values go. [TestCasePassContent] and [TestCaseFailContent] mark where the
        /// filled row templates go. The literals keep doubled apostrophes such as
        /// nowrap=''nowrap''; LoadDefaultTemplate collapses them to single ones.
        /// </summary>
        public void loadDefaultScript()
        {
            // Scratch locals reused by every region. Each region must assign all three before
            // copying them into its own properties, or it would pick up the previous region's
            // text.
            string SummaryTemp, DetailsPassTemp, DetailsFailTemp;
            #region BI_DashboardDefaultTemplate
            // Dashboard summary page. It has four [DISPLAY] rows written as <tr [DISPLAY]>, so the
            // replacement there must be attribute text rather than a CSS value. [Server Link] and
            // [ReportDiffPath] sit between header cells, so whatever replaces them should be whole
            // <td> cells or nothing. The pass and fail tables share the same header layout.
            SummaryTemp = @"<html><head><style>table{font-family:verdana}table.roundedCorners {border: 2px solid gray; border-radius: 13px; border-spacing: 0;}table.noCorners { border: 0px;}table.roundedCorners td,table.roundedCorners th { border-bottom: 2px solid gray;padding: 10px; }table.roundedCorners tr:last-child > td {border-bottom: none;}</style></head><body>
       <div style='margin: auto; width: 95%;'> <table width='1350px' ><tr  height'100' style='background-color:#EAF5EF'><td colspan=''2'' align='center'> <table>
<tr align='center'><td  style='padding: 15px 10px;font-size:18px'><b>Test Plan Name</b></td></tr><tr align='center'><td  style='padding: 15px 5px;'>
				[TestPlanName]</td></tr></table></td></tr>
<tr  height'100'><td colspan=''2'' align='center'> <table width='450px'>
<tr><td  style='padding: 10px;font-size:18px;text-align:center' colspan='3'><b>Summary</b></td></tr>

<tr [DISPLAY]><td style='padding: 5px;width:25%;' nowrap=''nowrap''>Connection One</td>
<td style='padding: 5px;' nowrap=''nowrap''>:</td>
<td style=''width:50%'' nowrap=''nowrap'' style='padding: 15px 10px;'>[Connection One]</td></tr>
<tr [DISPLAY]><td style='padding: 5px;width:25%;' nowrap=''nowrap''>Connection Two</td>
<td style='padding: 5px;' nowrap=''nowrap''>:</td>
<td style=''width:50%'' nowrap=''nowrap'' style='padding: 15px 10px;'>[Connection Two]</td></tr>

<tr [DISPLAY]><td style='padding: 5px;width:25%;' nowrap=''nowrap'' >Run Time</td>
<td style='padding: 5px;' nowrap=''nowrap''>:</td>
<td style=''width:50%'' nowrap=''nowrap'' style='padding: 15px 10px;'>[StartTime]</td></tr>
<tr><td style='padding: 5px;width:25%;' nowrap=''nowrap''>Result Summary</td>
<td style='padding: 5px;' nowrap=''nowrap''>:</td>
<td style=''width:50%'' nowrap=''nowrap'' style='padding: 15px 10px;'>[ExecutionSummary]</td></tr>


</table></td></tr>
 <tr height='40'>
          <td  style='padding: 10px;text-align:center' colspan='2'>View Report in Browser : <a href='[ReportUrlPath]' target='_blank'>click Here</a></td>
        </tr>
         <tr height='30' align='center' >
          <td  style='padding: 10px;font-size:18px'><b>TEST CASE VERIFICATION PASSED</b></td>
       </tr>
      <tr><td style='padding: 10px;'><table  class='roundedCorners' width ='1350px'><tr style='background-color:#8BC64C;border-radius: 13px 13px 0px 0px; border-spacing: 0;'>
       <td style=''width:25%'' nowrap=''nowrap''>Dashboard</td>[Server Link]<td style=''width:25%''>Run Status</td><td style=''width:25%''>Message</td>[ReportDiffPath]</tr>[TestCasePassContent]</table></td></tr>
       <tr height='30' align='center' >
          <td  style='padding: 10px;font-size:18px'><b>TEST CASE VERIFICATION FAILURES</b></td>
        </tr>
     <tr><td style='padding: 10px;'><table  class='roundedCorners' width ='1350px'><tr style='background-color:#FF6242;border-radius: 13px 13px 0px 0px; border-spacing: 0;'>
         <td style=''width:25%'' nowrap=''nowrap''>Dashboard</td>[Server Link]<td style=''width:25%''>Run Status</td><td style=''width:25%''>Message</td>[ReportDiffPath]</tr>[TestCaseFailContent]</table></td></tr>

</table></div></body></html>";
            // One dashboard result row. [Server Link Url] and [DiffFilePath] pair with the [Server
            // Link] and [ReportDiffPath] header slots. [color] appears once and styles only the
            // Run Status cell.
            DetailsPassTemp = @"<tr><td nowrap=''nowrap''>[Report_Name]</br>[Dashboard]</td>[Server Link Url]<td style=''color:[color]''>[Run Status]</td><td>[Error]</td>[DiffFilePath]</tr>";
            // The fail row text is identical to the pass row. Only the choice of property tells
            // them apart, so each can be customised separately.
            DetailsFailTemp = @"<tr><td nowrap=''nowrap''>[Report_Name]</br>[Dashboard]</td>[Server Link Url]<td style=''color:[color]''>[Run Status]</td><td>[Error]</td>[DiffFilePath]</tr>";
            // Copies the scratch text into the dashboard fields before the next region reuses the
            // locals.
            DashboardSummaryTemp = SummaryTemp;
            DashboardDetailsPassTemp = DetailsPassTemp;
            DashboardDetailsFailTemp = DetailsFailTemp;
            #endregion

            #region BI_ReportDefaultTemplate
            // Report summary page. It has the same layout as the dashboard one, except that the
            // header cells are Report and Format at 20% width each.
            SummaryTemp = @"<html><head><style>table{font-family:verdana}table.roundedCorners {border: 2px solid gray; border-radius: 13px; border-spacing: 0;}table.noCorners { border: 0px;}table.roundedCorners td,table.roundedCorners th { border-bottom: 2px solid gray;padding: 10px; }table.roundedCorners tr:last-child > td {border-bottom: none;}</style></head><body>
       <div style='margin: auto; width: 95%;'> <table width='1350px' ><tr  height'100' style='background-color:#EAF5EF'><td colspan=''2'' align='center'> <table>
<tr align='center'><td  style='padding: 15px 10px;font-size:18px'><b>Test Plan Name</b></td></tr><tr align='center'><td  style='padding: 15px 5px;'>
				[TestPlanName]</td></tr></table></td></tr>
<tr  height'100'><td colspan=''2'' align='center'> <table width='450px'>
<tr><td  style='padding: 10px;font-size:18px;text-align:center' colspan='3'><b>Summary</b></td></tr>

<tr [DISPLAY]><td style='padding: 5px;width:25%;' nowrap=''nowrap''>Connection One</td>
<td style='padding: 5px;' nowrap=''nowrap''>:</td>
<td style=''width:50%'' nowrap=''nowrap'' style='padding: 15px 10px;'>[Connection One]</td></tr>
<tr [DISPLAY]><td style='padding: 5px;width:25%;' nowrap=''nowrap''>Connection Two</td>
<td style='padding: 5px;' nowrap=''nowrap''>:</td>
<td style=''width:50%'' nowrap=''nowrap'' style='padding: 15px 10px;'>[Connection Two]</td></tr>

<tr [DISPLAY]><td style='padding: 5px;width:25%;' nowrap=''nowrap'' >Run Time</td>
<td style='padding: 5px;' nowrap=''nowrap''>:</td>
<td style=''width:50%'' nowrap=''nowrap'' style='padding: 15px 10px;'>[StartTime]</td></tr>
<tr><td style='padding: 5px;width:25%;' nowrap=''nowrap''>Result Summary</td>
<td style='padding: 5px;' nowrap=''nowrap''>:</td>
<td style=''width:50%'' nowrap=''nowrap'' style='padding: 15px 10px;'>[ExecutionSummary]</td></tr>


</table></td></tr>
 <tr height='40'>
          <td  style='padding: 10px;text-align:center' colspan='2'>View Report in Browser : <a href='[ReportUrlPath]' target='_blank'>click Here</a></td>
        </tr>
     <tr height='30' align='center' >
          <td  style='padding: 10px;font-size:18px'><b>TEST CASE VERIFICATION PASSED</b></td>
       </tr>
      <tr><td style='padding: 10px;'><table  class='roundedCorners' width ='1350px'><tr style='background-color:#8BC64C;border-radius: 13px 13px 0px 0px; border-spacing: 0;'>
<td style=''width:20%'' nowrap=''nowrap''>Report</td><td style=''width:20%''>Format</td>[Server Link]<td style=''width:20%''>Run Status</td><td style=''width:20%''>Message</td>[ReportDiffPath]</tr>[TestCasePassContent]</table></td></tr>
 <tr height='30' align='center'>
          <td  style='padding: 10px;font-size:18px'><b>TEST CASE VERIFICATION FAILURES</b></td>
        </tr>
<tr><td style='padding: 10px;'><table  class='roundedCorners' width ='1350px'><tr style='background-color:#FF6242;border-radius: 13px 13px 0px 0px; border-spacing: 0;'>
<td style=''width:20%'' nowrap=''nowrap''>Report</td><td style=''width:20%''>Format</td>[Server Link]<td style=''width:20%''>Run Status</td><td style=''width:20%''>Message</td>[ReportDiffPath]</tr>[TestCaseFailContent]</table></td></tr>

</table></div></body></html>";
            // Report row. [color] appears twice, on Format and on Run Status, so one replacement
            // colours both cells.
            DetailsPassTemp = @"<tr><td nowrap=''nowrap''>[Report_Name]</br>[Report]</td><td style=''color:[color]''>[Format]</td>[Server Link Url]<td style=''color:[color]''>[Run Status]</td><td>[Error]</td>[DiffFilePath]</tr>";
            DetailsFailTemp = @"<tr><td nowrap=''nowrap''>[Report_Name]</br>[Report]</td><td style=''color:[color]''>[Format]</td>[Server Link Url]<td style=''color:[color]''>[Run Status]</td><td>[Error]</td>[DiffFilePath]</tr>";
            // Copies the report defaults into their properties.
            ReportSummaryTemp = SummaryTemp;
            ReportDetailsPassTemp = DetailsPassTemp;
            ReportDetailsFailTemp = DetailsFailTemp;
            #endregion

            #region BI_UpgradeDefaultTemplate 
            // Upgrade summary page. Its header holds [Server Link] twice, matching the row's
            // [Server Link Url] and [Server Link Url Two]. A replacement applied to every
            // occurrence of [Server Link] therefore yields two header cells for those two columns.
            SummaryTemp = @"<html><head><style>table{font-family:verdana}table.roundedCorners {border: 2px solid gray; border-radius: 13px; border-spacing: 0;}table.noCorners { border: 0px;}table.roundedCorners td,table.roundedCorners th { border-bottom: 2px solid gray;padding: 10px; }table.roundedCorners tr:last-child > td {border-bottom: none;}</style></head><body>
       <div style='margin: auto; width: 95%;'> <table width='1350px' ><tr  height'100' style='background-color:#EAF5EF'><td colspan=''2'' align='center'> <table>
<tr align='center'><td  style='padding: 15px 10px;font-size:18px'><b>Test Plan Name</b></td></tr><tr align='center'><td  style='padding: 15px 5px;'>
				[TestPlanName]</td></tr></table></td></tr>
<tr  height'100'><td colspan=''2'' align='center'> <table width='450px'>
<tr><td  style='padding: 10px;font-size:18px;text-align:center' colspan='3'><b>Summary</b></td></tr>

<tr [DISPLAY]><td style='padding: 5px;width:25%;' nowrap=''nowrap''>Connection One</td>
<td style='padding: 5px;' nowrap=''nowrap''>:</td>
<td style=''width:50%'' nowrap=''nowrap'' style='padding: 15px 10px;'>[Connection One]</td></tr>
<tr [DISPLAY]><td style='padding: 5px;width:25%;' nowrap=''nowrap''>Connection Two</td>
<td style='padding: 5px;' nowrap=''nowrap''>:</td>
<td style=''width:50%'' nowrap=''nowrap'' style='padding: 15px 10px;'>[Connection Two]</td></tr>

<tr [DISPLAY]><td style='padding: 5px;width:25%;' nowrap=''nowrap'' >Run Time</td>
<td style='padding: 5px;' nowrap=''nowrap''>:</td>
<td style=''width:50%'' nowrap=''nowrap'' style='padding: 15px 10px;'>[StartTime]</td></tr>
<tr><td style='padding: 5px;width:25%;' nowrap=''nowrap''>Result Summary</td>
<td style='padding: 5px;' nowrap=''nowrap''>:</td>
<td style=''width:50%'' nowrap=''nowrap'' style='padding: 15px 10px;'>[ExecutionSummary]</td></tr>


</table></td></tr>
 <tr height='40'>
          <td  style='padding: 10px;text-align:center' colspan='2'>View Report in Browser : <a href='[ReportUrlPath]' target='_blank'>click Here</a></td>
        </tr>
         <tr height='30' align='center' >
          <td  style='padding: 10px;font-size:18px'><b>TEST CASE VERIFICATION PASSED</b></td>
       </tr>
      <tr><td style='padding: 10px;'><table  class='roundedCorners' width ='1350px'><tr style='background-color:#8BC64C;border-radius: 13px 13px 0px 0px; border-spacing: 0;'>
<td style=''width:20%'' nowrap=''nowrap''>Report Name</td><td style=''width:20%''>Format</td>[Server Link][Server Link]<td style=''width:20%''>Run Status</td><td style=''width:20%''>Message</td>[ReportDiffPath]</tr>[TestCasePassContent]</table></td></tr>
   <tr height='30' align='center'>
          <td  style='padding: 10px;font-size:18px'><b>TEST CASE VERIFICATION FAILURES</b></td>
        </tr>
      <tr><td style='padding: 10px;'><table  class='roundedCorners' width ='1350px'><tr style='background-color:#FF6242;border-radius: 13px 13px 0px 0px; border-spacing: 0;'>
<td style=''width:20%'' nowrap=''nowrap''>Report Name</td><td style=''width:20%''>Format</td>[Server Link][Server Link]<td style=''width:20%''>Run Status</td><td style=''width:20%''>Message</td>[ReportDiffPath]</tr>[TestCaseFailContent]</table></td></tr>

</table></div></body></html>";
            // Upgrade row. It uses [Report Name] and [Message] where the report row uses [Report]
            // and [Error], matching the names "Report Name" and "Message" in UpgradeDetailsTpList.
            DetailsPassTemp = @"<tr><td nowrap=''nowrap''>[Report_Name]</br>[Report Name]</td><td style=''color:[color]''>[Format]</td>[Server Link Url][Server Link Url Two]<td style=''color:[color]''>[Run Status]</td><td>[Message]</td>[DiffFilePath]</tr>";
            DetailsFailTemp = @"<tr><td nowrap=''nowrap''>[Report_Name]</br>[Report Name]</td><td style=''color:[color]''>[Format]</td>[Server Link Url][Server Link Url Two]<td style=''color:[color]''>[Run Status]</td><td>[Message]</td>[DiffFilePath]</tr>";
            // Copies the upgrade defaults into their properties.
            UpgradeSummaryTemp = SummaryTemp;
            UpgradeDetailsPassTemp = DetailsPassTemp;
            UpgradeDetailsFailTemp = DetailsFailTemp;
            #endregion

            #region BI_StressBarDefaultTemplate
            // Stress summary page. It has no run-time or connection rows. Here [DISPLAY] sits
            // inside a CSS display: property, so its replacement must be a CSS display value,
            // unlike the attribute form in the dashboard, report and upgrade pages. The pass and
            // fail tables list Page Path, Page Name and Message.
            SummaryTemp = @"<html><head><style>table{font-family:verdana}table.roundedCorners {border: 2px solid gray; border-radius: 13px; border-spacing: 0;}table.noCorners { border: 0px;}table.roundedCorners td,table.roundedCorners th { border-bottom: 2px solid gray;padding: 10px; }table.roundedCorners tr:last-child > td {border-bottom: none;}</style></head><body>
       <div style='margin: auto; width: 95%;'> <table><tr  height'100' style='background-color:#EAF5EF'><td colspan=''2'' align='center'> <table>
<tr><td  style='padding: 15px 10px;font-size:18px'><b>Test Plan Name</b></td></tr><tr><td  style='padding: 15px 5px;'>
				[TestPlanName]</td></tr></table></td></tr>
<tr  height'100'><td colspan=''2'' align='center'> <table>
<tr><td  style='padding: 10px;font-size:18px;text-align:center' colspan='2'><b>Summary</b></td></tr>
<tr><td style='padding: 5px;display:[DISPLAY]' nowrap=''nowrap'' align='right'>Result Summary  :  </td>
<td style=''width:50%'' nowrap=''nowrap'' style='padding: 15px 10px;'>[ExecutionSummary]</td></tr>

</table></td></tr>
 <tr height='40'>
          <td  style='padding: 10px;text-align:center' colspan='2'>View Report in Browser : <a href='[ReportUrlPath]' target='_blank'>click Here</a></td>
        </tr>
       <tr height='30' align='center'>
          <td  style='padding: 15px 5px;'>TEST CASE VERIFICATION PASSED</td>
        </tr>
      <tr><td style='padding: 15px 5px;'><table  class='roundedCorners'><tr>
<td style=''width:20%'' nowrap=''nowrap''>Page Path</td><td style=''width:20%''>Page Name</td><td style=''width:20%''>Message</td></tr>[TestCasePassContent]</table></td></tr>
   <tr height='30' align='center'>
          <td  style='padding: 15px 5px;'>TEST CASE VERIFICATION FAILURES</td>
        </tr>
<tr><td style='padding: 15px 5px;'><table  class='roundedCorners'><tr>
<td style=''width:20%'' nowrap=''nowrap''>Page Path</td><td style=''width:20%''>Page Name</td><td style=''width:20%''>Message</td></tr>[TestCaseFailContent]</table></td></tr>

</table></div></body></html>";

            // Stress row with [PagePath], [PageName] and [Error]; [color] styles only the
            // page-name cell.
            DetailsPassTemp = @"<tr><td nowrap=''nowrap''>[PagePath]</td><td style=''color:[color]''>[PageName]</td><td>[Error]</td></tr>";
            DetailsFailTemp = @"<tr><td nowrap=''nowrap''>[PagePath]</td><td style=''color:[color]''>[PageName]</td><td>[Error]</td></tr>"; ;
            // Copies the stress defaults into their properties.
            StressSummaryTemp = SummaryTemp;
            StressDetailsPassTemp = DetailsPassTemp;
            StressDetailsFailTemp = DetailsFailTemp;
            // The PowerBI stress properties receive the same strings. Strings are immutable, so a
            // later change to one property, including the quote collapse done by
            // LoadDefaultTemplate, leaves the other property's text as it was.
            PBIStressSummaryTemp = SummaryTemp;
            PBIStressDetailsPassTemp = DetailsPassTemp;
            PBIStressDetailsFailTemp = DetailsFailTemp;
            #endregion

            #region BI_CatalogDefaultTemplate
            // Catalog summary page. It has no PASSED/FAILURES heading rows; the two result tables
            // follow one another and differ only in their content token.
            SummaryTemp = @"<html><head><style>table{font-family:verdana}table.roundedCorners {border: 2px solid gray; border-radius: 13px; border-spacing: 0;}table.noCorners { border: 0px;}table.roundedCorners td,table.roundedCorners th { border-bottom: 2px solid gray;padding: 10px; }table.roundedCorners tr:last-child > td {border-bottom: none;}</style></head><body>
       <div style='margin: auto; width: 95%;'> <table><tr  height'100' style='background-color:#EAF5EF'><td colspan=''2'' align='center'> <table>
<tr><td  style='padding: 15px 10px;font-size:18px'><b>Test Plan Name</b></td></tr><tr><td  style='padding: 15px 5px;'>
				[TestPlanName]</td></tr></table></td></tr>
<tr  height'100'><td colspan=''2'' align='center'> <table>
<tr><td  style='padding: 10px;font-size:18px;text-align:center' colspan='2'><b>Summary</b></td></tr>
<tr><td style='padding: 5px;display:[DISPLAY]' nowrap=''nowrap'' align='right'>Result Summary  :  </td>
<td style=''width:50%'' nowrap=''nowrap'' style='padding: 15px 10px;'>[ExecutionSummary]</td></tr>

</table></td></tr>
 <tr height='40'>
          <td  style='padding: 10px;text-align:center' colspan='2'>View Report in Browser : <a href='[ReportUrlPath]' target='_blank'>click Here</a></td>
        </tr>
      
      <tr><td style='padding: 15px 10px;'><table  class='roundedCorners'><tr>
<td style=''width:20%'' nowrap=''nowrap''>Object Path</td><td style=''width:20%''>Run Status</td><td style=''width:20%''>Message</td></tr>[TestCasePassContent]</table></td></tr>
 <tr><td style='padding: 15px 10px;'><table  class='roundedCorners'><tr>
<td style=''width:20%'' nowrap=''nowrap''>Object Path</td><td style=''width:20%''>Run Status</td><td style=''width:20%''>Message</td></tr>[TestCaseFailContent]</table></td></tr>

</table></div></body></html>";

            // Catalog row. The [Path] token matches "Path" in CatalogDetailsTpList.
            DetailsPassTemp = @"<tr><td nowrap=''nowrap''>[Path]</td><td style=''color:[color]''>[Run Status]</td><td>[Error]</td></tr>";
            DetailsFailTemp = @"<tr><td nowrap=''nowrap''>[Path]</td><td style=''color:[color]''>[Run Status]</td><td>[Error]</td></tr>";
            // Copies the catalog defaults into their properties.
            CatalogSummaryTemp = SummaryTemp;
            CatalogDetailsPassTemp = DetailsPassTemp;
            CatalogDetailsFailTemp = DetailsFailTemp;
            #endregion

            #region BI_PhysicalQueryDefaultTemplate
            // Physical-query summary page, laid out like the catalog page with Report as the first
            // column.
            SummaryTemp = @"<html><head><style>table{font-family:verdana}table.roundedCorners {border: 2px solid gray; border-radius: 13px; border-spacing: 0;}table.noCorners { border: 0px;}table.roundedCorners td,table.roundedCorners th { border-bottom: 2px solid gray;padding: 10px; }table.roundedCorners tr:last-child > td {border-bottom: none;}</style></head><body>
       <div style='margin: auto; width: 95%;'> <table><tr  height'100' style='background-color:#EAF5EF'><td colspan=''2'' align='center'> <table>
<tr><td  style='padding: 15px 10px;font-size:18px'><b>Test Plan Name</b></td></tr><tr><td  style='padding: 15px 5px;'>
				[TestPlanName]</td></tr></table></td></tr>
<tr  height'100'><td colspan=''2'' align='center'> <table>
<tr><td  style='padding: 10px;font-size:18px;text-align:center' colspan='2'><b>Summary</b></td></tr>
<tr><td style='padding: 5px;display:[DISPLAY]' nowrap=''nowrap'' align='right'>Result Summary  :  </td>
<td style=''width:50%'' nowrap=''nowrap'' style='padding: 15px 10px;'>[ExecutionSummary]</td></tr>

</table></td></tr>
 <tr height='40'>
          <td  style='padding: 10px;text-align:center' colspan='2'>View Report in Browser : <a href='[ReportUrlPath]' target='_blank'>click Here</a></td>
        </tr>
      
      <tr><td style='padding: 15px 10px;'><table  class='roundedCorners'><tr>
<td style=''width:20%'' nowrap=''nowrap''>Report</td><td style=''width:20%''>Run Status</td><td style=''width:20%''>Message</td></tr>[TestCasePassContent]</table></td></tr>
    <tr><td style='padding: 15px 10px;'><table  class='roundedCorners'><tr>
<td style=''width:20%'' nowrap=''nowrap''>Report</td><td style=''width:20%''>Run Status</td><td style=''width:20%''>Message</td></tr>[TestCaseFailContent]</table></td></tr>

</table></div></body></html>";

            // Physical-query row with [Report], [Run Status] and [Error].
            DetailsPassTemp = @"<tr><td nowrap=''nowrap''>[Report]</td><td style=''color:[color]''>[Run Status]</td><td>[Error]</td></tr>";
            DetailsFailTemp = @"<tr><td nowrap=''nowrap''>[Report]</td><td style=''color:[color]''>[Run Status]</td><td>[Error]</td></tr>";
            // Copies the physical-query defaults into the PhyQuery properties.
            PhyQuerySummaryTemp = SummaryTemp;
            PhyQueryDetailsPassTemp = DetailsPassTemp;
            PhyQueryDetailsFailTemp = DetailsFailTemp;
            #endregion

            #region BI_SubjectAreaDefaultTemplate
            // Subject-area summary page, laid out like the catalog page with Subject Area as the
            // first column.
            SummaryTemp = @"<html><head><style>table{font-family:verdana}table.roundedCorners {border: 2px solid gray; border-radius: 13px; border-spacing: 0;}table.noCorners { border: 0px;}table.roundedCorners td,table.roundedCorners th { border-bottom: 2px solid gray;padding: 10px; }table.roundedCorners tr:last-child > td {border-bottom: none;}</style></head><body>
       <div style='margin: auto; width: 95%;'> <table><tr  height'100' style='background-color:#EAF5EF'><td colspan=''2'' align='center'> <table>
<tr><td  style='padding: 15px 10px;font-size:18px'><b>Test Plan Name</b></td></tr><tr><td  style='padding: 15px 5px;'>
				[TestPlanName]</td></tr></table></td></tr>
<tr  height'100'><td colspan=''2'' align='center'> <table>
<tr><td  style='padding: 10px;font-size:18px;text-align:center' colspan='2'><b>Summary</b></td></tr>
<tr><td style='padding: 5px;display:[DISPLAY]' nowrap=''nowrap'' align='right'>Result Summary  :  </td>
<td style=''width:50%'' nowrap=''nowrap'' style='padding: 15px 10px;'>[ExecutionSummary]</td></tr>

</table></td></tr>
 <tr height='40'>
          <td  style='padding: 10px;text-align:center' colspan='2'>View Report in Browser : <a href='[ReportUrlPath]' target='_blank'>click Here</a></td>
        </tr>
      
      <tr><td style='padding: 15px 10px;'><table  class='roundedCorners'><tr>
<td style=''width:20%'' nowrap=''nowrap''>Subject Area</td><td style=''width:20%''>Run Status</td><td style=''width:20%''>Message</td></tr>[TestCasePassContent]</table></td></tr>
   
      <tr><td style='padding: 15px 10px;'><table  class='roundedCorners'><tr>
<td style=''width:20%'' nowrap=''nowrap''>Subject Area</td><td style=''width:20%''>Run Status</td><td style=''width:20%''>Message</td></tr>[TestCaseFailContent]</table></td></tr>

</table></div></body></html>";

            // Subject-area row. It fills the message column from [Message] rather than [Error],
            // matching "Message" in SADetailsTpList.
            DetailsPassTemp = @"<tr><td nowrap=''nowrap''>[Subject Area]</td><td style=''color:[color]''>[Run Status]</td><td>[Message]</td></tr>";
            DetailsFailTemp = @"<tr><td nowrap=''nowrap''>[Subject Area]</td><td style=''color:[color]''>[Run Status]</td><td>[Message]</td></tr>";
            // Copies the subject-area defaults into the SA properties.
            SASummaryTemp = SummaryTemp;
            SADetailsPassTemp = DetailsPassTemp;
            SADetailsFailTemp = DetailsFailTemp;
            #endregion

            #region BI_SecurityDefaultTemplate
            // Security summary page with Account Name as the first column.
            SummaryTemp = @"<html><head><style>table{font-family:verdana}table.roundedCorners {border: 2px solid gray; border-radius: 13px; border-spacing: 0;}table.noCorners { border: 0px;}table.roundedCorners td,table.roundedCorners th { border-bottom: 2px solid gray;padding: 10px; }table.roundedCorners tr:last-child > td {border-bottom: none;}</style></head><body>
       <div style='margin: auto; width: 95%;'> <table><tr  height'100' style='background-color:#EAF5EF'><td colspan=''2'' align='center'> <table>
<tr><td  style='padding: 15px 10px;font-size:18px'><b>Test Plan Name</b></td></tr><tr><td  style='padding: 15px 5px;'>
				[TestPlanName]</td></tr></table></td></tr>
<tr  height'100'><td colspan=''2'' align='center'> <table>
<tr><td  style='padding: 10px;font-size:18px;text-align:center' colspan='2'><b>Summary</b></td></tr>
<tr><td style='padding: 5px;display:[DISPLAY]' nowrap=''nowrap'' align='right'>Result Summary  :  </td>
<td style=''width:50%'' nowrap=''nowrap'' style='padding: 15px 10px;'>[ExecutionSummary]</td></tr>

</table></td></tr>
 <tr height='40'>
          <td  style='padding: 10px;text-align:center' colspan='2'>View Report in Browser : <a href='[ReportUrlPath]' target='_blank'>click Here</a></td>
        </tr>
      
      <tr><td style='padding: 15px 10px;'><table  class='roundedCorners'><tr>
<td style=''width:20%'' nowrap=''nowrap''>Account Name</td><td style=''width:20%''>Run Status</td><td style=''width:20%''>Message</td></tr>[TestCasePassContent]</table></td></tr>
 <tr><td style='padding: 15px 10px;'><table  class='roundedCorners'><tr>
<td style=''width:20%'' nowrap=''nowrap''>Account Name</td><td style=''width:20%''>Run Status</td><td style=''width:20%''>Message</td></tr>[TestCaseFailContent]</table></td></tr>

</table></div></body></html>";

            // Security row. [Account Name] and [Error] both appear in SecurityDetailsTpList.
            DetailsPassTemp = @"<tr><td nowrap=''nowrap''>[Account Name]</td><td style=''color:[color]''>[Run Status]</td><td>[Error]</td></tr>";
            DetailsFailTemp = @"<tr><td nowrap=''nowrap''>[Account Name]</td><td style=''color:[color]''>[Run Status]</td><td>[Error]</td></tr>";
            // Copies the security defaults into their properties.
            SecuritySummaryTemp = SummaryTemp;
            SecurityDetailsPassTemp = DetailsPassTemp;
            SecurityDetailsFailTemp = DetailsFailTemp;
            #endregion

            #region BI_PerformanceDefaultTemplate
            // Performance summary page with Path as the first column.
            SummaryTemp = @"<html><head><style>table{font-family:verdana}table.roundedCorners {border: 2px solid gray; border-radius: 13px; border-spacing: 0;}table.noCorners { border: 0px;}table.roundedCorners td,table.roundedCorners th { border-bottom: 2px solid gray;padding: 10px; }table.roundedCorners tr:last-child > td {border-bottom: none;}</style></head><body>
       <div style='margin: auto; width: 95%;'> <table><tr  height'100' style='background-color:#EAF5EF'><td colspan=''2'' align='center'> <table>
<tr><td  style='padding: 15px 10px;font-size:18px'><b>Test Plan Name</b></td></tr><tr><td  style='padding: 15px 5px;'>
				[TestPlanName]</td></tr></table></td></tr>
<tr  height'100'><td colspan=''2'' align='center'> <table>
<tr><td  style='padding: 10px;font-size:18px;text-align:center' colspan='2'><b>Summary</b></td></tr>
<tr><td style='padding: 5px;display:[DISPLAY]' nowrap=''nowrap'' align='right'>Result Summary  :  </td>
<td style=''width:50%'' nowrap=''nowrap'' style='padding: 15px 10px;'>[ExecutionSummary]</td></tr>

</table></td></tr>
 <tr height='40'>
          <td  style='padding: 10px;text-align:center' colspan='2'>View Report in Browser : <a href='[ReportUrlPath]' target='_blank'>click Here</a></td>
        </tr>
      
      <tr><td style='padding: 15px 10px;'><table  class='roundedCorners'><tr>
<td style=''width:20%'' nowrap=''nowrap''>Path</td><td style=''width:20%''>Run Status</td><td style=''width:20%''>Message</td></tr>[TestCasePassContent]</table></td></tr>
  <tr><td style='padding: 15px 10px;'><table  class='roundedCorners'><tr>
<td style=''width:20%'' nowrap=''nowrap''>Path</td><td style=''width:20%''>Run Status</td><td style=''width:20%''>Message</td></tr>[TestCaseFailContent]</table></td></tr>

</table></div></body></html>";

            // Performance row. [Path] and [Error] both appear in PerfDetailsTpList.
            DetailsPassTemp = @"<tr><td nowrap=''nowrap''>[Path]</td><td style=''color:[color]''>[Run Status]</td><td>[Error]</td></tr>";
            DetailsFailTemp = @"<tr><td nowrap=''nowrap''>[Path]</td><td style=''color:[color]''>[Run Status]</td><td>[Error]</td></tr>";
            // Copies the performance defaults into the Performance properties.
            PerformanceSummaryTemp = SummaryTemp;
            PerformanceDetailsPassTemp = DetailsPassTemp;
            PerformanceDetailsFailTemp = DetailsFailTemp;
            #endregion

            #region BI_DataCompareDefaultTemplate
            // Data-compare summary page with Source Report as the first column.
            SummaryTemp = @"<html><head><style>table{font-family:verdana}table.roundedCorners {border: 2px solid gray; border-radius: 13px; border-spacing: 0;}table.noCorners { border: 0px;}table.roundedCorners td,table.roundedCorners th { border-bottom: 2px solid gray;padding: 10px; }table.roundedCorners tr:last-child > td {border-bottom: none;}</style></head><body>
       <div style='margin: auto; width: 95%;'> <table><tr  height'100' style='background-color:#EAF5EF'><td colspan=''2'' align='center'> <table>
<tr><td  style='padding: 15px 10px;font-size:18px'><b>Test Plan Name</b></td></tr><tr><td  style='padding: 15px 5px;'>
				[TestPlanName]</td></tr></table></td></tr>
<tr  height'100'><td colspan=''2'' align='center'> <table>
<tr><td  style='padding: 10px;font-size:18px;text-align:center' colspan='2'><b>Summary</b></td></tr>
<tr><td style='padding: 5px;display:[DISPLAY]' nowrap=''nowrap'' align='right'>Result Summary  :  </td>
<td style=''width:50%'' nowrap=''nowrap'' style='padding: 15px 10px;'>[ExecutionSummary]</td></tr>

</table></td></tr>
 <tr height='40'>
          <td  style='padding: 10px;text-align:center' colspan='2'>View Report in Browser : <a href='[ReportUrlPath]' target='_blank'>click Here</a></td>
        </tr>
      
      <tr><td style='padding: 15px 10px;'><table  class='roundedCorners'><tr>
<td style=''width:20%'' nowrap=''nowrap''>Source Report</td><td style=''width:20%''>Run Status</td><td style=''width:20%''>Message</td></tr>[TestCasePassContent]</table></td></tr>
  <tr><td style='padding: 15px 10px;'><table  class='roundedCorners'><tr>
<td style=''width:20%'' nowrap=''nowrap''>Source Report</td><td style=''width:20%''>Run Status</td><td style=''width:20%''>Message</td></tr>[TestCaseFailContent]</table></td></tr>

</table></div></body></html>";

            // Data-compare row. [Source Report] matches "Source Report" in dctpDetailsTpList.
            DetailsPassTemp = @"<tr><td nowrap=''nowrap''>[Source Report]</td><td style=''color:[color]''>[Run Status]</td><td>[Error]</td></tr>";
            DetailsFailTemp = @"<tr><td nowrap=''nowrap''>[Source Report]</td><td style=''color:[color]''>[Run Status]</td><td>[Error]</td></tr>";
            // Copies the data-compare defaults into the dctp properties used for "BI_DataCompare".
            dctpSummaryTemp = SummaryTemp;
            dctpDetailsPassTemp = DetailsPassTemp;
            dctpDetailsFailTemp = DetailsFailTemp;
            #endregion

            #region PBI_ReportDefaultTemplate
            // The PowerBI_Stress feature takes its default template from the stress region
            // above.
            SummaryTemp = @"<html><head><style>table{font-family:verdana}table.roundedCorners {border: 2px solid gray; border-radius: 13px; border-spacing: 0;}table.noCorners { border: 0px;}table.roundedCorners td,table.roundedCorners th { border-bottom: 2px solid gray;padding: 10px; }table.roundedCorners tr:last-child > td {border-bottom: none;}</style></head><body>
       <div style='margin: auto; width: 95%;'> <table><tr  height'100' style='background-color:#EAF5EF'><td colspan=''2'' align='center'> <table>
<tr><td  style='padding: 15px 10px;font-size:18px'><b>Test Plan Name</b></td></tr><tr><td  style='padding: 15px 5px;'>
				[TestPlanName]</td></tr></table></td></tr>
<tr  height'100'><td colspan=''2'' align='center'> <table>
<tr><td  style='padding: 10px;font-size:18px;text-align:center' colspan='2'><b>Summary</b></td></tr>
<tr><td style='padding: 5px;display:[DISPLAY]' nowrap=''nowrap'' align='right'>Result Summary  :  </td>
<td style=''width:50%'' nowrap=''nowrap'' style='padding: 15px 10px;'>[ExecutionSummary]</td></tr>

</table></td></tr>
 <tr height='40'>
          <td  style='padding: 10px;text-align:center' colspan='2'>View Report in Browser : <a href='[ReportUrlPath]' target='_blank'>click Here</a></td>
        </tr>
      
      <tr><td style='padding: 15px 10px;'><table  class='roundedCorners'><tr>
<td style=''width:20%'' nowrap=''nowrap''>Name</td><td style=''width:20%''>Run Status</td><td style=''width:20%''>Message</td></tr>[TestCasePassContent]</table></td></tr>
 <tr><td style='padding: 15px 10px;'><table  class='roundedCorners'><tr>
<td style=''width:20%'' nowrap=''nowrap''>Name</td><td style=''width:20%''>Run Status</td><td style=''width:20%''>Message</td></tr>[TestCaseFailContent]</table></td></tr>


</table></div></body></html>";

            // PowerBI report row, with [Name] as the first cell, matching "Name" in
            // PBIReportDetailsTpList.
            DetailsPassTemp = @"<tr><td nowrap=''nowrap''>[Name]</td><td style=''color:[color]''>[Run Status]</td><td>[Error]</td></tr>";
            DetailsFailTemp = @"<tr><td nowrap=''nowrap''>[Name]</td><td style=''color:[color]''>[Run Status]</td><td>[Error]</td></tr>";
            // Copies the PowerBI report defaults into their properties. This is the last region,
            // so the scratch locals are not used after this.
            PBIReportSummaryTemp = SummaryTemp;
            PBIReportDetailsPassTemp = DetailsPassTemp;
            PBIReportDetailsFailTemp = DetailsFailTemp;
            #endregion
        }

        /// <summary>
        /// Refills every placeholder-name list with fixed values. For the dashboard, report and
        /// upgrade types, each summary name appears in brackets in that type's default summary
        /// template. For the other types, the summary lists also offer StartTime and the two
        /// connection names, which their default summaries do not contain.
        /// </summary>
        public void GetDynamicProperties()
        {

            // Clear before AddRange makes repeated calls leave exactly the listed names, with no
            // duplicates.
            DashboardSummaryTpList.Clear();
            // The dashboard, report and upgrade summary lists include "ReportDiffPath"; the
            // summary lists of the other types do not.
            DashboardSummaryTpList.AddRange(new string[] { "TestPlanName", "ExecutionSummary", "ReportUrlPath", "ReportDiffPath", "TestCasePassContent", "TestCaseFailContent", "StartTime", "Connection One", "Connection Two" }.ToList());
            DashboardDetailsTpList.Clear();
            // Offers more names than the default dashboard row uses, e.g. "Page" and "Connection",
            // for custom row templates.
            DashboardDetailsTpList.AddRange(new string[] { "Dashboard", "Page", "Connection", "User", "Run Status", "Dashboard Differences", "Prompt Differences", "Run Duration (Sec)", "Benchmark Run Duration (Sec)", "Error", "DiffFilePath" }.ToList());

            ReportSummaryTpList.Clear();
            ReportSummaryTpList.AddRange(new string[] { "TestPlanName", "ExecutionSummary", "ReportUrlPath", "ReportDiffPath", "TestCasePassContent", "TestCaseFailContent", "StartTime", "Connection One", "Connection Two" }.ToList());
            ReportDetailsTpList.Clear();
            // The report row names include three differences columns: report, report XML and
            // logical query.
            ReportDetailsTpList.AddRange(new string[] { "Report", "Report Type", "Connection", "User", "Format", "Run Status", "Report Differences", "Report XML Differences", "Logical Query Differences", "Run Duration (Sec)", "Benchmark Run Duration (Sec)", "Error", "DiffFilePath" }.ToList());

            UpgradeSummaryTpList.Clear();
            UpgradeSummaryTpList.AddRange(new string[] { "TestPlanName", "ExecutionSummary", "ReportUrlPath", "ReportDiffPath", "TestCasePassContent", "TestCaseFailContent", "StartTime", "Connection One", "Connection Two" }.ToList());
            UpgradeDetailsTpList.Clear();
            // "Connection  (Pre)" and the other Pre/Post connection and user names contain two
            // spaces before the parenthesis. The spacing is part of the string, so any code
            // matching these names must use it too.
            UpgradeDetailsTpList.AddRange(new string[] { "Report Name", "Connection  (Pre)", "User  (Pre)", "Connection  (Post)", "User  (Post)", "Format", "Run Status", "Duration in sec (Pre)", "Duration in sec (Post)", "Differences", "Message", "Error (Pre)", "Error (Post)", "Dashboard", "Page", "DiffFilePath" }.ToList());


            StressSummaryTpList.Clear();
            // Same summary names as the other non-dashboard types, without "ReportDiffPath".
            StressSummaryTpList.AddRange(new string[] { "TestPlanName", "ExecutionSummary", "ReportUrlPath", "TestCasePassContent", "TestCaseFailContent", "StartTime", "Connection One", "Connection Two" }.ToList());
            StressDetailsTpList.Clear();
            // Three row names. The PowerBI stress details list gets the same three.
            StressDetailsTpList.AddRange(new string[] { "PagePath", "PageName", "Parameters" }.ToList());


            CatalogSummaryTpList.Clear();
            CatalogSummaryTpList.AddRange(new string[] { "TestPlanName", "ExecutionSummary", "ReportUrlPath", "TestCasePassContent", "TestCaseFailContent", "StartTime", "Connection One", "Connection Two" }.ToList());
            CatalogDetailsTpList.Clear();
            // Error names here are "Error (1)" and "Error (2)", while the upgrade list uses "Error
            // (Pre)" and "Error (Post)". Each type keeps its own spelling.
            CatalogDetailsTpList.AddRange(new string[] { "Path", "Object Type", "Run Status", "Catalog (One)", "Catalog (Two)", "Catalog XML Differences", "Permissions (One)", "Permissions (Two)", "Permissions Differences", "Audit Data (One)", "Audit Data (Two)", "Audit Data Differences", "Error (1)", "Error (2)", "Message" }.ToList());


            PhyQuerySummaryTpList.Clear();
            PhyQuerySummaryTpList.AddRange(new string[] { "TestPlanName", "ExecutionSummary", "ReportUrlPath", "TestCasePassContent", "TestCaseFailContent", "StartTime", "Connection One", "Connection Two" }.ToList());
            PhyQueryDetailsTpList.Clear();
            // Physical-query row names add "Physical Query Differences" to the logical and XML
            // differences.
            PhyQueryDetailsTpList.AddRange(new string[] { "Subject Area", "Report", "Connection", "User", "Run Status", "Report XML Differences", "Logical Query Differences", "Physical Query Differences", "Message" }.ToList());


            SASummaryTpList.Clear();
            SASummaryTpList.AddRange(new string[] { "TestPlanName", "ExecutionSummary", "ReportUrlPath", "TestCasePassContent", "TestCaseFailContent", "StartTime", "Connection One", "Connection Two" }.ToList());
            SADetailsTpList.Clear();
            // Subject-area row names include the logical and physical queries themselves rather
            // than their differences.
            SADetailsTpList.AddRange(new string[] { "Subject Area", "Test Type", "Test Details", "Run Status", "Logical Query", "Physical Query", "Result Data Status", "Message" }.ToList());

            SecuritySummaryTpList.Clear();
            SecuritySummaryTpList.AddRange(new string[] { "TestPlanName", "ExecutionSummary", "ReportUrlPath", "TestCasePassContent", "TestCaseFailContent", "StartTime", "Connection One", "Connection Two" }.ToList());
            SecurityDetailsTpList.Clear();
            // Security row names pair a run connection and user with a benchmark connection and
            // user.
            SecurityDetailsTpList.AddRange(new string[] { "Account Name", "Account Type", "Run Connection", "Run User", "Benchmark Connection", "Benchmark User", "Run Status", "Error" }.ToList());


            PerfSummaryTpList.Clear();
            PerfSummaryTpList.AddRange(new string[] { "TestPlanName", "ExecutionSummary", "ReportUrlPath", "TestCasePassContent", "TestCaseFailContent", "StartTime", "Connection One", "Connection Two" }.ToList());
            PerfDetailsTpList.Clear();
            // Performance row names include "SLA (Sec)" next to "Run Duration (Sec)".
            PerfDetailsTpList.AddRange(new string[] { "Page Type", "Path", "Page", "Format", "Connection", "User", "Run Status", "Run Duration (Sec)", "SLA (Sec)", "Error" }.ToList());

            dctpSummaryTpList.Clear();
            dctpSummaryTpList.AddRange(new string[] { "TestPlanName", "ExecutionSummary", "ReportUrlPath", "TestCasePassContent", "TestCaseFailContent", "StartTime", "Connection One", "Connection Two" }.ToList());
            dctpDetailsTpList.Clear();
            // Data-compare row names describe a source report, a target report and a target
            // database query, with counts of matched, unmatched and duplicate rows.
            dctpDetailsTpList.AddRange(new string[] { "Source Report", "Source Connection", "Source User", "Target Report", "Target Connection", "Target User", "Target DB Connection", "Target DB Query", "Run Status", "Unmatched Rows", "Matched Rows", "Source Duplicates", "Target Duplicates" }.ToList());


            PBIReportSummaryTpList.Clear();
            PBIReportSummaryTpList.AddRange(new string[] { "TestPlanName", "ExecutionSummary", "ReportUrlPath", "TestCasePassContent", "TestCaseFailContent", "StartTime", "Connection One", "Connection Two" }.ToList());
            PBIReportDetailsTpList.Clear();
            // PowerBI report row names are a shorter form of the report list, starting with "Name"
            // instead of "Report".
            PBIReportDetailsTpList.AddRange(new string[] { "Name", "Report Type", "Connection", "User", "Format", "Run Status", "Report Differences", "Run Duration (Sec)", "Benchmark Run Duration (Sec)", "Error" }.ToList());

            PBIStressSummaryTpList.Clear();
            PBIStressSummaryTpList.AddRange(new string[] { "TestPlanName", "ExecutionSummary", "ReportUrlPath", "TestCasePassContent", "TestCaseFailContent", "StartTime", "Connection One", "Connection Two" }.ToList());
            PBIStressDetailsTpList.Clear();
            // Same three names as StressDetailsTpList.
            PBIStressDetailsTpList.AddRange(new string[] { "PagePath", "PageName", "Parameters" }.ToList());
        }


        /// <summary>
        /// Picks a template by the type string obj. With issummary true it returns the summary
        /// page, and isfail is ignored. With issummary false it writes the pass row (isfail false)
        /// or the fail row (isfail true) into formattedHtmlDetails and returns "". Before use, the
        /// chosen template's doubled apostrophes are collapsed and stored back. Both results are
        /// then run through an XML re-indent attempt, and any other exception is logged and
        /// swallowed.
        /// </summary>
        public string LoadDefaultTemplate(string obj, bool issummary, bool isfail, ref string formattedHtmlDetails)
        {
            // Stays "" when issummary is false or obj matches no branch. The re-indent step then
            // fails on the empty string and leaves it as "".
            string formattedHTMLSummary = "";
            // Catches anything thrown while picking a template, e.g. a NullReferenceException when
            // a caller has set the chosen template to null.
            try
            {
                // Type strings are compared with ==, which is exact and case-sensitive.
                // "bi_dashboard" matches nothing and leaves both outputs as they were before the
                // re-indent step.
                if (obj == "BI_Dashboard")
                {
                    // The summary choice wins over isfail. formattedHtmlDetails is not assigned in
                    // this branch and keeps the caller's value.
                    if (issummary)
                    {
                        // The collapsed text is written back to the template itself. Example:
                        // nowrap=''nowrap'' becomes nowrap='nowrap'. Since the default templates
                        // contain no runs of three apostrophes, later calls find nothing left to
                        // collapse and return the same text.
                        DashboardSummaryTemp = DashboardSummaryTemp.Replace("''", "'");
                        // XElement.Parse knows only the five predefined XML entities and would
                        // throw on "&nbsp;". The numeric reference &#160; stands for the same
                        // non-breaking space and lets the parse below succeed.
                        formattedHTMLSummary = DashboardSummaryTemp.Replace("&nbsp;", "&#160;").ToString();
                    }
                    else
                    {
                        // isfail is read only for row templates; it picks the fail row when true
                        // and the pass row when false.
                        if (!isfail)
                        {
                            // Same write-back as for the summary: the pass row keeps its collapsed
                            // quotes for later calls.
                            DashboardDetailsPassTemp = DashboardDetailsPassTemp.Replace("''", "'");
                            formattedHtmlDetails = DashboardDetailsPassTemp.Replace("&nbsp;", "&#160;").ToString();
                        }
                        else
                        {
                            // The fail row is collapsed and stored independently of the pass row,
                            // even though the defaults share the same text.
                            DashboardDetailsFailTemp = DashboardDetailsFailTemp.Replace("''", "'");
                            formattedHtmlDetails = DashboardDetailsFailTemp.Replace("&nbsp;", "&#160;").ToString();
                        }
                    }
                }
                else if (obj == "BI_Report")
                {
                    // "BI_Report" goes through the same three-way choice, using the Report
                    // templates.
                    if (issummary)
                    {
                        ReportSummaryTemp = ReportSummaryTemp.Replace("''", "'");
                        formattedHTMLSummary = ReportSummaryTemp.Replace("&nbsp;", "&#160;").ToString();
                    }
                    else
                    {
                        if (!isfail)
                        {
                            ReportDetailsPassTemp = ReportDetailsPassTemp.Replace("''", "'");
                            formattedHtmlDetails = ReportDetailsPassTemp.Replace("&nbsp;", "&#160;").ToString();
                        }
                        else
                        {
                            ReportDetailsFailTemp = ReportDetailsFailTemp.Replace("''", "'");
                            formattedHtmlDetails = ReportDetailsFailTemp.Replace("&nbsp;", "&#160;").ToString();
                        }
                    }
                }
                else if (obj == "BI_Upgrade")
                {
                    // "BI_Upgrade" uses the Upgrade templates. Its rows carry two server-link
                    // tokens.
                    if (issummary)
                    {
                        UpgradeSummaryTemp = UpgradeSummaryTemp.Replace("''", "'");
                        formattedHTMLSummary = UpgradeSummaryTemp.Replace("&nbsp;", "&#160;").ToString();
                    }
                    else
                    {
                        if (!isfail)
                        {
                            UpgradeDetailsPassTemp = UpgradeDetailsPassTemp.Replace("''", "'");
                            formattedHtmlDetails = UpgradeDetailsPassTemp.Replace("&nbsp;", "&#160;").ToString();
                        }
                        else
                        {
                            UpgradeDetailsFailTemp = UpgradeDetailsFailTemp.Replace("''", "'");
                            formattedHtmlDetails = UpgradeDetailsFailTemp.Replace("&nbsp;", "&#160;").ToString();
                        }
                    }
                }
                else if (obj == "BI_Stress")
                {
                    // "BI_Stress" uses the Stress templates. Collapsing them here leaves the
                    // PowerBI stress properties untouched, because each property holds its own
                    // string reference.
                    if (issummary)
                    {
                        StressSummaryTemp = StressSummaryTemp.Replace("''", "'");
                        formattedHTMLSummary = StressSummaryTemp.Replace("&nbsp;", "&#160;").ToString();
                    }
                    else
                    {
                        if (!isfail)
                        {
                            StressDetailsPassTemp = StressDetailsPassTemp.Replace("''", "'");
                            formattedHtmlDetails = StressDetailsPassTemp.Replace("&nbsp;", "&#160;").ToString();
                        }
                        else
                        {
                            StressDetailsFailTemp = StressDetailsFailTemp.Replace("''", "'");
                            formattedHtmlDetails = StressDetailsFailTemp.Replace("&nbsp;", "&#160;").ToString();
                        }
                    }
                }
                else if (obj == "BI_Catalog")
                {
                    // "BI_Catalog" uses the Catalog templates.
                    if (issummary)
                    {
                        CatalogSummaryTemp = CatalogSummaryTemp.Replace("''", "'");
                        formattedHTMLSummary = CatalogSummaryTemp.Replace("&nbsp;", "&#160;").ToString();
                    }
                    else
                    {
                        if (!isfail)
                        {
                            CatalogDetailsPassTemp = CatalogDetailsPassTemp.Replace("''", "'");
                            formattedHtmlDetails = CatalogDetailsPassTemp.Replace("&nbsp;", "&#160;").ToString();
                        }
                        else
                        {
                            CatalogDetailsFailTemp = CatalogDetailsFailTemp.Replace("''", "'");
                            formattedHtmlDetails = CatalogDetailsFailTemp.Replace("&nbsp;", "&#160;").ToString();
                        }
                    }
                }
                else if (obj == "BI_PhysicalQuery")
                {
                    // "BI_PhysicalQuery" maps to the PhyQuery templates; the type string and the
                    // property prefix differ.
                    if (issummary)
                    {
                        PhyQuerySummaryTemp = PhyQuerySummaryTemp.Replace("''", "'");
                        formattedHTMLSummary = PhyQuerySummaryTemp.Replace("&nbsp;", "&#160;").ToString();
                    }
                    else
                    {
                        if (!isfail)
                        {
                            PhyQueryDetailsPassTemp = PhyQueryDetailsPassTemp.Replace("''", "'");
                            formattedHtmlDetails = PhyQueryDetailsPassTemp.Replace("&nbsp;", "&#160;").ToString();
                        }
                        else
                        {
                            PhyQueryDetailsFailTemp = PhyQueryDetailsFailTemp.Replace("''", "'");
                            formattedHtmlDetails = PhyQueryDetailsFailTemp.Replace("&nbsp;", "&#160;").ToString();
                        }
                    }
                }
                else if (obj == "BI_SubjectArea")
                {
                    // "BI_SubjectArea" maps to the SA templates.
                    if (issummary)
                    {
                        SASummaryTemp = SASummaryTemp.Replace("''", "'");
                        formattedHTMLSummary = SASummaryTemp.Replace("&nbsp;", "&#160;").ToString();
                    }
                    else
                    {
                        if (!isfail)
                        {
                            SADetailsPassTemp = SADetailsPassTemp.Replace("''", "'");
                            formattedHtmlDetails = SADetailsPassTemp.Replace("&nbsp;", "&#160;").ToString();
                        }
                        else
                        {
                            SADetailsFailTemp = SADetailsFailTemp.Replace("''", "'");
                            formattedHtmlDetails = SADetailsFailTemp.Replace("&nbsp;", "&#160;").ToString();
                        }
                    }
                }
                else if (obj == "BI_Performance")
                {
                    // "BI_Performance" uses the Performance templates.
                    if (issummary)
                    {
                        PerformanceSummaryTemp = PerformanceSummaryTemp.Replace("''", "'");
                        formattedHTMLSummary = PerformanceSummaryTemp.Replace("&nbsp;", "&#160;").ToString();
                    }
                    else
                    {
                        if (!isfail)
                        {
                            PerformanceDetailsPassTemp = PerformanceDetailsPassTemp.Replace("''", "'");
                            formattedHtmlDetails = PerformanceDetailsPassTemp.Replace("&nbsp;", "&#160;").ToString();
                        }
                        else
                        {
                            PerformanceDetailsFailTemp = PerformanceDetailsFailTemp.Replace("''", "'");
                            formattedHtmlDetails = PerformanceDetailsFailTemp.Replace("&nbsp;", "&#160;").ToString();
                        }
                    }
                }
                else if (obj == "BI_Security")
                {
                    // "BI_Security" uses the Security templates.
                    if (issummary)
                    {
                        SecuritySummaryTemp = SecuritySummaryTemp.Replace("''", "'");
                        formattedHTMLSummary = SecuritySummaryTemp.Replace("&nbsp;", "&#160;").ToString();
                    }
                    else
                    {
                        if (!isfail)
                        {
                            SecurityDetailsPassTemp = SecurityDetailsPassTemp.Replace("''", "'");
                            formattedHtmlDetails = SecurityDetailsPassTemp.Replace("&nbsp;", "&#160;").ToString();
                        }
                        else
                        {
                            SecurityDetailsFailTemp = SecurityDetailsFailTemp.Replace("''", "'");
                            formattedHtmlDetails = SecurityDetailsFailTemp.Replace("&nbsp;", "&#160;").ToString();
                        }
                    }
                }
                else if (obj == "BI_DataCompare")
                {
                    // "BI_DataCompare" maps to the dctp templates.
                    if (issummary)
                    {
                        dctpSummaryTemp = dctpSummaryTemp.Replace("''", "'");
                        formattedHTMLSummary = dctpSummaryTemp.Replace("&nbsp;", "&#160;").ToString();
                    }
                    else
                    {
                        if (!isfail)
                        {
                            dctpDetailsPassTemp = dctpDetailsPassTemp.Replace("''", "'");
                            formattedHtmlDetails = dctpDetailsPassTemp.Replace("&nbsp;", "&#160;").ToString();
                        }
                        else
                        {
                            dctpDetailsFailTemp = dctpDetailsFailTemp.Replace("''", "'");
                            formattedHtmlDetails = dctpDetailsFailTemp.Replace("&nbsp;", "&#160;").ToString();
                        }
                    }
                }
                else if (obj == "BI_Functional")
                {
                }
                else if (obj == "PowerBI_Report")
                {
                    // "PowerBI_Report" uses the PBIReport templates. The "BI_Functional" branch
                    // before it has an empty body, so that type behaves like an unknown one: an
                    // empty summary and untouched details.
                    if (issummary)
                    {
                        PBIReportSummaryTemp = PBIReportSummaryTemp.Replace("''", "'");
                        formattedHTMLSummary = PBIReportSummaryTemp.Replace("&nbsp;", "&#160;").ToString();
                    }
                    else
                    {
                        if (!isfail)
                        {
                            PBIReportDetailsPassTemp = PBIReportDetailsPassTemp.Replace("''", "'");
                            formattedHtmlDetails = PBIReportDetailsPassTemp.Replace("&nbsp;", "&#160;").ToString();
                        }
                        else
                        {
                            PBIReportDetailsFailTemp = PBIReportDetailsFailTemp.Replace("''", "'");
                            formattedHtmlDetails = PBIReportDetailsFailTemp.Replace("&nbsp;", "&#160;").ToString();
                        }
                    }
                }
                else if (obj == "PowerBI_Stress")
                {
                    // "PowerBI_Stress" uses the PBIStress templates, which start with the same
                    // text as the "BI_Stress" ones.
                    if (issummary)
                    {
                        PBIStressSummaryTemp = PBIStressSummaryTemp.Replace("''", "'");
                        formattedHTMLSummary = PBIStressSummaryTemp.Replace("&nbsp;", "&#160;").ToString();
                    }
                    else
                    {
                        if (!isfail)
                        {
                            PBIStressDetailsPassTemp = PBIStressDetailsPassTemp.Replace("''", "'");
                            formattedHtmlDetails = PBIStressDetailsPassTemp.Replace("&nbsp;", "&#160;").ToString();
                        }
                        else
                        {
                            PBIStressDetailsFailTemp = PBIStressDetailsFailTemp.Replace("''", "'");
                            formattedHtmlDetails = PBIStressDetailsFailTemp.Replace("&nbsp;", "&#160;").ToString();
                        }
                    }
                }

                // Format output
                try
                {
                    // XElement.Parse followed by ToString re-serialises a well-formed document
                    // with indentation. If the text is not well-formed XML, or is the empty
                    // string, Parse throws, and the empty catch keeps the collapsed but unindented
                    // text.
                    formattedHTMLSummary = XElement.Parse(formattedHTMLSummary).ToString();
                }
                catch
                {
                }

                // Runs even when only the summary was requested. In that case it reformats
                // whatever the caller passed in, if that parses as XML. A null value makes Parse
                // throw, which the empty catch swallows, leaving it null.
                try
                {
                    formattedHtmlDetails = XElement.Parse(formattedHtmlDetails).ToString();
                }
                catch
                {
                }
            }
            catch (Exception e)
            {
                // Logs the exception and falls through. The caller gets whatever summary had been
                // built so far, usually "", and formattedHtmlDetails keeps its last assigned
                // value.
                Logger4Net.WriteException(e);
            }
            // The summary text. It is "" for every row request, every unmatched type and every
            // failure before the summary was assigned.
            return formattedHTMLSummary;
        }
    }
}
