namespace Selvivik.Entities
{
    /// <summary>
    /// Which data set of a comparison a record stands in alone: the source's or the target's.
    /// </summary>
    public enum DataSetType
    {
        Source_DataSet,
        Target_DataSet
    }
}
