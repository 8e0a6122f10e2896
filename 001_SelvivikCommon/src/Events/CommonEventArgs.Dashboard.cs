namespace Selvivik.Common.Events
{
  public partial class CommonEventArgs
  {
    /// <summary>
    /// True when the receiver is to key the screen by the test plan rather than by Tag.
    /// </summary>
    public bool UseTestPlanTag { get; set; }
  }
}
