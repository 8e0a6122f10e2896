/*
 * Pairs an integer value with a text label as two plain settable properties, with no other
 * behaviour.
 */
namespace Selvivik.TestPlans.PowerBIRTP.ViewModel
{
    public class ValueLabelPair
    {

        public int Value { get; set; }
        public string Label { get; set; }

    }
}
