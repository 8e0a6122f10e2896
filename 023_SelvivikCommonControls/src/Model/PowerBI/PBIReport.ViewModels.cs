namespace Selvivik.CommonControls.Model.PowerBI
{
    public partial class PBIReport
    {
        /// <summary>Binds the report to the browser known by this key; an empty key keeps the current one.</summary>
        public void ChangeUniqueKey(string newKey)
        {
            if (!string.IsNullOrEmpty(newKey))
                UniqueKey = newKey;
        }
    }
}
