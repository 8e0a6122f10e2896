/*
 * Writes a Power BI test case model to the database through DBHelper and publishes the workspace
 * collection to the current step afterwards. A TestCaseId of zero inserts the model and a positive
 * one updates it. SaveTestCase updates through UpdateTestCase and gives new models default fields;
 * SaveTestReport updates through UpdateReports and sets no defaults. Both log exceptions rather
 * than throw them, and report success as a bool.
 */
using Selvivik.ArchitectedInterfaces;
using Selvivik.Common;
using Selvivik.Common.Configuration;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.PowerBI;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.TestPlans.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Selvivik.Common.Behaviors;
using Telerik.Windows.Controls;
using Selvivik.Common.Events;
using System.Windows.Threading;
using Selvivik.CommonControls.Model;
using System.Resources;
using Telerik.Windows.Data;
using static Selvivik.Common.DelegateFactory;
using System.Windows.Controls;
using Selvivik.Controls.Browser;
using Selvivik.CommonControls.ViewModel;
using Selvivik.CommonControls;
using Selvivik.TestPlans.PowerBIRTP.Views;
using Telerik.Windows.Documents.Spreadsheet.Model;
using System.CodeDom;
using System.Security.Policy;
using PBI = Selvivik.CommonControls.Model.PowerBI;
using System.Text.Json;
using static Selvivik.TestPlans.PowerBIRTP.Views.PowerBIReportPage;

namespace Selvivik.TestPlans.PowerBIRTP.ViewModel
{
    public partial class PowerBIReportPageViewModel : SchedulerViewModelBase, Entities.IViewModel
    {
        /// <summary>
        /// A negative TestCaseId matches neither branch, so nothing is saved and false is returned,
        /// yet the collection is still written to the step parameters.
        /// </summary>
        private bool SaveTestCase(PBITestCaseBase model)
		{
			bool save_status = false, update_status = false;
			// A model without a stored id is new. It gets version 1 and case id 0, so it is
			// inserted below rather than updated.
			if (model.TestCaseId == 0)
			{
				model.Test_VersionId = "1";
				model.Test_CaseId = "0";
				// These defaults are set before the try block, so they stay on the model even when
				// the insert then throws.
				model.Test_Cycle = "Default";
			}
			try
			{
				// No stored id inserts a new case and a stored id updates the existing one.
				if (model.TestCaseId == 0)
				{
					DBHelper.SaveTestCase(TestPlan, BIModel, model);
					// Only the insert path marks the model as saved; updates leave IsSaved
					// unchanged.
					model.IsSaved = true;
					save_status = true;
				}
				else if(model.TestCaseId > 0)
				{
					DBHelper.UpdateTestCase(TestPlan, BIModel, model);
					update_status = true;
				}
				// This runs after either branch, so the step parameters hold the current
				// collection whether the model was inserted or updated.
				this.CurrentStep.Parameters[ConstantNames.PBITestCaseBaseModel_Collection] = WorkspaceCollection;
				OnPropertyChanged(() => WorkspaceCollection);
			}
			catch (Exception e)
			{
				// A flag that was set before the failure stays true, so an exception while
				// publishing the collection after a successful database call still returns true.
				Logger4Net.WriteException(e);
			}
			
			return save_status || update_status;


		}

		/// <summary>
		/// New models are inserted through the same call as in SaveTestCase, but without default
		/// version, case id or cycle, and existing ones are updated through UpdateReports.
		/// </summary>
		private bool SaveTestReport(PBITestCaseBase model)
		{
			bool save_status = false, update_status = false;
			try
			{
				if (model.TestCaseId == 0)
				{
					DBHelper.SaveTestCase(TestPlan, BIModel, model);
					model.IsSaved = true;
					save_status = true;

				}
				else if (model.TestCaseId > 0)
				{
					DBHelper.UpdateReports(TestPlan, BIModel, model);
					update_status = true;
				}
				this.CurrentStep.Parameters[ConstantNames.PBITestCaseBaseModel_Collection] = WorkspaceCollection;
				OnPropertyChanged(() => WorkspaceCollection);
			}
			catch (Exception e)
			{
				Logger4Net.WriteException(e);
			}
			// True only when a database call returned without throwing, following the same rule as
			// SaveTestCase.
			return save_status || update_status;

		}
	}
}
