/*
 * A WPF control with two SQL editors, source and target, whose text it keeps in step with the
 * DataCompareModel held by a QueryViewModel. The constructor loads syntax highlighting for both
 * editors from SQL.xshd in the application folder. InitializeViewSource sets a new view model as
 * the DataContext. SetCurrentStep then fills the editors from the step's saved model and only
 * afterwards attaches the text-change handlers. Edits mark the model dirty and update its
 * watermark text, and the execute buttons push the editor text to the model before asking the view
 * model to run the "source" or "target" query.
 */
#pragma warning disable CS0168

using System;
using System.Windows;
using System.Windows.Controls;
using Korzh.EasyQuery.ModelEditor;
using Selvivik.TestPlans.BIDataCompare.ViewModel;
using Selvivik.CommonControls.Model.DataCompare;
using Selvivik.Entities;
using System.Data.SqlClient;
using Selvivik.Common.Logging;
using System.Windows.Threading;
using System.Xml;
using ICSharpCode.AvalonEdit.Highlighting;
using ICSharpCode.AvalonEdit.Highlighting.Xshd;
using Selvivik.Common.Behaviors;
using Selvivik.TestPlans.BIDataCompare;
using System.Windows.Controls.Primitives;
using Selvivik.CommonControls.Model;
using Snowflake.Data.Client;
using Selvivik.Data;

namespace Selvivik.TestPlans.BIDataCompare.Views
{
    /// <summary>
    /// Interaction logic for QueryView.xaml
    /// </summary>
    public partial class QueryView : UserControl, IView
    {
          /// <summary>
          /// Re-entry guards for the two text-change handlers; each is true only while its handler
          /// is running and is reset before the handler returns.
          /// </summary>
          private bool isSourceChangine = false;
          private bool istargetChangine = false;

        public QueryView()
        {
            InitializeComponent();
            // The highlighting definition is parsed once and then loaded twice, so each editor
            // gets its own highlighting object; if the file cannot be read, creating the control
            // fails.
            using (var reader = new XmlTextReader($"{AppDomain.CurrentDomain.BaseDirectory + "SQL.xshd"}"))
            {
                var xshd = ICSharpCode.AvalonEdit.Highlighting.Xshd.HighlightingLoader.LoadXshd(reader);
                this.txtTarget.SyntaxHighlighting = ICSharpCode.AvalonEdit.Highlighting.Xshd.HighlightingLoader.Load(xshd, ICSharpCode.AvalonEdit.Highlighting.HighlightingManager.Instance);
                this.txtSource.SyntaxHighlighting = ICSharpCode.AvalonEdit.Highlighting.Xshd.HighlightingLoader.Load(xshd, ICSharpCode.AvalonEdit.Highlighting.HighlightingManager.Instance);
            }
        }
        #region IView Impl

          /// <summary>
          /// Returns null when the DataContext is missing or is not an IViewModel, but the setter
          /// stores any value; the handlers below cast the result straight to QueryViewModel.
          /// </summary>
          public IViewModel DataSource
          {
              get
              {
                  if (DataContext != null && DataContext is IViewModel)
                  {
                      return (IViewModel)DataContext;
                  }
                  return null;
              }
              set { DataContext = value; }
          }

        /// <summary>
        /// Replaces any existing DataContext with an empty view model; this has to run before
        /// SetCurrentStep, which does nothing to the editors while DataSource is null.
        /// </summary>
        public void InitializeViewSource()
        {
            QueryViewModel viewModel = new QueryViewModel();
            DataSource = viewModel;
        }

        public void SetCurrentStep(Selvivik.Entities.ProgressBarItem currentStep)
        {
            if (DataSource != null)
            {
                if (DataSource != null)
                {
                    QueryViewModel vm = (QueryViewModel)DataSource;
                    // The view model gets the step and a reference back to this view before the
                    // saved model is read from the step parameters under
                    // ConstantNames.DataCompareModel.
                    vm.CurrentStep_Mapping = currentStep;
                    vm.MyProperty = this;
                    DataCompareModel step_result = vm.CurrentStep_Mapping.Parameters.GetParameterValue(ConstantNames.DataCompareModel) as DataCompareModel;
					// An empty saved query leaves that editor's current text as it is.
					if (!string.IsNullOrEmpty(step_result.Source_Query_Builder ))
                    {
                        this.txtSource.Text = step_result.Source_Query_Builder;
                    }
					if (!string.IsNullOrEmpty(step_result.Target_Query_Builder))
                    {
                        this.txtTarget.Text = step_result.Target_Query_Builder;
                    }
                }
            }
            // The handlers are attached after the editors are filled, so loading saved queries
            // does not mark the model as changed.
            this.txtSource.TextChanged += new EventHandler(txtSource_TextChanged);
            this.txtTarget.TextChanged += new EventHandler(txtTarget_TextChanged);
        }

