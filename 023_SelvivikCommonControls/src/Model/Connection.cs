namespace Selvivik.CommonControls.Model
{
    /// <summary>A database connection of a plan, by the connection it stands for.</summary>
    public class Connection
    {
        public object ID { get; set; }
    }
}
