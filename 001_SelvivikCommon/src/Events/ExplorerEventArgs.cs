/*
 * Routed event arguments for explorer operations, carrying the target's identity, items, plan id,
 * an ExplorerOperation and a CanExecute flag.
 */
using System.Windows;

namespace Selvivik.Common.Events
{
  public class ExplorerEventArgs: RoutedEventArgs
  {
    public int Id { get; set; }
    public string Name { get; set; }
    public object Tag { get; set; }
    public object Items { get; set; }
    public int PlanId { get; set; }
    public ExplorerOperation Operation { get; set; }
    public bool CanExecute { get; set; }
  }
}
