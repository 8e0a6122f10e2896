/*
 * Manages the data-validation rules attached to one Power BI visual test case and the database
 * table those rules run against. Setting TestCase loads its rules and shows the table popup until
 * a table exists. CreateorUpdateTableAction builds that table and a "_BM" copy from the visual's
 * DataTable, bulk-loads the rows and builds a query model whose XML goes into
 * TestCase.Source_Model_Xml. BuildQueryAction opens a rule builder on that model, and the
 * resulting SQL becomes the rule's query. Rules are inserted, updated and deleted through stored
 * procedures on bimodel.Repository, and TestRuleAction runs a rule's query to show pass/fail
 * counts. TestCase, Testplan, bimodel and Repository are dereferenced without null checks, so they
 * must be set before the commands run.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Selvivik.CommonControls.Model;
using Selvivik.Controls.Model;
using Selvivik.Entities;
using Selvivik.Data;
using Rules;
using System.Windows.Input;
using Selvivik.CommonControls.Views;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Data;
using Selvivik.Common.Helper;
using Selvivik.Common.Data;
using Selvivik.Common.Logging;
using System.Windows.Media;
using Selvivik.Common.Configuration;
using System.Collections.ObjectModel;
using Korzh.EasyQuery.ModelEditor;
using Selvivik.Common.Events;
using Selvivik.CommonControls.Model.PowerBI;
using System.IO;
using static Selvivik.Common.Data.DB;
using System.Windows.Media.Animation;

namespace Selvivik.CommonControls.ViewModel
{
    /// <summary>
    /// Holds editing state for a single visual test case at a time. The view binds to its
    /// properties and DelegateCommands; the IViewModel lifecycle methods at the end do nothing.
    /// </summary>
    public class VisualDataRules_ViewModel : Telerik.Windows.Controls.ViewModelBase, IViewModel
    {
        #region Members
        /// <summary>
        /// Backing list for the side menu; Load_Menu_Collection replaces it.
        /// </summary>
        private ObservableCollection<Menu_Item_Model> _Menu_Items;
        private Menu_Item_Model _SelectedItem;
        private BIModel _biModel;
        private Repository _Repository;
        private PBIVisual _TestCase;        
        private TestPlan _Testplan;
        /// <summary>
        /// Shown when the test case has no rules; DeleteRuleAction and AddNewRuleAction toggle it.
        /// </summary>
        private Visibility _NoRulesImage = Visibility.Collapsed;
        /// <summary>
        /// Visible while the test case still needs its table created.
        /// </summary>
        private Visibility _Display_Table_popup = Visibility.Collapsed;
        /// <summary>
        /// Acts as a mode flag as well as a caption: SaveRuleAction inserts when it reads "Save"
        /// and updates for any other value.
        /// </summary>
        private string _SaveBtnText = "Save";
        private Visibility _Ruledetailsvisibility = Visibility.Collapsed;
        /// <summary>
        /// Captured once, when the view model is constructed. CreateorUpdateTableAction and
        /// BuildQueryAction use this copy, while TestRuleAction and GetDataModelFromModelEditor
        /// read TreeModelData.Instance.CurrentWorkschema again each time.
        /// </summary>
        private WorkschemaModel workschema = TreeModelData.Instance.CurrentWorkschema;
        /// <summary>
        /// Row currently selected in the rules grid; cleared after each save.
        /// </summary>
        private Visual_DataRules _GridSelectedItem;
        private VisualDataRulesCollection _Rule_Collection;
        /// <summary>
        /// The rule being edited in the details panel; replaced by a fresh instance after save and
        /// delete.
        /// </summary>
        private Visual_DataRules _Visual_Rule;
        private Telerik.Windows.Controls.DelegateCommand _BuildQueryCommand;
        private Telerik.Windows.Controls.DelegateCommand _DeleteRuleCommand;
        private Telerik.Windows.Controls.DelegateCommand _CreateorUpdateTableCommand;
        private Telerik.Windows.Controls.DelegateCommand _SaveRuleCommand;
        private Telerik.Windows.Controls.DelegateCommand _AddNewRuleCommand;
        private Telerik.Windows.Controls.DelegateCommand _TestRuleCommand;
        /// <summary>
        /// Scratch state overwritten on every GetDataModelFromModelEditor call: the column list
        /// with mapped types, the loaded table nodes, and the loop's current column.
        /// </summary>
        private MappingColumnCollection ColumnCollection = new MappingColumnCollection();
        private ObservableCollection<DBModel> Table_Columns_List = new ObservableCollection<DBModel>();
        private MappingColumn col;
        #endregion
        #region Constructor

        /// <summary>
        /// Does no work; Load_Menu_Collection must be called separately to fill the menu.
        /// </summary>
        public VisualDataRules_ViewModel()
        
        {
            
        }
        #endregion

        #region Methods
        #region Common Methods        

        /// <summary>
        /// Builds a new menu with two entries, "Basic" and "Rules", both using the same glyph, and
        /// selects the first one. Replacing the collection through the setter raises change
        /// notification for bound views.
        /// </summary>
        public void Load_Menu_Collection()
        {
            Menu_Items = new ObservableCollection<Menu_Item_Model>();
            Menu_Items.Add(CreateItem("Basic", "&#xf201;", "Basic"));
            Menu_Items.Add(CreateItem("Rules", "&#xf201;", "Rules"));
            SelectedItem = Menu_Items.FirstOrDefault();
        }
        
        /// <summary>
        /// Title and Text are set separately even though both callers pass the same string for
        /// each.
        /// </summary>
        private static Menu_Item_Model CreateItem(string title, string iconGlyph, string text)
        { 
          return new Menu_Item_Model() { Title = title, Text = text, IconGlyph = iconGlyph }; 
        }
        #endregion

        #region Properties

        /// <summary>
        /// The getter creates an empty collection on first read, so bindings never receive null;
        /// the setter replaces the collection and notifies.
        /// </summary>
        public ObservableCollection<Menu_Item_Model> Menu_Items
        {
            get
            {
                if (_Menu_Items == null)
                {
                    _Menu_Items = new ObservableCollection<Menu_Item_Model>();
                }
                return _Menu_Items;
            }
            set
            {
                _Menu_Items = value;
                OnPropertyChanged(() => Menu_Items);
            }
        }
        /// <summary>
        /// Currently chosen menu entry; Load_Menu_Collection sets it to the first item.
        /// </summary>
        public Menu_Item_Model SelectedItem
        {
            get
            {
                return _SelectedItem;

            }
            set
            {
                _SelectedItem = value;
                OnPropertyChanged(() => SelectedItem);
            }
        }
        public Visibility NoRulesImage
        {
            get
            {
                return _NoRulesImage;
            }
            set
            {
                _NoRulesImage = value;
                OnPropertyChanged(() => NoRulesImage);
            }
        }
        public Visibility Display_Table_popup
        {
            get
            {
                return _Display_Table_popup;
            }
            set
            {
                _Display_Table_popup = value;
                OnPropertyChanged(() => Display_Table_popup);
            }
        }
        /// <summary>
        /// Its Repository is the database that SaveRule_Visual, UpdateRule_Visual and
        /// DeleteRule_Visual register and call stored procedures on.
        /// </summary>
        public BIModel bimodel
        {
            get
            {
                return _biModel;
            }
            set
            {
                _biModel = value;
                OnPropertyChanged(() => bimodel);
            }
        }
        public string SaveBtnText
        {
            get
            {
                return _SaveBtnText;
            }
            set
            {
                _SaveBtnText = value;
                OnPropertyChanged(() => SaveBtnText);
            }
        }
        /// <summary>
        /// Its DBType picks the single column type used in the CREATE TABLE statements.
        /// </summary>
        public Repository Repository
        {
            get
            {
                return _Repository;
            }
            set
            {
                _Repository = value;
                OnPropertyChanged(() => Repository);
            }
        }
        /// <summary>
        /// Switching to a new visual refreshes the rule list, the no-rules image and the table
        /// popup in one step.
        /// </summary>
        public PBIVisual TestCase
        {
            get
            {
                return _TestCase;
            }
            // The incoming value is dereferenced without a check, so assigning null throws here.
            // When its Rule_Collection is null or empty, Rule_Collection keeps whatever it held
            // before and only NoRulesImage changes.
            set
            {                
                _TestCase = value;
                if (value.Rule_Collection != null && value.Rule_Collection.Count > 0)
                {
                    Rule_Collection = value.Rule_Collection;
                    if(value.Rule_Collection.Count > 0)
                    {
                        NoRulesImage = Visibility.Collapsed;
                    }
                }
                else
                {
                    NoRulesImage = Visibility.Visible;
                }
                // The popup stays up until the visual has both a table name and a created table;
                // CreateorUpdateTableAction hides it once it succeeds.
                if(String.IsNullOrEmpty(_TestCase.Table_Name) || !_TestCase.Is_Table_Created){
                    Display_Popup();
                }
                else
                {
                    Display_Table_popup = Visibility.Collapsed;
                }
                OnPropertyChanged(() => TestCase);
            }
        }
        private void Display_Popup()
        {
            Display_Table_popup = Visibility.Visible;            
        }
        /// <summary>
        /// Its Id is passed to the insert procedure, the bulk uploads and the results view.
        /// </summary>
        public TestPlan Testplan
        {
            get
            {
                return _Testplan;
            }
            set
            {
                _Testplan = value;
                OnPropertyChanged(() => Testplan);
            }
        }        
        /// <summary>
        /// Controls the rule details panel; AddNewRuleAction and ColClickCommandAction make it
        /// visible.
        /// </summary>
        public Visibility Ruledetailsvisibility
        {
            get
            {
                return _Ruledetailsvisibility;
            }
            set
            {
                _Ruledetailsvisibility = value;
                OnPropertyChanged(() => Ruledetailsvisibility);
            }
        }
        public Visual_DataRules GridSelectedItem
        {
            get
            {
                return _GridSelectedItem;
            }
            set
            {
                _GridSelectedItem = value;                
                OnPropertyChanged(() => GridSelectedItem);
            }
        }
        /// <summary>
        /// Created empty on first read, so callers can Add and Remove without a null check.
        /// </summary>
        public VisualDataRulesCollection Rule_Collection
        {
            // TestCase.Rule_Collection is pointed at this same instance after each add, save and
            // delete so both stay in step.
            get
            {
                if (_Rule_Collection == null)
                {
                    _Rule_Collection = new VisualDataRulesCollection();
                }
                return _Rule_Collection;
            }
            set
            {
                _Rule_Collection = value;
                OnPropertyChanged(() => Rule_Collection);
            }
        }
        /// <summary>
        /// Reading it while null creates a new Visual_DataRules. Setting it to null therefore
        /// yields a fresh empty rule on the next read.
        /// </summary>
        public Visual_DataRules Visual_Rule
        {
            get
            {
                if (_Visual_Rule == null)
                {
                    _Visual_Rule = new Visual_DataRules();
                }
                return _Visual_Rule;
            }
            set
            {
                _Visual_Rule = value;
                OnPropertyChanged(() => Visual_Rule);               
            }
        }
        #endregion

        #region Commands
        /// <summary>
        /// Each command is created on first access and then reused, so the view always binds to the
        /// same instance.
        /// </summary>
        public Telerik.Windows.Controls.DelegateCommand BuildQueryCommand
        {
            get
            {
                if (_BuildQueryCommand == null)
                {
                    _BuildQueryCommand = new Telerik.Windows.Controls.DelegateCommand(BuildQueryAction);
                }
                return _BuildQueryCommand;
            }
        }
        public Telerik.Windows.Controls.DelegateCommand DeleteRuleCommand
        {
            get
            {
                if (_DeleteRuleCommand == null)
                {
                    _DeleteRuleCommand = new Telerik.Windows.Controls.DelegateCommand(DeleteRuleAction);
                }
                return _DeleteRuleCommand;
            }
        }
        public Telerik.Windows.Controls.DelegateCommand CreateorUpdateTableCommand
        {
            get
            {
                if (_CreateorUpdateTableCommand == null)
                {
                    _CreateorUpdateTableCommand = new Telerik.Windows.Controls.DelegateCommand(CreateorUpdateTableAction);
                }
                return _CreateorUpdateTableCommand;
            }
        }
        public Telerik.Windows.Controls.DelegateCommand SaveRuleCommand
        {
            get
            {
                if (_SaveRuleCommand == null)
                {
                    _SaveRuleCommand = new Telerik.Windows.Controls.DelegateCommand(SaveRuleAction);
                }
                return _SaveRuleCommand;
            }
        }        
        public Telerik.Windows.Controls.DelegateCommand AddNewRuleCommand
        {
            get
            {
                if (_AddNewRuleCommand == null)
                {
                    _AddNewRuleCommand = new Telerik.Windows.Controls.DelegateCommand(AddNewRuleAction);
                }
                return _AddNewRuleCommand;
            }
        }        
        public Telerik.Windows.Controls.DelegateCommand TestRuleCommand
        {
            get
            {
                if (_TestRuleCommand == null)
                {
                    _TestRuleCommand = new Telerik.Windows.Controls.DelegateCommand(TestRuleAction);
                }
                return _TestRuleCommand;
            }
        }

        /// <summary>
        /// Serialized state of the query builder from the last confirmed BuildQueryAction. It is a
        /// plain property without change notification; SaveRuleAction and ColClickCommandAction
        /// clear it.
        /// </summary>
        private string _queryXml;
        public string QueryXml { get { return _queryXml; } set { _queryXml = value; } } 
        /// <summary>
        /// Opens CustomRulesControl against the visual's table, using the model XML that
        /// GetDataModelFromModelEditor stored in TestCase.Source_Model_Xml. Any earlier builder
        /// state is reloaded, so reopening continues from the last confirmed query.
        /// </summary>
        private void BuildQueryAction(object obj)
        {
            CustomRulesControl RulesWindow = null;
            string rulesExpr = string.Empty;
            RulesWindow = new CustomRulesControl(workschema, false, TestCase.Table_Name, string.Empty, 0, string.Empty, 0, false, 0, 0, "", false, "");
            RulesWindow.isCustomSQL = true;
            RulesWindow.ModelString = TestCase.Source_Model_Xml;
            RulesWindow.RuleName = "temp";
            if (QueryXml != null && QueryXml != "")
            {
                RulesWindow.LoadFromXml(QueryXml);
            }
            RulesWindow.Owner = Application.Current.MainWindow;
            RulesWindow.ShowDialog();
            // Only a confirmed dialog changes anything. An empty RetQuery keeps the current query,
            // and an existing query is replaced only after the user confirms.
            if (RulesWindow.DialogResult == true)
            {
                QueryXml = RulesWindow.Query.SaveToString();
                if (RulesWindow.RetQuery != "")
                {
                    if(String.IsNullOrEmpty(Visual_Rule.Query))
                    {
                        Visual_Rule.Query = RulesWindow.RetQuery;
                    }
                    else
                    {
                        if(RadWindowConfirmation.Confirm("Existing query will replace with the new query. Click Ok to confirm."))
                        {
                            Visual_Rule.Query = RulesWindow.RetQuery;
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Only rules with a positive Rule_Id are deleted; that id comes from V_RULE_ID in
        /// SaveRule_Visual, so unsaved rules are ignored. DeleteRule_Visual logs and swallows its
        /// own errors, so the rule leaves the list whatever happens in the database.
        /// </summary>
        private void DeleteRuleAction(object obj)
        {
            try
            {
                if (Visual_Rule.Rule_Id > 0)
                {
                    DeleteRule_Visual(Visual_Rule);
                    Rule_Collection.Remove(Visual_Rule);
                    if(Rule_Collection.Count > 0 )
                    {
                        NoRulesImage = Visibility.Collapsed;
                    }
                    else
                    {
                        NoRulesImage = Visibility.Visible;
                    }
                    // Resets the form to an empty rule once the deleted one has left the list.
                    Visual_Rule = new Visual_DataRules();
                    TestCase.Rule_Collection = Rule_Collection;
                }                
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }
        /// <summary>
        /// Runs the rule's query against the visual's table and shows the counts in a results
        /// window. With Total_Count 100 and bad_records true, a query returning 7 rows gives Bad 7
        /// and Good 93. With bad_records false, a query returning 95 rows gives Good 95 and Bad 5.
        /// Either case is Fail, because any bad record above zero fails the rule.
        /// </summary>
        private void TestRuleAction(object obj)
        {
            try
            {
                // Validate_Rule has already shown the alert when it returns false.
                if (!Validate_Rule(Visual_Rule))
                {
                    return; 
                }
                Visual_Rule_Run Run_Result = new Visual_Rule_Run();
                Run_Result.Query = Visual_Rule.Query;
                Run_Result.Rule_Id = Visual_Rule.Rule_Id;
                Run_Result.Rule_Name = Visual_Rule.Rule_Name;
                Run_Result.Table_Name = TestCase.Table_Name;
                Run_Result.bad_records = Visual_Rule.bad_records;
                RadWindow sub = new RadWindow();
                sub.Header = "Results";
                sub.Height = 700;
                sub.Width = 900;
                sub.Owner = Application.Current.MainWindow;
                sub.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                sub.ResizeMode = ResizeMode.CanResize;
                // Registers the current workschema with DBManager so that it can then be looked up
                // by Display_name.
                DBManager.AddDatabase(TreeModelData.Instance.CurrentWorkschema);

                System.Data.Common.DbProviderFactory factory = null;
                Database objDataBase = DBManager.Databases[TreeModelData.Instance.CurrentWorkschema.Display_name];
                factory = Common.Data.DB.GetFactory(objDataBase.ConnectionStringBuilder);
                DbConnection conn = factory.CreateConnection();
                conn.ConnectionString = objDataBase.ConnectionStringBuilder.ConnectionString;
                try
                {
                    conn.Open();

                    // Total_Count is set only when the count query returns a non-empty first cell.
                    // int.Parse throws for counts beyond the int range, and the inner catch turns
                    // that into an alert.
                    DataSet Count_ds = Common.Data.DB.CreateDataSet(objDataBase, "select count(*) from " + TestCase.Table_Name, "Test");
                    if (Count_ds.Tables[0].Rows.Count > 0 && !String.IsNullOrEmpty(Count_ds.Tables[0].Rows[0][0].ToString()))
                    {
                        Run_Result.Total_Count = int.Parse(Count_ds.Tables[0].Rows[0][0].ToString());
                    }
                    DataSet ds = Common.Data.DB.CreateDataSet(objDataBase, Visual_Rule.Query, "Test");
                    // When the rule query returns no columns, neither count is set here and the
                    // status below depends only on what Bad_Records_Count already held.
                    if (ds.Tables[0].Columns.Count > 0)
                    {
                        // The bad_records flag decides whether the returned rows are the failures
                        // or the passes; the other count is the remainder of Total_Count. The full
                        // result set is serialized to XML for the results view in both branches.
                        if (Visual_Rule.bad_records)
                        {
                            Run_Result.Bad_Records_Count = ds.Tables[0].Rows.Count;
                            StringWriter swriter = new StringWriter();
                            ds.WriteXml(swriter);
                            Run_Result.Result_Data = swriter.ToString();
                            Run_Result.Good_Records_Count = Run_Result.Total_Count - Run_Result.Bad_Records_Count;
                        }
                        else
                        {
                            Run_Result.Good_Records_Count = ds.Tables[0].Rows.Count;
                            StringWriter swriter = new StringWriter();
                            ds.WriteXml(swriter);
                            Run_Result.Result_Data = swriter.ToString();
                            Run_Result.Bad_Records_Count = Run_Result.Total_Count - Run_Result.Good_Records_Count;
                        }
                    }
                    // Both a drawing brush and a colour name are set, so the results view has the
                    // status colour in either form.
                    if (Run_Result.Bad_Records_Count > 0)
                    {
                        Run_Result.Run_Status = "Fail";
                        Run_Result.Rule_Run_Status_Foreground = System.Drawing.Brushes.Red;
                        Run_Result.Status_Foreground = "Red";
                    }
                    else
                    {
                        Run_Result.Run_Status = "Pass";
                        Run_Result.Rule_Run_Status_Foreground = System.Drawing.Brushes.Green;
                        Run_Result.Status_Foreground = "Green";
                    }

                    Views.PowerBI.Visual_Rule_Results results = new Views.PowerBI.Visual_Rule_Results(Run_Result, Testplan);
                    results.HorizontalAlignment = HorizontalAlignment.Stretch;
                    results.VerticalAlignment = VerticalAlignment.Stretch;
                    sub.Content = results;
                    sub.ShowDialog();
                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                    RadWindow.Alert(new DialogParameters()
                    {
                        Content = new TextBlock
                        {
                            MaxWidth = 350,
                            TextWrapping = TextWrapping.Wrap,
                            Text = ex.Message.ToString(),
                        },
                        Header = "Alert",
                        Owner = Application.Current.MainWindow
                    });
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                RadWindow.Alert(new DialogParameters()
                {
                    Content = new TextBlock
                    {
                        MaxWidth = 350,
                        TextWrapping = TextWrapping.Wrap,
                        Text = ex.Message.ToString(),
                    },
                    Header = "Alert",
                    Owner = Application.Current.MainWindow
                });
            }
        }
        /// <summary>
        /// The model editor form built by the latest Create_Data_Model call.
        /// </summary>
        public Korzh.EasyQuery.ModelEditor.ModelEditorForm dataModel;
        
        /// <summary>
        /// The table name is required and must not already exist. Each column of
        /// TestCase.visualData becomes a sanitized column name, and two tables with identical
        /// columns are created: the name itself and the name plus "_BM". Rows are bulk-uploaded
        /// into both, the query model is built, the test case is marked changed and a save event is
        /// raised. The method is async void, so callers cannot await it; its errors are handled
        /// inside.
        /// </summary>
        private async void CreateorUpdateTableAction(object obj)
        {            
            try
            {
                if (String.IsNullOrEmpty(TestCase.Table_Name))
                {
                    RadWindow.Alert(new DialogParameters()
                    {
                        Content = new TextBlock
                        {
                            MaxWidth = 350,
                            TextWrapping = TextWrapping.Wrap,
                            Text = "Please enter table name",
                        },
                        Header = "Alert",
                        Owner = Application.Current.MainWindow
                    });
                    return;
                }
                DBManager.AddDatabase(workschema);
                Database objDataBase = DBManager.Databases[workschema.Display_name];
                System.Data.Common.DbProviderFactory factory = Common.Data.DB.GetFactory(objDataBase.ConnectionStringBuilder);
                System.Data.Common.DbConnection conn = factory.CreateConnection();
                conn.ConnectionString = objDataBase.ConnectionStringBuilder.ConnectionString;
                
                string Query = string.Empty;
                // The existence check is built only for Oracle and SnowFlake. In both, quotes are
                // doubled in the literals, and TABLE_NAME is compared exactly as typed while the
                // schema side is upper-cased.
                switch (workschema.DBType_Connection)                
                {
                    case SupportedDBType_Connection.Oracle:

                        // Oracle owner is SchemaName if set, otherwise Display_name, both
                        // upper-cased.
                        string src_user_name;
                        if (String.IsNullOrEmpty(workschema.SchemaName))
                        {
                            src_user_name = workschema.Display_name.ToUpper();
                        }
                        else
                        {
                            src_user_name = workschema.SchemaName.ToUpper();
                        }
                        Query = "SELECT * FROM ALL_TABLES WHERE (TABLE_NAME='" +
                                                    TestCase.Table_Name.Replace("'", "''") + "') AND OWNER ='" +
                                                    src_user_name.Replace("'", "''") + "'";
                        break;
                    case SupportedDBType_Connection.SnowFlake:
                        
                        string table_schema;
                        // SnowFlake uses the same fallback as Oracle, and compares against
                        // UPPER(TABLE_SCHEMA).
                        table_schema = !String.IsNullOrEmpty(workschema.SchemaName) ? workschema.SchemaName.ToUpper() : workschema.Display_name.ToUpper();
                        Query = "SELECT * FROM INFORMATION_SCHEMA.TABLES WHERE (TABLE_NAME='" +
                                                    TestCase.Table_Name.Replace("'", "''") + "') AND UPPER(TABLE_SCHEMA) ='" +
                                                    table_schema.Replace("'", "''") + "'";
                        break;
                }
                try
                {
                    conn.Open();
                    DataSet existing_ds = Common.Data.DB.CreateDataSet(objDataBase, Query, "Test");
                    // Any matching row means the table exists; the user is told, and nothing is
                    // created or changed.
                    if (existing_ds.Tables[0].Rows.Count > 0)
                    {
                        RadWindow.Alert(new DialogParameters()
                        {
                            Content = new TextBlock
                            {
                                MaxWidth = 350,
                                TextWrapping = TextWrapping.Wrap,
                                Text = "Table with same name already exists.",
                            },
                            Header = "Alert",
                            Owner = Application.Current.MainWindow
                        });
                        return;
                    }
                    string Columns_List = string.Empty;
                    // With no columns on the visual's data nothing is created, and the popup stays
                    // visible.
                    if (TestCase.visualData.Columns.Count > 0)
                    {
                        MappingColumnCollection Columns_Col = new MappingColumnCollection();

                        MappingColumn Col = null;
                        // Maps each .NET column type to a DATATYPE whose MAPPED_TYPE contains the
                        // full type name in upper case, such as SYSTEM.STRING. Columns with no
                        // match fall back to "STRING". Every column is flagged Is_Mapped.
                        foreach (System.Data.DataColumn dc in TestCase.visualData.Columns)
                        {
                            Col = new MappingColumn();
                            Col.Column_Name = dc.ColumnName;
                            var datacol = Col.Column_DataTypeCollection;
                            var selCol = datacol.Where(r => r.MAPPED_TYPE.ToUpper().Trim().Contains(dc.DataType.ToString().ToUpper().Trim())).FirstOrDefault();
                            if (selCol != null)
                            {
                                Col.DataType = selCol.DATATYPE;
                            }
                            else
                            {
                                Col.DataType = "STRING";
                            }
                            Col.Column_Format = "NONE";
                            Col.Is_Mapped = true;
                            Columns_Col.Add(Col);
                        }
                        // An XML round trip produces a separate copy of the columns. The filter
                        // then keeps Is_Join or Is_Mapped columns, which here is every column,
                        // since all were flagged Is_Mapped above.
                        string xml_string = XmlHelper.Serialize(Columns_Col);
                        string xmlstring = xml_string;
                        string mapping_string = string.Empty;
                        MappingColumnCollection col = new MappingColumnCollection(XmlHelper.Deserialize<MappingColumnCollection>(xmlstring));
                        MappingColumnCollection mapping_col = new MappingColumnCollection(col.Where(r => r.Is_Join == true || r.Is_Mapped == true));
                        string Create_Query_Columns = string.Empty;
                        string Column_Name = string.Empty;
                        Dictionary<string, string> MappedColumns = new Dictionary<string, string>();
                        string Datatype = string.Empty;
                        // The DDL gives every column this one type, whatever DataType was mapped
                        // above. Database types other than SnowFlake and Oracle leave it empty.
                        if(Repository.DBType == SupportedDBType.SnowFlake)
                        {
                            Datatype = "TEXT";
                        }
                        else if (Repository.DBType == SupportedDBType.Oracle)
                        {
                            Datatype = "VARCHAR2(4000)";
                        }

                        // Maps each original column name to its sanitized name. When two originals
                        // sanitize to the same name, the later one gets its index appended.
                        // Example: "Sales Amount" and "Sales-Amount" both become "C_Sales_Amount";
                        // the second, at index 1, becomes "C_Sales_Amount_1".
                        Dictionary<string, string> removeSpecialChars = new Dictionary<string, string>();
                        for (int i = 0; i < TestCase.visualData.Columns.Count; i++)
                        {
                            System.Data.DataColumn dc1 = TestCase.visualData.Columns[i];
                            string Column_Name1 = GetUpdatedColumn(dc1.ColumnName, TestCase.visualData.Columns.Cast<System.Data.DataColumn>().ToList().Select(r => r.ColumnName).ToList());
                            if (removeSpecialChars.ContainsValue(Column_Name1))
                            {
                                Column_Name1 = Column_Name1.Trim('_');
                                Column_Name1 = Column_Name1 + "_" + i;
                            }
                            removeSpecialChars.Add(dc1.ColumnName, Column_Name1);
                        }
                        // Builds the quoted column clause from the sanitized names, and the
                        // name-to-type map that the bulk upload uses.
                        foreach (MappingColumn sr in mapping_col)
                        {
                            Columns_List = Columns_List + sr.Column_Name + ",";
                            Column_Name = sr.Column_Name.Trim();
                            try
                            {
                                // FirstOrDefault on the dictionary returns a default pair with a
                                // null Value when no key matches. Every name here came from the
                                // same DataTable, so a match is found.
                                var mapdc = removeSpecialChars.Where(r => r.Key.Trim() == sr.Column_Name.Trim()).FirstOrDefault();
                                Column_Name = mapdc.Value;
                            }
                            catch { }
                            if (Repository.DBType == SupportedDBType.Oracle)
                            {
                                Create_Query_Columns = Create_Query_Columns + "\"" + Column_Name + "\" " + Datatype + ", ";
                            }
                            else if (Repository.DBType == SupportedDBType.SnowFlake)
                            {
                                Create_Query_Columns = Create_Query_Columns + "\"" + Column_Name + "\" " + Datatype + ", ";
                            }
                            // Dictionary.Add throws on a duplicate key, which is why the loop
                            // above adds suffixes to colliding sanitized names.
                            MappedColumns.Add(Column_Name, Datatype);
                        }

                        // Each column entry ends in ", ". Trimming first drops the trailing space,
                        // so removing the last character then removes the final comma.
                        if (Create_Query_Columns.Trim().EndsWith(","))
                        {
                            Create_Query_Columns = Create_Query_Columns.Trim().Substring(0, Create_Query_Columns.Trim().Length - 1);
                        }
                        if (Columns_List.Trim().EndsWith(","))
                        {
                            Columns_List = Columns_List.Trim().Substring(0, Columns_List.Trim().Length - 1);
                        }
                        // The table name is concatenated unquoted into both CREATE TABLE
                        // statements, and both tables get the same column clause.
                        string Query_String = "Create Table " + TestCase.Table_Name + " ( {0} )";
                        string srcquery = string.Format(Query_String, Create_Query_Columns);

                        string tar_Query_String = "Create Table " + TestCase.Table_Name + "_BM  ( {0} )";
                        string tarquery = string.Format(tar_Query_String, Create_Query_Columns);

                        CreateTable(srcquery, workschema);
                        CreateTable(tarquery, workschema);
                        // Works on a copy so that renaming its columns to the sanitized names,
                        // which match the DDL and MappedColumns, leaves TestCase.visualData
                        // untouched.
                        DataTable dt = TestCase.visualData.Copy();
                        // Both tables are bulk-loaded only when the visual has rows; otherwise
                        // they stay empty.
                        if (TestCase.visualData.Rows.Count > 0)
                        {
                            for (int i = 0; i < dt.Columns.Count; i++)
                            {
                                dt.Columns[i].ColumnName = removeSpecialChars.Where(r => r.Key.Trim() == dt.Columns[i].ColumnName.Trim()).FirstOrDefault().Value;
                            }
                            DBManager.BulkUploadData(workschema, dt, TestCase.Table_Name,TestCase.TestCaseId, Testplan.Id, MappedColumns);
                            DBManager.BulkUploadData(workschema, dt, TestCase.Table_Name + "_BM", TestCase.TestCaseId, Testplan.Id, MappedColumns);
                        }
                        
                        // Create_Data_Model logs and swallows its own errors, so the flags below
                        // are set even if model building fails.
                        await Create_Data_Model(workschema, dt, TestCase.Table_Name);
                        TestCase.Is_Table_Created = true;
                        // Marks the owning report two levels up as unsaved and changed. The rule
                        // list is reset to empty for the newly created table before the save event
                        // carries TestCase to listeners.
                        TestCase.Parent.Parent.IsSaved = false;
                        TestCase.Parent.Parent.Is_Settings_Changed = true;
                        TestCase.Rule_Collection = new VisualDataRulesCollection();
                        Rule_Collection = TestCase.Rule_Collection;
                        TestPlan objTestPlan = Testplan as TestPlan;
                        CommonEventArgs args = new CommonEventArgs();
                        args.Data = TestCase;
                        EventsHandler.RaiseOnVsualRulesSave(objTestPlan, args);
                        Display_Table_popup = Visibility.Collapsed;                    
                    }
                }
                catch (Exception ex)
                {
                    Logger4Net.Write(LogLevel.Error, ex.Message);
                }
            }
            catch(Exception ex)
            {
                Logger4Net.WriteException(ex);
                RadWindow.Alert(new DialogParameters()
                {
                    Content = new TextBlock
                    {
                        MaxWidth = 350,
                        TextWrapping = TextWrapping.Wrap,
                        Text = ex.Message.ToString(),
                    },
                    Header = "Alert",
                    Owner = Application.Current.MainWindow
                });
            }
        }
        /// <summary>
        /// Does nothing when dr_data is null. Otherwise it builds the editor form via
        /// GetDataModelFromModelEditor and keeps it in the dataModel field. Exceptions are logged
        /// and not rethrown, so the awaiting caller continues.
        /// </summary>
        private async Task Create_Data_Model(WorkschemaModel workschema, System.Data.DataTable dr_data, string table_name)
        {
            try
            {
                if (dr_data != null)
                {
                    MappingColumnCollection ColumnCollection = new MappingColumnCollection();
                    MappingColumn col = null;
                    foreach (DataColumn dc in dr_data.Columns)
                    {
                        col = new MappingColumn();
                        col.Column_Name = "\"" + dc.ColumnName + "\"";
                        MAPPING_TYPECollection datacol = col.Column_DataTypeCollection;
                        var selCol = datacol.Where(r => r.MAPPED_TYPE.ToUpper().Trim().Contains(dc.DataType.ToString().ToUpper().Trim())).FirstOrDefault();
                        if (selCol != null)
                        {
                            col.DataType = selCol.DATATYPE;
                        }
                        else
                        {
                            col.DataType = "STRING";
                        }
                        col.Column_Format = "NONE";
                        ColumnCollection.Add(col);
                    }
                    Korzh.EasyQuery.ModelEditor.ModelEditorForm dataModel = new Korzh.EasyQuery.ModelEditor.ModelEditorForm();
                    dataModel = await GetDataModelFromModelEditor(dr_data, table_name);
                    this.dataModel = dataModel;
                }
            }
            catch(Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            return;
        }
        /// <summary>
        /// Fills the shared ColumnCollection with quoted column names and mapped types. It then
        /// loads the new table and its columns as DBModel children of a model for the current
        /// workschema, and runs the model editor over that single table. The resulting DataModelXml
        /// becomes TestCase.Source_Model_Xml, which BuildQueryAction hands to the rule builder.
        /// </summary>
        private async Task<Korzh.EasyQuery.ModelEditor.ModelEditorForm> GetDataModelFromModelEditor(DataTable Source_Data, string table_name)
        {
            WorkschemaModel repository = TreeModelData.Instance.CurrentWorkschema;
            if (Source_Data != null && Source_Data.Columns.Count > 0)
            {
                ColumnCollection = new MappingColumnCollection();
                foreach (DataColumn dc in Source_Data.Columns)
                {
                    col = new MappingColumn();
                    // Both branches quote the name in the same way.
                    if ((repository.DBType_Connection == SupportedDBType_Connection.Oracle))
                    {
                        col.Column_Name = "\"" + dc.ColumnName + "\"";
                    }
                    else
                    {
                        col.Column_Name = "\"" + dc.ColumnName + "\"";
                    }
                    MAPPING_TYPECollection datacol = col.Column_DataTypeCollection;
                    var selCol = datacol.Where(r => r.MAPPED_TYPE.ToUpper().Trim().Contains(dc.DataType.ToString().ToUpper().Trim())).FirstOrDefault();
                    if (selCol != null)
                    {
                        col.DataType = selCol.DATATYPE;
                    }
                    else
                    {
                        col.DataType = "STRING";
                    }
                    col.Column_Format = "NONE";
                    ColumnCollection.Add(col);
                }
            }
            DBModel db_model_source = new DBModel();
            db_model_source.CreateDBModel(repository);
            db_model_source.DBType_Connection = repository.DBType_Connection;
            Korzh.EasyQuery.ModelEditor.ModelEditorForm FormObj = null;
            FormObj = new Korzh.EasyQuery.ModelEditor.ModelEditorForm();
            List<string> tables_list = new List<string>();
            int modelid = FormObj.ModelId;
            string schemaname = db_model_source.SchemaName;
            // For these three connection types the workschema is registered with DBManager before
            // the tree lookups below.
            switch (repository.DBType_Connection)
            {
                case SupportedDBType_Connection.Oracle:
                case SupportedDBType_Connection.SnowFlake:
                case SupportedDBType_Connection.TERADATA:
                    DBManager.AddDatabase(repository);
                    Database objDataBase = DBManager.Databases[repository.Display_name];
                    break;
            }

            List<string> Schema_List = new List<string>();

            // SnowFlake searches the workschema's SchemaName; every other type searches the
            // repository's user name.
            if (repository.DBType_Connection == SupportedDBType_Connection.SnowFlake)
            {
                Schema_List = new List<string>();
                Schema_List.Add(repository.SchemaName);
            }
            else
            {
                if (!Schema_List.Contains(db_model_source.Repository.UserName))
                {
                    Schema_List.Add(db_model_source.Repository.UserName);
                }
            }
            string src_tab_name = table_name;
            
            List<DBModel> Table_Columns = new List<DBModel>();
            // Tree lookups run on a worker thread, so the UI stays responsive while the database
            // metadata loads.
            Table_Columns = await Task.Run(() => TreeModelData.Instance.GetDBModelChildren(db_model_source, src_tab_name));
            foreach (DBModel lr in Table_Columns)
            {
                // Loads columns for entries whose name is contained, ignoring case, in the table
                // name. For table ORDERS, entries named ORDERS and ORDER both match.
                if (src_tab_name.ToUpper().Contains(lr.Name.ToUpper()))
                {
                    var childs = lr;
                    childs.Children = new DBModelCollection(await Task.Run(() => TreeModelData.Instance.GetDBModelChildren(lr, string.Empty)));
                }
            }
            
            // The loaded table nodes are attached to the source model before the editor reads it.
            if (Table_Columns != null && Table_Columns.Count > 0)
            {
                if (db_model_source.Children == null)
                {
                    db_model_source.Children = new DBModelCollection();
                }
                Table_Columns.ForEach(r => db_model_source.Children.Add(r));
                Table_Columns_List = new ObservableCollection<DBModel>(Table_Columns);
            }
            string col_collection = XmlHelper.Serialize(ColumnCollection);
            string src_user_name = string.Empty;
            tables_list.Add(table_name);
            // Passes true for the fourth argument only when the new form's ModelId is zero.
            await FormObj.ModelEditorFormConstructorMethod(true, db_model_source, tables_list, modelid == 0 ? true : false, Schema_List, false, "DBCOMP", 0,0,0);            
            TestCase.Source_Model_Xml = db_model_source.DataModelXml;
            return FormObj;
        }

        /// <summary>
        /// Runs a DDL statement only for TERADATA, Oracle or SnowFlake; any other type returns
        /// false without running anything. ADO.NET returns -1 from ExecuteNonQuery for statements
        /// that are not INSERT, UPDATE or DELETE, so -1 is treated as success. Errors are logged
        /// together with the DDL text, and the method returns false.
        /// </summary>
        private bool CreateTable(string srctable_ddl, WorkschemaModel repository)
        {
            bool retval = false;

            try
            {
                if(repository.DBType == SupportedDBType.TERADATA || repository.DBType == SupportedDBType.Oracle || repository.DBType == SupportedDBType.SnowFlake)
                {
                    DBManager.AddDatabase(repository as Repository);
                    Database objDataBase = DBManager.Databases[repository.Display_name];
                    int no_of_record = Selvivik.Common.Data.DB.ExecuteNonQuery(objDataBase, srctable_ddl);
                    if (no_of_record == -1)
                    {
                        retval = true;
                    }
                }
            }
            catch (Exception ex)
            {
                Selvivik.Common.Logging.Logger4Net.WriteException(ex);
                Selvivik.Common.Logging.Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Fatal, "Unable to create table" + srctable_ddl);
                retval = false;
            }
            return retval;
        }
        
        /// <summary>
        /// Produces a database-friendly name in three steps. First it replaces special characters.
        /// Then it appends "_" and the list count plus one if the result is in the keyword list.
        /// Finally it prefixes "C_" and caps the length at 23. Example: with 3 columns and ORDER in
        /// the keyword list, "Order" stays "Order" (case differs) while "ORDER" becomes "ORDER_4"
        /// and then "C_ORDER_4".
        /// </summary>
        public string GetUpdatedColumn(string ColumnName, List<string> ColumnsList)
        {
            int col_val = ColumnsList.Count + 1;
            ColumnName = RemoveSpecialCharectersInColumnName(ColumnName);
            string[] keywords = Selvivik.Data.TreeModelData.Instance.Keywords_collection.Select(r => r.Keyword_Value.ToString().Trim()).ToArray();
            if (keywords.Contains(ColumnName))
            {
                ColumnName = ColumnName + "_" + col_val;
            }
            ColumnName = TrimColumnName(ColumnName);
            // Only exact, case-sensitive clashes with an original column name are renamed.
            // Example: with columns "Region" and "C_Region", "Region" becomes "C_Region", clashes,
            // and is renamed to "CR_Region".
            while (ColumnsList.Contains(ColumnName))
            {
                ColumnName = TrimRColumnName(ColumnName);
            }
            return ColumnName;
        }
        /// <summary>
        /// Drops outer underscores and any leading "C_", then prefixes "CR_" and cuts the result to
        /// 23 characters, trimming any underscores left at the edges by the cut.
        /// </summary>
        public string TrimRColumnName(string ColumnName)
        {
            ColumnName = ColumnName.Trim(new char[] { '_' });
            if (ColumnName.Trim().StartsWith("C_"))
            {
                ColumnName = ColumnName.Substring(2, ColumnName.Length - 2);
            }
            ColumnName = "CR_" + ColumnName;
            if (ColumnName.Length > 23)
            {
                ColumnName = ColumnName.Substring(0, 23).Trim(new char[] { '_' });
            }
            return ColumnName;
        }
        /// <summary>
        /// Removes double quotes, turns each listed punctuation mark and every Unicode separator
        /// into an underscore, then collapses runs of underscores. Example: "Total $ (USD)" becomes
        /// "Total____USD_" and then "Total_USD_"; TrimColumnName later turns that into
        /// "C_Total_USD".
        /// </summary>
        public string RemoveSpecialCharectersInColumnName(string ColumnName)
        {
            ColumnName = ColumnName.Replace("\"", "");
            string[] special_chars = new string[] { "!", "~", "@", "`", "#", "$", "%", "^", "&", "*", "(", ")", ":", ";", "|", "'", "<", ">", ".", "/", "?", "-", "+", "=", " ", "\"", "{", "}", "[", "]", "," };
            for (int j = 0; j < special_chars.Length; j++)//renameing special characters with underscore
            {
                ColumnName = ColumnName.Replace(special_chars[j], "_");
            }
            ColumnName = Regex.Replace(ColumnName, @"\p{Z}", "_");
            ColumnName = Regex.Replace(ColumnName, "_+", "_");
            return ColumnName;
        }
        /// <summary>
        /// Strips outer underscores, prefixes "C_" and caps the name at 23 characters. A
        /// 30-character name becomes "C_" plus its first 21 characters, with any underscores left
        /// at the cut trimmed.
        /// </summary>
        public string TrimColumnName(string ColumnName)
        {
            ColumnName = ColumnName.Trim(new char[] { '_' });
            ColumnName = "C_" + ColumnName;
            if (ColumnName.Length > 23)
            {
                ColumnName = ColumnName.Substring(0, 23).Trim(new char[] { '_' });
            }
            return ColumnName;
        }
        /// <summary>
        /// Inserts or updates the rule depending on SaveBtnText, then resets the form and the
        /// builder state.
        /// </summary>
        private void SaveRuleAction(object param)
        {
            try
            {
                if (!Validate_Rule(Visual_Rule))
                {
                    return;
                }
                    // On insert, SaveRule_Visual sets Rule_Id from the database before the rule
                    // joins the list. That method swallows its own errors, so a failed insert
                    // still adds the rule, with its Rule_Id unchanged.
                    if (SaveBtnText.Equals("Save"))
                {
                    SaveRule_Visual(Visual_Rule);
                    Rule_Collection.Add(Visual_Rule);
                    TestCase.Rule_Collection = Rule_Collection;
                    OnPropertyChanged(() => Rule_Collection);
                }
                else
                {
                    // The update path does not touch Rule_Collection; it only writes to the
                    // database and returns the button to insert mode.
                    UpdateRule_Visual(Visual_Rule);
                    SaveBtnText = "Save";
                    TestCase.Rule_Collection = Rule_Collection;
                }
                Visual_Rule = new Visual_DataRules();
                QueryXml = string.Empty;
                GridSelectedItem = null;
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                RadWindow.Alert(new DialogParameters()
                {
                    Content = new TextBlock
                    {
                        MaxWidth = 350,
                        TextWrapping = TextWrapping.Wrap,
                        Text = ex.Message.ToString(),
                    },
                    Header = "Alert",
                    Owner = Application.Current.MainWindow
                });
            }
        }
        /// <summary>
        /// Collects every missing field into one alert and returns false if the name or the query
        /// is empty. Messages are joined with no separator: both missing gives "Please enter rule
        /// name.Please enter query.".
        /// </summary>
        private bool Validate_Rule(Visual_DataRules Visual_Rule)
        {
            bool retval = true;
            try
            {
                string err_param = string.Empty;
                if (String.IsNullOrEmpty(Visual_Rule.Rule_Name))
                {
                    err_param = err_param + "Please enter rule name.";
                    retval = false;
                }
                if (String.IsNullOrEmpty(Visual_Rule.Query))
                {
                    err_param = err_param + "Please enter query.";
                    retval = false;
                }
                if(!String.IsNullOrEmpty(err_param.Trim()))
                {
                    RadWindow.Alert(new DialogParameters()
                    {
                        Content = new TextBlock
                        {
                            MaxWidth = 350,
                            TextWrapping = TextWrapping.Wrap,
                            Text = err_param,
                        },
                        Header = "Alert",
                        Owner = Application.Current.MainWindow
                    });
                }
            }
            catch(Exception ex)
            {
                Logger4Net.WriteException(ex);
                RadWindow.Alert(new DialogParameters()
                {
                    Content = new TextBlock
                    {
                        MaxWidth = 350,
                        TextWrapping = TextWrapping.Wrap,
                        Text = ex.Message.ToString(),
                    },
                    Header = "Alert",
                    Owner = Application.Current.MainWindow
                });
            }
            // If showing the alert throws, the result still reflects the checks already made.
            return retval;
        }        
        /// <summary>
        /// Calls INSERT_POWERBIVISUAL_RULES on bimodel.Repository. The query is sent as UTF-8
        /// bytes, and the report, page and visual ids come from TestCase and its two parent levels.
        /// The new id is read back from V_RULE_ID. Errors, including a non-numeric report test case
        /// id failing int.Parse, are logged and leave Rule_Id unchanged.
        /// </summary>
        public void SaveRule_Visual(Visual_DataRules Visual_Rule)
        {
            try
            {
                // Culture settings are applied before any parameter values are bound.
                ConfigurationHelper.SetCultureSettings();
                DBManager.AddDatabase(bimodel.Repository);
                Database objDatabase = DBManager.Databases[bimodel.Repository.Display_name];
                using (DbCommand cmd = Selvivik.Common.Data.DB.CreateProcedure(objDatabase, "INSERT_POWERBIVISUAL_RULES"))
                {
                    cmd.SetParameter("V_TP_ID", Testplan.Id);
                    cmd.SetParameter("V_RULE_NAME", Visual_Rule.Rule_Name);
                    cmd.SetParameter("V_RULE_QUERY", System.Text.Encoding.UTF8.GetBytes(Visual_Rule.Query));
                    cmd.SetParameter("V_BAD_DATA_FLAG", Visual_Rule.bad_records);
                    cmd.SetParameter("V_DESCRIPTION", Visual_Rule.Description);
                    cmd.SetParameter("V_REPORT_TC_ID", int.Parse(TestCase.Parent.Parent.Test_CaseId));
                    cmd.SetParameter("V_REPORT_ID", TestCase.Parent.Parent.ReportId);
                    cmd.SetParameter("V_PAGE_ID", TestCase.Parent.Test_CaseId);
                    cmd.SetParameter("V_VISUAL_ID", TestCase.Test_CaseId );
                    cmd.SetParameter("V_IS_ENABLED", Visual_Rule.Is_Enabled );
                    
                    cmd.ExecuteNonQuery();
                    Visual_Rule.Rule_Id = int.Parse(cmd.GetParameterValue("V_RULE_ID").ToString());
                    Selvivik.Common.Data.DB.Close(cmd);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }
        /// <summary>
        /// Calls UPDATE_POWERBIVISUAL_RULES keyed by Rule_Id, with the editable fields only.
        /// Failures are logged and not rethrown.
        /// </summary>
        public void UpdateRule_Visual(Visual_DataRules Visual_Rule)
        {
            try
            {
                ConfigurationHelper.SetCultureSettings();
                DBManager.AddDatabase(bimodel.Repository);
                Database objDatabase = DBManager.Databases[bimodel.Repository.Display_name];
                using (DbCommand cmd = Selvivik.Common.Data.DB.CreateProcedure(objDatabase, "UPDATE_POWERBIVISUAL_RULES"))
                {
                    cmd.SetParameter("V_RULE_ID", Visual_Rule.Rule_Id);                    
                    cmd.SetParameter("V_RULE_NAME", Visual_Rule.Rule_Name);
                    cmd.SetParameter("V_RULE_QUERY", System.Text.Encoding.UTF8.GetBytes(Visual_Rule.Query));
                    cmd.SetParameter("V_BAD_DATA_FLAG", Visual_Rule.bad_records);
                    cmd.SetParameter("V_DESCRIPTION", Visual_Rule.Description);
                    cmd.SetParameter("V_IS_ENABLED", Visual_Rule.Is_Enabled);
                    cmd.ExecuteNonQuery();
                    Selvivik.Common.Data.DB.Close(cmd);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }
        /// <summary>
        /// Calls DELETE_POWERBIVISUAL_RULES for the rule's id. Failures are logged and not
        /// rethrown, so callers carry on regardless.
        /// </summary>
        public void DeleteRule_Visual(Visual_DataRules Visual_Rule)
        {
            try
            {
                ConfigurationHelper.SetCultureSettings();
                DBManager.AddDatabase(bimodel.Repository);
                Database objDatabase = DBManager.Databases[bimodel.Repository.Display_name];
                using (DbCommand cmd = Selvivik.Common.Data.DB.CreateProcedure(objDatabase, "DELETE_POWERBIVISUAL_RULES"))
                {
                    cmd.SetParameter("V_RULE_ID", Visual_Rule.Rule_Id);
                    cmd.ExecuteNonQuery();
                    Selvivik.Common.Data.DB.Close(cmd);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }
        /// <summary>
        /// Opens an empty rule in insert mode. QueryXml is left as is, so BuildQueryAction reloads
        /// whatever builder state it last held.
        /// </summary>
        private void AddNewRuleAction(object obj)
        {
            Ruledetailsvisibility = Visibility.Visible;
            NoRulesImage = Visibility.Collapsed;
            Visual_Rule = new Visual_DataRules();
            SaveBtnText = "Save";
        }
        /// <summary>
        /// Loads a grid row into the details panel in update mode and clears the builder state. A
        /// null parameter does nothing.
        /// </summary>
        public async void ColClickCommandAction(object param)
        {
            try
            {
                if (param != null)
                {
                    QueryXml = string.Empty;
                    Visual_Rule = new Visual_DataRules();
                    Ruledetailsvisibility = Visibility.Visible;
                    // A parameter that is not a Visual_DataRules sets null here, and the
                    // Visual_Rule getter then supplies a fresh empty rule.
                    Visual_Rule = param as Visual_DataRules;
                    
                    SaveBtnText = "Update";
                    
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                RadWindow.Alert(new DialogParameters()
                {
                    Content = new TextBlock
                    {
                        MaxWidth = 350,
                        TextWrapping = TextWrapping.Wrap,
                        Text = ex.Message.ToString(),
                    },
                    Header = "Alert",
                    Owner = Application.Current.MainWindow
                });
            }
        }
        
        #region Interface Implementation

        /// <summary>
        /// The three lifecycle methods required by IViewModel are empty; this view model holds
        /// nothing to release or reload.
        /// </summary>
        public void DisposeViewModel()
        {
        }

        public void OnViewModelLoaded()
        {
        }

        public void RefreshModelLoaded()
        {
        }

        #endregion
        #endregion
        #endregion
    }
}
