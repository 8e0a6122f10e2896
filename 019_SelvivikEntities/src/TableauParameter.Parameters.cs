using System.Collections.ObjectModel;
using Newtonsoft.Json;

namespace Selvivik.Entities
{
    public partial class TableauParameter
    {
        /// <summary>The display values the workbook offers for the parameter, as read from the page.</summary>
        [JsonIgnore]
        public ObservableCollection<object> Values { get; set; }

        /// <summary>The formatted value the parameter has in the workbook, as read from the page.</summary>
        [JsonIgnore]
        public string SelectedValue { get; set; }

        /// <summary>Set for each parameter read from the page.</summary>
        [JsonIgnore]
        public bool Visible { get; set; }
    }
}
