/*
 * Refreshes the session id of each BI model for a named site, in order, and returns whether every
 * model got a non-empty id. The first empty id ends the loop with an error log and, outside server
 * mode, an alert dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using Selvivik.Common;
using Selvivik.Common.Logging;
using Selvivik.Entities;

using Telerik.Windows.Controls;

namespace Selvivik.Data
{
    public partial class TableauServiceContext
    {
        public async System.Threading.Tasks.Task<bool> RegetSessionIdfromSite(List<BIModel> biModels, string sitename)
        {
            bool sslGettingSucccess = true;

            // A null or empty list skips the loop and returns true.
            if (biModels != null && biModels.Any())
            {
                foreach (var user in biModels)
                {
                    // Task.Run moves the lookup off the calling thread; awaiting it keeps models
                    // refreshed one at a time.
                    user.SessionId = await System.Threading.Tasks.Task.Run(() => user.Get_DataSite_SessionId(Tableau_Context.Instance.authenticationProvider, "SecurityError", sitename));

                    if (string.IsNullOrEmpty(user.SessionId))
                    {
                        if (!GlobalSharedData.Instance.IsServer)
                        {
                            var textBlock = new TextBlock() { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV365").ToString() };
                            RadWindow.Alert(new DialogParameters() { Content = textBlock, Header = "Alert", Owner = Application.Current.MainWindow });
                        }
                        Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV365").ToString());
                        sslGettingSucccess = false;
                        // Later models keep their previous session ids.
                        break;
                    }
                }
            }
            return sslGettingSucccess;
        }
    }
}
