/*
 * Carries data for routed events as a set of settable properties that callers fill as needed:
 * identity (Id, Name, Tag), payloads such as Plan, ModelType and Data, an EventArgType in TypeId,
 * flags for busy, close and unsaved state, find-and-replace options, scroll position details with
 * the raw ScrollEventArgs, and run and stop enablement. Nothing is validated or derived, and each
 * property keeps its type's default until set.
 */
using System.Windows;
using Telerik.Windows.Controls;

namespace Selvivik.Common.Events
{
  public partial class CommonEventArgs: RoutedEventArgs
  {
    public int Id { get; set; }
    public string Name { get; set; }
    public object Tag { get; set; }
    public object Plan { get; set; }
    public object ModelType { get; set; }
    public bool Close { get; set; }
    public EventArgType TypeId { get; set; }
    public bool IsInitialize { get; set; }
    public object Data { get; set; }
    public bool IsBusy { get; set; }
    public RadTreeViewItem RadItem { get; set; }
    public bool isApplicationClose { get; set; }
    public bool HasUnsavedData { get; set; }
    public int Scrolled_item { get; set; }
    public int scrolled_rowindex { get; set; }
    public string FindText { get; set; }
    public string ReplaceText { get; set; }
    public bool MatchCase { get; set; }
    public bool Is_target { get; set; }
    public bool Is_description { get; set; }
    public bool got_error { get; set; }
    public bool page_control { get; set; }
    public bool mapping_control { get; set; }
    public bool IsRunEnable { get; set; }
    public bool IsStopEnable { get; set; }
    public string Format { get; set; }
    public System.Windows.Controls.Primitives.ScrollEventArgs scrolled_EvntArgs { get; set; }
    public bool IsEmail { get; set; }
  }
}
