namespace Selvivik.Entities
{
    public partial class IsBusyModel
    {
        /// <summary>
        /// Turns the indicator off, clearing its message and progress.
        /// </summary>
        public void SetBusyIndicator()
        {
            SetBusyIndicator(false);
        }
    }
}
