/*
 * Exposes two commands for the run history that open difference views, one for upgrade runs and
 * one for report runs. Each property creates its DelegateCommand on first read, bound to the
 * UpgradeViewDifferences or ReportViewDifferences handler of this partial class. It caches the
 * command in a backing field so that every binding shares one instance.
 */
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using System;
using System.Data;
using System.Diagnostics;
using Telerik.Windows.Controls;

using Selvivik.CommonControls.Model.DataCompare;

using Selvivik.Common.Logging;

using Selvivik.Common.Command;
using DelegateCommand = Telerik.Windows.Controls.DelegateCommand;
using Selvivik.Common.Controls;
using System.Linq;
using System.Xml.Schema;
using Selvivik.Entities;
using Selvivik.Common;
using Selvivik.Common.Configuration;
using Selvivik.Common.Data;
using Newtonsoft.Json;
using Selvivik.CommonControls.Model.Upgrade;
using Selvivik.CommonControls.Model.Dashboard;
using Selvivik.Common.Behaviors;
using Selvivik.CommonControls.Model.Report;
using Selvivik.CommonControls.Model.Functional;
using Selvivik.CommonControls.Model.Catalog;
using Selvivik.CommonControls.Views;
using Selvivik.CommonControls.Converter;
using ColumnDefinition = Selvivik.Common.Controls.ColumnDefinition;

namespace Selvivik.CommonControls.ViewModel
{
    public partial class RunHistoryViewModel : SelvivikViewModelBase, IViewModel
    {

        /// <summary>
        /// Stays null until UpgradeViewDifferencesCommand is first read, and then holds the one
        /// command instance the getter keeps returning.
        /// </summary>
        DelegateCommand<object> _UpgradeviewDifferencesCommand;
        public DelegateCommand<object> UpgradeViewDifferencesCommand
        {
            get
            {
                // Creates the command lazily, so a binding that reads the property many times
                // still gets the same object and handler.
                if (_UpgradeviewDifferencesCommand == null)
                {
                    _UpgradeviewDifferencesCommand = new DelegateCommand<object>(UpgradeViewDifferences);
                }
                return _UpgradeviewDifferencesCommand;
            }
        }

        /// <summary>
        /// Backs ReportDifferencesCommand in the same lazy way, and stays null until that
        /// property's first read.
        /// </summary>
        DelegateCommand<object> _ReportdifferencesCommand;
        public DelegateCommand<object> ReportDifferencesCommand
        {
            get
            {
                if (_ReportdifferencesCommand == null)
                {
                    // Executing the command passes the command parameter, typed as object, on to
                    // ReportViewDifferences.
                    _ReportdifferencesCommand = new DelegateCommand<object>(ReportViewDifferences);
                }
                return _ReportdifferencesCommand;
            }
        }

    }
}
