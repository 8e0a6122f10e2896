namespace Selvivik.CommonControls.Model
{
    /// <summary>
    /// One named value recorded about a test case run (load time, load status, error text …).
    /// </summary>
    public class TestCaseMetaData
    {
        public string Key { get; set; }
        public object Value { get; set; }
    }
}
