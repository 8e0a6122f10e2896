namespace Selvivik.Common.Events
{
  public partial class CommonEventArgs
  {
    /// <summary>The id of the test plan a run belongs to.</summary>
    public int PlanId { get; set; }

    /// <summary>The id of the run as the repository recorded it.</summary>
    public int TempTestPlanRunId { get; set; }
  }
}
