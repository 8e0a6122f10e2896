/*
 * Displays stored benchmark payloads in modal dialogs. ViewBenchmarkData decodes the bytes as
 * UTF-8 and hands the text to ViewXml. For XML, ViewXml first tries a ViewSchemaWindow over the
 * parsed document, and it falls back to a plain wrapped TextBox inside a RadWindow. Both dialogs
 * are sized, centred on and owned by the main window and cannot be resized.
 */
using Selvivik.CommonControls.Views;
using Selvivik.Lib;
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using Telerik.Windows.Controls;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIReportViewModel : SchedulerViewModelBase
    {
        /// <summary>
        /// Shows stored benchmark data; empty data gives an alert.
        /// </summary>
        private void ViewBenchmarkData(byte[] data, bool isText, string header)
        {
            if (data == null || data.Length == 0)
            {
                RadWindow.Alert(new DialogParameters { Content = "No data to show.", Header = header, Owner = Application.Current.MainWindow });
                return;
            }
            // The bytes are always decoded as UTF-8, whatever encoding they were stored in.
            ViewXml(isText, Encoding.UTF8.GetString(data), header);
        }

        /// <summary>
        /// Shows text in an 850x640 dialog owned by the main window. When isText is false the XML
        /// schema window is tried first; XML that does not parse is shown as text.
        /// </summary>
        private void ViewXml(bool isText, string xml, string header)
        {
            try
            {
                if (!isText)
                {
                    // Only XmlException is swallowed here, so text that does not parse falls
                    // through to the text viewer. Other errors from the schema window reach the
                    // outer catch and are logged with nothing shown.
                    try
                    {
                        var doc = new XmlDocument();
                        doc.LoadXml(xml);
                        ViewSchemaWindow view = new ViewSchemaWindow { xmlDocument = doc };
                        view.Title = header;
                        view.Height = 600;
                        view.Width = 800;
                        view.Owner = Application.Current.MainWindow;
                        view.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        view.ResizeMode = ResizeMode.NoResize;
                        view.ShowDialog();
                        // Returning after the schema window closes keeps the text dialog from
                        // opening as well.
                        return;
                    }
                    catch (XmlException)
                    {
                    }
                }
                RadWindow xmlViewer = new RadWindow();
                xmlViewer.Header = header;
                xmlViewer.Height = 640;
                xmlViewer.Width = 850;
                xmlViewer.Owner = Application.Current.MainWindow;
                xmlViewer.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                xmlViewer.ResizeMode = ResizeMode.NoResize;
                TextBox text = new TextBox { Text = xml, TextWrapping = TextWrapping.Wrap, VerticalContentAlignment = VerticalAlignment.Top, HorizontalScrollBarVisibility = ScrollBarVisibility.Auto, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
                text.Height = 600;
                text.Width = 800;
                // The TextBox keeps a fixed 800x600 size inside a ScrollViewer, which sits in the
                // 850x640 window.
                xmlViewer.Content = new ScrollViewer { Content = text };
                xmlViewer.ShowDialog();
            }
            catch (Exception ex)
            {
                // Any other failure, including one while building or showing either dialog, is
                // only logged, and the caller gets no signal.
                Selvivik.Common.Logging.Logger4Net.WriteException(ex);
            }
        }
    }
}
