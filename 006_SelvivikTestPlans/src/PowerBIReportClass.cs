using System.Collections.ObjectModel;
using System.Linq;
using Selvivik.Data;
using Selvivik.Entities;
using System.Windows;
using Selvivik.TestPlans.PowerBIRTP.ViewModel;
using Selvivik.TestPlans.PowerBIRTP.Views;
using Selvivik.ArchitectedInterfaces;
using Newtonsoft.Json;
using System;
using System.Xml.Serialization;
using Selvivik.Common.Configuration;
#if DAAS_IN_BUILTIN
using Selvivik.Lib.DAAS;

#endif

#if ALWAYS_32BIT
using Selvivik.Controls.Browser;
#else
using Selvivik.Controls.EdgeBrowser;
#endif

namespace Selvivik.TestPlans
{
    public class PowerBIReportClass : ITestPlanTask
    {
        #region ITestPlanTask Members

        public void Execute()
        {
        }

        public void Reset()
        {
        }


        public object GetTestPlan()
        {
            return null;
        }

        public object GetTestPlan(object testPlan)
        {
            PowerBIReportHostPageNew uc = new PowerBIReportHostPageNew();
            TestPlan t = (TestPlan) testPlan;
            t.IsStressRun = t.TaskName == TPType.PowerBIStress.ToString();
            PowerBIReportHostViewModel vm = new PowerBIReportHostViewModel {TestPlan = t};

            vm.CurrentStep = vm.TestPlanSteps.FirstOrDefault();
            if (t.BIModel != null)
            {
                BIModel selectedConn = TreeModelData.Instance.Collection.FirstOrDefault().Children.Where(c => c.BI_Type.softwareType == BISoftware.POWER_BI).Where(c => (c.Mapping == t.BIModel.Mapping && c.Name == t.BIModel.Name)).FirstOrDefault();
                if (selectedConn != null)
                {
                    vm.Selected_BIConnection = selectedConn;
                }
                else
                {
                    vm.Selected_BIConnection =
                   TreeModelData.Instance.Collection.FirstOrDefault().Children.Where(c => c.BI_Type.softwareType == BISoftware.POWER_BI)
                       .FirstOrDefault();
                }
            }
            
            

            // for load existing TP
            if (vm.TestPlan.Id > 0)
            {
                vm.SelectedDCITEM =
                    (Behaviours.MenuItem)
                    vm.Root.Children.Where(r => r.Header.ToUpper() == "Properties".ToUpper()).FirstOrDefault();
                var s = vm.TestPlanSteps.Where(ss => ss.Id == 1).FirstOrDefault();
                if (s != null) vm.CurrentStep = s;

            }

            uc.DataContext = vm;

            return uc;
        }
        #endregion
    }
}
