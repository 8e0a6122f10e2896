/*
 * Adds a right-click menu to a Telerik RadGridView through two attached properties. Setting
 * IsEnabled to true, or setting TestPlanName to a non-null TestPlan, creates a GridViewHeaderMenu
 * for the grid. That object builds a new RadContextMenu, gives it the grid's theme and assigns it
 * to the grid, replacing any earlier one. Each time the menu opens, OnMenuOpened rebuilds its
 * items from the clicked element and the plan's TaskName. OnMenuItemClick then sends exports to
 * ExportData or raises Replace and Duplicate events. The menu's event handlers are the only shown
 * reference that keeps each instance alive.
 */
using System;
using System.Windows;
using Telerik.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Selvivik.Common.Events;
using Selvivik.Common;
using Selvivik.Entities;


namespace Selvivik.CommonControls.Model
{
    public class GridViewHeaderMenu : SelvivikViewModelBase
    {
        #region Dependency Property and Code for Attached Property

        /// <summary>
        /// Set to true in XAML on a RadGridView to attach a menu with no test plan; false or
        /// non-grid targets are ignored.
        /// </summary>
        public static readonly DependencyProperty IsEnabledProperty = DependencyProperty.RegisterAttached("IsEnabled",
                                                                                                          typeof(bool),
                                                                                                          typeof(GridViewHeaderMenu),
                                                                                                          new PropertyMetadata(OnIsEnabledPropertyChanged));
        /// <summary>
        /// Set on a RadGridView to attach a menu tied to a TestPlan; setting it to null leaves any
        /// existing menu in place.
        /// </summary>
        public static readonly DependencyProperty TestPlanNamePropery = DependencyProperty.RegisterAttached("TestPlanName",
                                                                                                  typeof(TestPlan),
                                                                                                  typeof(GridViewHeaderMenu),
                                                                                                  new PropertyMetadata(OnTestPlanNameProperyPropertyChanged));
        public static void SetIsEnabled(DependencyObject dependencyObject, bool enabled)
    {
        dependencyObject.SetValue(IsEnabledProperty, enabled);
    }

    public static bool GetIsEnabled(DependencyObject dependencyObject)
    {
        return (bool)dependencyObject.GetValue(IsEnabledProperty);
    }

    public static void SetTestPlanName(DependencyObject dependencyObject, TestPlan testplan_name)
    {
        dependencyObject.SetValue(TestPlanNamePropery, testplan_name);
    }

    public static TestPlan GetTestPlanName(DependencyObject dependencyObject)
    {
        return (TestPlan)dependencyObject.GetValue(TestPlanNamePropery);
    }

    private static void OnTestPlanNameProperyPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
    {
        var view = dependencyObject as RadGridView;

        if (view != null && (TestPlan)e.NewValue != null)
        {
            // The constructor already stores the plan, and AttachName stores it again before
            // building the menu.
            var testMenu = new GridViewHeaderMenu(view,(TestPlan) e.NewValue);
            testMenu.AttachName((TestPlan)e.NewValue);
        }
    }

    private static void OnIsEnabledPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
    {
        var view = dependencyObject as RadGridView;

        if (view != null && (bool)e.NewValue)
        {
            var headerMenu = new GridViewHeaderMenu(view);
            headerMenu.Attach();
        }
    }
        #endregion

        #region Fields

        /// <summary>
        /// The grid that owns the menu; it is the target for ExportData and the sender of raised
        /// events.
        /// </summary>
        readonly RadGridView grid;
        readonly string testplan_name = string.Empty;
        /// <summary>
        /// Backing field for TP_Name; OnMenuOpened reads both this field and the property, which
        /// hold the same value.
        /// </summary>
        TestPlan tp_name;

        #endregion

        #region Ctor

        public GridViewHeaderMenu(RadGridView grid)
        {
            this.grid = grid;
        }

        public GridViewHeaderMenu(RadGridView grid, TestPlan tPlan)
        {
            this.grid = grid;
            TP_Name = tPlan;
        }
        #endregion

        #region Methods

        private void AttachName(TestPlan name)
        {
            TP_Name = name;
            if (grid != null)
            {
                // A new menu per call; SetContextMenu below replaces whatever menu the grid had.
                RadContextMenu headerMenu = new RadContextMenu();
                StyleManager.SetTheme(headerMenu, StyleManager.GetTheme(grid));
                // Removing a handler that was never added is a no-op, so after these lines each
                // handler is attached once.
                headerMenu.Opened -= OnMenuOpened;
                headerMenu.ItemClick -= OnMenuItemClick;
                headerMenu.Opened += OnMenuOpened;
                headerMenu.ItemClick += OnMenuItemClick;
                RadContextMenu.SetContextMenu(grid, headerMenu);
            }
        }

        /// <summary>
        /// Same as AttachName but without a plan, so TP_Name stays null for menus created through
        /// IsEnabled.
        /// </summary>
        private void Attach()
        {
            if (grid != null)
            {
                RadContextMenu headerMenu = new RadContextMenu();
                StyleManager.SetTheme(headerMenu, StyleManager.GetTheme(grid));
                headerMenu.Opened -= OnMenuOpened;
                headerMenu.ItemClick -= OnMenuItemClick;
                headerMenu.Opened += OnMenuOpened;
                headerMenu.ItemClick += OnMenuItemClick;
                RadContextMenu.SetContextMenu(grid, headerMenu);
            }
        }

