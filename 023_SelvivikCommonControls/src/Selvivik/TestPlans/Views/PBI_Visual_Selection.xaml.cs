/*
 * Shows the child visuals of one BI connection node in a grid, lets the user tick them, and
 * collects the ticked ones for the caller. Assigning BIConnection, first in the constructor,
 * clears the grid and starts the async load in Page_Click. That load reuses children already on
 * the node or fetches them through the Power BI or Tableau service context. Ticking a visual ticks
 * all its ancestors, and the OK handler walks the checked tree into Selected_List before closing
 * the hosting RadWindow.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;
namespace Selvivik.TestPlans.Views
{
	public partial class PBI_Visual_Selection : UserControl, System.ComponentModel.INotifyPropertyChanged
	{
		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
		private BIModel _bIConnection;
		private BIModel _BI_Search = null;
		private BIModelCollection _userCollection;
		/// <summary>
		/// Appended to by btnOk_Click and read by the opener once the window closes; nothing here
		/// clears it.
		/// </summary>
		public List<BIModel> Selected_List = new List<BIModel>();
		public PBI_Visual_Selection(BIModel conn)
		{
			InitializeComponent();
			// Set before BIConnection is assigned, so bindings already target this control when
			// the setter raises its change.
			this.DataContext = this;
			BIConnection = conn;
		}

		private void PBI_Visual_Selection_Loaded(object sender, RoutedEventArgs e)
		{

		}
		protected void OnPropertyChanged(string property)
		{
			PropertyChanged?.Invoke(
				   this,
				   new System.ComponentModel.PropertyChangedEventArgs(property));
		}
		public BIModel BIConnection
		{
			set
			{
				_bIConnection = value;
				clear_grids();
				// Page_Click is async void, so it runs synchronously only up to its first await;
				// the setter returns while loading may continue, and load errors are logged inside
				// it rather than thrown here.
				Page_Click();
				OnPropertyChanged("BIConnection");
			}
			get { return _bIConnection; }
		}
		private void clear_grids()
		{
			Visual_Data.ItemsSource = null; Visual_Count.Text = string.Empty;
			Visuals_Grid.Visibility = Visibility.Collapsed;
		}
		public BIModel BI_Search
		{
			set { _BI_Search = value; OnPropertyChanged("BI_Search"); }
			get { return _BI_Search; }
		}
		public BIModelCollection UserCollection
		{
			// Looked up afresh on every read from the shared TreeModelData instance, keyed by the
			// connection's Mapping.
			get => TreeModelData.Instance.GetUserCollection(BIConnection.Mapping);
		}
		BIModel _bIConn_search;
		public BIModel BIConn_Search { get=>_bIConn_search; set=> _bIConn_search = value; }
		/// <summary>
		/// For Power BI connections, a live token returns true at once, otherwise the awaited
		/// CheckConnection result is returned; every other software type returns true. The software
		/// type comes from BIConnection while the token checks use the argument.
		/// </summary>
		private async Task<bool> CheckConnections(BIModel biModels)
		{
			bool check_Token = true;
			if (BIConnection.BI_Type.softwareType == BISoftware.POWER_BI)
			{
				check_Token = PowerBIServiceContext.Instance.IsTokenAlive(biModels);
				if (!check_Token)
					return await PowerBIServiceContext.Instance.CheckConnection(biModels);
			}
			return check_Token;
		}
		private void btnOk_Click(object sender, RoutedEventArgs e)
		{
			RadWindow OutWindow = this.ParentOfType<RadWindow>();
			try
			{
				// Collects the checked Reports nodes that FindItem yields through the Children
				// selector; if Children is null nothing is added.
				if (BIConnection.Children != null && BIConnection?.Children?.FindItem(p => p.Children).Where(p => p.ModelType.Equals(BIModelType.Reports) && p.IsChecked).ToList() is var visuals)
				{
					foreach (var l in visuals)
					{
						// A report goes in whole when it has no children or all are checked, e.g.
						// 3 of 3 checked; with 2 of 3 the else branch descends four levels of
						// checked children and adds only the fourth-level nodes.
						if (l.Children != null && (l.Children.Count() == 0 || l.Children.Where(k => k.IsChecked).Count() == l.Children.Count()))
							Selected_List.Add(l);
						else foreach (var l1 in l.Children.Where(j => j.IsChecked))
								foreach (var l2 in l1.Children.Where(j => j.IsChecked))
									foreach (var l3 in l2.Children.Where(j => j.IsChecked))
										foreach (var l4 in l3.Children.Where(j => j.IsChecked))
										{
											// Each fourth-level node takes the EmbedUrl of its
											// second-level ancestor before being added.
											l4.EmbedUrl = l2.EmbedUrl;
											Selected_List.Add(l4);
										}
					}
				}
			}
			catch (Exception E)
			{
				// Any exception while collecting is logged, and the window is still closed below,
				// keeping whatever was added so far.
				Logger4Net.WriteException(E);
			}
			if (OutWindow != null)
			{
				// The main window is made owner before closing, so focus returns there.
				OutWindow.Owner = Application.Current.MainWindow;
				OutWindow.Close();
			}

		}
		private void Clear_Sear_Textboxes()
		{
			VisualSearchText.Text = string.Empty;
		}
		private void Visual_checked(object sender, RoutedEventArgs e)
		{
			try
			{
				if (((System.Windows.Controls.Primitives.ToggleButton)sender).CommandParameter is BIModel VisualBIModel && VisualBIModel.Parent != null)
				{
					// Only visuals below page level propagate upward; ticking a page or report
					// leaves its ancestors unchanged.
					if (VisualBIModel.ModelType != BIModelType.Page && VisualBIModel.ModelType != BIModelType.Reports)
					{
						BIModel cur = VisualBIModel.Parent;
						while (cur != null)
						{
							cur.IsChecked = true; cur = cur.Parent;
						}
					}
				}
			}
			catch (Exception E)
			{
				Logger4Net.WriteException(E);
			}
		}

		private async void Page_Click()
		{
			radBusyIndicator.IsBusy = true;
			radBusyIndicator.BusyContent = "Loading...";
			Visual_Data.ItemsSource = null;
			Visual_Count.Text = "";
			
			try
			{
				Visual_Data.ItemsSource = null; Visual_Count.Text = string.Empty;
				Visuals_Grid.Visibility = Visibility.Visible;
				VisualSearchText.Text = string.Empty;
				

				BIModel Report_Page = BIConnection;
				if (Report_Page != null && Report_Page != null && Report_Page.Children != null && Report_Page.Children.Count() > 0)
				{
					// Parent links set here are what Visual_checked follows when walking up the
					// tree.
					Report_Page.Children.ToList().ForEach(f => f.Parent = Report_Page);
					Visual_Data.ItemsSource = Report_Page.Children.ToList();
					Visual_Count.Text = "Total Visuals Count: " + Report_Page.Children.Count();
				}
				else
				{
					// With no children on the node, the matching BI_Users entry is found by
					// Page_Id in the user collection.
					var ModelUsers = UserCollection.FindItem(p => p.Children).Where(p => p.ModelType.Equals(BIModelType.BI_Users) && p.Page_Id.Equals(Report_Page.Page_Id)).FirstOrDefault();

					if (ModelUsers != null)
					{
						if (ModelUsers == null || ModelUsers.Children.Count() <= 0)
						{
							// The fetch runs off the UI thread, and its results are stored on
							// ModelUsers, so a later load takes the else branch and copies them
							// without fetching again.
							List<BIModel> list = await Task.Run(() => PowerBIServiceContext.Instance.GetBIModelChildren(ModelUsers, null, null));
							if (list != null && list.Count > 0)
							{
								if (ModelUsers.Children == null)
									ModelUsers.Children = new BIModelCollection();
								list.ForEach(f => ModelUsers.Children.Add(f));
							}
							if (ModelUsers.Children.Count > 0)
								ModelUsers.HasChildren = true;
							else
								ModelUsers.HasChildren = false;

							if (list != null)
							{
								if (list.Count() > 0)
								{
									Report_Page.Children.Clear();

									// Report_Page receives TreeClone copies rather than the
									// ModelUsers nodes themselves.
									await Task.Run(() => list.ForEach(f => Report_Page.Children.Add((BIModel)f.TreeClone())));

									Report_Page.Children.ToList().ForEach(f => f.Parent = Report_Page);
									Visual_Data.ItemsSource = Report_Page.Children.ToList(); Visual_Count.Text = "Total Visuals Count: " + Report_Page.Children.Count();
								}
								else
								{
									Visual_Data.ItemsSource = null; Visual_Count.Text = string.Empty;
								}
							}

						}
						else
						{
							Report_Page.Children.Clear();

							await Task.Run(() => ModelUsers.Children.ToList().ForEach(f => Report_Page.Children.Add((BIModel)f.TreeClone())));

							Report_Page.Children.ToList().ForEach(f => f.Parent = Report_Page);
							// Loaded visuals start with the same checked state as the connection
							// node.
							Report_Page.Children.ToList().ForEach(f => f.IsChecked = Report_Page.IsChecked);
							Visual_Data.ItemsSource = Report_Page.Children.ToList(); Visual_Count.Text = "Total Visuals Count: " + Report_Page.Children.Count();
						}
					}
					else
					{
						// With no matching user entry, the children are fetched from the Tableau
						// service and attached directly to the connection node.
						List<BIModel> list = await Task.Run(() => TableauServiceContext.Instance.GetBIModelChildren(Report_Page, ""));
						if (list != null && list.Count > 0)
						{
							if (Report_Page.Children == null)
								Report_Page.Children = new BIModelCollection();
							list.ForEach(f => Report_Page.Children.Add(f));
							Report_Page.Children.ToList().ForEach(f => f.Parent = Report_Page);
							Report_Page.Children.ToList().ForEach(f => f.IsChecked = Report_Page.IsChecked);
							Visual_Data.ItemsSource = Report_Page.Children.ToList(); Visual_Count.Text = "Total Visuals Count: " + Report_Page.Children.Count();
						}
					}
				}
			}
			catch (Exception E)
			{
				// On any failure the grid is emptied; the finally block then always hides the busy
				// indicator.
				Visual_Data.ItemsSource = null; Visual_Count.Text = string.Empty;
				Logger4Net.WriteException(E);
			}
			finally
			{
				radBusyIndicator.IsBusy = false;
				radBusyIndicator.BusyContent = "";
			}
		}
	}
}
