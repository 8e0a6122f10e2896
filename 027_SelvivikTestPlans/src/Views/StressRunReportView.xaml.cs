/*
 * Chart code-behind that shows details of the data point nearest the trackball. When the trackball
 * moves, it fills four text blocks with that point's run time, response time, user count and run
 * label.
 */
using Selvivik.CommonControls.Model.Stress;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Telerik.Windows.Controls.ChartView;

namespace Selvivik.TestPlans.Views
{
    public partial class StressRunReportView : UserControl
    {
       
        public StressRunReportView()
        {
            InitializeComponent();
        }
        private void ChartTrackBallBehavior_TrackInfoUpdated(object sender, TrackBallInfoEventArgs e)
        {
            var closestPoint = e.Context.ClosestDataPoint;
            if (closestPoint != null)
            {
                // The cast uses as, so any data item that is not StressRunWebDetails becomes null
                // here.
                var dataItem = closestPoint.DataPoint.DataItem as StressRunWebDetails;
                date.Text = dataItem.RUN_TIME.ToString();
                responseTime.Text = dataItem.RESPONSE_TIME.ToString();
                userCount.Text = dataItem.USER_COUNT.ToString();
                // No separator is added, so run id 7 is shown as "Run7".
                runInfo.Text = "Run"+ dataItem.RunId.ToString();
            }
        }
    }
}
