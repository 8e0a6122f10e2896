namespace Selvivik.Entities
{
    public partial class ProgressBarItem
    {
        /// <summary>The step's name: its text.</summary>
        public string StepName
        {
            get { return Text; }
        }
    }
}
