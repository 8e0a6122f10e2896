using Selvivik.Entities;
using RunStatus = Selvivik.ArchitectedInterfaces.RunStatus;
using System.Data;
using System.Windows;

namespace Selvivik.CommonControls.Model.PowerBI
{
    public partial class PBIReport : PBITestCaseBase
    {
        private string _WorkspaceName;
        private string _Mapping_WorkspaceName;
        private BIModel _Mapping_Connection;
        private int _Mapping_ConnectionId;
        private string _Mapping_EmbedUrl;
        private string _Mapping_Name;
        private string _Mapping_ReportId;
        private string _Mapping_Dataset_Id;
        private string _Mapping_GroupId;
        private Visibility _IconVisibility;
        private Visibility _IconVisibility_Edit;

        /// <summary>The browser steps of the run, one row a step, in the layout the data service gives.</summary>
        private DataTable globalInputDatatable;

        /// <summary>The bookmark the report's PDF export applies.</summary>
        public string Bookmark_Id { get; set; }
        public RunStatus Bookmark_status { get; set; }
        public string bookmarkMessage { get; set; }
        public string TableColumnerrorMessage { get; set; }
        /// <summary>The key the report's browser run is known by, reused as the execution id of a capture window.</summary>
        public string UniqueKey { get; set; }
    }
}
