using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Selvivik.CommonControls.Model.PowerBI;

namespace Selvivik.CommonControls.PowerBI
{
    /// <summary>
    /// The compared results of a run's visuals, written to a result file as JSON (name, test
    /// case, status, message of each).
    /// </summary>
    public class PBICompareResultCollection : List<PBITestCaseBaseRunModel>
    {
        public void Serialize(string fileName)
        {
            var rows = this.Select(r => new { r.Name, r.Test_CaseId, RunStatus = r.RunStatus.ToString(), r.Message }).ToList();
            File.WriteAllText(fileName, JsonConvert.SerializeObject(rows, Formatting.Indented));
        }
    }
}
