/*
 * Edits the e-mail templates for a test plan type in two rich text editors: txtEmailTemp holds the
 * summary template (MainTemplate) and txtDetailsTemp holds the details template (SubPassTemplate)
 * of the view model's SelectedTpType. Changing the combo box clears the controls, then loads both
 * templates and fills each placeholder list from the TPData list matched to the test plan name.
 * Double-clicking a list item inserts it in square brackets at the editor caret. Lost-focus and
 * selection-changed handlers copy the editor text back into the template properties, so the view
 * model always holds the latest edit. Every handler reads the shared EmailTemplateViewModel from
 * DataContext, which the Loaded handler creates when none is set.
 */
using System;
using System.Collections.Generic;


using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Xml.Linq;
using Selvivik.Common.Logging;
using Selvivik.Entities;
using Telerik.Windows.Controls;
using Selvivik.Data;
using Selvivik.Common.Events;
using Selvivik.Common;

namespace Selvivik.Controls.Views
{
    public partial class TPRunEmail : UserControl, IView
    {
        #region Variables

       /// <summary>
       /// Holds "main" or "sub", naming the template whose placeholder list was bound last;
       /// BindSummaryListItems receives it as a parameter of the same name, which shadows this
       /// field inside that method.
       /// </summary>
       public string tempType = "";

        #endregion

        #region Constructor

        public TPRunEmail()
        {
            InitializeComponent();
            // The view model is created on Loaded rather than here, so a data context assigned
            // before the control loads is kept.
            this.Loaded += EmailTemplate_Loaded;
            // Both calls run on the shared TestPlansData instance every time a view is
            // constructed, before any default template can be requested.
            TestPlansData.Instance.loadDefaultScript();
            TestPlansData.Instance.GetDynamicProperties();
        }
        #endregion

        #region IView interface Implementation

        public IViewModel DataSource
        {
            get { return (IViewModel)this.DataContext; }
            set { this.DataContext = value; }
        }

        /// <summary>
        /// The owner is handed to the view model by InitializeViewSource and to the alert windows
        /// raised when an insertion is rejected.
        /// </summary>
        ContentControl _ownerWindow;
        public ContentControl OwnerWindow
        {
            get
            {
                return _ownerWindow;
            }
            set
            {
                _ownerWindow = value;
            }
        }

        public void InitializeViewSource()
        {

            // Unlike the Loaded handler, which passes this control as the owner, this passes
            // OwnerWindow, which stays null until it is set.
            this.DataContext = new Selvivik.Controls.ViewModel.EmailTemplateViewModel(this.OwnerWindow);
        }
        #endregion

        #region IView Interface 
        public void SetCurrentStep(ProgressBarItem step)
        {
            
        }


