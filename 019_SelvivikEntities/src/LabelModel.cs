namespace Selvivik.Entities
{
    /// <summary>
    /// A label given to a test plan.
    /// </summary>
    public class LabelModel
    {
        public int LabelID { get; set; }

        public string Name { get; set; }

        public int TP_ID { get; set; }

        public string TP_NAME { get; set; }
    }
}
