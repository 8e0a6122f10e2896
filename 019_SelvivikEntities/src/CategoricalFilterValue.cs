namespace Selvivik.Entities
{
    /// <summary>
    /// One value of a Tableau categorical filter, as the worksheet shows it.
    /// </summary>
    public class CategoricalFilterValue : IFilterValue
    {
        public bool Selected { get; set; }

        public string formattedValue { get; set; }
    }
}