        #endregion
        /// <summary>
        /// Replaces one template with the default for the selected test plan name: the rbiSummary
        /// item decides whether the summary template or the details template is replaced, and any
        /// failure leaves the editors unchanged.
        /// </summary>
        private void LoadDefaultTemplate(object obj)
        {
            try
            {

                string templateContent = "", templatsubContent = "";

                var dataContext = ((Selvivik.Controls.ViewModel.EmailTemplateViewModel)this.DataContext);
                // The summary content is the return value and the details content comes back
                // through the ref argument; both start out as empty strings.
                templateContent = TestPlansData.Instance.LoadDefaultTemplate(dataContext.SelectedTpType.TestPlanName, this.rbiSummary.IsSelected, false, ref templatsubContent);

                try
                {
                    // Parsing and printing again re-indents valid XML, so "<a><b/></a>" becomes
                    // "<a>", an indented "<b />" and "</a>" on separate lines; content that does
                    // not parse is kept unchanged because the exception is swallowed.
                    templateContent = XElement.Parse(templateContent).ToString();
                }
                catch { }

                try
                {
                    templatsubContent = XElement.Parse(templatsubContent).ToString();
                }
                catch { }

                // Only the chosen template's property and editor are replaced; the other template
                // keeps its current text.
                if (this.rbiSummary.IsSelected)
                {
                    FlowDocument doc = new FlowDocument();
                    doc.Blocks.Add(new Paragraph(new Run(templateContent)));
                    dataContext.SelectedTpType.MainTemplate = templateContent;
                    // The default is shown as a single plain-text run, so the XML appears as
                    // literal text rather than as formatting.
                    this.txtEmailTemp.Document = doc;                   
                }
                else
                {
                    FlowDocument doc = new FlowDocument();
                    doc.Blocks.Add(new Paragraph(new Run(templatsubContent)));
                    dataContext.SelectedTpType.SubPassTemplate = templatsubContent;
                    this.txtDetailsTemp.Document = doc;                    
                }

                // A subject that is already set is kept; only an empty one gets the default text
                // with its [TestPlanName] placeholder.
                dataContext.SelectedTpType.SubjectTemplate = string.IsNullOrEmpty(dataContext.SelectedTpType.SubjectTemplate) ? "Test Plan [TestPlanName] run completed" : dataContext.SelectedTpType.SubjectTemplate;
                this.txtSubjectTemp.Text = dataContext.SelectedTpType.SubjectTemplate;

            }
            catch (Exception)
            {
            }

        }
        /// <summary>
        /// Resets the subject box and both placeholder lists; the editors are left alone because
        /// the bind methods replace their documents afterwards.
        /// </summary>
        private void clerControls()
        {
            this.txtSubjectTemp.Text = string.Empty;
           

            this.listbxSummaryItems.Items.Clear();
            this.listbxDetailsItems.Items.Clear();

           

            // With no selection, the double-click handlers' SelectedIndex guard does nothing until
            // the user picks an item again.
            this.listbxSummaryItems.SelectedIndex = -1;
            this.listbxDetailsItems.SelectedIndex = -1;


        }
        /// <summary>
        /// Returns the whole document's plain text with line breaks stripped from both ends. A
        /// TextRange over a document ends with a paragraph break, so "Hello" comes back as
        /// "Hello\r\n": the '\r' trim leaves it alone because it ends in '\n', the '\n' trim gives
        /// "Hello\r", and the final trim gives "Hello". Line breaks between paragraphs are kept.
        /// </summary>
        private string Get_RichText_Content(RichTextBox rtbtext)
        {
            string templatecontent = string.Empty;
            try
            {

                TextRange textRange = new TextRange(rtbtext.Document.ContentStart, rtbtext.Document.ContentEnd);
                templatecontent = textRange.Text;
                string carriage = templatecontent.Trim('\r');
                string newlinefeed = carriage.Trim('\n'); ;

                templatecontent = newlinefeed.Trim('\r', '\n');
            }
            catch (Exception ex)
            {
                // On a failure the error is logged and the value assigned so far is returned,
                // which is the empty string if the range could not be read.
                Logger4Net.WriteException(ex);
            }
            return templatecontent;

        }
        /// <summary>
        /// Shows the selected type's MainTemplate in the summary editor and rebuilds the summary
        /// placeholder list. A null MainTemplate makes the ToString call throw, and the outer catch
        /// then leaves the editor as it was with the list empty.
        /// </summary>
        private void bindSummaryTemplate(string TestPlaneName)
        {
            try
            {
                    var dataContext = ((Selvivik.Controls.ViewModel.EmailTemplateViewModel)this.DataContext);
                dataContext.IsExpanderSummary = true;
                this.listbxSummaryItems.Items.Clear();
                // Whitespace-only templates take the else branch and are shown untrimmed.
                if (!string.IsNullOrEmpty(dataContext.SelectedTpType.MainTemplate.ToString().Trim()))
                {
                    string strXml = dataContext.SelectedTpType.MainTemplate.ToString().Trim();
                    try
                    {
                        // The named entity &nbsp; is not predefined in XML, while the numeric
                        // reference &#160; is the same non-breaking space and parses, so the
                        // stored template is rewritten in that form.
                        dataContext.SelectedTpType.MainTemplate = strXml.Replace("&nbsp;", "&#160;").ToString();
                    }
                    catch (System.Xml.XmlException)
                    {
                        // This branch collapses doubled apostrophes before storing, turning
                        // "it''s" into "it's".
                        strXml = strXml.Replace("''", "'");
                        dataContext.SelectedTpType.MainTemplate = strXml.Replace("&nbsp;", "&#160;").ToString();
                    }
                    string templatecontent = dataContext.SelectedTpType.MainTemplate;
                    FlowDocument document = new FlowDocument();
                    document.Blocks.Add(new Paragraph(new Run(templatecontent)));
                    TextRange range = new TextRange(document.ContentStart, document.ContentEnd);
                    this.txtEmailTemp.Document = document;
                }
                else
                {
                    FlowDocument document = new FlowDocument();
                    document.Blocks.Add(new Paragraph(new Run(dataContext.SelectedTpType.MainTemplate.ToString())));
                    this.txtEmailTemp.Document = document;
                }
                
                this.listbxSummaryItems.Items.Clear();

                

                // Marks the summary template so that BindSummaryListItems fills
                // listbxSummaryItems.
                tempType = "main";
               
                
                BindSummaryListItems(TestPlaneName, tempType);

              
               
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Same steps as bindSummaryTemplate for SubPassTemplate and the details editor, except
        /// that the template is stored untrimmed and the summary expander flag is not touched.
        /// </summary>
        private void bindDetailsTemplate(string TestPlaneName)
        {
            try
            {
                
                    var dataContext = ((Selvivik.Controls.ViewModel.EmailTemplateViewModel)this.DataContext);
                this.listbxDetailsItems.Items.Clear();
                if (!string.IsNullOrEmpty(dataContext.SelectedTpType.SubPassTemplate.ToString().Trim()))
                {
                    string strXml = dataContext.SelectedTpType.SubPassTemplate.ToString();
                    try
                    {
                        dataContext.SelectedTpType.SubPassTemplate = strXml.Replace("&nbsp;", "&#160;").ToString();
                    }
                    catch (System.Xml.XmlException)
                    {
                        strXml = strXml.Replace("''", "'");
                        dataContext.SelectedTpType.SubPassTemplate = strXml.Replace("&nbsp;", "&#160;").ToString();
                    }

                    string templatecontent = dataContext.SelectedTpType.SubPassTemplate;
                    FlowDocument document = new FlowDocument();
                    document.Blocks.Add(new Paragraph(new Run(templatecontent)));
                    TextRange range = new TextRange(document.ContentStart, document.ContentEnd);
                    this.txtDetailsTemp.Document = document;
                }
                else
                {
                     FlowDocument document = new FlowDocument();
                     document.Blocks.Add(new Paragraph(new Run(dataContext.SelectedTpType.SubPassTemplate.ToString())));
                     this.txtDetailsTemp.Document = document;
                }

              
                // Marks the details template so that BindSummaryListItems fills
                // listbxDetailsItems.
                tempType = "sub";
                this.listbxDetailsItems.Items.Clear();
                BindSummaryListItems(TestPlaneName, tempType);

            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Picks a placeholder list from TPData using the selected type's TestPlanName and the
        /// template type, clears the matching list box, then copies the items into it.
        /// </summary>
        private void BindSummaryListItems(string textTemplate, string tempType)
        {
           

            List<String> summmaryItemsList = null;

            var dataContext = ((Selvivik.Controls.ViewModel.EmailTemplateViewModel)this.DataContext);
            // "main" selects the summary lists and any other value selects the details lists; for
            // example, "BI_Report" with "main" gives ReportSummaryTpList, and with "sub" gives
            // ReportDetailsTpList.
            if (tempType == "main")
            {
                // A name outside this chain leaves the list null, so the Count check below throws;
                // the bind methods' catch then ends the binding, while
                // txtDetailsTemp_SelectionChanged has no catch.
                if (dataContext.SelectedTpType.TestPlanName == "BI_Dashboard")
                {
                    summmaryItemsList = dataContext.TPData.DashboardSummaryTpList;
                }
                else if (dataContext.SelectedTpType.TestPlanName == "BI_Report")
                {
                    summmaryItemsList = dataContext.TPData.ReportSummaryTpList;
                }
                else if (dataContext.SelectedTpType.TestPlanName == "BI_Upgrade")
                {
                    summmaryItemsList = dataContext.TPData.UpgradeSummaryTpList;
                }
                else if (dataContext.SelectedTpType.TestPlanName == "BI_Stress")
                {
                    summmaryItemsList = dataContext.TPData.StressSummaryTpList;
                }
                else if (dataContext.SelectedTpType.TestPlanName == "BI_Catalog")
                {
                    summmaryItemsList = dataContext.TPData.CatalogSummaryTpList;
                }
                else if (dataContext.SelectedTpType.TestPlanName == "BI_PhysicalQuery")
                {
                    summmaryItemsList = dataContext.TPData.PhyQuerySummaryTpList;
                }
                else if (dataContext.SelectedTpType.TestPlanName == "BI_SubjectArea")
                {
                    summmaryItemsList = dataContext.TPData.SASummaryTpList;
                }
                else if (dataContext.SelectedTpType.TestPlanName == "BI_Performance")
                {
                    summmaryItemsList = dataContext.TPData.PerfSummaryTpList;
                }
                else if (dataContext.SelectedTpType.TestPlanName == "BI_Security")
                {
                    summmaryItemsList = dataContext.TPData.SecuritySummaryTpList;
                }
                else if (dataContext.SelectedTpType.TestPlanName == "BI_DataCompare")
                {
                    summmaryItemsList = dataContext.TPData.dctpSummaryTpList;
                }
                else if (dataContext.SelectedTpType.TestPlanName == "BI_Functional")
                {
                    summmaryItemsList = dataContext.TPData.FTPSummaryTpList;
                }
                else if (dataContext.SelectedTpType.TestPlanName == "PowerBI_Report")
                {
                    summmaryItemsList = dataContext.TPData.PBIReportSummaryTpList;
                }
                else if (dataContext.SelectedTpType.TestPlanName == "PowerBI_Stress")
                {
                    summmaryItemsList = dataContext.TPData.PBIStressSummaryTpList;
                }
                // Clearing before adding keeps repeated calls, which the selection-changed
                // handlers make often, from duplicating the items.
                this.listbxSummaryItems.Items.Clear();
            }
            else
            {
                if (dataContext.SelectedTpType.TestPlanName == "BI_Dashboard")
                {
                    summmaryItemsList = dataContext.TPData.DashboardDetailsTpList;
                }
                else if (dataContext.SelectedTpType.TestPlanName == "BI_Report")
                {
                    summmaryItemsList = dataContext.TPData.ReportDetailsTpList;
                }
                else if (dataContext.SelectedTpType.TestPlanName == "BI_Upgrade")
                {
                    summmaryItemsList = dataContext.TPData.UpgradeDetailsTpList;
                }
                else if (dataContext.SelectedTpType.TestPlanName == "BI_Stress")
                {
                    summmaryItemsList = dataContext.TPData.StressDetailsTpList;
                }
                else if (dataContext.SelectedTpType.TestPlanName == "BI_Catalog")
                {
                    summmaryItemsList = dataContext.TPData.CatalogDetailsTpList;
                }
                else if (dataContext.SelectedTpType.TestPlanName == "BI_PhysicalQuery")
                {
                    summmaryItemsList = dataContext.TPData.PhyQueryDetailsTpList;
                }
                else if (dataContext.SelectedTpType.TestPlanName == "BI_SubjectArea")
                {
                    summmaryItemsList = dataContext.TPData.SADetailsTpList;
                }
                else if (dataContext.SelectedTpType.TestPlanName == "BI_Performance")
                {
                    summmaryItemsList = dataContext.TPData.PerfDetailsTpList;
                }
                else if (dataContext.SelectedTpType.TestPlanName == "BI_Security")
                {
                    summmaryItemsList = dataContext.TPData.SecurityDetailsTpList;
                }
                else if (dataContext.SelectedTpType.TestPlanName == "BI_DataCompare")
                {
                    summmaryItemsList = dataContext.TPData.dctpDetailsTpList;
                }
                else if (dataContext.SelectedTpType.TestPlanName == "BI_Functional")
                {
                    summmaryItemsList = dataContext.TPData.FTPDetailsTpList;
                }
                else if (dataContext.SelectedTpType.TestPlanName == "PowerBI_Report")
                {
                    summmaryItemsList = dataContext.TPData.PBIReportDetailsTpList;
                }
                else if (dataContext.SelectedTpType.TestPlanName == "PowerBI_Stress")
                {
                    summmaryItemsList = dataContext.TPData.PBIStressDetailsTpList;
                }
                // The details list box is cleared here for the same reason the summary one is.
                this.listbxDetailsItems.Items.Clear();
            }



            // An empty source list leaves the just-cleared list box empty.
            if (summmaryItemsList.Count > 0)
            {
                foreach (var item in summmaryItemsList)
                {
                    if (tempType == "main")
                    {
                        this.listbxSummaryItems.Items.Add(item);
                    }
                    else
                    {
                        this.listbxDetailsItems.Items.Add(item);
                    }
                }
            }
        }
        /// <summary>
        /// A view model is created only when DataContext is null or of another type, so one set by
        /// InitializeViewSource or by a parent survives.
        /// </summary>
        private void EmailTemplate_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.DataContext == null || !(this.DataContext is ViewModel.EmailTemplateViewModel))
            {
                this.DataContext = new Selvivik.Controls.ViewModel.EmailTemplateViewModel(this); 
            }
        }

        /// <summary>
        /// Saves the summary editor's text, trimmed, into MainTemplate when the editor loses focus;
        /// an empty editor stores "".
        /// </summary>
        private void txtEmailTemp_LostFocus(object sender, RoutedEventArgs e)
        {
            var dataContext = ((Selvivik.Controls.ViewModel.EmailTemplateViewModel)this.DataContext);
            string Content = Get_RichText_Content(this.txtEmailTemp);
            dataContext.SelectedTpType.MainTemplate = string.IsNullOrEmpty(Content) ? "" : Content.Trim();
        }

        /// <summary>
        /// Same as the summary editor's lost-focus handler, writing into SubPassTemplate.
        /// </summary>
        private void txtDetailsTemp_LostFocus(object sender, RoutedEventArgs e)
        {
            
                var dataContext = ((Selvivik.Controls.ViewModel.EmailTemplateViewModel)this.DataContext);
            string Content = Get_RichText_Content(this.txtDetailsTemp);
            dataContext.SelectedTpType.SubPassTemplate = string.IsNullOrEmpty(Content) ? "" : Content.Trim();
        }

        /// <summary>
        /// Order matters here: controls are cleared first, then the subject is shown, then each
        /// template is bound with its list. Any exception stops the remaining steps without a
        /// message.
        /// </summary>
        private void RadComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            try
            {
                
                    var dataContext = ((Selvivik.Controls.ViewModel.EmailTemplateViewModel)this.DataContext);
                clerControls();
                this.txtSubjectTemp.Text = string.IsNullOrEmpty(dataContext.SelectedTpType.SubjectTemplate) ? "" : dataContext.SelectedTpType.SubjectTemplate;
                bindSummaryTemplate(dataContext.SelectedTpType.TestPlanName);
                bindDetailsTemplate(dataContext.SelectedTpType.TestPlanName);
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// The subject is stored exactly as typed, without trimming.
        /// </summary>
        private void txtSubjectTemp_LostFocus(object sender, RoutedEventArgs e)
        {
            var dataContext = ((Selvivik.Controls.ViewModel.EmailTemplateViewModel)this.DataContext);
            dataContext.SelectedTpType.SubjectTemplate = this.txtSubjectTemp.Text;
        }

        /// <summary>
        /// Inserts the selected placeholder in square brackets at the details editor's caret, so
        /// double-clicking TestPlanName adds "[TestPlanName]", and then stores the result in
        /// SubPassTemplate.
        /// </summary>
        private void listbxDetailsItems_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (this.listbxDetailsItems.SelectedIndex > -1)
            {
                var dataContext = ((Selvivik.Controls.ViewModel.EmailTemplateViewModel)this.DataContext);
                var listBoxItem = this.listbxDetailsItems.SelectedItem.ToString();
                // A snapshot taken before the insertion; it is used to rebuild the editor if
                // reading the result raises an XmlException.
                string templatecontent = Get_RichText_Content(this.txtDetailsTemp);
                
              
                    this.txtDetailsTemp.CaretPosition.InsertTextInRun("[" + listBoxItem + "]");
                    try
                    {
                        string strxml = Get_RichText_Content(this.txtDetailsTemp);
                    }
                        catch (System.Xml.XmlException)
                    {
                            // The editor is rebuilt from the snapshot as a single plain paragraph,
                            // so any formatting it had before is lost.
                            Rules.AlertWindow.Alert("Value is not supported at the current position", OwnerWindow);
                            FlowDocument document = new FlowDocument();
                            document.Blocks.Add(new Paragraph(new Run(templatecontent)));
                            TextRange range = new TextRange(document.ContentStart, document.ContentEnd);
                            this.txtDetailsTemp.Document = document;
                    }
                    catch (Exception ex)
                    {
                        Selvivik.Common.Logging.Logger4Net.WriteException(ex);
                    }
              
                // Stores the editor text after the insertion, or after the restore.
                dataContext.SelectedTpType.SubPassTemplate = Get_RichText_Content(this.txtDetailsTemp);
            }
            // Clearing the selection means the next double-click needs a fresh pick, and the same
            // item can be inserted again.
            this.listbxDetailsItems.SelectedIndex = -1;
        }

        /// <summary>
        /// Mirrors the details double-click handler for the summary editor and MainTemplate.
        /// </summary>
        private void listbxSummaryItems_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (this.listbxSummaryItems.SelectedIndex > -1)
            {
                var dataContext = ((Selvivik.Controls.ViewModel.EmailTemplateViewModel)this.DataContext);
                var listBoxItem = this.listbxSummaryItems.SelectedItem.ToString();
                string templatecontent = Get_RichText_Content(this.txtEmailTemp);

                // InsertTextInRun places the bracketed text into the text run at the caret.
                this.txtEmailTemp.CaretPosition.InsertTextInRun("[" + listBoxItem + "]");
                try
                {
                    string strxml = Get_RichText_Content(this.txtEmailTemp);
                }
                   
                    catch (System.Xml.XmlException)
                {
                    Rules.AlertWindow.Alert("Value is not supported at the current position", OwnerWindow);
                    FlowDocument document = new FlowDocument();
                    document.Blocks.Add(new Paragraph(new Run(templatecontent)));
                    TextRange range = new TextRange(document.ContentStart, document.ContentEnd);
                    this.txtEmailTemp.Document = document;
                }

                catch (Exception ex)
                {
                    Selvivik.Common.Logging.Logger4Net.WriteException(ex);
                }
                dataContext.SelectedTpType.MainTemplate = Get_RichText_Content(this.txtEmailTemp);
            }
            this.listbxSummaryItems.SelectedIndex = -1;
        
        }

        /// <summary>
        /// Runs on every caret or selection change in the summary editor: stores the edited text,
        /// re-indents it when it parses as XML, and rebuilds the summary placeholder list each
        /// time. An empty editor skips all of this, and any exception is swallowed.
        /// </summary>
        private void txtEmailTemp_SelectionChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                    var dataContext = ((Selvivik.Controls.ViewModel.EmailTemplateViewModel)this.DataContext);
                string strXml = Get_RichText_Content(this.txtEmailTemp);
                string strnewXml = "";
                if (!string.IsNullOrEmpty(strXml))
                {
                    // When the first store succeeds the flag stays true and strnewXml stays empty,
                    // so the editor text itself is used below.
                    bool xmlflag = false;
                    try
                    {
                        dataContext.SelectedTpType.MainTemplate = strXml.Replace("&nbsp;", "&#160;").ToString();
                        xmlflag = true;
                    }
                    catch(System.Xml.XmlException)
                    {
                        xmlflag = false;
                    }
                    // The fallback clears the editor and writes the cleaned text back through
                    // Selection.Text, so the editor shows what was stored.
                    if (!xmlflag)
                    {
                        strXml = strXml.Replace("''", "'");
                        dataContext.SelectedTpType.MainTemplate = strXml.Replace("&nbsp;", "&#160;").ToString();
                        strnewXml = dataContext.SelectedTpType.MainTemplate.ToString();
                        this.txtEmailTemp.Document.Blocks.Clear();
                        this.txtEmailTemp.Selection.Text = strnewXml.Trim();

                    }
                    tempType = "main";

                    // An empty strnewXml means no fallback ran, and the editor text in strXml is
                    // taken instead.
                    strnewXml = strnewXml == "" ? strXml : strnewXml;

                    try
                    {
                        // Valid XML is replaced by its indented form; anything that does not parse
                        // is stored unchanged.
                        strnewXml = XElement.Parse(strnewXml).ToString();
                    }
                    catch { }

                    dataContext.SelectedTpType.MainTemplate = strnewXml;

                    BindSummaryListItems(dataContext.SelectedTpType.TestPlanName, tempType);
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// The details counterpart of txtEmailTemp_SelectionChanged, writing SubPassTemplate and
        /// the details list. It has no outer catch, so an exception, such as one from an unlisted
        /// test plan name, leaves this handler.
        /// </summary>
        private void txtDetailsTemp_SelectionChanged(object sender, RoutedEventArgs e)
        {
            var dataContext = ((Selvivik.Controls.ViewModel.EmailTemplateViewModel)this.DataContext);
            string strXml = Get_RichText_Content(this.txtDetailsTemp);
            string strnewXml = "";
            if (!string.IsNullOrEmpty(strXml))
            {
                try
                {
                    dataContext.SelectedTpType.SubPassTemplate = strXml.Replace("&nbsp;", "&#160;").ToString();
                }
                catch (System.Xml.XmlException)
                {
                    strXml = strXml.Replace("''", "'");
                    dataContext.SelectedTpType.SubPassTemplate = strXml.Replace("&nbsp;", "&#160;").ToString();
                    strnewXml = dataContext.SelectedTpType.SubPassTemplate.ToString();
                    this.txtDetailsTemp.Document.Blocks.Clear();
                    this.txtDetailsTemp.Selection.Text = strnewXml.Trim();
                }
                // Marks the details template so that BindSummaryListItems fills
                // listbxDetailsItems.
                tempType = "sub";

                strnewXml = strnewXml == "" ? strXml : strnewXml;

                try
                {
                    strnewXml = XElement.Parse(strnewXml).ToString();
                }
                catch { }
                dataContext.SelectedTpType.SubPassTemplate = strnewXml;
                BindSummaryListItems(dataContext.SelectedTpType.TestPlanName, tempType);
            }
        }

        private void btnLoadDefaultTemp_Click(object sender, RoutedEventArgs e)
        {
            // The argument is ignored by LoadDefaultTemplate, so null is passed.
            LoadDefaultTemplate(null);
        }
    }
}
