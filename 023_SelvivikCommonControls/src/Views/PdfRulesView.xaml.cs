/*
 * Lets the user build rules from text selected in a loaded PDF. While the current document's
 * selection is subscribed, each selection change copies the page number, start and end indexes and
 * selected text into the view model's NewRule. Loading a document subscribes its selection, Add
 * and Edit subscribe it again, and Save and Cancel unsubscribe it. In the other direction, the
 * view model can move the viewer to a page, and picking a rule in the list asks it to highlight
 * that rule. InitializeViewSource must run before any handler that casts DataSource to
 * PdfRulesViewModel.
 */
using System;
using System.Linq;
using System.Security.Policy;
using System.Windows;
using System.Windows.Controls;
using System.Security.Permissions;
using Selvivik.CommonControls.ViewModel;
using Selvivik.Entities;
using Selvivik.Common.Logging;
using Telerik.Windows.Controls;
using Selvivik.ArchitectedInterfaces;
using Selvivik.CommonControls.Model;
using Selvivik.CommonControls.Model.Functional;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Documents.Fixed;
using Telerik.Windows.Documents.Fixed.FormatProviders;
using Telerik.Windows.Documents.Fixed.FormatProviders.Pdf;
using Telerik.Windows.Documents.Fixed.Model;
using Telerik.Windows.Documents.Fixed.Model.Editing;
using Telerik.Windows.Documents.Fixed.Text;
using Selvivik.Lib;
using Selvivik.Common.Data;
using Selvivik.Common.Events;
using Selvivik.Common;

namespace Selvivik.CommonControls.Views
{
    /// <summary>
    /// Interaction logic for PdfRulesView.xaml
    /// </summary>
    public partial class PdfRulesView: UserControl, IView
    {
        public PdfRulesView()
        {
            this.InitializeComponent();
            // pdfViewer exists only after InitializeComponent, so the handler can be hooked here
            // and not before.
            this.pdfViewer.DocumentChanged += pdfViewer_DocumentChanged;
            
        }
        /// <summary>
        /// Moves the selection handler from the replaced document to the new one, so selections in
        /// a closed document no longer write into the rule.
        /// </summary>
        void pdfViewer_DocumentChanged(object sender, DocumentChangedEventArgs e)
        {
            if (e.OldDocument != null)
            {
                e.OldDocument.Selection.SelectionChanged -= Selection_SelectionChanged;
            }

            if (e.NewDocument != null)
            {
                e.NewDocument.Selection.SelectionChanged += Selection_SelectionChanged;
            }
        }

        /// <summary>
        /// Returns the DataContext only when it implements IViewModel, otherwise null; the setter
        /// stores any value, null included.
        /// </summary>
        public IViewModel DataSource
        {
            get
            {
                if (this.DataContext != null && this.DataContext is IViewModel)
                {
                    return (IViewModel)this.DataContext;
                }
                else { return null; }

            }
            set
            {
                this.DataContext = value;
            }
        }
        public void InitializeViewSource()
        {
            // The view model gets the viewer's command descriptors, and the page-navigation event
            // is hooked before the view model becomes the DataContext.
            PdfRulesViewModel vsVM = new PdfRulesViewModel(this.pdfViewer.CommandDescriptors);
            vsVM.SetCurrentPageOnPdf += vm_SetCurrentPageOnPdf;
            DataSource = vsVM;
        }

        void Selection_SelectionChanged(object sender, EventArgs e)
        {
            // Any exception here is caught and dropped, for example when DataSource is not a
            // PdfRulesViewModel or NewRule is null, so the rule keeps its previous values.
            try
            {
                PdfRulesViewModel vm = (PdfRulesViewModel)DataSource;
                PdfRuleModel p= vm.NewRule;

                TextPosition startPosition = this.pdfViewer.Document.Selection.StartPosition;
                TextPosition endPosition = this.pdfViewer.Document.Selection.EndPosition;
                // The page comes from the page the viewer currently shows, not from the selection
                // positions.
                p.PageNumber = this.pdfViewer.CurrentPageNumber;
                p.StartIndex = startPosition.Index;
                p.EndIndex = endPosition.Index;
                p.SelectionText = this.pdfViewer.Document.Selection.GetSelectedText();
                // SelectionText and ConditionValue both start with the same selected text.
                p.ConditionValue = this.pdfViewer.Document.Selection.GetSelectedText();
            }
            catch (Exception)
            {
            }
        }
        void vm_SetCurrentPageOnPdf(object sender, CommonEventArgs e)
        {
            if (e != null && e.Data != null)
            {
                int page = 0;
                // If Data is not an integer, TryParse leaves page at 0: Data 3 moves the viewer to
                // page 3, while "abc" sets page 0.
                Int32.TryParse(e.Data.ToString(), out page);
                this.pdfViewer.CurrentPageNumber = page;
            }
        }

