/*
 * Copies the connection's model parameters into view model fields and looks up the matching
 * BIModel; it also records the report type of a selected page.
 */
using System;
using System.Data;
using System.Linq;
using Telerik.Windows.Controls;
using Selvivik.Common;
using Selvivik.Controls;
using Selvivik.Lib;
using Selvivik.Entities;
using System.Windows;
using Selvivik.TestPlans.View;


using System.Security.Policy;
using Telerik.Windows.Data;
using System.Windows.Controls;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIStressTestingViewModel : SchedulerViewModelBase
    {
        /// <summary>
        /// Keys match regardless of case through ToUpper. PATH, REPORTTYPE and PORTALPATH use
        /// First, so those keys must exist; a null value becomes "". Local stress mode returns
        /// early, without the BIModel lookup.
        /// </summary>
        public void LoadBIModel()
        {
            var parameters = connection.GetModelParameters();
          
            if (Type == "Stress" && Mode == "Local")
            {
                PATH = (parameters.First(k => k.Key.ToUpper() == "PATH").Value ?? "").ToString().Trim();
                RUNFORMAT = parameters.FirstOrDefault(k => k.Key.ToUpper() == "RUNFORMAT")?.Value?.ToString()?.Trim();
                REPORTTYPE = (parameters.First(k => k.Key.ToUpper() == "REPORTTYPE").Value ?? "").ToString().Trim();
                PAGE = parameters.FirstOrDefault(k => k.Key.ToUpper() == "PAGE")?.Value?.ToString()?.Trim();
                return;
            }
            {
                RUNFORMAT = parameters.FirstOrDefault(k => k.Key.ToUpper() == "RUNFORMAT")?.Value?.ToString()?.Trim();
            }
            
            if(Type=="Stress" && Mode == "Enterprise")
            PORTALPATH = (parameters.First(k => k.Key.ToUpper() == "PORTALPATH").Value ?? "").ToString().Trim();    
            PAGE = parameters.FirstOrDefault(k => k.Key.ToUpper() == "PAGE")?.Value?.ToString()?.Trim();
            // BIModel becomes the first stored entry with the same ActualUserName. When none
            // matches it is null, and RUNMODE and ModelId are then null too.
            BIModel = GetData<BIModel>().Where(u => u.ActualUserName == BIModel.ActualUserName).FirstOrDefault();
            RUNMODE = BIModel?.RUNMODE;
            ModelId = BIModel?.ID;
        }



        string DBReportType;
        /// <summary>
        /// For a Stress page the type comes from ReportType, otherwise from DBReportType; with no
        /// page selected it is null.
        /// </summary>
        public void DidSelectPage()
        {
            base.DidSelectPage();
            if (SelectedModel?.Type == "Stress")
            {

                DBReportType = SelectedModel.ReportType;
            }
            else
                DBReportType = SelectedModel?.DBReportType;
            
        }
    }
}
