/*
 * Code-behind for the licence user control. Its help link looks up the "License Information" entry
 * under "License" in the shared help-link collection and opens it with Process.Start when the link
 * is not blank. Any exception is logged and swallowed, so the click handler does not throw.
 */
using Selvivik.Common;
using Selvivik.Common.Logging;
using Selvivik.Controls.ViewModel;
using Telerik.Windows.Controls;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Selvivik.Controls.Registration
{
    /// <summary>
    /// Interaction logic for LicenceBox.xaml
    /// </summary>
    public partial class LicenceBox : UserControl
    {
        public LicenceBox()
        {
            InitializeComponent();
        }

        private void HelpLink_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string link = GlobalSharedData.Instance.HelpLinkCodeCollection.GetHelpLink("License", "License Information").ToString();
                if (!string.IsNullOrEmpty(link.Trim()))
                {
                    System.Diagnostics.Process.Start(link);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }
    }
}
