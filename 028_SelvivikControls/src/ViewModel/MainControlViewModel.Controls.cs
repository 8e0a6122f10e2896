using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Selvivik.Data;
using Selvivik.Entities;

namespace Selvivik.Controls.ViewModel
{
    public partial class MainControlViewModel
    {
        /// <summary>
        /// Browses the given BI connection (or, for null, every connection of the tree) with the
        /// browser chosen in SelectedBrowser, then clears the busy indicator.
        /// </summary>
        private void BrowseBIModels(object item)
        {
            var models = item is BIModel ? new[] { (BIModel)item } : (TreeData.Collection ?? new BIModelCollection()).SelectMany(BIModelSessions.WithDescendants).ToArray();
            foreach (BIModel model in models)
                model.SelectedBrowser = SelectedBrowser;
            Is_BusyModel.SetBusyIndicator(false);
        }

        /// <summary>Before a launch: the browser views of an earlier one are disposed.</summary>
        private void PrepareLaunch()
        {
            TreeData.ReInitialize_BrowserCollection();
        }

        /// <summary>The launch itself: every connection is browsed with the chosen browser.</summary>
        private void StartLaunchWorker()
        {
            BrowseBIModels(null);
        }

        /// <summary>
        /// The other tree nodes logged in with the same connection user (same Mapping) lose their
        /// session too, so none reuses the one just closed.
        /// </summary>
        private void ClearRelatedLoginSessions(BIModel model)
        {
            foreach (BIModel related in (TreeData.Collection ?? new BIModelCollection()).SelectMany(BIModelSessions.WithDescendants).Where(m => m != model && m.Mapping == model.Mapping))
                BIModelSessions.ResetSession(related);
        }
    }

    /// <summary>Closing a BI connection's server session.</summary>
    internal static class BIModelSessions
    {
        /// <summary>The node and every node below it.</summary>
        public static IEnumerable<BIModel> WithDescendants(BIModel model)
        {
            yield return model;
            foreach (BIModel child in model.Children.ToList())
                foreach (BIModel node in WithDescendants(child))
                    yield return node;
        }

        /// <summary>
        /// Logs the open sessions of the node and the nodes below it off at their servers, then
        /// drops each session and its cookies. A failed logoff throws and stops there.
        /// </summary>
        public static void ClearCachedConnections(this BIModel model)
        {
            foreach (BIModel node in WithDescendants(model))
                ClearCachedConnection(node);
        }

        private static void ClearCachedConnection(BIModel model)
        {
            if (!string.IsNullOrEmpty(model.SessionId))
            {
                switch (model.BI_Type.softwareType)
                {
                    case BISoftware.OBIEE: BIServiceContext.Instance.Logoff(model); break;
                    case BISoftware.BUSINESS_OBJECTS: SAPBOServiceContext.Instance.Logoff(model); break;
                    case BISoftware.COGNOS: CognosServiceContext.Instance.Logoff(model); break;
                    case BISoftware.TABLEAU: TableauServiceContext.Instance.Logoff(model); break;
                    case BISoftware.BI_PUBLISHER: BIPublisherServiceContext.Instance.Logoff(model); break;
                    case BISoftware.MICROSTRATEGY: MicroStrategyServiceContext.Instance.Logoff(model); break;
                }
            }
            ResetSession(model);
        }

        public static void ResetSession(BIModel model)
        {
            model.SessionId = string.Empty;
            model.wSession = null;
            model.Cookie = new CookieContainer();
            model.Additional_cookie = new CookieContainer();
            model.CookieSession_CreatedTime = DateTime.Now;
        }
    }
}
