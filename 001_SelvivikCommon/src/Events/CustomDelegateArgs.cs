/*
 * Plain property bag for delegate callbacks: identity, plan id, a CustomEventArgType, payload,
 * message and action text.
 */
using System;

namespace Selvivik.Common.Events
{
  public class CustomDelegateArgs
  {
    public int Id { get; set; }
    public string Name { get; set; }
    public int PlanId { get; set; }
    public CustomEventArgType Type { get; set; }
    public object Data { get; set; }
    public string Message { get; set; }
    public string Action { get; set; }
  }
}
