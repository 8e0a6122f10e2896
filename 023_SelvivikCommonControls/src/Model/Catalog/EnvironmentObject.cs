using Selvivik.Entities;

namespace Selvivik.CommonControls.Model.Catalog
{
    /// <summary>
    /// An object of a BI environment picked for a cross-environment test case.
    /// </summary>
    public class EnvironmentObject
    {
        public BIModel BiModel { get; set; }
        public string Path { get; set; }
        public string ObjectType { get; set; }
        public string Description { get; set; }
        public int TestCaseId { get; set; }
    }
}
