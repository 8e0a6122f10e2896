/*
 * Opens the report differences dialog. A syntax-highlighting definition is loaded from an embedded
 * resource first; if that fails, the exception message is shown and no window opens. Otherwise a
 * 900 by 700 modal window, centred on the main window, is built around a NierDifferencesView. The
 * view's initialisation is awaited before it becomes the window content.
 */
using System;
using System.Data.Common;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Xml;
using Telerik.Windows.Controls;
using ICSharpCode.AvalonEdit.Highlighting.Xshd;
using Selvivik.Entities;
using Selvivik.Data;
using Selvivik.Common.Data;
using Selvivik.Common.Configuration;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.Report;
using Selvivik.CommonControls.Views;

namespace Selvivik.CommonControls.ViewModel
{
    public partial class RunHistoryViewModel : SelvivikViewModelBase, IViewModel
    {
        private async void ReportViewDifferences(object item)
        {
            ICSharpCode.AvalonEdit.Highlighting.Xshd.XshdSyntaxDefinition xshd;
            try
            {
                // Any failure while opening the resource stream or parsing it is caught below,
                // which ends the method before any window is created.
                using (Stream s = Assembly.GetExecutingAssembly().GetManifestResourceStream("Selvivik.CommonControls.XML.Custom.xshd"))
                {
                    using (var reader = new XmlTextReader(s))
                    {
                        xshd = HighlightingLoader.LoadXshd(reader);
                    }
                }
            }
            catch (Exception ve)
            {
                MessageBox.Show("Exception: " + ve.Message);
                return;
            }

            RadWindow rw = new RadWindow();
            rw.Height = 700;
            rw.Width = 900;
            
            rw.Owner = Application.Current.MainWindow;
            rw.WindowStartupLocation = WindowStartupLocation.CenterOwner;

            NierDifferencesView sdv = new NierDifferencesView();
            sdv.HorizontalAlignment = HorizontalAlignment.Stretch;
            sdv.VerticalAlignment = VerticalAlignment.Stretch;
            // Awaited before the view is assigned as content, so the dialog only appears once the
            // view has finished initialising.
            await sdv.WaitForInitOperationAsync();
            rw.Content = sdv;

            rw.ShowDialog();
        }
    }
}
