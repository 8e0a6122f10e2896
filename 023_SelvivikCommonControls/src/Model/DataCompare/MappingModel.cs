namespace Selvivik.CommonControls.Model.DataCompare
{
    /// <summary>
    /// One entry of an ETL connection or work-schema list: the id in the ETL Validator
    /// repository (Key) and the name shown for it (Value).
    /// </summary>
    public class MappingModel
    {
        public string Key { get; set; }
        public string Value { get; set; }
    }
}