        public void SetCurrentStep(ProgressBarItem currentStep)
        {
            // The cast throws if DataSource is some other IViewModel type.
            if (this.DataSource != null && this.DataSource != null)
            {
                PdfRulesViewModel vsVM = (PdfRulesViewModel)DataSource;
                vsVM.CurrentStep_Mapping = currentStep;
            }
        }

        private void btnAddRule_Click(object sender, RoutedEventArgs e)
        {
            // Without a loaded document there is no selection to read, so an alert is shown and no
            // rule is created.
            if (this.pdfViewer.Document == null){
                RadWindow.Alert(new DialogParameters()
                {
                    Header = "Alert",
                    Content = new TextBlock()
                    {
                        Text = "PDF Document is Null. Rules can only be added if PDF is already loaded.".ToString(),
                        MaxWidth = 350,
                        TextWrapping = TextWrapping.Wrap,
                    },
                    Owner = Application.Current.MainWindow
                });
                return;
            }
            // Removing a handler that is not attached does nothing, so remove-then-add keeps
            // exactly one subscription however often the button is clicked.
            this.pdfViewer.Document.Selection.SelectionChanged -= Selection_SelectionChanged;
            this.pdfViewer.Document.Selection.SelectionChanged += Selection_SelectionChanged;
            PdfRulesViewModel vsVM = (PdfRulesViewModel)DataSource;
            PdfRuleModel p = new PdfRuleModel();
            // Resets the comparison type to the first entry, or to null when the collection is
            // empty.
            vsVM.SelectedComparisionType = vsVM.PDFCompareTypesCollection.FirstOrDefault();
            // Random.Next excludes its upper bound, so names run from Rule_1 to Rule_998, for
            // example Rule_417.
            p.Name = string.Format("Rule_{0}", new Random().Next(1, 999));
            vsVM.NewRule = p;
        }

        private void rulesList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.rulesList.SelectedItem != null)
            {
                PdfRuleModel r = this.rulesList.SelectedItem as PdfRuleModel;
                if (this.pdfViewer.Document == null) return;
                // A rule's page must exist in the loaded document: with 5 pages, a rule on page 7
                // is marked FILE_OR_LOCATION_NOT_VALID, its busy indicator is cleared and nothing
                // is highlighted.
                if (r.PageNumber > this.pdfViewer.Document.Pages.Count){
                    r.RunStatus = Selvivik.ArchitectedInterfaces.RunStatus.FILE_OR_LOCATION_NOT_VALID;
                    r.IsRunning.SetBusyIndicator(false);
                    return;
                }
                PdfRulesViewModel vsVM = (PdfRulesViewModel)DataSource;
                vsVM.HighlightSelection(r);
            }
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            if (this.pdfViewer.Document != null)
            {
                // After Cancel, later selections no longer overwrite the rule being edited.
                this.pdfViewer.Document.Selection.SelectionChanged -= Selection_SelectionChanged;
            }
        }

        private void SaveRule_Click(object sender, RoutedEventArgs e)
        {
            if (this.pdfViewer.Document != null)
            {
                // After Save, the stored rule's positions stay as saved and are not changed by
                // later selections.
                this.pdfViewer.Document.Selection.SelectionChanged -= Selection_SelectionChanged;
            }
        }

        private void btnEditRule_Click(object sender, RoutedEventArgs e)
        {
            if (this.pdfViewer.Document == null){
                RadWindow.Alert(new DialogParameters()
                {
                    Header = "Alert",
                    Content = new TextBlock()
                    {
                        Text = "PDF Document is Null. Rules can only be added if PDF is already loaded.".ToString(),
                        MaxWidth = 350,
                        TextWrapping = TextWrapping.Wrap,
                    },
                    Owner = Application.Current.MainWindow
                });
                return;
            }
            // Same single-subscription step as in Add, so selections made while editing update the
            // rule.
            this.pdfViewer.Document.Selection.SelectionChanged -= Selection_SelectionChanged;
            this.pdfViewer.Document.Selection.SelectionChanged += Selection_SelectionChanged;
            RadMenuItem menu = (RadMenuItem)sender;
            PdfRulesViewModel vsVM = (PdfRulesViewModel)DataSource;
            // The rule to edit travels as the menu item's CommandParameter.
            vsVM.EditRuleCommand.Execute(menu.CommandParameter);
        }
        private void viewResults_Click(object sender, RoutedEventArgs e)
        {
           RadMenuItem menu = (RadMenuItem)sender;
            PdfRulesViewModel vsVM = (PdfRulesViewModel)DataSource;
            // The menu item's CommandParameter identifies the rule whose differences are shown.
            vsVM.ViewRuleDifferencesCommand.Execute(menu.CommandParameter);
        }

        private void Get_Click(object sender, RoutedEventArgs e)
        {
           

        }

        private void Refresh_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Exceptions from the cast or from clearing are logged instead of thrown.
                PdfRulesViewModel vm = (PdfRulesViewModel)DataSource;
                vm.ClearDataAction();
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

       
    }
}
