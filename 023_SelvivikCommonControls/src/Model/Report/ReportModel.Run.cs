namespace Selvivik.CommonControls.Model.Report
{
    public partial class ReportModel
    {
        /// <summary>
        /// A plan run takes the reports selected in the plan's reports grid.
        /// </summary>
        public bool CanRun
        {
            get { return IsSelected; }
        }
    }
}
