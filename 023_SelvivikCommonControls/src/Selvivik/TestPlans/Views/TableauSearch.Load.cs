using Selvivik.Common.Behaviors;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Selvivik.TestPlans.Views
{
    /// <summary>
    /// Interaction logic for TableauSearch.xaml: picks workbooks, views or worksheets of a Tableau
    /// connection, or catalog items of an OBIEE one; the caller reads Selected_List once the window
    /// has closed.
    /// </summary>
    public partial class TableauSearch : UserControl
    {
        private readonly SemaphoreSlim semaphore_prj = new SemaphoreSlim(1, 1);
        private string Project_Crumb_Name = string.Empty;
        private string Work_book_Crumb_Name = string.Empty;
        private string View_Name_Crumb = string.Empty;

        public TableauSearch(TPType tpType, BIModel biConnection, string format)
        {
            InitializeComponent();
            TP_TYPE = tpType;
            BIConnection = biConnection;
            Format = format ?? string.Empty;
            BI_Search = new BIModel();
            DataContext = this;
            Loaded += TableauSearch_Loaded;
        }

        public List<BIModel> Selected_List { get; } = new List<BIModel>();

        public string Format { get; set; }

        public TPType TP_TYPE { get; set; }

        public BIModel BIConnection { get; set; }

        /// <summary>Root of what the dialog lists: its children are the workbooks shown.</summary>
        public BIModel BI_Search { get; set; }

        /// <summary>
        /// Lists the workbooks of the connection's tree, as copies, so checking them here leaves
        /// the tree untouched; projects whose items were never loaded are loaded first.
        /// </summary>
        private async void TableauSearch_Loaded(object sender, RoutedEventArgs e)
        {
            Loaded -= TableauSearch_Loaded;
            try
            {
                radBusyIndicator.IsBusy = true;
                radBusyIndicator.BusyContent = "Loading workbooks...";
                if (BIConnection.BI_Type.softwareType == BISoftware.OBIEE)
                {
                    // An OBIEE connection lists the catalog items of its Shared Folder.
                    List<BIModel> shared = BIConnection.Children.FindItem(p => p.Children).Where(p => p.ModelType == BIModelType.SharedFolder).ToList();
                    BI_Search.Children.AddCollection(await Task.Run(() => CatalogItems(shared)));
                    return;
                }
                // The tree's containers of a Tableau user: its Shared Folder (the site) holds the projects.
                foreach (BIModelType container in new[] { BIModelType.SharedFolder, BIModelType.Project, BIModelType.Tableau_Folder })
                {
                    List<BIModel> projects = BIConnection.Children.FindItem(p => p.Children).Where(p => p.ModelType.Equals(container) && p.Children.Count() == 0).ToList();
                    foreach (BIModel project in projects)
                    {
                        await Task.Run(() => { OpenProject(project); });
                    }
                }
                List<BIModel> workbooks = BIConnection.Children.FindItem(p => p.Children).Where(p => p.ModelType.Equals(BIModelType.TableauWorkbook)).OrderBy(p => p.Name).ToList();
                BI_Search.Children.AddCollection(workbooks.Select(p => (BIModel)p.TreeClone()).ToList());
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                radBusyIndicator.IsBusy = false;
                radBusyIndicator.BusyContent = string.Empty;
            }
        }

        /// <summary>The OBIEE catalog items below the folders given (their subfolders walked), read from the server.</summary>
        private static List<BIModel> CatalogItems(List<BIModel> folders)
        {
            List<BIModel> items = new List<BIModel>();
            foreach (BIModel child in folders.SelectMany(f => BIServiceContext.Instance.GetBIModelChildren(f)))
            {
                if (child.HasChildren)
                    items.AddRange(CatalogItems(new List<BIModel> { child }));
                else if (child.ModelType != BIModelType.Folder)
                    items.Add(child);
            }
            return items;
        }

        /// <summary>Loads a project's items (workbooks, or views for "Most Viewed") from the server into it.</summary>
        private void OpenProject(BIModel Project)
        {
            List<BIModel> list = TableauServiceContext.Instance.GetBIModelChildren(Project, "");
            if (list != null && list.Count > 0)
            {
                ApplicationDispatcher.Instance.Dispatch(() => { Project.Children.AddCollection(list); });
            }
        }

        /// <summary>Worksheets of an asset, fetched from the server.</summary>
        private List<BIModel> LoadSheets(BIModel model)
        {
            return TableauServiceContext.Instance.GetBIModelChildren(model, "");
        }

        /// <summary>Runs the action on the UI thread and returns once it has run.</summary>
        private void UITask(Action action)
        {
            ApplicationDispatcher.Instance.Dispatch(action);
        }

        private async Task<bool> CheckConnections(List<BIModel> biModels)
        {
            return await TableauServiceContext.Instance.CheckBISession(biModels, false);
        }

        /// <summary>The "Projects" crumb: no project is chosen any more, so all workbooks are listed.</summary>
        private void Open_All_Projects(object sender, MouseButtonEventArgs e)
        {
            Project_Crumb_Name = string.Empty;
            Open_All_WorkBooks(sender, e);
        }

        /// <summary>Back to the workbook list; the workbook and view crumbs no longer apply.</summary>
        private void Open_All_WorkBooks(object sender, MouseButtonEventArgs e)
        {
            Breadcrumb.Children.Clear();
            Work_book_Crumb_Name = string.Empty;
            View_Name_Crumb = string.Empty;
            Workbook_Grid.Visibility = Visibility.Visible;
            Views_Grid.Visibility = Visibility.Collapsed;
            Sheets_Grid.Visibility = Visibility.Collapsed;
        }

        /// <summary>Back to the current workbook's views; the view crumb and its separator are dropped.</summary>
        private void Open_Workbook_Click(object sender, MouseButtonEventArgs e)
        {
            int index = Breadcrumb.Children.IndexOf((UIElement)sender);
            while (index >= 0 && Breadcrumb.Children.Count > index + 1)
            {
                Breadcrumb.Children.RemoveAt(index + 1);
            }
            View_Name_Crumb = string.Empty;
            Views_Grid.Visibility = Visibility.Visible;
            Sheets_Grid.Visibility = Visibility.Collapsed;
            Workbook_Grid.Visibility = Visibility.Collapsed;
        }
    }
}
