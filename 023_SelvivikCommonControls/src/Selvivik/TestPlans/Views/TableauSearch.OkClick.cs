/*
 * Collects the checked nodes of the BI_Search tree into Selected_List when OK is pressed, then
 * closes the hosting RadWindow. It first looks for checked Tableau workbooks, or any checked node
 * when the connection software is OBIEE. If none match, it falls back to checked Tableau views.
 * Each match is added whole when it is fully selected. Otherwise its checked children are added,
 * and in "DATA" format the code goes one level deeper, loading a view's sheets on demand. Errors
 * are logged and the window closes either way.
 */
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Docking;

namespace Selvivik.TestPlans.Views
{
	/// <summary>
	/// Interaction logic for TableauSearch.xaml
	/// </summary>
	public partial class TableauSearch : UserControl
	{
		private async void OK_Click(object sender, RoutedEventArgs e)
		{
			// The parent window is found before the try block, so the window can still be closed
			// after an exception is logged.
			RadWindow radWindow = this.ParentOfType<RadWindow>();
			try
			{
				// Keeps checked nodes of type TableauWorkbook. Under OBIEE, the type test is
				// bypassed, so every checked node qualifies.
				List<BIModel> radDocEdit = LinqExtensions.FindItem<BIModel>((IEnumerable<BIModel>)BI_Search.Children, delegate (BIModel p)
				{
					return p.Children;
				}).Where((BIModel p) => (p.ModelType.Equals((object)BIModelType.TableauWorkbook) || BIConnection.BI_Type.softwareType == BISoftware.OBIEE) && p.IsChecked).ToList();
				if (radDocEdit.Count > 0)
				{
					foreach (BIModel View in radDocEdit)
					{
						BIModel modelForm = View;
						// A node with no children, or with every child checked, is added as one
						// item. For example, a workbook whose 3 children are all checked adds 1
						// entry, not 3. For DG_APPROVAL this collapse never happens, so children
						// are listed individually.
						if (modelForm!.Children != null && (modelForm.Children.Count() == 0 || ((IEnumerable<BIModel>)modelForm.Children).Where((BIModel p) => p.IsChecked).Count() == modelForm.Children.Count()) && this.TP_TYPE != TPType.DG_APPROVAL)
						{
							this.Selected_List.Add(modelForm);
							continue;
						}
						// The format is compared in upper case, so "data" and "Data" also select
						// this branch.
						if (this.Format.ToUpper().Equals("DATA"))
						{
							foreach (BIModel item3 in from p in modelForm.Children
									 where p.IsChecked
									 select p)
							{
								BIModel DataForm = item3;
								// At this level, a node with zero checked children also counts as
								// whole. For example, 0 of 4 checked adds the node itself.
								if (DataForm!.Children != null && (DataForm.Children.Count() == 0 || ((IEnumerable<BIModel>)DataForm.Children).Where((BIModel p) => p.IsChecked).Count() == 0 || ((IEnumerable<BIModel>)DataForm.Children).Where((BIModel p) => p.IsChecked).Count() == DataForm.Children.Count()) && this.TP_TYPE != TPType.DG_APPROVAL)
								{
									this.Selected_List.Add(DataForm);
									continue;
								}
								// Data schemas are added as one item even when only some of their
								// children are checked.
								if (DataForm.ModelType == BIModelType.PBI_DataSchema)
								{
									this.Selected_List.Add(DataForm);
									continue;
								}
								// A view with no sheets yet fetches them before its checked sheets
								// can be collected.
								if (DataForm.ModelType == BIModelType.TableauView && (DataForm.Children == null || DataForm.Children.Count() <= 0))
								{
									// The busy indicator is shown only while the sheets load. It
									// is cleared after the await, whether or not anything was
									// returned.
									this.radBusyIndicator.IsBusy = true;
									this.radBusyIndicator.BusyContent = "Loading...";
									this.radBusyIndicator.BusyContent = "loading sheets...";
									List<BIModel> loadedSheets = await Task.Run(delegate
									{
										List<BIModel> result = null;
										UITask(delegate
										{
											result = LoadSheets(DataForm);
										});
										return result;
									});
									if (loadedSheets != null && loadedSheets.Count > 0)
									{
										// Replaces the view's children with the loaded sheets,
										// skipping duplicate sap_item_CUID values and sorting by
										// Name. For example, two sheets sharing one CUID keep only
										// the first.
										ApplicationDispatcher.Instance.Dispatch(delegate
										{
											if (DataForm.Children == null)
											{
												DataForm.Children = new BIModelCollection();
											}
											else
											{
												DataForm.Children.Clear();
											}
											foreach (BIModel item6 in loadedSheets)
											{
												if (!DataForm.Children.Any((BIModel p) => p.sap_item_CUID == item6.sap_item_CUID))
												{
													DataForm.Children.Add(item6);
												}
											}
											DataForm.Children = new BIModelCollection(DataForm.Children.OrderBy((BIModel p) => p.Name));
										});
									}
									this.radBusyIndicator.IsBusy = false;
									this.radBusyIndicator.BusyContent = string.Empty;
									{
										// Adds whichever of the view's children are checked, then
										// moves to the next data node so the generic loop below
										// does not add them again.
										foreach (BIModel item7 in from p in DataForm.Children
																  where p.IsChecked
																  select p)
										{
											this.Selected_List.Add(item7);
										}
										continue;
									}
								}
								foreach (BIModel item8 in from p in DataForm.Children
														  where p.IsChecked
														  select p)
								{
									this.Selected_List.Add(item8);
								}
							}
							continue;
						}
						using IEnumerator<BIModel> enumerator4 = (from p in modelForm!.Children
																  where p.IsChecked
																  select p).GetEnumerator();
						// Outside "DATA" format, only the direct checked children of a partly
						// selected workbook are added.
						while (enumerator4.MoveNext())
						{
							BIModel ChildForm = enumerator4.Current;
							this.Selected_List.Add(ChildForm);
						}
					}
				}
				else
				{
					// Runs only when no workbook matched. Checked Tableau views are then treated
					// as the top level.
					List<BIModel> list = LinqExtensions.FindItem<BIModel>((IEnumerable<BIModel>)BI_Search.Children, delegate (BIModel p)
					{
						return p.Children;
					}).Where((BIModel p) => p.ModelType.Equals((object)BIModelType.TableauView) && p.IsChecked).ToList();
					if (list.Count > 0)
					{
						foreach (BIModel item in list)
						{
							BIModel DocEdit = item;
							if (DocEdit!.Children != null && (DocEdit.Children.Count() == 0 || ((IEnumerable<BIModel>)DocEdit.Children).Where((BIModel p) => p.IsChecked).Count() == DocEdit.Children.Count()) && this.TP_TYPE != TPType.DG_APPROVAL)
							{
								this.Selected_List.Add(DocEdit);
								continue;
							}
							if (this.Format.ToUpper().Equals("DATA"))
							{
								foreach (BIModel item5 in from p in DocEdit.Children
										  where p.IsChecked
										  select p)
								{
									// Uses the same whole-node rule as the data level above, but
									// this path never loads missing sheets.
									if (item5!.Children != null && (item5.Children.Count() == 0 || ((IEnumerable<BIModel>)item5.Children).Where((BIModel p) => p.IsChecked).Count() == 0 || ((IEnumerable<BIModel>)item5.Children).Where((BIModel p) => p.IsChecked).Count() == item5.Children.Count()) && this.TP_TYPE != TPType.DG_APPROVAL)
									{
										this.Selected_List.Add(item5);
										continue;
									}
									if (item5.ModelType == BIModelType.PBI_DataSchema)
									{
										this.Selected_List.Add(item5);
									}
									else
									{
										foreach (BIModel item4 in from p in item5.Children
												  where p.IsChecked
												  select p)
										{
											this.Selected_List.Add(item4);
										}
									}
								}
								continue;
							}
							using IEnumerator<BIModel> enumerator3 = (from p in DocEdit!.Children
																	  where p.IsChecked
																	  select p).GetEnumerator();
							while (enumerator3.MoveNext())
							{
								BIModel ChildForm = enumerator3.Current;
								this.Selected_List.Add(ChildForm);
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				// Selected_List may hold a partial selection when an exception stops the loops.
				Logger4Net.WriteException(ex);
			}
			if (radWindow != null)
			{
				// Ownership is handed to the main window before closing.
				radWindow.Owner = (ContentControl)Application.Current.MainWindow;
				radWindow.Close();
			}
		}
	}
}
