/*
 * Code-behind for a wizard start view that forwards user actions to its StartViewModel, which
 * InitializeViewSource creates and sets as the DataContext. Each handler checks or casts the
 * DataContext before acting, so nothing happens until a StartViewModel is set. Menu items add a
 * connection, the Next and Back buttons move between wizard pages 1 and 0, and the save button
 * awaits the save before raising a navigation event back to "Home".
 */
namespace Selvivik.TestPlans.PowerBIRTP.Views
{
	using Selvivik.TestPlans.PowerBIRTP.ViewModel;
	using Selvivik.Common.Logging;
	using Selvivik.Common.Events;
	using System;
	using System.Windows;
	using System.Windows.Controls;
	using Selvivik.Entities;

	/// <summary>
	/// Interaction logic for StartViewNew.xaml
	/// </summary>
	public partial class StartViewNew : UserControl, IView
	{
		/// <summary>
		/// initializes a new instance of the <see cref="StartViewNew"/> class.
		/// </summary>
		public StartViewNew()
		{
			InitializeComponent();

		}

		private void BIItem_Click(object sender, Telerik.Windows.RadRoutedEventArgs e)
		{
			// A null DataContext, another view model or a null CommandParameter throws here, and
			// the exception is only logged.
			try
			{
				((StartViewModel)this.DataContext).AddConnectionCommand.Execute(((Telerik.Windows.Controls.RadMenuItem)sender).CommandParameter.ToString());
			}
			catch (Exception ex)
			{
				Logger4Net.WriteException(ex);
			}
		}

		/// <summary>
		/// gets/sets datasource of a view.
		/// </summary>
		public IViewModel DataSource
		{
			get
			{
				// Returns null for an unset or non-IViewModel DataContext, so callers must check
				// before casting.
				if (this.DataContext != null && this.DataContext is IViewModel)
					return (IViewModel)this.DataContext;
				return null;
			}
			set
			{
				this.DataContext = value;
			}
		}

		/// <summary>
		/// initializes datasource of a view.
		/// </summary>
		public void InitializeViewSource()
		{
			// Each call replaces the DataContext with a new StartViewModel, so any state held by
			// the previous one is dropped.
			StartViewModel startModel = new StartViewModel();
			this.DataSource = startModel;

		}

		public void SetCurrentStep(ProgressBarItem currentStep)
		{
			if (this.DataSource != null)
			{
				if (this.DataSource is IViewModel)
				{
					StartViewModel Model = (StartViewModel)this.DataSource;
					Model.CurrentStep = currentStep;
				}
			}
		}

		#region Private Methods

		private void NextButton_Click(object sender, RoutedEventArgs e)
		{
			if (this.DataContext is StartViewModel)
			{
				StartViewModel model = (StartViewModel)this.DataContext;
			
				try
				{
					if (model != null)
					{
						// Page indices count from zero, so 1 is the second wizard page and Back's
						// 0 is the first.
						model.RadWizard_SelectedPageIndex = 1;
					}
				}
				catch (Exception ex)
				{
					Logger4Net.WriteException(ex);
				}
			}
		}
		private void BackButton_Click(object sender, RoutedEventArgs e)
		{
			if (this.DataContext is StartViewModel)
			{
				StartViewModel model = (StartViewModel)this.DataContext;

				try
				{
					if (model != null)
					{
						model.RadWizard_SelectedPageIndex = 0;
					}
				}
				catch (Exception ex)
				{
					Logger4Net.WriteException(ex);
				}
			}
		}


		private void CheckBox_Checked(object sender, RoutedEventArgs e)
		{
			try
			{
				var temp = (StartViewModel)DataSource;
				var check = ((CheckBox)sender).IsChecked.Value;
			}
			catch (Exception ex)
			{
				Logger4Net.WriteException(ex);
			}
		}

		private async void RadButton_Click(object sender, RoutedEventArgs e)
		{
			// save testplan
			if (this.DataContext is StartViewModel)
			{
				StartViewModel model = (StartViewModel)this.DataContext;
				bool saveSucces = await model.SaveTestplan();
				// Navigation happens only on a true result; on false the view stays on this page.
				if (saveSucces)
				{
				try
				{
					CommonEventArgs args = new CommonEventArgs();
					// Subscribers receive this view as sender, the tag "Home" and the saved plan
					// as Data.
					args.Tag = "Home";
					args.Data = model.TestPlan;

					EventsHandler.RaiseOnMenuSelectionChanged(this, args);
				}
				catch (Exception exc)
				{
					Logger4Net.WriteException(exc);
				}
				}
			}
		}

		private void CheckBox_Click(object sender, RoutedEventArgs e)
		{
			if (this.DataContext is StartViewModel)
			{
				StartViewModel model = (StartViewModel)this.DataContext;
			
				try
				{
					// Only flags that selections changed; the checkbox state itself is not read.
					model.IsCheckbox_Selections_Changed = true;
				}
				catch (Exception ex)
				{
					Logger4Net.WriteException(ex);
				}
			}
		}

		

		#endregion	region Private Methods

	}
}
