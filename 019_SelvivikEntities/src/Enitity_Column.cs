/*
 * Holds three kinds of UI data: a column description from a Tableau result set that notifies bound
 * views on every change, a plain popup hint line, and a collection that fills itself with numbered
 * step hints chosen by popup type and page name. The hint text is picked entirely inside the
 * collection's constructors. Each one checks the type, switches on the page name and adds one
 * PopUpDisplayList per step. A type or page name that matches no case yields an empty collection,
 * which callers can still bind to.
 */
using System;
using System.Linq;
using Telerik.Windows.Controls;
using System.Collections.ObjectModel;

namespace Selvivik.Entities
{
    /// <summary>
    /// tableau object column from resultset
    /// </summary>
    public class TableauDataColumn : ViewModelBase
    {
        
        /// <summary>
        /// index of the column
        /// </summary>
        private int _index;
        /// <summary>
        /// Every assignment raises a change notification, even when the new value equals the old
        /// one, so a bound view refreshes on each set.
        /// </summary>
        public int Index
        {
            get
            {
                return _index;
            }
            set
            {      
                       _index = value;
                    OnPropertyChanged(() => Index);
            }
        }

        /// <summary>
        /// name of the column
        /// </summary>
        private string _name;
        /// <summary>
        /// Name is stored as given, null included; no trimming or checking happens here.
        /// </summary>
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                    _name = value;
                    OnPropertyChanged(() => Name);
                
            }
        }

        /// <summary>
        /// data type of the column
        /// </summary>
        private string _dataType;
        public string DataType
        {
            get
            {
                return _dataType;
            }
            set
            {
                _dataType = value;
                OnPropertyChanged(() => DataType);
            }
        }

        /// <summary>
        /// flag to check if the column is used in viz
        /// </summary>
        private bool _isReferenced;
        /// <summary>
        /// Setting this flag notifies bound views at once, so a checkbox or highlight bound to it
        /// follows changes made in code.
        /// </summary>
        public bool IsReferenced
        {
            get
            {
               return _isReferenced;
            }
            set
            {
                _isReferenced = value;
                OnPropertyChanged(() => IsReferenced);
            }
        }

        /// <summary>
        /// name of the table
        /// </summary>
        private string _tableName;
        public string TableName
        {
            get
            {
                return _tableName;
            }
            set
            {
                _tableName = value;
                OnPropertyChanged(() => TableName);
            }
        }
    }



    /// <summary>
    /// Poup control list type
    /// </summary>
    public class PopUpDisplayList
    {
        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="PopUpType">PopUpType</param>
        /// <param name="PageType">PageType</param>
        /// <param name="num">num</param>
        /// <param name="Name">Name</param>
        public PopUpDisplayList(TestCasePopUpType PopUpType, string PageType, int num, string Name)
        {

            // The constructor only copies its arguments, with no checks: PageType ends up in
            // PopUpPageType and num in Id. For example, (QuerycompareTest, "Run", 1, "1. Click on
            // Run button") gives Id 1 and PopUpPageType "Run".
            this.PopUpType = PopUpType;
            this.PopUpPageType = PageType;
            this.Id = num;
            this.Name = Name;

        }

        /// <summary>
        /// PopUpType
        /// </summary>
        private TestCasePopUpType myVar;

        /// <summary>
        /// Unlike TableauDataColumn, these properties raise no change notification, so a bound view
        /// sees only the values present when it reads them.
        /// </summary>
        public TestCasePopUpType PopUpType
        {
            get { return myVar; }
            set { myVar = value; }
        }

        /// <summary>
        /// PageType
        /// </summary>
        private string myVar1;

        public string PopUpPageType
        {
            get { return myVar1; }
            set { myVar1 = value; }
        }


        /// <summary>
        /// Id
        /// </summary>
        private int myVar2;

        public int Id
        {
            get { return myVar2; }
            set { myVar2 = value; }
        }


        /// <summary>
        /// Name
        /// </summary>
        private string myVar3;

        public string Name
        {
            get { return myVar3; }
            set { myVar3 = value; }
        }
    }


    /// <summary>
    /// collection of popup control
    /// </summary>
    public class PopUpDisplayCollection : ObservableCollection<PopUpDisplayList>
    {

        /// <summary>
        /// Starts empty; items are added later through the inherited Add.
        /// </summary>
        public PopUpDisplayCollection()
        {

        }

        /// <summary>
        /// cronstructor
        /// </summary>
        /// <param name="te">te</param>
        /// <param name="pagetype">pagetype</param>
        public PopUpDisplayCollection(TestCasePopUpType te, string pagetype, Boolean IsDataProfile)
        {
            // Only QuerycompareTest produces hints in this overload; any other type leaves the
            // collection empty, whatever the page.
            if (te == TestCasePopUpType.QuerycompareTest)
            {
                // The switch compares strings exactly and case-sensitively, so "start" or a null
                // page name matches no case and adds nothing.
                switch (pagetype)
                {
                    case "Start":
                        // Every hint gets Id 1, so Id cannot tell the steps apart; their order in
                        // the collection and the number inside the text give the sequence.
                        Add(new PopUpDisplayList(TestCasePopUpType.QuerycompareTest, pagetype, 1, "1. Select Source and Target DB"));
                        Add(new PopUpDisplayList(TestCasePopUpType.QuerycompareTest, pagetype, 1, "2. Click on Next icon in the bottom right corner"));
                        break;
                    case "Queries":
                        Add(new PopUpDisplayList(TestCasePopUpType.QuerycompareTest, pagetype, 1, "1. Enter Source and Target Query or use Query Builder below"));
                        Add(new PopUpDisplayList(TestCasePopUpType.QuerycompareTest, pagetype, 1, "2. Click on Next icon in the bottom right corner"));
                        break;
                    // Here the Mapping page asks for aggregate functions, while the two-argument
                    // overload lists compare columns and join conditions instead, so the wording a
                    // page shows depends on which constructor is called.
                    case "Mapping":
                        Add(new PopUpDisplayList(TestCasePopUpType.QuerycompareTest, pagetype, 1, "1. Map source and target columns"));
                        Add(new PopUpDisplayList(TestCasePopUpType.QuerycompareTest, pagetype, 1, "2. Select the required aggregate functions."));
                        Add(new PopUpDisplayList(TestCasePopUpType.QuerycompareTest, pagetype, 1, "3. Click on Next icon in the bottom right corner"));
                        break;
                    // In the QuerycompareTest branches Run is the last page and carries a single
                    // step.
                    case "Run":
                        Add(new PopUpDisplayList(TestCasePopUpType.QuerycompareTest, pagetype, 1, "1. Click on Run button"));
                        break;
                }
            }
        }


        /// <summary>
        /// cronstructor
        /// </summary>
        /// <param name="te">te</param>
        /// <param name="pagetype">pagetype</param>
        public PopUpDisplayCollection(TestCasePopUpType te, string pagetype)
        {
            // Clear runs before filling, so the collection holds only the hints added below.
            this.Clear();
            
            // Each type test stands alone rather than in an else chain, but te holds one value at
            // a time, so at most one block adds items.
            if (te == TestCasePopUpType.QuerycompareTest)
            {
                switch (pagetype)
                {
                    case "Start":
                        Add(new PopUpDisplayList(TestCasePopUpType.QuerycompareTest, pagetype, 1, "1. Select Source and Target DB"));
                        Add(new PopUpDisplayList(TestCasePopUpType.QuerycompareTest, pagetype, 1, "2. Click on Next icon in the bottom right corner"));
                        break;
                    case "Queries":
                        Add(new PopUpDisplayList(TestCasePopUpType.QuerycompareTest, pagetype, 1, "1. Enter Source and Target Query or use Query Builder below"));
                        Add(new PopUpDisplayList(TestCasePopUpType.QuerycompareTest, pagetype, 1, "2. Click on Next icon in the bottom right corner"));
                        break;
                    case "Mapping":
                        Add(new PopUpDisplayList(TestCasePopUpType.QuerycompareTest, pagetype, 1, "1. Select columns to compare (first column)"));
                        Add(new PopUpDisplayList(TestCasePopUpType.QuerycompareTest, pagetype, 1, "2. Select join conditions"));

                        Add(new PopUpDisplayList(TestCasePopUpType.QuerycompareTest, pagetype, 1, "3. Map source and target columns"));
                        Add(new PopUpDisplayList(TestCasePopUpType.QuerycompareTest, pagetype, 1, "4. Click on Next icon in the bottom right corner"));
                        break;
                    case "Run":
                        Add(new PopUpDisplayList(TestCasePopUpType.QuerycompareTest, pagetype, 1, "1. Click on Run button"));
                        break;
                }
            }

            // ComponentTestCase pages are Start, Design, BuildQuery and Run; a QuerycompareTest
            // page name such as Queries adds nothing here.
            if (te == TestCasePopUpType.ComponentTestCase)
            {
                switch (pagetype)
                {
                    case "Start":
                        Add(new PopUpDisplayList(TestCasePopUpType.ComponentTestCase, pagetype, 1, "1. Click on Next icon in the bottom right corner"));
                        break;
                    case "Design":
                        Add(new PopUpDisplayList(TestCasePopUpType.ComponentTestCase, pagetype, 1, "1. Drag & Drop Components from the palette on the right"));
                        Add(new PopUpDisplayList(TestCasePopUpType.ComponentTestCase, pagetype, 1, "2. Connect them to the start component"));
                        Add(new PopUpDisplayList(TestCasePopUpType.ComponentTestCase, pagetype, 1, "3. Click on Next icon in the bottom right corner"));
                        break;
                    // The last BuildQuery hint sends the user back to Design, so these two pages
                    // can be visited in turn rather than strictly in sequence.
                    case "BuildQuery":
                        Add(new PopUpDisplayList(TestCasePopUpType.ComponentTestCase, pagetype, 1, "1. Enter SQL Query or click on 'Build Query' to generate one"));
                        Add(new PopUpDisplayList(TestCasePopUpType.ComponentTestCase, pagetype, 1, "2. Validate SQL Query by clicking on 'Execute Query'"));
                        Add(new PopUpDisplayList(TestCasePopUpType.ComponentTestCase, pagetype, 1, "3. Click on ‘Save’ and 'Back to Design'"));
                        break;
                    case "Run":
                        Add(new PopUpDisplayList(TestCasePopUpType.ComponentTestCase, pagetype, 1, "1. Click on ‘Run’ button"));
                        Add(new PopUpDisplayList(TestCasePopUpType.ComponentTestCase, pagetype, 1, "2. Click on the Validation result links to see failure details"));
                        break;
                }

            }
            // FlatFileComponent uses its own page names, File, Settings, Columns, Rules and Run,
            // none of which overlap with Design or BuildQuery.
            if (te == TestCasePopUpType.FlatFileComponent)
            {
                switch (pagetype)
                {
                    case "File":
                        Add(new PopUpDisplayList(TestCasePopUpType.FlatFileComponent, pagetype, 1, "1. Select & Apply appropriate template"));
                        Add(new PopUpDisplayList(TestCasePopUpType.FlatFileComponent, pagetype, 1, "2. Click on Next icon in the bottom right corner"));
                        break;
                    case "Settings":
                        Add(new PopUpDisplayList(TestCasePopUpType.FlatFileComponent, pagetype, 1, "1. Select appropriate settings to see the data in tabular form"));
                        Add(new PopUpDisplayList(TestCasePopUpType.FlatFileComponent, pagetype, 1, "2. Click on Next icon in the bottom right corner"));
                        break;
                    case "Columns":
                        Add(new PopUpDisplayList(TestCasePopUpType.FlatFileComponent, pagetype, 1, "1. Select the required data types, then click on 'Load'."));
                        Add(new PopUpDisplayList(TestCasePopUpType.FlatFileComponent, pagetype, 1, "2. Click on Next icon in the bottom right corner"));
                        break;
                    case "Rules":
                        // Rules gives four lines, covering attribute rules, custom rules and
                        // custom SQL query rules, before the Next step.
                        Add(new PopUpDisplayList(TestCasePopUpType.FlatFileComponent, pagetype, 1, "1. After selecting column, click on 'Add new rule' button to create the attribute rule"));
                        Add(new PopUpDisplayList(TestCasePopUpType.FlatFileComponent, pagetype, 1, "2. Click on 'Add custom rule' button, to create the custom rule"));
                        Add(new PopUpDisplayList(TestCasePopUpType.FlatFileComponent, pagetype, 1, "2. Click on 'Add new custom SQL query rule' button, to create the custom SQL query rule"));
                        Add(new PopUpDisplayList(TestCasePopUpType.FlatFileComponent, pagetype, 1, "3. Click on Next icon in the bottom right corner"));
                        break;
                    case "Run":
                        Add(new PopUpDisplayList(TestCasePopUpType.FlatFileComponent, pagetype, 1, "1. Click on 'Run', to execute the created rules"));
                        break;
                }
            }
        }

        /// <summary>
        /// PopUpDisplayCollection
        /// </summary>
        /// <param name="te">te</param>
        /// <param name="pagetype">pagetype</param>
        public PopUpDisplayCollection(string te, string pagetype)
        {
            this.Clear();

            // This overload takes the type as a string and never consults the enum. Only
            // "XMLConnection" with page "Start" yields hints: two lines of description, both
            // tagged with the QuerycompareTest type.
            if (te == "XMLConnection")
            {
                switch (pagetype)
                {
                    case "Start":
                        Add(new PopUpDisplayList(TestCasePopUpType.QuerycompareTest, pagetype, 1, "1. XML Connection provides an easy tool to convert the hierarchical data in the XML file to table structure for easy querying and testing."));
                        Add(new PopUpDisplayList(TestCasePopUpType.QuerycompareTest, pagetype, 1, "2. If XSD has been provided sample XML will be created for it."));
                        break;
                }
            }
        }
    }
}
