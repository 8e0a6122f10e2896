namespace Selvivik.CommonControls.Model.DataCompare
{
    public partial class DataCompareModel
    {
        /// <summary>
        /// A copy of the test case: its values, with the same connections, data and collections.
        /// </summary>
        public DataCompareModel Clone()
        {
            return (DataCompareModel)MemberwiseClone();
        }
    }
}
