namespace Selvivik.Common.Events
{
  public partial class CommonEventArgs
  {
    /// <summary>Whether a connection was chosen.</summary>
    public bool Action { get; set; }

    /// <summary>The name of the connection chosen.</summary>
    public string ActionOption { get; set; }
  }
}
