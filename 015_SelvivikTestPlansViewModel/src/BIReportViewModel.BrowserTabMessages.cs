/*
 * Handles custom messages that open or close browser tabs shown from TreeData.BrowserCollection,
 * keyed by the string form of args.Message. An "add" action wraps an Edge or Cef browser control
 * from args.Data in a selected tab tagged with the current TestPlan, records the id in
 * Browser_List and raises change notifications. Any other action finds the tab by id and disposes
 * its browser. Depending on the selected progress item, it also disposes the browser held by the
 * matching report or run model, then removes the tab.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Selvivik.Common;
using Selvivik.Lib;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.CommonControls;
using Telerik.Windows.Controls;
using static Selvivik.Common.DelegateFactory;
using Selvivik.Common.Events;
using Selvivik.Controls.Browser.Views;
using Selvivik.CommonControls.Model.Report;
using Selvivik.Controls.EdgeBrowser.Views;
using Telerik.Windows.Controls.Charting;
using Selvivik.CommonControls.Resources;
using Selvivik.CommonControls.Views;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIReportViewModel : SchedulerViewModelBase
    {
        #region Protected Methods

        protected override void HandleCustomMessageCallBack(object sender, CustomDelegateArgs args)
        {
            // A null Data skips both branches, so a removal message must still carry some Data
            // object to take effect.
            if (args.Data != null)
            {
                if (args.Action.Equals("add", System.StringComparison.InvariantCultureIgnoreCase))
                {
                    // Declared dynamic so either browser type fits one variable, with later calls
                    // such as Dispose bound at runtime.
                    dynamic web = null;
                    string unqId = args.Message.ToString();
                    if (args.Data is EdgeBrowserControl webBrowserControl)
                    {
                        web = webBrowserControl;
                    }
                    else if (args.Data is CefBrowserView cefBrowserView)
                    {
                        web = cefBrowserView;
                    }

                    // Data of any other type is ignored and no tab is added.
                    if (web != null)
                    {
                        var browserItem = new ValueSelectionPair<object> { Name = args.Name, Content = web, IsSelected = true, Id = unqId, Tp_Details = TestPlan };

                        TreeData.BrowserCollection.Add(browserItem);
                        this.Browser_List.Add(unqId);
                        // First returns the earliest tab with this id, so a duplicate id would
                        // notify on an older tab rather than the one just added.
                        var _newItem = TreeData.BrowserCollection.Where(b => b.Id == browserItem.Id).First();
                        OnPropertyChanged(() => _newItem.Content);
                        var _itemIndex = TreeData.BrowserCollection.IndexOf(browserItem);
                        OnPropertyChanged(() => TreeData.BrowserCollection[_itemIndex].Content);
                        OnPropertyChanged(() => TreeData.BrowserCollection);
                    }
                }
                else
                {
                    // Every action other than "add", compared case-insensitively, is treated as a
                    // removal request.
                    var browserItem = TreeData.BrowserCollection.Where(o => o.Id.Equals(args.Message.ToString())).FirstOrDefault();
                    if (browserItem != null)
                    {
                        if (browserItem.Content != null)
                        {
                            dynamic web = null;
                            if (browserItem.Content is EdgeBrowserControl webBrowserControl)
                            {
                                web = webBrowserControl;
                            }
                            else if (browserItem.Content is CefBrowserView cefBrowserView)
                            {
                                web = cefBrowserView;
                            }
                            if (web != null)
                            {
                                web.Dispose();
                                // The progress item id chooses which model collection also holds a
                                // browser under this id: 2 for reports and 3 for runs. Any other
                                // value disposes only the tab's own control.
                                if (SelectedProgressItem.Id == 2)
                                {
                                    var reportModel = ReportModelCollection.Where(o => o.UniqueId.Equals(args.Message.ToString())).FirstOrDefault();
                                    if (reportModel != null && reportModel.BrowserControl != null)
                                    {
                                        ((IDisposable)reportModel.BrowserControl).Dispose();
                                        // Clearing the reference stops the report model from
                                        // keeping a disposed control.
                                        reportModel.BrowserControl = null;
                                    }
                                }
                                else if (SelectedProgressItem.Id == 3)
                                {
                                    var runModel = RunModelCollection.Where(o => o.UniqueId.Equals(args.Message.ToString())).FirstOrDefault();
                                    if (runModel != null && runModel.BrowserControl != null)
                                    {
                                        ((IDisposable)runModel.BrowserControl).Dispose();
                                        // Same cleanup as for reports, applied to the run model
                                        // found by its UniqueId.
                                        runModel.BrowserControl = null;
                                    }
                                }
                            }
                        }
                        // The tab is removed even when its Content was null or not a recognised
                        // browser type.
                        TreeData.BrowserCollection.Remove(browserItem);
                        OnPropertyChanged(() => TreeData.BrowserCollection);
                    }
                }
            }
        }
        #endregion Protected Methods
    }
}
