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
	public partial class PBIValidations : RadWindow
	{
		private PBITestCaseBase pBITestCaseBase;
		private BIModel BIModel;
		private RLS_PowerBI_Model rLS_PowerBI_Model;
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
	}
}
