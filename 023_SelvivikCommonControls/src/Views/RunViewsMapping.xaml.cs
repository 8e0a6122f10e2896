/*
 * Shows run mappings in a grid and lets the user reorder them with move up and move down buttons
 * on each row. The DataContext holds a RunMappingsViewModel, which InitializeViewSource creates
 * and DataSource exposes as an IViewModel. Each button handler climbs the visual tree from the
 * clicked element to its GridViewCell and then to its GridViewRow. It maps that row to an item
 * index and asks the view model to move the mapping to the neighbouring index. It then reselects
 * and scrolls to that position. SetCurrentStep passes the progress step to the same view model, so
 * it has no effect until a view model has been assigned.
 */
#region Using Directives

using Selvivik.CommonControls.ViewModel;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.Entities;
using System;
using System.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using System.Windows.Media;

#endregion

namespace Selvivik.CommonControls.Views
{
  /// <summary>
  /// Interaction logic for RunViewsMapping.xaml
  /// </summary>
  public partial class RunViewsMapping : System.Windows.Controls.UserControl, IView
  {
    /// <summary>
    /// Constructs the view that acts as a container to the user controls of defined attributes.
    /// </summary>
    public RunViewsMapping()
    {
      InitializeComponent();
    }

    /// <summary>
    /// Sets/Gets the datasource for DataContext.
    /// </summary>
    public IViewModel DataSource
    {
      get
      {
        // Returns null when the DataContext is unset or is not an IViewModel, so callers get null
        // rather than a failed cast.
        if (DataContext != null && DataContext is IViewModel)
        {
          return (IViewModel)DataContext;
        }

        return null;
      }

      set
      {
        DataContext = value;
      }
    }

    /// <summary>
    /// Sets the view model to the default ViewAttribute Control view model.
    /// </summary>
    public void InitializeViewSource()
    {
      // Replaces whatever DataContext was set before with a new view model, so any state held by
      // the previous one is no longer shown.
      RunMappingsViewModel _RunMappingsViewModel = new RunMappingsViewModel();

      DataSource = _RunMappingsViewModel;
    }
    public void SetCurrentStep(ProgressBarItem currentStep)
    {
      if (DataSource != null && DataSource is IViewModel)
      {
        // The cast assumes the data source is a RunMappingsViewModel; any other IViewModel would
        // throw InvalidCastException here.
        RunMappingsViewModel _RunMappingsViewModel = (RunMappingsViewModel)DataSource;
      
        _RunMappingsViewModel.CurrentStep = currentStep;
      }
    }    
    [Obsolete("moveUp is deprecated.")]
    void moveUp() 
    {
      if (mappingGrid.Items.Count > 0 && mappingGrid.Items.Count > 0)
      {
        int count = mappingGrid.Items.Count;
        // This variant works from the grid's selected item, while the button handlers below work
        // from the row that was clicked.
        int index = mappingGrid.Items.IndexOf(mappingGrid.SelectedItem);
        if (index == 0)//At top
        {            
          return;
        }
        RunMappingsViewModel _RunMappingsViewModel = (RunMappingsViewModel)DataSource;          
        _RunMappingsViewModel.MoveMappingPosition(index, index - 1 );
        mappingGrid.SelectedItem = mappingGrid.Items[index - 1];
        mappingGrid.ScrollIntoView(mappingGrid.SelectedItem);
      }
    }
    [Obsolete("moveDown is deprecated.")]
    void moveDown()
    {
        if (mappingGrid.Items.Count > 0 && mappingGrid.SelectedItem != null)
        {
            int count = mappingGrid.Items.Count;
            int index = mappingGrid.Items.IndexOf(mappingGrid.SelectedItem);
            // With 5 items the last index is 4, so a selected fifth item stays where it is.
            if (index == count - 1)//At bottom
            {
                return;
            }
            RunMappingsViewModel _RunMappingsViewModel = (RunMappingsViewModel)DataSource;            
            _RunMappingsViewModel.MoveMappingPosition(index, index + 1);
            mappingGrid.SelectedItem = mappingGrid.Items[index + 1];
            mappingGrid.ScrollIntoView(mappingGrid.SelectedItem);
        }
    }    

    private void btnMoveUp_Click(object sender, RoutedEventArgs e)
    {
      try
      {
        if (mappingGrid.Items.Count > 0)
        {
          int count = mappingGrid.Items.Count;
          // OriginalSource is the innermost element that was clicked, such as the button's
          // content, so the walk starts below the cell and climbs up.
          DependencyObject dep = (DependencyObject)e.OriginalSource;

          // iteratively traverse the visual tree
          while ((dep != null) && !(dep is GridViewCell))
          {
            dep = VisualTreeHelper.GetParent(dep);
          }

          // Reaching the root without finding a cell means the click did not come from inside a
          // grid cell, so nothing moves.
          if (dep == null)
          {
            return;
          }

          if (dep is GridViewCell)
          {
            // iteratively traverse the visual tree
            while ((dep != null) && !(dep is GridViewRow))
            {
              dep = VisualTreeHelper.GetParent(dep);
            }
            GridViewRow row = dep as GridViewRow;
            // IndexFromContainer gives the row's position in the grid's item list, and row 0
            // cannot move up.
            int index = mappingGrid.ItemContainerGenerator.IndexFromContainer(row);
            if (index == 0)//At top
            {
              return;
            }
            RunMappingsViewModel _RunMappingsViewModel = (RunMappingsViewModel)DataSource;
            // Clicking the button on the third row gives index 2. The mapping moves to index 1,
            // and Items[1] is then selected and scrolled into view.
            _RunMappingsViewModel.MoveMappingPosition(index, index - 1);
            mappingGrid.SelectedItem = mappingGrid.Items[index - 1];
            mappingGrid.ScrollIntoView(mappingGrid.SelectedItem);
          }
        }
      }
      catch (Exception ex)
      {
        // Any exception from the tree walk or the move is logged and swallowed, so it never
        // reaches the UI.
        Logger4Net.WriteException(ex);
      }
    }

    private void btnMoveDown_Click(object sender, RoutedEventArgs e)
    {
      try
      {
        if (mappingGrid.Items.Count > 0)
        {
          int count = mappingGrid.Items.Count;
          DependencyObject dep = (DependencyObject)e.OriginalSource;

          // iteratively traverse the visual tree
          while ((dep != null) && !(dep is GridViewCell))
          {
            dep = VisualTreeHelper.GetParent(dep);
          }

          if (dep == null)
          {
            return;
          }

          if (dep is GridViewCell)
          {
            // iteratively traverse the visual tree
            while ((dep != null) && !(dep is GridViewRow))
            {
              dep = VisualTreeHelper.GetParent(dep);
            }
            GridViewRow row = dep as GridViewRow;
            int index = mappingGrid.ItemContainerGenerator.IndexFromContainer(row);
           
            // count is read before the move, so with 4 rows, index 3 is the bottom and the handler
            // returns early.
            if (index == count - 1)//At bottom
            {
              return;
            }
            RunMappingsViewModel _RunMappingsViewModel = (RunMappingsViewModel)DataSource;
            // Clicking the first row gives index 0. The mapping moves to index 1, and that
            // position is then selected and scrolled into view.
            _RunMappingsViewModel.MoveMappingPosition(index, index + 1);
            mappingGrid.SelectedItem = mappingGrid.Items[index + 1];
            mappingGrid.ScrollIntoView(mappingGrid.SelectedItem);
          }
        }
      }
      catch (Exception ex)
      {
        Logger4Net.WriteException(ex);
      }
    }
  }
}
