/*
 * Backs a grid of web responses from a stress run. It holds the WebResponseModelCollection to
 * show, the column definitions built once in the constructor, and two commands invoked from
 * hyperlinks in each row. The text command decodes a response's bytes and shows them in a modal
 * text window. The file command adjusts the bytes for the BI software and format, writes them to a
 * GUID-named file through CreateBenchmarkFile and opens that file with its associated program.
 * Failures are logged, and those in the file command are also shown as an alert dispatched to the
 * UI thread.
 */
using Selvivik.CommonControls.Model.Stress;
using Selvivik.CommonControls.Views;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Command;
using Selvivik.Common.Configuration;
using Selvivik.Common.Controls;
using Selvivik.Common.Logging;
using Selvivik.Entities;
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using System.Xml;
using Telerik.Windows.Controls;
using ColumnDefinition = Selvivik.Common.Controls.ColumnDefinition;


namespace Selvivik.CommonControls.ViewModel.Stress
{
    public class WebResponseDetailsViewModel : SelvivikViewModelBase
    {
        private WebResponseModelCollection _responseCollection;
        public WebResponseModelCollection ResponseCollection
        {
            get { return _responseCollection; }
            // Raising the change lets the bound grid rebind when SetDataSource swaps in a new
            // collection.
            set { _responseCollection = value; OnPropertyChanged(() => ResponseCollection); }
        }

        public ObservableCollection<ColumnDefinition> ColumnCollection
        {
            get { return _columnCollection; }
            set { _columnCollection = value; OnPropertyChanged(() => ColumnCollection); }
        }

        /// <summary>
        /// Starts empty; the constructor replaces it with the built columns.
        /// </summary>
        private ObservableCollection<ColumnDefinition> _columnCollection = new ObservableCollection<ColumnDefinition>();

        private DelegateCommand<object> _webResponseTextCommand;
        /// <summary>
        /// Created on first access and then reused. The row templates reach it through the grid's
        /// DataContext, so this view model has to be that DataContext.
        /// </summary>
        public DelegateCommand<object> WebResponseTextCommand
        {
            get
            {
                if (_webResponseTextCommand == null)
                {
                    _webResponseTextCommand = new DelegateCommand<object>(this.WebResponseTextAction);
                }
                return _webResponseTextCommand;
            }
        }

        private DelegateCommand<object> _webResponseHtmlCommand;
        /// <summary>
        /// Same lazy creation; the View Response File and View PDF templates bind to it.
        /// </summary>
        public DelegateCommand<object> WebResponseHtmlCommand
        {
            get
            {
                if (_webResponseHtmlCommand == null)
                {
                    _webResponseHtmlCommand = new DelegateCommand<object>(this.WebResponseHtmlAction);
                }
                return _webResponseHtmlCommand;
            }
        }
        /// <summary>
        /// The column set is fixed here. Passing isRunHistory as true leaves out the two hyperlink
        /// columns.
        /// </summary>
        public WebResponseDetailsViewModel(bool isRunHistory)
        {
            this.ColumnCollection = GetColumnCollection(isRunHistory);
        }
        /// <summary>
        /// Replaces the whole collection reference rather than its contents.
        /// </summary>
        public void SetDataSource(WebResponseModelCollection collection)
        {
            ResponseCollection = collection;
        }
       
