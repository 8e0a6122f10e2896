/*
 * Lets a comparison model be copied and lets it track an embedded browser control. Clone builds a
 * new model from this one, taking both connection entries from the user collections by user name.
 * PostMessage handles callback arguments. For a browser message it stores the control through the
 * BrowserControl setter, which raises a change notification and calls dia, and then reports the
 * control to the browser pool delegate. getBrowserCtrl returns the stored control only when it is
 * one of two browser view types.
 */
using System;
using System.Linq.Expressions;
using Selvivik.Entities;
using Selvivik.Common.Logging;
using static Selvivik.Common.DelegateFactory;
using static Selvivik.Common.GlobalSharedData;
using Selvivik.Common.Events;
using Selvivik.Data;
using static Selvivik.Common.Configuration.ConfigurationHelper;
using System.Linq;
using Newtonsoft.Json;
using static Selvivik.Data.TableauDataService;
using Newtonsoft.Json.Linq;
using System.Data;
using Selvivik.CommonControls.Converter;
using System.Xml;
using System.Xml.XPath;
using Selvivik.ArchitectedInterfaces;
using Microsoft.Win32;
using System.Web;
using System.Windows;
using Selvivik.Controls.EdgeBrowser.Views;

namespace Selvivik.CommonControls.Model.Upgrade
{
    public partial class UpgradeCompareModel : SelvivikViewModelBase
    {
        /// <summary>
        /// Copies the report identity, format, page, client state and parameters onto a new
        /// instance; DataLoadStatus and BrowserControl are not copied.
        /// </summary>
        public UpgradeCompareModel Clone()
        {
            UpgradeCompareModel Model = new UpgradeCompareModel();
            try
            {
                Model.ReportPath = ReportPath;
                Model.sap_Report_CUID = sap_Report_CUID;
                Model.ModelType = ModelType;
                Model.Name = Name;
                Model.Dashboard = Dashboard;
                
                // The connection comes from UserCollectionOne, matched by ActualUserName, not from
                // this model. If nothing matches, FirstOrDefault yields null and the SessionId
                // write below throws. The catch logs the exception, every later assignment in the
                // block is skipped, and the copy is returned partly filled.
                Model.ConnectionOneModel = UserCollectionOne.Where(u => u.ActualUserName == ConnectionOneModel.ActualUserName).FirstOrDefault();
                Model.ConnectionOneModel.SessionId = ConnectionOneModel.SessionId;
                Model.ConnectionTwoModel = UserCollectionTwo.Where(u => u.ActualUserName == ConnectionTwoModel.ActualUserName).FirstOrDefault();
                Model.ConnectionTwoModel.SessionId = ConnectionTwoModel.SessionId;
                Model.SelectedFormat = SelectedFormat;
                Model.Page = Page;
                Model.ClientStateXML =ClientStateXML;
                Model.Parameters = Parameters;

            }
            catch(Exception ex) { Logger4Net.WriteException(ex); }
            return Model;
        }

        /// <summary>
        /// JsonIgnore leaves the load status out of Newtonsoft JSON serialization of the model.
        /// </summary>
        [JsonIgnore]
        public EStatus DataLoadStatus
        {
            get { return _DataLoadStatus; }
            set
            {
                _DataLoadStatus = value;
                OnPropertyChanged<EStatus>(() => DataLoadStatus);
            }
        }

        /// <summary>
        /// Null arguments and Notification arguments are dropped. Only a BrowserControl-type
        /// message named "browser" (in any case) with non-null Data is acted on; every other
        /// combination does nothing.
        /// </summary>
        public void PostMessage(CustomDelegateArgs args)
        {
            if (args != null)
            {
                if (args.Type == CustomEventArgType.Notification)
                {
                    return;
                }
                if (args.Type == CustomEventArgType.BrowserControl && args.Data != null && args.Name.Equals("browser", StringComparison.InvariantCultureIgnoreCase))
                {
                    // Assigning through the property rather than the field raises the change
                    // notification and calls dia before the pool delegate below is told to add the
                    // control.
                    BrowserControl = args.Data;
                    if (BrowserPoolDelegate != null)
                    {
                        BrowserPoolDelegate(new CustomDelegateArgs()
                        {
                            Name = this.Name,
                            Data = BrowserControl,
                            Message = UniqueId,
                            Action = "Add",
                            Type= CustomEventArgType.BrowserControl,
                            Id = TestCaseId,
                            PlanId = this.TestPlan.Id
                        });
                    }
                }
            }
        }

        public object BrowserControl
        {
            get { return _browserControl; }
            set
            {
                _browserControl = value;
                OnPropertyChanged<object>(() => BrowserControl);
                if (dia != null)
                {
                    dia(this, new CommonEventArgs() { Id = this.TestCaseId, Data = this._browserControl, Name = Name });
                }
            }
        }

        /// <summary>
        /// Returns the stored control only when it is an EdgeBrowserControl or a CefBrowserView; an
        /// object of any other type gives null, as an unset BrowserControl does.
        /// </summary>
        public object getBrowserCtrl()
        {
            if (BrowserControl != null)
            {
                if (BrowserControl is EdgeBrowserControl)
                {
                    EdgeBrowserControl _tmpCtrl = BrowserControl as EdgeBrowserControl;
                    return _tmpCtrl;
                }
                else if (BrowserControl is Selvivik.Controls.Browser.Views.CefBrowserView)
                {
                    Selvivik.Controls.Browser.Views.CefBrowserView _tmpCtrl = BrowserControl as Selvivik.Controls.Browser.Views.CefBrowserView;
                    return _tmpCtrl;
                }
                return null;
            }
            return null;
        }
    }
}