        private void OnMenuOpened(object sender, RoutedEventArgs e)
        {
            RadContextMenu contextMenu = (RadContextMenu)sender;
            var clickedHeaderElement = contextMenu.GetClickedElement<GridViewHeaderCell>();
            var clickedRowElement = contextMenu.GetClickedElement<GridViewRow>();
            RadMenuItem tempItem = null;
            // The menu is filled only when the click landed on a header cell or a row; otherwise
            // it is closed at once.
            if (clickedHeaderElement != null || clickedRowElement != null)
            {
                // Clearing first stops items from piling up each time the menu reopens.
                contextMenu.Items.Clear();
                try
                {
                    // With no plan, TP_Name is null and this throws; the empty catch skips both
                    // plan items, leaving only the three export items.
                    if (TP_Name.TaskName.ToUpper() == "DATACOMPARE")
                    {
                        tempItem = new RadMenuItem();
                        tempItem.Header = "Duplicate";
                        contextMenu.Items.Add(tempItem);
                    }
                    // Replace is offered for every task except FUNCTIONAL, POWERBISTRESS and
                    // POWERBIREPORT; a DATACOMPARE plan gets Duplicate, then Replace, then the
                    // exports.
                    if (tp_name.TaskName.ToUpper() != "FUNCTIONAL" && tp_name.TaskName.ToUpper() != "POWERBISTRESS" && tp_name.TaskName.ToUpper() != "POWERBIREPORT")
                    {
                        tempItem = new RadMenuItem();
                        tempItem.Header = "Replace";
                        contextMenu.Items.Add(tempItem);
                    }                       

                }
                catch { }
  
                // Export items are added outside the try, so they appear even when the plan lookup
                // failed.
                tempItem = new RadMenuItem();
                tempItem.Header = "Export To Excel";
                contextMenu.Items.Add(tempItem);
                tempItem = new RadMenuItem();
                tempItem.Header = "Export To Word";
                contextMenu.Items.Add(tempItem);
                tempItem = new RadMenuItem();
                tempItem.Header = "Export To Csv";
                contextMenu.Items.Add(tempItem);
        
            }
            else
                contextMenu.IsOpen = false;
        }

        private void OnMenuItemClick(object sender, RoutedEventArgs e)
        {
            RadContextMenu contextMenu = (RadContextMenu)sender;
            string headertoolTip = string.Empty;
            var clickedElement = contextMenu.GetClickedElement<GridViewRow>();
            var headerElement = contextMenu.GetClickedElement<GridViewHeaderCell>();
            var headerCell = contextMenu.GetClickedElement<GridViewCell>();
            RadMenuItem menuItem = e.OriginalSource as RadMenuItem;
            // The item's header text is the switch key below, so headers must match the case
            // labels exactly.
            string mode = Convert.ToString(menuItem.Header);



            if (headerElement != null)
            {
                var column = headerElement.Column;
                headertoolTip = column.Header.ToString();
            }
            // A click on a data cell overrides the header text from a header click with the header
            // of that cell's column.
            if (headerCell != null)
            {
                var column = headerCell.Column;
                headertoolTip = column.Header.ToString();
            }

            // Clicks on nested submenu items are ignored; only top-level items act.
            if (menuItem.Parent is RadMenuItem)
            {
                return;
            }

            if (menuItem != null)
            {
                // Actions run only when a row or a header cell was clicked.
                if (clickedElement != null || headerElement != null)
                {
                    switch (mode)
                    {
                        case "Export To Excel":
                            // The extension comes from the ExcelFileExportExtension setting
                            // without a dot, so "xlsx" becomes ".xlsx".
                            string file_extension = ConfigSharedData.Instance.ConfigSettings["ExcelFileExportExtension"].ToString();
                            ExportData("."+file_extension, grid);
                            break;

                        case "Export To Word":
                            ExportData(".doc", grid);
                            break;

                        case "Export To Csv":
                            ExportData(".csv", grid);
                            break;

                        case "Replace":
                            // Sends the plan name as Tag and the clicked column's header text as
                            // Name.
                            EventsHandler.ReplaceGridTextChanged(grid, new CommonEventArgs() { Tag = TP_Name.Name, Name = headertoolTip});
                            break;

                        case "Duplicate":
                            // Duplicate needs a row, so a header-only click does nothing; the
                            // row's DataContext is sent as Data.
                            if (clickedElement != null)
                                EventsHandler.DuplicateTestCaseEvent(grid, new CommonEventArgs() { Tag = TP_Name.Name , Name = mode, Data = clickedElement.DataContext });
                            break;
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// The test plan whose TaskName decides which menu items appear; setting it raises a
        /// property-change notification through the base view model.
        /// </summary>
        public TestPlan TP_Name
        {
            get
            {
                return tp_name;
            }
            set
            {
                tp_name = value;
                OnPropertyChanged(() => TP_Name);
            }
        }
    }
}
