using Selvivik.Common.Logging;
using Selvivik.Entities;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Selvivik.CommonControls.ViewModel
{
    public partial class ParametersControlViewModel
    {
        /// <summary>
        /// The Get command: reads the workbook's parameters through the job into the collection
        /// and saves them as the job's data.
        /// </summary>
        async void GetParametersAction()
        {
            try
            {
                BusyModel.SetBusyIndicator(true, "Getting parameters...");
                await GetBiParameters();
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                BusyModel.SetBusyIndicator(false);
            }
        }

        /// <summary>
        /// The parameters the open workbook holds now, read through the job; null when the read
        /// fails.
        /// </summary>
        private async Task<List<TableauParameter>> GetTableauWorkbookParameters()
        {
            return await CurrentJob.GetData(TestCase) as List<TableauParameter>;
        }

        /// <summary>
        /// The Apply command: signs in, opens the workbook and applies the selected parameters;
        /// the outcome is shown in Message.
        /// </summary>
        async void ApplyParametersAction(object obj)
        {
            try
            {
                Message = string.Empty;
                await LoginAndApply();
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                BusyModel.SetBusyIndicator(false);
            }
        }
    }
}
