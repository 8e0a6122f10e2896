namespace Selvivik.Common.Events
{
  public partial class CommonEventArgs
  {
    /// <summary>The message a failed save of a data-compare test case reports.</summary>
    public string Message { get; set; }
  }
}
