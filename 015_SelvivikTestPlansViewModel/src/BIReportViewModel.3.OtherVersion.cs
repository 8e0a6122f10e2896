using System;
using System.Diagnostics;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using Telerik.Windows.Controls;
using Selvivik.Common.Configuration;
using Selvivik.Common.Logging;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.Data;

using Selvivik.Common.Events;
using Selvivik.CommonControls.Views;
using Selvivik.Data.Helper;
using Selvivik.CommonControls.Model.Report;
using System.Windows.Controls;
using System.Text;
using System.Web.Services.Protocols;
using System.Data.SqlTypes;
using System.IO.Compression;
using System.Data.SQLite;
using Telerik.Windows.Controls.ChartView;
using Selvivik.Common;
using System.Xml;
using System.Xml.Schema;
using System.Security.Policy;
using DiffPlex.Wpf.Controls;
using System.Diagnostics.Eventing;
using System.Data.SqlClient;
using System.Diagnostics.Eventing.Reader;
using System.Collections.Concurrent;
using Telerik.Windows.Documents.Spreadsheet.FormatProviders.OpenXml.Xlsx;
using System.Web;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIReportViewModel : SchedulerViewModelBase
    {
        public DelegateCommand BenchmarkReportsCommand
        {
            get
            {
                if (_benchmarkReportsCommand == null)
                {
                    _benchmarkReportsCommand = new DelegateCommand(BenchmarkAction);
                }
                return _benchmarkReportsCommand;
            }
        }
    }
}
