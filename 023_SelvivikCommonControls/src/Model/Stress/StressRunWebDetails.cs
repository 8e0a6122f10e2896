/*
 * Plain record of one page's timings in a run: run time, response time and user count.
 */
namespace Selvivik.CommonControls.Model.Stress
{
    public class StressRunWebDetails
    {
        public int RunId { get; set; }
        public double RUN_TIME { get; set; }
        public double RESPONSE_TIME { get; set; }
        public int USER_COUNT { get; set; }
        public string PageName { get; set; }
    }
}
