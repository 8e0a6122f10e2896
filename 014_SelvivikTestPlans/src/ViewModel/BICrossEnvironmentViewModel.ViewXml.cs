/*
 * Shows a string in a modal dialog over the main window, either as an XML tree in the schema
 * viewer or as wrapped, scrollable plain text. Whether the string parses decides which window
 * opens: only XML that loads goes to the schema window. Any other exception while building or
 * showing either window is logged rather than thrown.
 */
using Selvivik.CommonControls.Views;
using Selvivik.Lib;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using Telerik.Windows.Controls;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BICrossEnvironmentViewModel : SchedulerViewModelBase
    {
        /// <summary>
        /// Shows text in an 850x640 dialog owned by the main window. When isText is false the
        /// XML schema window is tried first; XML that does not parse is shown as text.
        /// </summary>
        private void ViewXml(bool isText, string xml, string header = "")
        {
            try
            {
                if (!isText)
                {
                    try
                    {
                        var doc = new XmlDocument();
                        // LoadXml throws XmlException on malformed input, and the empty catch
                        // turns that into a fall-through to the plain-text window below.
                        doc.LoadXml(xml);
                        ViewSchemaWindow view = new ViewSchemaWindow { xmlDocument = doc };
                        view.Title = header;
                        view.Height = 600;
                        view.Width = 800;
                        view.Owner = Application.Current.MainWindow;
                        view.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        view.ResizeMode = ResizeMode.NoResize;
                        view.ShowDialog();
                        // Returning here keeps the text window from also opening after the schema
                        // window closes.
                        return;
                    }
                    catch (XmlException)
                    {
                    }
                }
                RadWindow _xmlViewer = new RadWindow();
                _xmlViewer.Header = header;
                _xmlViewer.Height = 640;
                _xmlViewer.Width = 850;
                _xmlViewer.Owner = Application.Current.MainWindow;
                _xmlViewer.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                _xmlViewer.ResizeMode = ResizeMode.NoResize;
                // The 800x600 text box sits in a ScrollViewer inside the 850x640 window; wrapping
                // keeps long lines within its width, and its scroll bars show only when the text
                // overflows.
                TextBox tb1 = new TextBox { Text = xml, TextWrapping = TextWrapping.Wrap, VerticalContentAlignment = VerticalAlignment.Top, HorizontalScrollBarVisibility = ScrollBarVisibility.Auto, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
                tb1.Height = 600;
                tb1.Width = 800;
                _xmlViewer.Content = new ScrollViewer { Content = tb1 };
                _xmlViewer.ShowDialog();
            }
            catch (Exception ex)
            {
                Selvivik.Common.Logging.Logger4Net.WriteException(ex);
            }
        }
    }
}
