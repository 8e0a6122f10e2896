/*
 * Builds and runs the logical query for one run item. The item is flagged as executing and a query
 * is built from its dimension and fact items. The query is stored on the item, which then goes
 * with the plan, step and settings to TestHelper.SetSubjectAreaRunResult. Any exception, an empty
 * query included, is logged rather than thrown to the caller.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Timers;
using Selvivik.Common;
using Selvivik.Common.Configuration;
using Selvivik.Common.Data;
using Selvivik.Common.Logging;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.CommonControls.Model.SubjectArea;
using ASub = Selvivik.CommonControls.Model.SubjectArea;
using VSub = Selvivik.CommonControls.Views;
using System.Xml;
using System.Windows;
using System.Windows.Controls;
using System.Threading.Tasks;
using Telerik.Windows.Controls;
using Microsoft.Practices.Prism.Commands;
using Selvivik.TestPlans.Data;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class RunViewModel : SchedulerViewModelBase, IViewModel
    {


        private async Task<SubjectAreaRunItem> SubjectAreaRun(BIModel bi_model, SubjectAreaRunItem sa_item)
        {
            string LogicalQuery = string.Empty;
            try
            {
                SubjectAreaRunItem runitem = new SubjectAreaRunItem();

                // runitem is the caller's item itself, not a copy, so every change below shows
                // through sa_item.
                runitem = sa_item;

                runitem.Is_Executing = true;

                // Without FlattenView the fact item is passed as both the third and the fourth
                // argument; with it the third argument is null.
                if (runitem.FlattenView == false)
                {
                    LogicalQuery = CreateSingleDimensiontoSingleFactTableLogicalQuery(sa_item, runitem.DImension_Item, runitem.Fact_Item, runitem.Fact_Item);
                }
                else
                {
                    LogicalQuery = CreateSingleDimensiontoSingleFactTableLogicalQuery(sa_item, runitem.DImension_Item, null, runitem.Fact_Item);
                }

                // A null or empty query throws with the MSSE02 message, so Logical_Query keeps its
                // earlier value.
                if (string.IsNullOrEmpty(LogicalQuery))
                {
                    throw new Exception(ErrorMessages.MSSE02.ToString());
                }

                runitem.Logical_Query = LogicalQuery;

                if (runitem.Logical_Query != null)
                {
                    TestHelper.SetSubjectAreaRunResult(runitem, Test_Plan, CurrentStep, Settings, false, true);
                }
                runitem.Is_Executing = false;
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }

            return Application.Current == null ? sa_item : null;
        }
    }
}
