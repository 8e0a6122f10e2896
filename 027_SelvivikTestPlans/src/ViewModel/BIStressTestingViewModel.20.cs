using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Selvivik.CommonControls.Model.Stress;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.TestPlans.Views;
using Selvivik.CommonControls;
using Selvivik.Common.Configuration;
using Selvivik.Common.Data;
using System.Runtime.CompilerServices;


namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIStressTestingViewModel : SchedulerViewModelBase
    {

        /// <summary>
        /// Selects distinct Bi Models from the model list based on userId
        /// </summary>
        /// <param name="models"></param>
        public static List<BIModel> GetDistinctBIUsers(List<StressModel> models)
        {
            List<BIModel> biModels = new List<BIModel>();
            foreach (StressModel biModel in models)
            {
                var model = biModel.BIModel;
                if (biModels.Any(u => u.ActualUserName == model.ActualUserName) == false)
                    biModels.Add(model);
            }
            return biModels;
        }
        /// <summary>
        /// Checks only this view model's own BIModel. For BI_PLATFORM it creates the cookie even
        /// when the check returned false, and the result is returned after that.
        /// </summary>
        private async Task<bool> CheckBIUserSession()
        {
            List<BIModel> biModels = new List<BIModel>();
            biModels.Add(BIModel);

            bool isConnected = true;
            switch (BIModel.BI_Type.softwareType)
            {
                case BISoftware.OBIEE:
                    isConnected = await BIServiceContext.Instance.CheckBISession(biModels);
                    break;
                case BISoftware.BUSINESS_OBJECTS:
                    isConnected = await SAPBOServiceContext.Instance.CheckBISession(biModels);
                    break;
                case BISoftware.COGNOS:
                    isConnected = await CognosServiceContext.Instance.CheckBISession(biModels);
                    break;
                case BISoftware.TABLEAU:
                    isConnected = await TableauServiceContext.Instance.CheckBISession(biModels);
                    break;
                case BISoftware.POWER_BI:
                    isConnected = await BIPublisherServiceContext.Instance.CheckBISession(biModels);
                    break;
                case BISoftware.MICROSTRATEGY:
                    isConnected = await MicroStrategyServiceContext.Instance.CheckBISession(biModels);
                    break;
            }
            switch (BIModel.BI_Type.softwareType)
            {
                case BISoftware.OBIEE:
                    await Cookie_Container.CreateUsersCookie(biModels, Settings.TimeOut);
                    break;
                case BISoftware.BUSINESS_OBJECTS:
                    break;
            }
            return isConnected;
        }
        #region ExportReport

        #endregion ExportReport
    }
}
