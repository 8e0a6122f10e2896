/*
 * Wraps one pooled resource with a key and a state that starts as InUse. Subclasses supply reset
 * and release logic by overriding the two protected hooks, and the internal wrappers run them and
 * turn any exception into a false result. Dispose schedules reset followed by release on a
 * thread-pool thread, so both finish after Dispose has returned and their results are discarded.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Web.UI;

namespace Selvivik.Common.GenericClasses
{
  public class PooledObject<T>: IDisposable
  {
    private static object _idLock = new object();

    public PooledObject(T resource)
    {
      Resource = resource;
      State = ResourceState.InUse;
    }

    public string Key { get; set; }

    public T Resource { get; set; }

    public ResourceState State { get; set; }

    internal bool ResetState()
    {
      bool _result = true;
      try
      {
        OnResetState();
      }
      catch (Exception )
      {
        _result = false;
      }
      return _result;
    }
    internal bool ReleaseResources()
    {
      bool _result = true;
      try
      {
        OnReleaseResources();
      }
      catch (Exception)
      {
        _result = false;
      }
      return _result;
    }

    protected virtual void OnResetState()
    {
    }

    protected virtual void OnReleaseResources()
    {
    }

    public void Dispose()
    {
      ThreadPool.QueueUserWorkItem(o =>
      {
        ResetState();
        ReleaseResources();
      });
    }
  }
}
