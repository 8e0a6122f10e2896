/*
 * Rebuilds one subject area's node in a tree of SubjectAreaItem objects from the BI metadata
 * service. Each table becomes a folder node and each of its columns a child node. Names made up
 * only of configured exclusion strings are skipped. Changes to the node's Children go through
 * ApplicationDispatcher, while the service call and the building of each folder happen on the
 * calling thread. Two branches do the same work against the Service_10G or Service_12C metadata
 * types, chosen by the model's web service version.
 */
#region Using directives

using Selvivik.CommonControls.Model.SubjectArea;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Configuration;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Data.Service_10G;
using Selvivik.Data.Service_12C;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.TestPlans.Views;
using Microsoft.Win32;
using Telerik.Windows.Controls;
using Telerik.Windows.Data;
using Telerik.Windows.Controls.GridView;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Data;

#endregion

namespace Selvivik.TestPlans.ViewModel
{
    public partial class SubjectAreaViewModel : SchedulerViewModelBase, IViewModel    
    {

		/// <summary>
		/// Replaces main_items.Children with the tables of the subject area named by
		/// main_items.SubjectArea_Name. Any exception is logged and swallowed, so callers see no
		/// failure.
		/// </summary>
		private async Task LoadSubjectAreaTablesAsync(Selvivik.Entities.BIModel model, Selvivik.CommonControls.Model.SubjectArea.SubjectAreaItem main_items)
		{
			try
			{
				// Empties the node before the service call, and each branch empties it again once
				// the metadata has arrived.
				ApplicationDispatcher.Instance.Dispatch(() =>
				{
					main_items.Children.Clear();
				});

				string strExcludeString = string.Empty;
				string[] exclusionCharacters = new string[] { "," };
				// Stays null if the config key is missing or unreadable. String.Split then treats
				// null separators as white space, so only blank or white-space-only names are
				// dropped.
				string[] rawExclusionCharacters = null;
				try
				{
					strExcludeString = ConfigSharedData.Instance.ConfigSettings["SubjectAreaExcludeTableColumnCharacters"].ToString();
					// With the setting "_,#" the separators are "_" and "#"; empty entries such as
					// from ",," are discarded.
					rawExclusionCharacters = strExcludeString.Split(exclusionCharacters, StringSplitOptions.RemoveEmptyEntries);
				}
				catch { }

				// Chooses which text is tested against the exclusions: 0 tests the technical name
				// and 1 tests the display name. Any other value tests an empty string, so every
				// table and column is skipped.
				int intExcludeSubjectAreaTableColumnCharactersType = 0;
				try
				{
					// A missing key or an unparsable value leaves the type at 0, and TryParse also
					// writes 0 on failure.
					int.TryParse(ConfigSharedData.Instance.ConfigSettings["SubjectAreaExcludeTableColumnCharactersType"].ToString(), out intExcludeSubjectAreaTableColumnCharactersType);
				}
				catch { }
				
				// Version5 uses the Service_10G types; every other version uses the Service_12C
				// types through GetSubjectAreas_11G.
				if (model.Obiee_webservice_version == SupportedOBIEEWebServiceVersion.Version5)
				{
					Selvivik.Data.Service_10G.SASubjectArea subjectAreas = BIServiceContext.Instance.GetSubjectAreas_10G(model, new string[] { main_items.SubjectArea_Name });
					ApplicationDispatcher.Instance.Dispatch(() =>
					{
						main_items.Children.Clear();
					});
					// If the service returns no tables, the node stays empty and is not re-sorted.
					if (subjectAreas.tables != null && subjectAreas.tables.Count<Selvivik.Data.Service_10G.SATable>() > 0)
					{
						int folderCounter = 0;
						foreach (Selvivik.Data.Service_10G.SATable table in subjectAreas.tables)
						{
							string exluding_value = string.Empty;
							if (intExcludeSubjectAreaTableColumnCharactersType == 0)
							{
								exluding_value = table.name;
							}
							else if (intExcludeSubjectAreaTableColumnCharactersType == 1)
							{
								exluding_value = table.displayName;
							}
							// An item is kept only if something other than separators remains.
							// With separators "_" and "#", "Sales_Fact" gives two parts and is
							// kept, while "#" gives none and is skipped.
							string[] exluded = exluding_value.Split(rawExclusionCharacters, StringSplitOptions.RemoveEmptyEntries);
							if (exluded.Count<string>() > 0)
							{
								Selvivik.CommonControls.Model.SubjectArea.SubjectAreaItem st_childItem = new Selvivik.CommonControls.Model.SubjectArea.SubjectAreaItem();
								// Ids count only the tables that were kept, so they run 0, 1, 2
								// without gaps, in service order rather than sorted order.
								st_childItem.SubjectArea_Id = folderCounter++;
								st_childItem.SubjectArea_Name = table.name;
								st_childItem.SubjectArea_DisplayName = table.displayName;
								st_childItem.SubjectArea_Description = table.description;
								bool hasAggrColumn = false;
								int columnCounter = 0;
								if (table.columns != null && table.columns.Count<Selvivik.Data.Service_10G.SAColumn>() > 0)
								{
									// One aggregatable column is enough to mark the whole table,
									// and all its columns, as a fact folder.
									if (table.columns.Where(r => r.aggregatable == true).Count<Selvivik.Data.Service_10G.SAColumn>() > 0)
									{
										hasAggrColumn = true;
									}
									foreach (Selvivik.Data.Service_10G.SAColumn column in table.columns)
									{
										string exluding_value1 = string.Empty;
										if (intExcludeSubjectAreaTableColumnCharactersType == 0)
										{
											exluding_value1 = column.name;
										}
										else if (intExcludeSubjectAreaTableColumnCharactersType == 1)
										{
											exluding_value1 = column.displayName;
										}
										string[] exluded1 = exluding_value1.Split(rawExclusionCharacters, StringSplitOptions.RemoveEmptyEntries);
										if (exluded1.Count<string>() > 0)
										{
											Selvivik.CommonControls.Model.SubjectArea.SubjectAreaItem childItem = new Selvivik.CommonControls.Model.SubjectArea.SubjectAreaItem();
											// Column ids restart at 0 for each table and, like
											// folder ids, follow service order.
											childItem.SubjectArea_Id = columnCounter++;
											childItem.SubjectArea_Name = column.name;
											childItem.SubjectArea_DisplayName = column.displayName;
											childItem.SubjectArea_Description = column.description;
											childItem.Aggr_Rule = column.aggrRule;
											// Takes the table-level flag, not the column's own
											// aggregatable value.
											childItem.Is_FactFolder = hasAggrColumn;
											childItem.Is_FactFolderCheckEnabled = true;
											childItem.Parent = st_childItem;
											st_childItem.Children.Add(childItem);
										}
									}
									// Replaces the collection with a new one sorted by display
									// name, instead of sorting in place.
									st_childItem.Children = new Selvivik.CommonControls.Model.SubjectArea.SubjectAreaItemCollection(st_childItem.Children.OrderBy(s => s.SubjectArea_DisplayName).AsEnumerable());
								}
								st_childItem.Is_FactFolder = hasAggrColumn;
								st_childItem.Is_FactFolderCheckEnabled = true;
								st_childItem.Parent = main_items;
								// A table whose columns were all excluded, or that had no columns,
								// is not added to the tree.
								if (st_childItem.Children.Count > 0)
								{
									ApplicationDispatcher.Instance.Dispatch(() =>
									{
										// Deduplicates by display name: if two tables share one,
										// only the first dispatched is kept.
										if (main_items.Children.Where(r => r.SubjectArea_DisplayName == st_childItem.SubjectArea_DisplayName).FirstOrDefault() == null)
										{
											main_items.Children.Add(st_childItem);
										}
									});
								}
							}
						}
						// Replaces the node's collection with a copy sorted by display name. The
						// folders were added in service order.
						ApplicationDispatcher.Instance.Dispatch(() =>
						{
							main_items.Children = new Selvivik.CommonControls.Model.SubjectArea.SubjectAreaItemCollection(main_items.Children.OrderBy(s => s.SubjectArea_DisplayName).AsEnumerable());
						});
					}
				}
				else
				{
					// Same steps as the Version5 branch, using the Service_12C types. It also
					// writes debug log entries for each table and column.
					Selvivik.Data.Service_12C.SASubjectArea subjectAreas = BIServiceContext.Instance.GetSubjectAreas_11G(model, new string[] { main_items.SubjectArea_Name });
					ApplicationDispatcher.Instance.Dispatch(() =>
					{
						main_items.Children.Clear();
					});
					// Declared outside the tables check here, but it counts folders exactly as in
					// the other branch.
					int folderCounter = 0;
					if (subjectAreas.tables != null && subjectAreas.tables.Count<Selvivik.Data.Service_12C.SATable>() > 0)
					{
						foreach (Selvivik.Data.Service_12C.SATable table in subjectAreas.tables)
						{
							Logger4Net.Write(LogLevel.Debug, string.Format("Loaded Table - Table: {0} - Display Name: {1}", table.name, table.displayName));
							string exluding_value = string.Empty;
							if (intExcludeSubjectAreaTableColumnCharactersType == 0)
							{
								exluding_value = table.name;
							}
							else if (intExcludeSubjectAreaTableColumnCharactersType == 1)
							{
								exluding_value = table.displayName;
							}
							string[] exluded = exluding_value.Split(rawExclusionCharacters, StringSplitOptions.RemoveEmptyEntries);
							if (exluded.Count<string>() > 0)
							{
								Selvivik.CommonControls.Model.SubjectArea.SubjectAreaItem st_childItem = new Selvivik.CommonControls.Model.SubjectArea.SubjectAreaItem();
								st_childItem.SubjectArea_Id = folderCounter++;
								st_childItem.SubjectArea_Name = table.name;
								st_childItem.SubjectArea_DisplayName = table.displayName;
								st_childItem.SubjectArea_Description = table.description;
								bool hasAggrColumn = false;
								int columnCounter = 0;
								if (table.columns != null && table.columns.Count<Selvivik.Data.Service_12C.SAColumn>() > 0)
								{
									if (table.columns.Where(r => r.aggregatable == true).Count<Selvivik.Data.Service_12C.SAColumn>() > 0)
									{
										hasAggrColumn = true;
									}
									foreach (Selvivik.Data.Service_12C.SAColumn column in table.columns)
									{
										Logger4Net.Write(LogLevel.Debug, string.Format("Loaded Column - Column: {0} - Display Name: {1}", column.name, column.displayName));
										string exluding_value1 = string.Empty;
										if (intExcludeSubjectAreaTableColumnCharactersType == 0)
										{
											exluding_value1 = column.name;
										}
										else if (intExcludeSubjectAreaTableColumnCharactersType == 1)
										{
											exluding_value1 = column.displayName;
										}

										string[] exluded1 = exluding_value1.Split(rawExclusionCharacters, StringSplitOptions.RemoveEmptyEntries);
										if (exluded1.Count<string>() > 0)
										{
											Selvivik.CommonControls.Model.SubjectArea.SubjectAreaItem childItem = new Selvivik.CommonControls.Model.SubjectArea.SubjectAreaItem();
											childItem.SubjectArea_Id = columnCounter++;
											childItem.SubjectArea_Name = column.name;
											childItem.SubjectArea_DisplayName = column.displayName;
											childItem.SubjectArea_Description = column.description;
											childItem.Aggr_Rule = column.aggrRule;
											childItem.Is_FactFolder = hasAggrColumn;
											childItem.Is_FactFolderCheckEnabled = true;
											childItem.Parent = st_childItem;
											st_childItem.Children.Add(childItem);
										}
									}
									st_childItem.Children = new Selvivik.CommonControls.Model.SubjectArea.SubjectAreaItemCollection(st_childItem.Children.OrderBy(s => s.SubjectArea_DisplayName).AsEnumerable());
								}
								st_childItem.Is_FactFolder = hasAggrColumn;
								st_childItem.Is_FactFolderCheckEnabled = true;
								st_childItem.Parent = main_items;
								if (st_childItem.Children.Count > 0)
								{
									ApplicationDispatcher.Instance.Dispatch(() =>
									{
										if (main_items.Children.Where(r => r.SubjectArea_DisplayName == st_childItem.SubjectArea_DisplayName).FirstOrDefault() == null)
										{
											main_items.Children.Add(st_childItem);
										}
									});
								}
							}
						}
						ApplicationDispatcher.Instance.Dispatch(() =>
						{
							main_items.Children = new Selvivik.CommonControls.Model.SubjectArea.SubjectAreaItemCollection(main_items.Children.OrderBy(s => s.SubjectArea_DisplayName).AsEnumerable());
						});
					}
				}
			}
			catch (Exception ex)
			{
				// Errors from config, the service or tree building end here. Any nodes already
				// added before the failure stay in the tree.
				Logger4Net.WriteException(ex);
			}
		}
    }
}
