/*
 * Opens the help page for managing the MicroStrategy server, looked up from the shared help-link
 * collection, when a help link is clicked.
 */
using Selvivik.Common.Logging;
using System;
using System.Diagnostics;
using System.Windows;

namespace Selvivik.Controls.Views
{
    /// <summary>
    /// Interaction logic for MicroServerUrl.xaml
    /// </summary>
    public partial class MicroServerUrl : System.Windows.Controls.UserControl
    {
        public MicroServerUrl()
        {
            this.InitializeComponent();
        }
        private void HelpLink_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var help_url = Selvivik.Common.GlobalSharedData.Instance.HelpLinkCodeCollection.GetHelpLink("Manage MicroStrategy Server", "Manage MicroStrategy Server").ToString();
                // A blank link is ignored instead of being started.
                if (!string.IsNullOrEmpty(help_url.Trim()))
                {
                    Process.Start(help_url);
                }
            }
            catch (Exception ex)
            {

                // Any failure, in the lookup or the launch, is only logged, so the click has no
                // visible effect.
                Logger4Net.WriteException(ex);
            }
        }
    }
}
