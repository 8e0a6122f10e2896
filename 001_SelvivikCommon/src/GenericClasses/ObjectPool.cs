/*
 * Keeps a bounded set of reusable instances: idle ones wait in a FIFO queue, handed-out ones are
 * tracked in a list, and their combined count is checked against MaxPoolSize. GetObject reuses an
 * idle instance or asks the factory delegate for a new one. ReleaseToPool returns an instance to
 * the queue in the background, ReleaseResource retires one through the cleanup delegate, and
 * Dispose drains the idle queue through that retirement path.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;

using Selvivik.Common.Logging;

namespace Selvivik.Common.GenericClasses
{
  public class ObjectPool<T>: IDisposable
  {
    private const int defaultMaxPoolSize = 10;
    protected ConcurrentQueue<T> _available = new ConcurrentQueue<T>();
    public List<T> _inUse = new List<T>();
    /// <summary>
    /// Lock taken only by AddToPool around its size check and creation.
    /// </summary>
    private object dummy = string.Empty;

    private Action<T> _cleanUp;


    private Func<T> _factoryMethod;

    public int InUseCount
    {
      get { return _inUse.Count; }
    }

    public int AvaialbleCount
    {
      get { return _available.Count; }
    }
    public Func<T> FactoryMethod
    {
      get { return _factoryMethod; }
      set { _factoryMethod = value; }
    }
    /// <summary>
    /// Both delegates are required and are checked before any field is assigned.
    /// </summary>
    public ObjectPool(int maxPoolSize, Func<T> createInstance, Action<T> cleanUp)
    {
      if (cleanUp == null)
      {
        throw new ArgumentNullException("cleanUp");
      }

      if (createInstance == null)
      {
        throw new ArgumentNullException("createInstance");
      }
      this.MaxPoolSize = maxPoolSize;

      this._cleanUp = cleanUp;
     
      this._factoryMethod = createInstance;
    }

    /// <summary>
    /// Same checks as the other constructor, with MaxPoolSize defaulting to 10.
    /// </summary>
    public ObjectPool(Func<T> createInstance, Action<T>cleanUp)
    {
      if (createInstance == null)
      {
        throw new ArgumentNullException("CreateInstance");
      }
      if (cleanUp == null)
      {
        throw new ArgumentNullException("CleanUp");
      }
      MaxPoolSize = defaultMaxPoolSize;

      _factoryMethod = createInstance;
      
      this._cleanUp = cleanUp;
    }

    public int MaxPoolSize { get; set; }

    public int PoolSize
    {
      get { return _available.Count + _inUse.Count; }
    }

    /// <summary>
    /// Behaves exactly like the parameterless overload.
    /// </summary>
    public T GetObject(string _id)
    {
      lock (_available)
      {
        if (_available.Count != 0)
        {
          T _instance;
          _available.TryDequeue(out _instance);
          
          Logger4Net.Write(LogLevel.Debug, "Object from pool");
          _inUse.Add(_instance);
          return _instance;
        }
        else
        {
          return AddToPool();
        }
      }
    }
    /// <summary>
    /// A queued idle instance is reused first; only when the queue is empty does AddToPool create
    /// one, and either path records the instance in _inUse.
    /// </summary>
    public T GetObject()
    {
      lock (_available)
      {
        if (_available.Count != 0)
        {
          T _instance;
          _available.TryDequeue(out _instance);
          
          Logger4Net.Write(LogLevel.Debug, "Object from pool");
          _inUse.Add(_instance);
          return _instance;
        }
        else
        {
          return AddToPool();
        }
      }
    }
    private T AddToPool()
    {
      lock (dummy)
      {
        // PoolSize counts idle plus in-use instances; with MaxPoolSize 10, no idle instances and
        // 10 in use, this throws. The queue is empty whenever this runs, so the cap falls on
        // instances handed out.
        if (PoolSize >= MaxPoolSize)
        {
          throw new InvalidOperationException("Pool exhausted");
        }
        T newInstance = _factoryMethod.Invoke();
        Logger4Net.Write(LogLevel.Debug, "New Object Created");
        _inUse.Add(newInstance);
        return newInstance;
      }
    }
    /// <summary>
    /// The re-queue runs on a thread-pool thread, so just after this returns the object can still
    /// count in InUseCount rather than AvaialbleCount.
    /// </summary>
    public void ReleaseToPool(T obj)
    {
      ThreadPool.QueueUserWorkItem(o =>
      {
        lock (_available)
        {
          _available.Enqueue(obj);
          _inUse.Remove(obj);
        }
      });
    }

    private void CleanUp(T obj)
    {
      _cleanUp.Invoke(obj);
    }
    /// <summary>
    /// Removes the given object from the in-use list, freeing its place, and runs the cleanup
    /// delegate on it.
    /// </summary>
    public void ReleaseResource(T obj)
    {
      // Dropping it from _inUse lowers PoolSize, which lets AddToPool create a replacement later.
      _inUse.Remove(obj);
      CleanUp(obj);
    }

    ~ObjectPool()
    {
      while (!_available.IsEmpty)
      {
        try
        {
          T obj;
          if (_available.TryDequeue(out obj))
          {
            GC.SuppressFinalize(obj);
          }
        }
        catch
        {

        }
      }
    }
    
    /// <summary>
    /// Only idle instances are drained and cleaned up; instances still listed in _inUse are left
    /// alone.
    /// </summary>
    public void Dispose()
    {      
     while (!_available.IsEmpty)
      {
        T obj;
        if (_available.TryDequeue(out obj))
        {
          ReleaseResource(obj);
          GC.SuppressFinalize(obj);
          GC.SuppressFinalize(this);
        }
      }
    }
  }
}
