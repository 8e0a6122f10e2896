using Newtonsoft.Json;
using Selvivik.Common.Behaviors;
using Selvivik.Entities;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;
using System.Threading.Tasks;

namespace Selvivik.CommonControls.ViewModel
{
    public partial class ParametersControlViewModel
    {
        /// <summary>
        /// Runs the step's parameters job, which compares the workbook's parameters now with the
        /// benchmark, and shows the benchmark parameters again, each with its status.
        /// </summary>
        private async Task AssertParameters()
        {
            await CurrentJob.Run(TestCase);
            if (CurrentJob.Data == null || CurrentJob.Data.Length == 0)
                return;
            List<TableauParameter> parameters = JsonConvert.DeserializeObject<List<TableauParameter>>(Encoding.UTF8.GetString(CurrentJob.Data));
            if (parameters != null)
                ApplicationDispatcher.Instance.Dispatch(() => ParametersCollection = new ObservableCollection<TableauParameter>(parameters));
        }
    }
}
