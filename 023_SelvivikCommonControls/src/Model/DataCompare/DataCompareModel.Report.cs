using System.Collections.ObjectModel;
using System.Data;
using System.Windows.Controls;
using Selvivik.Entities;

namespace Selvivik.CommonControls.Model.DataCompare
{
    // The report step's view of a test case: its spreadsheet documents, where each side's data came
    // from, the rows a query gave and the source/target stage tabs.
    public partial class DataCompareModel
    {
        /// <summary>The busy indicator of the report step that shows this test case.</summary>
        public IsBusyModel _Is_busyModel { get; set; }

        private SpreadSheetModel _Source_XLS_Document;
        public SpreadSheetModel Source_XLS_Document { get { return _Source_XLS_Document; } set { _Source_XLS_Document = value; OnPropertyChanged(() => Source_XLS_Document); } }

        private SpreadSheetModel _Target_XLS_Document;
        public SpreadSheetModel Target_XLS_Document { get { return _Target_XLS_Document; } set { _Target_XLS_Document = value; OnPropertyChanged(() => Target_XLS_Document); } }

        public SpreadSheetModel Source_Temp_XLS_Document { get; set; }

        public SpreadSheetModel Target_Temp_XLS_Document { get; set; }

        public QueryFileType QueryFileType { get; set; }

        public QueryFileType OutputResultType { get; set; }

        /// <summary>The source rows a query gave.</summary>
        public DataRow[] SourceData { get; set; }

        /// <summary>The target rows a query gave.</summary>
        public DataRow[] Target_InputData { get; set; }

        private ObservableCollection<TabItem> _DBItems;
        /// <summary>The source and target stage tabs: each a check box and the chosen connection.</summary>
        public ObservableCollection<TabItem> DBItems { get { if (_DBItems == null) _DBItems = new ObservableCollection<TabItem>(); return _DBItems; } set { _DBItems = value; OnPropertyChanged(() => DBItems); } }
    }
}
