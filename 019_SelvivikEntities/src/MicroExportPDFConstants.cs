/*
 * Plain export-type record, without change notification, plus its observable list. JSON carries
 * only Type, because ID is marked JsonIgnore.
 */
using Newtonsoft.Json;
using System.Collections.ObjectModel;

namespace Selvivik.Entities
{
    public class MicroExportPDFType
    {
        public string Type { get; set; }

        [JsonIgnore]
        public int ID { get; set; }
    }

    public class MicroExportPDFTypeCollection : ObservableCollection<MicroExportPDFType>
    {
        public MicroExportPDFTypeCollection() : base() { }
    }
}
