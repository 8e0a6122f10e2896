/*
 * Keeps BrowserCollection in step with browser add and remove events. On "add", an Edge or Cef
 * browser control carried in the event is wrapped in a selected ValueSelectionPair, keyed by the
 * event's message id, and appended to the collection. Any other action removes the entry with that
 * id. Before removing it, the handler disposes the entry's browser and also disposes and clears
 * the browser control of the report that has the same unique id.
 */
using BusinessObjects.DSWS.Session;
using Selvivik.CommonControls.Model.PowerBI;
using Selvivik.Common;
using Selvivik.Common.Events;
using Selvivik.Common.Helper;
using Selvivik.Controls.Browser.ViewModels;
using Selvivik.Entities;
using Selvivik.Lib;
using Microsoft.Practices.Prism.Commands;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Selvivik.TestPlans.PowerBIRTP.ViewModel
{
    public partial class PowerBIReportPageViewModel : SchedulerViewModelBase, IViewModel
    {
        /// <summary>
        /// args.Message supplies the unique id and args.Action chooses between adding and removing.
        /// </summary>
        private void OnBrowserViewsChanged(object sender, CustomDelegateArgs args)
        {
            // Events with null Data are ignored, including removals.
            if (args.Data != null)
            {
                var unqId = args.Message.ToString();
                // The comparison ignores case, so "Add" or "ADD" also adds.
                if (args.Action.Equals("add", StringComparison.InvariantCultureIgnoreCase))
                {
                    // dynamic lets either control type be held here and later disposed through one
                    // variable, with the call bound at runtime.
                    dynamic browser = null;

                    if (args.Data is Selvivik.Controls.EdgeBrowser.Views.EdgeBrowserControl)
                    {
                        browser = args.Data as Selvivik.Controls.EdgeBrowser.Views.EdgeBrowserControl;
                    }
                    else if (args.Data is Selvivik.Controls.Browser.Views.CefBrowserView)
                    {
                        browser = args.Data as Selvivik.Controls.Browser.Views.CefBrowserView;
                    }

                    // Data of any other type leaves the collection unchanged.
                    if (browser != null)
                    {
                        // Duplicate ids are not checked, so a repeated "add" event creates a
                        // second entry.
                        ValueSelectionPair<object> browserItem = new ValueSelectionPair<object> { Name = args.Name, Content = browser, IsSelected = true, Id = unqId };
                        BrowserCollection.Add(browserItem);
                        var _newItem = BrowserCollection.Where(b => b.Id == browserItem.Id).First();
                        // Change notifications are raised for the new item's content and then for
                        // the whole collection, so bound views refresh.
                        OnPropertyChanged(() => _newItem.Content);
                        var _itemIndex = BrowserCollection.IndexOf(browserItem);
                        OnPropertyChanged(() => BrowserCollection[_itemIndex].Content);
                        OnPropertyChanged(() => BrowserCollection);
                    }
                }
                else
                {
                    // An id with no matching entry makes the event do nothing.
                    var browserItem = BrowserCollection.Where(o => o.Id.Equals(unqId)).FirstOrDefault();
                    if (browserItem is not null)
                    {
                        if (browserItem.Content is not null)
                        {
                            dynamic browser = null;
                            if (browserItem.Content is Selvivik.Controls.EdgeBrowser.Views.EdgeBrowserControl)
                            {
                                browser = browserItem.Content as Selvivik.Controls.EdgeBrowser.Views.EdgeBrowserControl;
                            }
                            else if (browserItem.Content is Selvivik.Controls.Browser.Views.CefBrowserView)
                            {
                                browser = browserItem.Content as Selvivik.Controls.Browser.Views.CefBrowserView;
                            }

                            if (browser != null)
                            {
                                browser.Dispose();
                                // The lookup expects WorkspaceCollection to hold at least one item
                                // and searches the descendants of the first one for the same id.
                                var pBITestCaseBase = WorkspaceCollection[0].Children.FindItem(p => p.Children).Where(o => o.UniqueId.Equals(unqId)).FirstOrDefault();
                                var pbiReport = (PBIReport)pBITestCaseBase;
                                if (pbiReport != null && pbiReport.BrowserControl != null)
                                {
                                    pbiReport.BrowserControl.Dispose();
                                    pbiReport.BrowserControl = null;
                                }
                            }
                        }
                        // The entry is removed even when its content is null or is not a
                        // recognized browser type.
                        BrowserCollection.Remove(browserItem);
                        OnPropertyChanged(() => BrowserCollection);
                    }
                }
            }
        }
    }
}
