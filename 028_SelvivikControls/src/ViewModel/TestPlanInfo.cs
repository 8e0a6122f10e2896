/*
 * Plain mutable data holder pairing a double with a string label; until set, Value is 0 and
 * TP_Type is null.
 */
namespace Selvivik.Controls.ViewModel
{
    public class TestPlanInfo
    {
        public TestPlanInfo()
        {
        }
        public double Value { get; set; }
        public string TP_Type { get; set; }
    }
}
