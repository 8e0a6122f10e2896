/*
 * Loads reports for a BI user. LoadReports checks the user's session through the service that
 * matches the BI software type and adds cookies for OBIEE. It then puts the report model into a
 * waiting state. LoadMarksData builds a Tableau step table, with an open-dashboard step followed
 * by the viz mark steps, and runs it on a worker thread to fetch sheet data. The results are
 * passed back to the UI thread. Both methods share the busy indicator, which is cleared in their
 * finally blocks, and they catch their own exceptions because they are async void.
 */
using System;
using System.Collections.Generic;

using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using System.Text;
using BusinessObjects.DSWS;
using System.Linq;

using Selvivik.CommonControls;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.Report;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using System.Threading.Tasks;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
namespace Selvivik.TestPlans.ViewModel
{
	public partial class BIReportViewModel : SchedulerViewModelBase
	{
		/// <summary>
		/// An item that is not a ReportModel is ignored: the busy indicator is shown and then
		/// cleared, and nothing else happens.
		/// </summary>
		public async void LoadReports(object item)
		{
            Is_BusyModel.SetBusyIndicator(true, "Loading ...");
			try
			{
				if (item is ReportModel)
				{
					var model = (ReportModel)item;
                    

                    if (model.BIModel != null)
					{
						Is_BusyModel.SetBusyIndicator(true, "Checking Connection ...");
						// Starts as true, so a software type that none of the branches match skips
						// the session check and goes on to the update.
						bool connectValidation = true;
						if (model.BIModel.BI_Type.softwareType == BISoftware.OBIEE)
						{


                            // Each service is given a one-element list that holds only this
                            // report's user.
                            connectValidation = await BIServiceContext.Instance.CheckBISession(new List<BIModel> { model.BIModel });
						}
						else if (model.BIModel.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
						{
                            connectValidation = await SAPBOServiceContext.Instance.CheckBISession(new List<BIModel> { model.BIModel });
						}
                        
                        else if (model.BIModel.BI_Type.softwareType == BISoftware.COGNOS)
						{



                            connectValidation = await CognosServiceContext.Instance.CheckBISession(new List<BIModel> { model.BIModel });
						}
						else if (model.BIModel.BI_Type.softwareType == BISoftware.TABLEAU)
						{


                            connectValidation = await TableauServiceContext.Instance.CheckBISession(new List<BIModel> { model.BIModel });
						}
						else if (model.BIModel.BI_Type.softwareType == BISoftware.BI_PUBLISHER)
						{
                            connectValidation = await BIPublisherServiceContext.Instance.CheckBISession(new List<BIModel> { model.BIModel });
						}
                        else if (model.BIModel.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
                        {
                            connectValidation = await MicroStrategyServiceContext.Instance.CheckBISession(new List<BIModel> { model.BIModel });
                        }
                        
                        // If validation fails, nothing more happens and no alert is shown. The
                        // finally block still clears the indicator.
                        if (connectValidation)
						{
                            // Only OBIEE fills the cookie container, using the user list and
                            // Settings.TimeOut.
                            if (model.BIModel !=  null && model.BIModel.BI_Type.softwareType == BISoftware.OBIEE)
                            {
                                var users = new List<BIModel> { model.BIModel };
                                await Cookie_Container.CreateUsersCookie(users, Settings.TimeOut);

                            }

							Is_BusyModel.SetBusyIndicator(true, "Updating ...");
							model.Selectors_benchmarkResult = "Waiting....";
							model.Selectors_benchmarkUpdate = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV217").ToString();
							model.IsDirty = true;
							model.Settings = this.Settings;
							model.Selectors_benchmarkUpdate = string.Empty;
							model.ClientStateXML = string.Empty;
							await System.Threading.Tasks.Task.Run(() =>
							{

							});

						}
					}
					else
					{
						// Reached when the report has no BI user attached.
						RadWindow.Alert(new DialogParameters
						{
							Content = new TextBlock
							{
								MaxWidth = 350,
								TextWrapping = TextWrapping.Wrap,
								Text = "Please select BIUser..".ToString()
							},
							Header = "Alert",
							Owner = Application.Current.MainWindow
						});
						Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Error, "User can not be empty.. PLease select user..");
					}
				}
			}
			catch (Exception exception)
			{
				// Shows the full exception text, including the stack trace, while LoadMarksData
				// shows only the message.
				RadWindow.Alert(new DialogParameters
				{
					Content = new TextBlock
					{
						MaxWidth = 350,
						TextWrapping = TextWrapping.Wrap,
						Text = exception.ToString().ToString()
					},
					Header = "Alert",
					Owner = Application.Current.MainWindow
				});
				Logger4Net.WriteException(exception);
			}
			finally
			{
				Is_BusyModel.SetBusyIndicator(false);
			}
		}       
		public async void LoadMarksData(ReportModel reportModel)
		{
			try
			{
				
				Is_BusyModel.SetBusyIndicator(true, "Updating Marks ...");
				// The row limit is CompareRowsCount when it is positive. Otherwise it comes from
				// the MaxRowsCount config entry. For example, 0 with a config value of "500" gives
				// 500, and an unparsable value leaves 0.
				int row_count = this.Settings.CompareRowsCount;
                if(row_count <= 0)
                    int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxRowsCount"].ToString(), out row_count);
				await System.Threading.Tasks.Task.Run(() =>
				{
					// The content URL is set on a clone, not on reportModel.BIModel itself.
					BIModel biModel = (BIModel)reportModel.BIModel.Clone();
					// For example, ReportPath "workbook/Sheet1" gives the content URL "workbook"
					// and the sheet name "Sheet1". A path with no '/' makes Substring throw, which
					// the catch below handles.
					biModel.tableau_content_url = reportModel.ReportPath.Substring(0, reportModel.ReportPath.LastIndexOf('/'));
					String requestUrlBase = "&sheetName=" + reportModel.ReportPath.Split('/').Last() + "&maxrows=" + row_count;
					var tableauDataService = new TableauDataService();
					var vizMarks = tableauDataService.GetVizMarks_StepsTemplate(true, reportModel.ReportPath.Split('/').Last(), reportModel.Dashboard);
					System.Data.DataTable stepTable = tableauDataService.SeleniumCommandsSchemaStructure;
					var openurl = tableauDataService.ConstructDashboardUrl(biModel);
					// The open step, with the dashboard URL and an empty third value, is added
					// before the mark rows so that it comes first in the table.
					stepTable.Rows.Add("open", openurl, string.Empty);
					// Each mark row's values are copied into the step table.
					foreach (System.Data.DataRow row in vizMarks)
						stepTable.Rows.Add(row.ItemArray);


					Is_BusyModel.SetBusyIndicator(true, "Updating ...");
					var reportData = tableauDataService.GetSheetDataFromViz(biModel, requestUrlBase, stepTable,true);

					// The model is updated through the dispatcher because this code runs inside
					// Task.Run.
					ApplicationDispatcher.Instance.Dispatch(() =>
					{
						var reportObject = (Dictionary<String, Object>)reportData;
						// Error and Marks are checked separately, so one result can set both
						// Message and MarksData.
						if (reportObject.ContainsKey("Error"))
						{
							reportModel.Message = reportObject["Error"].ToString();
						}
						if (reportObject.ContainsKey("Marks"))
						{
							dynamic marksObj = reportObject["Marks"];
							if (marksObj != null)
							{
								// The marks string is stored as its UTF-8 bytes.
								reportModel.MarksData = (byte[])Encoding.UTF8.GetBytes(marksObj);
							}
						}
					});

				});
			}
			catch (Exception ex)
			{
				Logger4Net.WriteException(ex);
				// The alert is also shown through the dispatcher so that it is created on the UI
				// thread.
				ApplicationDispatcher.Instance.Dispatch(() =>
				{
					RadWindow.Alert(new DialogParameters
					{
						Content = new TextBlock
						{
							MaxWidth = 350,
							TextWrapping = TextWrapping.Wrap,
							Text = ex.Message.ToString()
						},
						Header = "Alert",
						Owner = Application.Current.MainWindow
					});

				});
			}

			finally
			{
				Is_BusyModel.SetBusyIndicator(false);

			}
		}

		public async void ReloadAll()
		{
			await System.Threading.Tasks.Task.Run(() =>
			{

			});
		}
	}
}
