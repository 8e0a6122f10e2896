/*
 * Code-behind for a user control whose help link looks up the "Select BI Tools" entry in the
 * shared help-link collection and opens it with Process.Start when it is not blank. Any exception,
 * including one from the lookup, is logged and not rethrown.
 */
using Selvivik.Common;
using Selvivik.Common.Logging;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Selvivik.Controls.Registration
{
    /// <summary>
    /// Interaction logic for BIToolSelection.xaml
    /// </summary>
    public partial class BIToolSelection : UserControl
    {
        public BIToolSelection()
        {
            InitializeComponent();
        }

        private void HelpLink_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string link = GlobalSharedData.Instance.HelpLinkCodeCollection.GetHelpLink("Select BI Tools", "Select BI Tools").ToString();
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
