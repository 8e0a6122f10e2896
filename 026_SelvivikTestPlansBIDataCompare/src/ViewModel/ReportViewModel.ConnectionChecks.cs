/*
 * Refreshes the selected repository's connections and tree, handles report-window close events,
 * and supplies small callbacks for the data-compare flow. BIModel predicates classify a model as
 * source or target by comparing its ActualUserName with one of two connection models. KeyVal
 * predicates find entries by upper-cased key name, and paired getters return the matched value. UI
 * work such as the busy indicator and alerts goes through the application dispatcher or RadWindow,
 * while the loads themselves run on the calling thread.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Selvivik.Lib;
using Telerik.Windows.Controls;
using System.Windows.Controls;
using System.Windows.Input;
using Selvivik.Entities;
using Selvivik.Data;
using Selvivik.Common.Helper;
using System.Windows.Controls.Primitives;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.DataCompare;

namespace Selvivik.TestPlans.BIDataCompare.ViewModel
{
    public partial class ReportViewModel : SelvivikViewModelBase, IViewModel
    {       

        /// <summary>
        /// Loads connections before tree data, both for the same SelectedRepository, and then
        /// disposes all Selenium driver pools. If any step throws, the rest are skipped and the
        /// catch turns the busy indicator off and logs the exception, so the indicator is not left
        /// on.
        /// </summary>
        private void RefreshConnectionsAction()
        {
            try
            {
                Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    Is_BusyModel.SetBusyIndicator(true, "Refreshing Connections");
                });
                TreeModelData.Instance.LoadDBConnections(TreeModelData.Instance.SelectedRepository);
                TreeModelData.Instance.LoadTreeData(TreeModelData.Instance.SelectedRepository);
                SeleniumDriverPoolManager.Instance.DisposeAllPools();
                Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    Is_BusyModel.SetBusyIndicator(false);
                });

            }
            catch (Exception ex)
            {
                Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    Is_BusyModel.SetBusyIndicator(false);
                    Selvivik.Common.Logging.Logger4Net.WriteException(ex);
                });
            }
        }


        /// <summary>
        /// Takes no arguments, the shape of a ThreadStart delegate, and does nothing but call
        /// KillChromeDrivers.
        /// </summary>
        private void Browser_Closed_ThreadStart()
        {
            KillChromeDrivers();
        }

        private static void ReportBrowser_Closed(object s, WindowClosedEventArgs f) { Logger4Net.Write(LogLevel.Error, "preview closing browser."); }

        /// <summary>
        /// Setting Cancel to false lets the close go ahead. The V2 handler below is identical.
        /// </summary>
        private static void ReportBrowser_PreviewClosed(object s, WindowPreviewClosedEventArgs f) { f.Cancel = false; Logger4Net.Write(LogLevel.Error, "preview closing browser."); }

        private static void ReportBrowserV2_PreviewClosed(object s, WindowPreviewClosedEventArgs f) { f.Cancel = false; Logger4Net.Write(LogLevel.Error, "preview closing browser."); }

        
        /// <summary>
        /// Each source check compares against BICONN_ID_ONE and each target check against
        /// BICONN_ID_TWO. The Tableau, PowerBI and SSRS variants have the same bodies, so the
        /// platform in the name does not change what matches. The comparison is case-sensitive
        /// string equality.
        /// </summary>
        private bool IsBOSource_One(BIModel u) { return u.ActualUserName == DataCompare_Model.BICONN_ID_ONE.ActualUserName; }

        private bool IsBOTarget(BIModel u) { return u.ActualUserName == DataCompare_Model.BICONN_ID_TWO.ActualUserName; }

        private bool IsTableauSource(BIModel u) { return u.ActualUserName == DataCompare_Model.BICONN_ID_ONE.ActualUserName; }

        private bool IsPowerBiSource(BIModel u) { return u.ActualUserName == DataCompare_Model.BICONN_ID_ONE.ActualUserName; }

        private bool IsSSRSSource(BIModel u) { return u.ActualUserName == DataCompare_Model.BICONN_ID_ONE.ActualUserName; }

        private bool IsTableauTarget(BIModel u) { return u.ActualUserName == DataCompare_Model.BICONN_ID_TWO.ActualUserName; }

        private bool IsPowerBiTarget(BIModel u) { return u.ActualUserName == DataCompare_Model.BICONN_ID_TWO.ActualUserName; }

        private bool IsSSRSTarget(BIModel u) { return u.ActualUserName == DataCompare_Model.BICONN_ID_TWO.ActualUserName; }
        
        
        
        /// <summary>
        /// Clears a model's bookmark text. It is paired with a selector that returns the model's
        /// Children, which suits handling a BIModel tree node by node.
        /// </summary>
        private static void GetModels_GetDataAsync_NameResolved_Action(BIModel p) { p.Bookmark_Data = string.Empty; }
        private static IEnumerable<BIModel> GetModels_GetDataAsync_NameResolved_Children_Func(BIModel p) { return p.Children; }        
        
       
        /// <summary>
        /// Shows the 0xBIV027 message in a modal alert owned by the main window, wrapped at a width
        /// of 350, and logs the same text as a warning. The method at 108 does the same.
        /// </summary>
        private static void GetModelsOrBookmarks_GetDataAsync_NameResolved_Action()
        {
            RadWindow.Alert(new DialogParameters()
            {
                Content = new TextBlock() { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV027").ToString()},
                Header = "Alert",
                Owner = Application.Current.MainWindow
            });
            Logger4Net.Write(LogLevel.Warn, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV027").ToString());
        }
        
        /// <summary>
        /// Runs the source report action on the current DataCompare_Model. The method at 119 does
        /// the same for the target report.
        /// </summary>
        private void Getreportunavailable_GetDataAsync_NameResolved_Action()
        {
            this.ExecuteSourceReportAction(DataCompare_Model);
          
        }
       
        private static void GetModels_GetDataAsync_NameResolved1_Action(BIModel p) { p.Bookmark_Data = string.Empty; }
        
      
        private static IEnumerable<BIModel> GetModels_GetDataAsync_NameResolved2_Func(BIModel p) { return p.Children; }


        private static void GetModels_GetDataAsync_NameResolved3_Action()
        {
            RadWindow.Alert(new DialogParameters()
            {
                Content = new TextBlock() { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV027").ToString()},
                Header = "Alert",
                Owner = Application.Current.MainWindow
            });
            Logger4Net.Write(LogLevel.Warn, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV027").ToString());
        }

        private void Getreportunavailable_GetDataAsync_NameResolved3_Action()
        {

            this.ExecuteTargetReportAction(DataCompare_Model);
          

        }

        /// <summary>
        /// Upper-casing the key makes the match case-insensitive, so "path" and "Path" both match.
        /// A null Key throws here.
        /// </summary>
        private static bool IsPathKey(KeyVal k) { return k.Key.ToUpper() == "PATH"; }
        /// <summary>
        /// Returns the value as an object, without conversion.
        /// </summary>
        private static object GetPathValue(KeyVal k) { return k.Value; }

        private static bool IsRunFormatKey(KeyVal k) { return k.Key.ToUpper() == "RUNFORMAT"; }
        private static object GetRunFormatValue(KeyVal k) { return k.Value; }

        private static bool IsReportTypeKey(KeyVal k) { return k.Key.ToUpper() == "REPORTTYPE"; }
        private static object GetReportTypeValue(KeyVal k) { return k.Value; }
       
        /// <summary>
        /// Compares against BIModel_One, not the connection held in DataCompare_Model.
        /// </summary>
        private bool IsBOSource_One2(BIModel u) { return u.ActualUserName == BIModel_One.ActualUserName; }

        /// <summary>
        /// Calls ToString on Key before upper-casing it; otherwise the match works like IsPathKey.
        /// </summary>
        private static bool IsIdocIdKey(KeyVal k) { return k.Key.ToString().ToUpper() == "IDOCID"; }
        private static object GetIdocIdValue(KeyVal k) { return k.Value; }

        private static bool IsSidTypeKey(KeyVal k) { return k.Key.ToString().ToUpper() == "SIDTYPE"; }
        private static object GetSidTypeValue(KeyVal k) { return k.Value; }
    }
}
