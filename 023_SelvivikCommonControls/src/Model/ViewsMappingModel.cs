namespace Selvivik.CommonControls.Model
{
    /// <summary>
    /// Maps a view of the source connection to the view of the target connection it is compared with.
    /// </summary>
    public partial class ViewsMappingModel
    {
        public int Id { get; set; }
        public string SourceName { get; set; }
        public string SourcePath { get; set; }
        public int Source_ConnectionId { get; set; }
        public string Source_ViewId { get; set; }
        public string Source_Connectionuser { get; set; }
        public string TargetName { get; set; }
        public string TargetPath { get; set; }
        public int Target_ConnectionId { get; set; }
        public string Target_ViewId { get; set; }
        public string Target_Connectionuser { get; set; }
    }
}
