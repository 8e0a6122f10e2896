using Selvivik.Common.Controls;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.PowerBI;
using Selvivik.CommonControls.ViewModel;
using RadWindowConfirmation = Selvivik.CommonControls.ViewModel.RadWindowConfirmation;
using Selvivik.Entities;
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Telerik.Windows.Controls;
namespace Selvivik.CommonControls.Views
{
	public class PBIValidations : RadWindow, IComponentConnector
	{
		private PBITestCaseBase pBITestCaseBase;
		private BIModel BIModel;
		private RLS_PowerBI_Model rLS_PowerBI_Model;
		internal RadBusyIndicator radBusyIndicator;
		internal RadTabControl TreeTabControl;
		internal RadButton btnSaveSettings;
		internal Grid Benchmark;
		internal RadButton btnSaveFilter;
		internal RadComboBox User;
		internal RadComboBox radComboBox;
		private bool _contentLoaded;
		public PBIValidations(PBITestCaseBase testCase, BIModel BIConn, RLS_PowerBI_Model rLS_PowerBI_Model, bool IsStressRun)
		{
			this.InitializeComponent();
			base.Owner = (Window)Application.Current.MainWindow;
			PBIValidationViewModel dataContext = new PBIValidationViewModel(testCase, BIConn, rLS_PowerBI_Model, IsStressRun);
			base.DataContext = dataContext;
		}
		private void OnComboBoxLoaded(object sender, RoutedEventArgs e)
		{
		}
		private void btnCancelValidationsChanges_Click(object sender, RoutedEventArgs e)
		{
			bool flag = RadWindowConfirmation.Confirm(string.Format("Do you want to discard all the Validation(s) changes ?", Environment.NewLine));
			if (flag)
			{
				this.Close();
			}
		}
		private void btnSaveValidationsChanges_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				bool flag = RadWindowConfirmation.Confirm(string.Format("Do you want to save all the changes to the Validation(s) ?", Environment.NewLine));
				if (flag)
				{
					base.DialogResult = new bool?(true);
					this.Close();
				}
			}
			catch (Exception exception)
			{
				Logger4Net.WriteException(exception);
			}
		}
		private void btnSaveRolesChanges_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				bool flag = RadWindowConfirmation.Confirm(string.Format("Do you want to save all the changes to the User and Role(s) ?", Environment.NewLine));
				if (flag)
				{
					PBIValidationViewModel pBIValidationViewModel = (PBIValidationViewModel)base.DataContext;
					pBIValidationViewModel.SelectedUser.Roles = radComboBox.SelectionBoxItem.ToString();
					pBIValidationViewModel.TestCase.UsersRoleList = pBIValidationViewModel.SelectedUser;
					base.DialogResult = new bool?(true);
					this.Close();
				}
			}
			catch (Exception exception)
			{
				Logger4Net.WriteException(exception);
			}
		}
		private void btnCancelRolesChanges_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				bool flag = RadWindowConfirmation.Confirm(string.Format("Do you want to discard all the User Role(s) changes ?", Environment.NewLine));
				if (flag)
				{
					this.Close();
				}
			}
			catch (Exception exception)
			{
				Logger4Net.WriteException(exception);
			}
		}
		private void TreeTabControl_SelectionChanged(object sender, RadSelectionChangedEventArgs e)
		{
			try
			{
				if (this.TreeTabControl.SelectedIndex == 1)
				{
					PBIValidationViewModel pBIValidationViewModel = (PBIValidationViewModel)base.DataContext;
					string[] array = pBIValidationViewModel.SelectedUser.Roles.Split(new char[]
					{
						','
					});
					foreach (string text in array)
					{
						foreach (object current in this.radComboBox.Items)
						{
							Roles roles = (Roles)current;
							bool flag = roles.RoleName.Equals(text.Trim());
							if (flag)
							{
								this.radComboBox.SelectedItems.Add(current);
								break;
							}
						}
					}
				}
			}
			catch (Exception exception)
			{
				Logger4Net.WriteException(exception);
			}
		}
		private void User_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
		{
			try
			{
				this.radComboBox.UnselectAll();
				PBIValidationViewModel pBIValidationViewModel = (PBIValidationViewModel)base.DataContext;
				string[] array = pBIValidationViewModel.SelectedUser.Roles.Split(new char[]
				{
					','
				});
				foreach (string text in array)
				{
					foreach (object current in this.radComboBox.Items)
					{
						Roles roles = (Roles)current;
						bool flag = roles.RoleName.Equals(text.Trim());
						if (flag)
						{
							this.radComboBox.SelectedItems.Add(current);
							break;
						}
					}
				}
			}
			catch (Exception exception)
			{
				Logger4Net.WriteException(exception);
			}
		}
		[GeneratedCode("PresentationBuildTasks", "4.0.0.0"), DebuggerNonUserCode]
		public void InitializeComponent()
		{
			bool contentLoaded = this._contentLoaded;
			if (!contentLoaded)
			{
				this._contentLoaded = true;
				Uri resourceLocator = new Uri("/Selvivik.CommonControls;component/views/pbivalidations1.xaml", UriKind.Relative);
				Application.LoadComponent(this, resourceLocator);
			}
		}
		[DebuggerNonUserCode, GeneratedCode("PresentationBuildTasks", "4.0.0.0"), EditorBrowsable(EditorBrowsableState.Never)]
		void IComponentConnector.Connect(int connectionId, object target)
		{
			switch (connectionId)
			{
			case 1:
				this.radBusyIndicator = (RadBusyIndicator)target;
				break;
			case 2:
				this.TreeTabControl = (RadTabControl)target;
				this.TreeTabControl.SelectionChanged += new RadSelectionChangedEventHandler(this.TreeTabControl_SelectionChanged);
				break;
			case 3:
				this.btnSaveSettings = (RadButton)target;
				this.btnSaveSettings.Click += new RoutedEventHandler(this.btnSaveValidationsChanges_Click);
				break;
			case 4:
				((RadButton)target).Click += new RoutedEventHandler(this.btnCancelValidationsChanges_Click);
				break;
			case 5:
				this.Benchmark = (Grid)target;
				break;
			case 6:
				this.btnSaveFilter = (RadButton)target;
				this.btnSaveFilter.Click += new RoutedEventHandler(this.btnSaveRolesChanges_Click);
				break;
			case 7:
				((RadButton)target).Click += new RoutedEventHandler(this.btnCancelRolesChanges_Click);
				break;
			case 8:
				this.User = (RadComboBox)target;
				this.User.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.User_SelectionChanged);
				break;
			case 9:
				this.radComboBox = (RadComboBox)target;
				this.radComboBox.Loaded += new RoutedEventHandler(this.OnComboBoxLoaded);
				break;
			default:
				this._contentLoaded = true;
				break;
			}
		}
	}
}