        #endregion

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                
                // Copies editor text into the model only where the model field is still empty, so
                // the model's value wins; for example, a target editor holding "SELECT 1" with an
                // empty Target_Query_Builder sets that field to "SELECT 1".
                if (DataSource != null)
                {
                    QueryViewModel vm = (QueryViewModel)DataSource;
                    if (!string.IsNullOrEmpty(txtTarget.Text) && string.IsNullOrEmpty(vm.DataCompare_Model.Target_Query_Builder))
                    {
                        vm.DataCompare_Model.Target_Query_Builder = this.txtTarget.Text;
                    }
                    if (!string.IsNullOrEmpty(txtSource.Text) && string.IsNullOrEmpty(vm.DataCompare_Model.Source_Query_Builder))
                    {
                        vm.DataCompare_Model.Source_Query_Builder = this.txtSource.Text;
                    }
                }
            }
			catch (Exception ex)
			{
				Logger4Net.WriteException(ex);
			}
        }
        private void txtSource_TextChanged(object sender, EventArgs e)
        {
			try
			{
				// The flag covers only the time until Dispatch returns; the work inside the lambda
				// may run later on the dispatcher.
				if (isSourceChangine == false)
				{
					try
					{
						if (DataSource != null)
						{
							isSourceChangine = true;
							QueryViewModel vm = (QueryViewModel)DataSource;
							BindableTextEditor editor = sender as BindableTextEditor;
							ApplicationDispatcher.Instance.Dispatch(() =>
							{
								// Compares trimmed text, so edits that only add or remove
								// whitespace at the ends (for example "SELECT 1" becoming "SELECT
								// 1 ") leave the dirty flags and the stored query unchanged.
								if (vm.DataCompare_Model.Source_Query_Builder.Trim() != editor.Text.Trim())
								{
									vm.DataCompare_Model.Is_queryChanged = true;
									vm.DataCompare_Model.IsDirty = true;
									vm.IsSourceDirty = true;
									vm.DataCompare_Model.Source_Query_Builder = editor.Text;
								}
								// The watermark is cleared whenever the editor has text and
								// restored when it becomes empty, whether or not the query counted
								// as changed.
								if (!string.IsNullOrEmpty(editor.Text))
								{
									vm.DataCompare_Model.txtWaterMarkSource = "";
								}
								else
								{
									vm.DataCompare_Model.txtWaterMarkSource = "Please Enter Source Query";
								}
							});
						}
					}
					catch(Exception ex)
					{
						Logger4Net.WriteException(ex);
					}
					isSourceChangine = false;
				}
			}
			catch (Exception)
			{ }
        }
        private void txtTarget_TextChanged(object sender, EventArgs e)
        {
            // Mirrors the source handler for the target editor and sets IsTargetDirty instead of
            // IsSourceDirty.
            if (istargetChangine == false)
            {
                try
                {
                    if (DataSource != null)
                    {
                        istargetChangine = true;
                        QueryViewModel vm = (QueryViewModel)DataSource;
						BindableTextEditor editor = sender as BindableTextEditor;
						ApplicationDispatcher.Instance.Dispatch(() =>
						{
							if (vm.DataCompare_Model.Target_Query_Builder.Trim() != editor.Text.Trim())
							{
								vm.DataCompare_Model.Is_queryChanged = true;
								vm.DataCompare_Model.IsDirty = true;
								vm.IsTargetDirty = true;
								vm.DataCompare_Model.Target_Query_Builder = editor.Text;
							}
							if (!string.IsNullOrEmpty(editor.Text))
							{
								vm.DataCompare_Model.txtWaterMarkTarget = "";
							}
							else
							{
								vm.DataCompare_Model.txtWaterMarkTarget = "Please Enter Target Query";
							}
						});
                    }
                }
				catch (Exception ex)
				{
					Logger4Net.WriteException(ex);
				}
                istargetChangine = false;
            }
        }
        /// <summary>
        /// The undo and redo buttons use each editor's own undo stack, and failures are only
        /// logged.
        /// </summary>
        private void targetUndo_Click(object sender, RoutedEventArgs e)
        {
			try
            {
				txtTarget.Undo();
            }
			catch (Exception ex)
			{
				Logger4Net.WriteException(ex);
			}
        }
        private void targetRedo_Click(object sender, RoutedEventArgs e)
        {
			try
            {
				txtTarget.Redo();
            }
			catch (Exception ex)
			{
				Logger4Net.WriteException(ex);
			}
        }
        private void sourceUndo_Click(object sender, RoutedEventArgs e)
        {
			try
            {
				txtSource.Undo();
            }
			catch (Exception ex)
			{
				Logger4Net.WriteException(ex);
			}
        }
        private void sourceRedo_Click(object sender, RoutedEventArgs e)
        {
			try
            {
				txtSource.Redo();
            }
			catch (Exception ex)
			{
				Logger4Net.WriteException(ex);
			}
        }

        private void ExecuteQuerysource_Click(object sender, RoutedEventArgs e)
        {
			try
			{
				QueryViewModel vm = (QueryViewModel)DataSource;
				// The model is updated even when the text is empty, but the query runs only for
				// non-empty text; the "source" argument tells the view model which side to
				// execute.
				vm.DataCompare_Model.Source_Query_Builder = txtSource.Text;
				if (!string.IsNullOrEmpty(txtSource.Text))
				{
					vm.DataCompare_Model.txtWaterMarkSource = "";
					vm.ExecuteQueryAction("source");
				}
				else
				{
					vm.DataCompare_Model.txtWaterMarkSource = "Please Enter Source Query";
				}
			}
			catch (Exception ex)
			{
				Logger4Net.WriteException(ex);
			}
        }

        private void ExecuteQuery_Click(object sender, RoutedEventArgs e)
        {
			try
			{
				QueryViewModel vm = (QueryViewModel)DataSource;
				// Same flow as the source button for the target editor, passing "target" to the
				// view model.
				vm.DataCompare_Model.Target_Query_Builder = txtTarget.Text;
				if (!string.IsNullOrEmpty(txtTarget.Text))
				{
					vm.DataCompare_Model.txtWaterMarkTarget = "";
					vm.ExecuteQueryAction("target");
				}
				else
				{
					vm.DataCompare_Model.txtWaterMarkTarget = "Please Enter Target Query";
				}
			}
			catch (Exception ex)
			{
				Logger4Net.WriteException(ex);
			}
        }
    }
}