        private void WebResponseHtmlAction(object item)
        {
            try
            {
                // The hyperlink passes its row item through CommandParameter='{Binding}'. Anything
                // that is not a WebResponseModel is ignored without a message.
                if (item != null && item is WebResponseModel)
                {
                    WebResponseModel model = (WebResponseModel)item;

                    string xml = string.Empty;
                    byte[] data = null;
                    if (model.Data != null)
                    {
                        // For HTML output, relative resource links are turned into absolute server
                        // links so the saved local file can still resolve them. Tableau and Power
                        // BI responses are written as received.
                        if (model.Format.Trim().ToUpper() == "HTML")
                        {
                            if (model.Bi_soft_type == BISoftware.TABLEAU || model.Bi_soft_type == BISoftware.POWER_BI)
                            {
                                data = model.Data;
                            }
                            else
                            {

                                xml = System.Text.Encoding.UTF8.GetString(model.Data);
                                if (model.Bi_soft_type == BISoftware.OBIEE)
                                {
                                    // The server prefix runs from the start of Url through the end
                                    // of "analytics", which is 9 characters long. For a Url of
                                    // X/analytics/saw.dll the prefix is X/analytics, and an
                                    // attribute value starting "res/ becomes "X/analytics/res/.
                                    string sapServerUrl = model.Url.Substring(0, model.Url.IndexOf("analytics") + 9);
                                    string path = string.Format("=\"{0}/res/", sapServerUrl);
                                    xml = xml.Replace("=\"res/", path);
                                }
                                else if (model.Bi_soft_type == BISoftware.COGNOS)
                                {
                                    // Same rewrite for Cognos. The prefix ends after "dispatch",
                                    // which is 8 characters long, and attribute values that start
                                    // with a bare ?SM query are pointed at that dispatch address.
                                    string webiServerUrl = model.Url.Substring(0, model.Url.IndexOf("dispatch") + 8);
                                    string path = string.Format("=\"{0}?SM", webiServerUrl);
                                    xml = xml.Replace("=\"?SM", path);
                                }
                                // Re-encoded as UTF-8 for the file write below, whichever branch
                                // changed the text.
                                data = System.Text.Encoding.UTF8.GetBytes(xml);
                            }
                        }
                        else
                        {
                            // Formats other than HTML keep the raw bytes.
                            data = model.Data;
                        }

                        // Cognos PDF and Excel output that does not start with "mime" is treated
                        // as Base64 text and decoded to binary. Text that is not valid Base64
                        // makes FromBase64String throw a FormatException, which reaches the outer
                        // catch and is shown as an alert.
                        if (model.Bi_soft_type == BISoftware.COGNOS)
                        {
                            if (model.Format.Trim().ToUpper() == "PDF" || model.Format.Trim().ToUpper() == "EXCEL2003" || model.Format.Trim().ToUpper() == "EXCEL2007")
                            {
                                xml = System.Text.Encoding.UTF8.GetString(model.Data);
                                if (!xml.Trim().ToLower().StartsWith("mime"))
                                {
                                    data = System.Convert.FromBase64String(xml);
                                }
                            }
                        }
                    }

                    string outputDir = Path.Combine(ConfigurationHelper.AppDirectory, "Files");
                    if (!Directory.Exists(outputDir))
                    {
                        Directory.CreateDirectory(outputDir);
                    }

                    string responseFilepath = string.Empty;
                    string ext = string.Empty;
                    // Maps Format to an extension: DATA to .csv, PDF to .pdf, both Excel formats
                    // to .xls, and anything else, including the default html, to .html.
                    if (model.Format.Trim().ToUpper() == "DATA")
                    {
                        ext = ".csv";
                    }
                    else if (model.Format.ToUpper().Equals("PDF"))
                    {
                        ext = ".pdf";
                    }
                    else if (model.Format.ToUpper().Equals("EXCEL2003"))
                    {
                        ext = ".xls";
                    }
                    else if (model.Format.ToUpper().Equals("EXCEL2007"))
                    {
                        ext = ".xls";
                    }
                    else
                    {
                        ext = ".html";
                    }
                    if (model.Bi_soft_type == BISoftware.TABLEAU)
                    {
                        responseFilepath = Path.Combine(outputDir, Guid.NewGuid().ToString().Replace("-", string.Empty) + ext);
                    }
                    else if (model.Bi_soft_type == BISoftware.POWER_BI)
                    {
                        responseFilepath = Path.Combine(outputDir, Guid.NewGuid().ToString().Replace("-", string.Empty) + ext);
                    }
                    else if (model.Bi_soft_type == BISoftware.COGNOS)
                    {
                        bool isMHTHTML = false;
                        try
                        {
                            // Cognos content that begins with "mime" is MIME-encapsulated HTML and
                            // gets the .mht extension. If data is null, the MemoryStream
                            // constructor throws inside this try, the empty catch swallows it and
                            // the flag stays false.
                            using (StreamReader str = new StreamReader(new MemoryStream(data), Encoding.UTF8))
                            {
                                string input = str.ReadToEnd();
                                if (input.Trim().ToLower().StartsWith("mime"))
                                {
                                    isMHTHTML = true;
                                }
                            }
                        }
                        catch
                        { }

                        if (isMHTHTML)
                        {
                            responseFilepath = Path.Combine(outputDir, Guid.NewGuid().ToString().Replace("-", string.Empty) + ".mht");
                            // ext is changed as well, because ext is what gets passed on to
                            // CreateBenchmarkFile.
                            ext = ".mht";
                        }
                        else
                        {
                            responseFilepath = Path.Combine(outputDir, Guid.NewGuid().ToString().Replace("-", string.Empty) + ext);
                        }
                    }
                    else
                    {
                        responseFilepath = Path.Combine(outputDir, Guid.NewGuid().ToString().Replace("-", string.Empty) + ext);
                    }



                    // Only a non-empty payload is written. CreateBenchmarkFile picks its own path,
                    // and Process.Start opens that path through the shell with the program
                    // associated with its extension.
                    if (data != null && data.Length > 0)
                    {
                        responseFilepath = CreateBenchmarkFile(data, ext, model.Bi_soft_type);

                        System.Diagnostics.Process.Start(responseFilepath);
                    }
                    else
                    {
                        // The alert is built on the UI thread through the dispatcher, because the
                        // RadWindow and TextBlock must be created there. The message text comes
                        // from the shared error code table.
                        Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(() =>
                        {
                            RadWindow.Alert(new Telerik.Windows.Controls.DialogParameters()
                            {
                                Content = new System.Windows.Controls.TextBlock() { MaxWidth = 350, TextWrapping = System.Windows.TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV297")},
                                Header = "Alert",
                                Owner = System.Windows.Application.Current.MainWindow
                            });
                            Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV297"));

                        });
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception anywhere in the steps above ends up here, including Base64 decoding
                // and opening the file. Its message is shown in an alert and logged as fatal along
                // with the full exception.
                Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    RadWindow.Alert(new Telerik.Windows.Controls.DialogParameters()
                    {
                        Content = new System.Windows.Controls.TextBlock() { MaxWidth = 350, TextWrapping = System.Windows.TextWrapping.Wrap, Text = ex.Message.ToString() },
                        Header = "Alert",
                        Owner = System.Windows.Application.Current.MainWindow
                    });
                    Logger4Net.Write(LogLevel.Fatal, ex.Message.ToString());
                    Logger4Net.WriteException(ex);
                });
            }
        }

        /// <summary> Method for CreateBenchMarkFile</summary>
        public string CreateBenchmarkFile(byte[] data, string ext, BISoftware softwareType)
        {
            try
            {
                // Files are written under the Report folder of the application directory.
                string outputDir = Path.Combine(Path.Combine(ConfigurationHelper.AppDirectory, "Report"));

                using (
                        System.IO.StreamReader sr = new StreamReader(new MemoryStream(data)))
                {
                    // The payload is read as text, with the reader's default UTF-8 decoding, only
                    // to inspect how it starts.
                    string strvalue = sr.ReadToEnd();
                    // Unless the extension is .xls or .xlsx, some payloads are saved as .html
                    // whatever extension was asked for. These are payloads that start with
                    // <!DOCTYPE or <taskResponse, and OBIEE content that CheckHtml.ContainsHTML
                    // accepts. For example, a .pdf request whose body is an HTML page is saved as
                    // .html.
                    if (ext != ".xlsx" && ext != ".xls")
                    {
                        if (strvalue.Trim().StartsWith("<!DOCTYPE") || strvalue.Trim().StartsWith("<taskResponse") ||
                            (softwareType == BISoftware.OBIEE && Entities.CheckHtml.ContainsHTML(strvalue.ToString().Trim())))
                        {
                            ext = ".html";
                        }
                    }
                }

                // Only a .xlsx request reads the UseXLSXfor2007 setting. A value of true keeps
                // .xlsx, while false or a value bool.TryParse cannot read falls back to .xls.
                if (ext.ToUpper() == ".XLSX")
                {
                    bool useXlsx;
                    bool.TryParse(ConfigSharedData.Instance.ConfigSettings["UseXLSXfor2007"].ToString(), out useXlsx);
                    if (useXlsx)
                        ext = ".xlsx";
                    else
                        ext = ".xls";
                }

                // A new GUID, hyphens included, gives each file a distinct name. If that file
                // already exists, nothing is written and an empty string is returned.
                string localTestCaseFilename = Path.Combine(outputDir, Guid.NewGuid().ToString() + ext);
                if (!File.Exists(localTestCaseFilename))
                {
                    if (!Directory.Exists(outputDir))
                    {
                        Directory.CreateDirectory(outputDir);
                    }

                    try
                    {
                        using (FileStream fileStream = new FileStream(localTestCaseFilename, FileMode.Create, FileAccess.Write))
                        {
                            // The bytes are written unchanged; the extension choices above only
                            // affect the file name.
                            fileStream.Write(data, 0, data.Length);
                            fileStream.Close();
                            return localTestCaseFilename;
                        }
                    }
                    catch (System.Exception ex)
                    {
                        // Write failures, such as a denied path, are logged and fall through to
                        // the empty-string return.
                        Selvivik.Common.Logging.Logger4Net.WriteException(ex);
                    }
                }
            }
            catch (System.Exception ex)
            {
                Selvivik.Common.Logging.Logger4Net.WriteException(ex);
            }
            // An empty string tells the caller that no file was written.
            return string.Empty;
        }
        private void WebResponseTextAction(object item)
        {
            try
            {
                if (item != null && item is WebResponseModel)
                {
                    WebResponseModel model = (WebResponseModel)item;

                    string xml = string.Empty;
                    // A response without Data shows an empty window.
                    if (model.Data != null)
                    {
                        try
                        {
                            // Decodes as UTF-8 and falls back to the system default code page if
                            // that decoding throws.
                            xml = System.Text.Encoding.UTF8.GetString(model.Data);
                        }
                        catch (Exception ex)
                        {
                            Selvivik.Common.Logging.Logger4Net.WriteException(ex);
                            xml = System.Text.Encoding.Default.GetString(model.Data);
                        }
                    }
                    // Passing isText as true always selects the plain text box in ViewXml.
                    ViewXml(true, xml, "Web Response Content");
                }
            }
            catch (Exception ex)
            {
                Selvivik.Common.Logging.Logger4Net.WriteException(ex);
            }
        }

        private void ViewXml(bool isText, string xml, string header)
        {
            try
            {
                // Builds a fixed-size modal RadWindow owned by the main window, centred on it and
                // not resizable. The content goes inside a ScrollViewer so long text can scroll.
                ScrollViewer main = new ScrollViewer();
                RadWindow _xmlViewer = new RadWindow();
                _xmlViewer.Header = header;
                _xmlViewer.Height = 640;
                _xmlViewer.Width = 850;
                _xmlViewer.Owner = Application.Current.MainWindow;
                _xmlViewer.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                _xmlViewer.ResizeMode = ResizeMode.NoResize;
                try
                {
                    string regex = "";
                    xml = System.Text.RegularExpressions.Regex.Replace(xml, regex,
                                   "", System.Text.RegularExpressions.RegexOptions.Compiled);
                }
                catch
                {
                }
                // ShowDialog blocks until the window is closed, so the command does not return
                // while the window is open.
                if (isText)
                {
                    TextBox tb1 = new TextBox { Text = xml, TextWrapping = TextWrapping.Wrap, VerticalContentAlignment = VerticalAlignment.Top, HorizontalScrollBarVisibility = ScrollBarVisibility.Auto, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
                    tb1.Height = 600;
                    tb1.Width = 800;
                    main.Content = tb1;
                    _xmlViewer.Content = main;
                    _xmlViewer.ShowDialog();
                }
                else
                {
                    try
                    {
                        // When isText is false, the string is parsed as XML and shown in
                        // ViewSchemaWindow. Content that does not parse falls back to the same
                        // text display.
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
                    }
                    catch
                    {
                        TextBox tb1 = new TextBox { Text = xml, TextWrapping = TextWrapping.Wrap, VerticalContentAlignment = VerticalAlignment.Top, HorizontalScrollBarVisibility = ScrollBarVisibility.Auto, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
                        tb1.Height = 600;
                        tb1.Width = 800;
                        main.Content = tb1;
                        _xmlViewer.Content = main;
                        _xmlViewer.ShowDialog();
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors while building or showing the windows are only logged; no alert is shown.
                Selvivik.Common.Logging.Logger4Net.WriteException(ex);
            }
        }

        private ObservableCollection<ColumnDefinition> GetColumnCollection(bool isRunHistory)
        {
            // Columns appear in the order they are added. Each binding path is a plain string that
            // has to match a WebResponseModel property name exactly, such as Ignore_time or
            // CurrentRun. A mismatch leaves the column empty instead of failing at build time.
            ObservableCollection<ColumnDefinition> columnReturnCollection = new ObservableCollection<ColumnDefinition>();

            columnReturnCollection.Add(new ColumnDefinition() { Header = "RequestType", DataMemberBinding = new Binding("RequestType"), IsFilterable = true, IsSorteable = true, IsReadOnly = true, IsGroupable = true });
            columnReturnCollection.Add(new ColumnDefinition() { Header = "PageName", DataMemberBinding = new Binding("PageName"), IsFilterable = true, IsSorteable = true, IsReadOnly = true, IsGroupable = true });
            columnReturnCollection.Add(new ColumnDefinition() { Header = "Format", DataMemberBinding = new Binding("Format"), IsFilterable = true, IsSorteable = true, IsReadOnly = true, IsGroupable = true });
            columnReturnCollection.Add(new ColumnDefinition() { Header = "Run", DataMemberBinding = new Binding("CurrentRun"), IsFilterable = true, IsSorteable = true, IsReadOnly = true, IsGroupable = true });
            columnReturnCollection.Add(new ColumnDefinition() { Header = "User", DataMemberBinding = new Binding("User"), IsFilterable = true, IsSorteable = true, IsReadOnly = true, IsGroupable = true });
            columnReturnCollection.Add(new ColumnDefinition() { Header = "Status Code", DataMemberBinding = new Binding("StatusCode"), IsFilterable = true, IsSorteable = true, IsReadOnly = true, IsGroupable = true });
            columnReturnCollection.Add(new ColumnDefinition() { Header = "Content Length", DataMemberBinding = new Binding("ContentLength"), IsFilterable = true, IsSorteable = true, IsReadOnly = true, IsGroupable = true });
            columnReturnCollection.Add(new ColumnDefinition() { Header = "StartTime", DataMemberBinding = new Binding("StartTime"), IsFilterable = true, IsSorteable = true, IsReadOnly = true, IsGroupable = true });
            columnReturnCollection.Add(new ColumnDefinition() { Header = "EndTime", DataMemberBinding = new Binding("EndTime"), IsFilterable = true, IsSorteable = true, IsReadOnly = true, IsGroupable = true });
            columnReturnCollection.Add(new ColumnDefinition() { Header = "TotalTime", DataMemberBinding = new Binding("TotalTime"), IsFilterable = true, IsSorteable = true, IsReadOnly = true, IsGroupable = true });
            columnReturnCollection.Add(new ColumnDefinition() { Header = "IgnoreTime", DataMemberBinding = new Binding("Ignore_time"), IsFilterable = true, IsSorteable = true, IsReadOnly = true, IsGroupable = true });
            if (!isRunHistory)
            {
                // These two columns render a hyperlink template in every row instead of a bound
                // value.
                columnReturnCollection.Add(new ColumnDefinition() { Header = "View Response Text", CellDataTemplate = CreateWebResponseTextTemplate(), IsReadOnly = false });
                columnReturnCollection.Add(new ColumnDefinition() { Header = "View Response File", CellDataTemplate = CreateWebResponseHtmlTemplate(), IsReadOnly = false });
            }
            try
            {
                // Parameters is the last column and, unlike the other bound columns, it is not
                // read-only.
                columnReturnCollection.Add(new ColumnDefinition() { Header = "Parameters", DataMemberBinding = new Binding("Parameters"), IsFilterable = true, IsSorteable = true, IsReadOnly = false, IsGroupable = true });
            }
            catch
            {

            }


            return columnReturnCollection;
        }
        private DataTemplate CreateWebResponseTextTemplate()
        {
            // The template is parsed at runtime from UTF-8 bytes. Its Hyperlink walks up to the
            // enclosing GridViewDataControl, runs WebResponseTextCommand on that control's
            // DataContext and passes the row item itself as the parameter. The telerik and x
            // namespace declarations are needed for that ancestor lookup to resolve.
            string baseTemplate = @"<DataTemplate x:Key='RowDetailsTemplate'
                      xmlns=""http://schemas.microsoft.com/winfx/2006/xaml/presentation""
                      xmlns:telerik='http://schemas.telerik.com/2008/xaml/presentation'
                      xmlns:x=""http://schemas.microsoft.com/winfx/2006/xaml"">
                            <TextBlock>
                            <Hyperlink Command='{Binding RelativeSource={RelativeSource FindAncestor, AncestorType={x:Type telerik:GridViewDataControl}}, Path=DataContext.WebResponseTextCommand}'  CommandParameter='{Binding}' >
                                 View Text
                            </Hyperlink>
                          </TextBlock>
                        </DataTemplate>";

            UTF8Encoding encoding = new UTF8Encoding();
            Byte[] contentBytes = encoding.GetBytes(baseTemplate);
            MemoryStream stream = new MemoryStream(contentBytes);
            // Each call parses the markup again, so every column gets its own template instance.
            return (DataTemplate)System.Windows.Markup.XamlReader.Load(stream);
        }
        private DataTemplate CreateWebResponsePDFTemplate()
        {
            // Same as the response-file template, with a View PDF label, and bound to
            // WebResponseHtmlCommand.
            string baseTemplate = @"<DataTemplate x:Key='RowDetailsTemplate'
                      xmlns=""http://schemas.microsoft.com/winfx/2006/xaml/presentation""
                      xmlns:telerik='http://schemas.telerik.com/2008/xaml/presentation'
                      xmlns:x=""http://schemas.microsoft.com/winfx/2006/xaml"">
                            <TextBlock>
                            <Hyperlink Command='{Binding RelativeSource={RelativeSource FindAncestor, AncestorType={x:Type telerik:GridViewDataControl}}, Path=DataContext.WebResponseHtmlCommand}'  CommandParameter='{Binding}' >
                                 View PDF
                            </Hyperlink>
                          </TextBlock>
                        </DataTemplate>";

            UTF8Encoding encoding = new UTF8Encoding();
            Byte[] contentBytes = encoding.GetBytes(baseTemplate);
            MemoryStream stream = new MemoryStream(contentBytes);
            return (DataTemplate)System.Windows.Markup.XamlReader.Load(stream);
        }
        private DataTemplate CreateWebResponseHtmlTemplate()
        {
            // Bound to WebResponseHtmlCommand, so a click runs WebResponseHtmlAction for that row.
            string baseTemplate = @"<DataTemplate x:Key='RowDetailsTemplate'
                      xmlns=""http://schemas.microsoft.com/winfx/2006/xaml/presentation""
                      xmlns:telerik='http://schemas.telerik.com/2008/xaml/presentation'
                      xmlns:x=""http://schemas.microsoft.com/winfx/2006/xaml"">
                            <TextBlock>
                            <Hyperlink Command='{Binding RelativeSource={RelativeSource FindAncestor, AncestorType={x:Type telerik:GridViewDataControl}}, Path=DataContext.WebResponseHtmlCommand}'  CommandParameter='{Binding}' >
                                 View Response File
                            </Hyperlink>
                          </TextBlock>
                        </DataTemplate>";

            UTF8Encoding encoding = new UTF8Encoding();
            Byte[] contentBytes = encoding.GetBytes(baseTemplate);
            MemoryStream stream = new MemoryStream(contentBytes);
            return (DataTemplate)System.Windows.Markup.XamlReader.Load(stream);
        }
         
        private DataTemplate GetContentTemplate()
        {
            // A wrapping, scrollable TextBox bound to the DataContext of the enclosing RadWindow,
            // so it shows that DataContext as text.
            string baseTemplate = @"<DataTemplate x:Key='WebResponseDetails'
                      xmlns=""http://schemas.microsoft.com/winfx/2006/xaml/presentation""
                      xmlns:telerik='http://schemas.telerik.com/2008/xaml/presentation'
                      xmlns:x=""http://schemas.microsoft.com/winfx/2006/xaml"">
                            <Grid Margin='10'>
                              <TextBox Text='{Binding RelativeSource={RelativeSource FindAncestor, AncestorType={x:Type telerik:RadWindow}}, Path=DataContext}' AcceptsReturn='True' TextWrapping='Wrap' VerticalScrollBarVisibility='Visible'/>
                            </Grid>
                        </DataTemplate>";

            UTF8Encoding encoding = new UTF8Encoding();
            Byte[] contentBytes = encoding.GetBytes(baseTemplate);
            MemoryStream stream = new MemoryStream(contentBytes);
            return (DataTemplate)XamlReader.Load(stream);
        }
    }
}
