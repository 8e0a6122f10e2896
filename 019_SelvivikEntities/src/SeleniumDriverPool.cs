/*
 * Extends a generic pool of driver objects with a timer that regularly prunes drivers whose
 * session has ended, and adds static helpers that join names into one comma-separated string. Each
 * constructor creates and starts the timer, and every tick runs ClearStaleObjectsFromPool. That
 * method checks one idle driver, releasing it if dead and requeueing it otherwise, then hands each
 * dead in-use driver back through ReleaseToPool. Dispose stops and disposes the timer before
 * disposing the base pool. The Modify_names overloads URL-encode any name that contains a quote,
 * double quote or comma, so no encoded name holds a raw comma.
 */
namespace Selvivik.Entities
{
    using Selvivik.Common.Logging;
    using Selvivik.Common.GenericClasses;
    using System;
    using System.Collections.Concurrent;
    using System.Collections.ObjectModel;
    using System.Collections.Generic;
    using System.Timers;
    using System.Reflection;
    using System.Web;

    public class SeleniumDriverPool : ObjectPool<DriverPooledObject>, IDisposable
    {
        private Timer maintenanceTimer;

        public SeleniumDriverPool(int maxPoolSize, Func<DriverPooledObject> createInstance, Action<DriverPooledObject> cleanUp) : base(maxPoolSize, createInstance, cleanUp)
        {
            // System.Timers.Timer repeats by default, so maintenance runs at every interval until
            // Dispose stops it.
            maintenanceTimer = new Timer(300000);//5 mins
           
            maintenanceTimer.Elapsed += maintenanceTimer_Elapsed;
            maintenanceTimer.Start();
        }

        public SeleniumDriverPool(Func<DriverPooledObject> createInstance, Action<DriverPooledObject> cleanUp) : base(createInstance, cleanUp)
        {
            // The parameterless Timer uses the library's default interval of 100 ms, so a pool
            // built this way runs maintenance far more often than one built with a size.
            maintenanceTimer = new Timer();
            maintenanceTimer.Elapsed += maintenanceTimer_Elapsed;
            maintenanceTimer.Start();
        }

        /// <summary>
        /// Raised on a thread-pool thread, so it can run while other threads are taking drivers
        /// from the pool or returning them.
        /// </summary>
        private void maintenanceTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            Logger4Net.Write(LogLevel.Info, MethodBase.GetCurrentMethod() + " Event Entry");
            ClearStaleObjectsFromPool();
            Logger4Net.Write(LogLevel.Info, String.Format("Pool Diagnostics: \n MaxPoolSize {0} , \n PoolSize {1} , \n Available {2} ,\n InUse {3} ", MaxPoolSize, PoolSize, AvaialbleCount, InUseCount));
            Logger4Net.Write(LogLevel.Info, MethodBase.GetCurrentMethod() + " Event Exit");
        }

        private void ClearStaleObjectsFromPool()
        {
            Logger4Net.Write(LogLevel.Info, MethodBase.GetCurrentMethod() + " Method Entry");
            lock (_available)
            {  //Clean all our unused driver
                // Only the head of the idle queue is checked per tick, and a live driver goes to
                // the back. With live idle drivers A, B and C, successive ticks therefore check A,
                // then B, then C.
                if (_available.Count > 0)
                {
                    DriverPooledObject staleDriver;
                    _available.TryDequeue(out staleDriver);
                    if (staleDriver != null)
                    {
                        if (!staleDriver.isDriverAlive())
                        {
                            // A dead driver is not put back; it is passed to ReleaseResource
                            // instead.
                            ReleaseResource(staleDriver);
                        }
                        else
                        {
                            //Put it back
                            _available.Enqueue(staleDriver);
                        }
                    }
                }
            }
            lock (_inUse)
            {
                //Clean inUse driver
                if (_inUse.Count > 0)
                {
                    // Drivers in use whose session is gone are handed back to the pool. ReleaseToPool
                    // moves each one later on a worker thread, which removes it from _inUse without
                    // this lock, so the walk runs over a copy of the list.
                    foreach (var driver in new List<DriverPooledObject>(_inUse))
                    {
                        DriverPooledObject driverObj = (DriverPooledObject)driver;
                        if (driverObj != null)
                        {
                            if (!driverObj.isDriverAlive())
                            {
                                ReleaseToPool(driverObj);
                            }
                        }
                    }
                }

            }
            Logger4Net.Write(LogLevel.Info, MethodBase.GetCurrentMethod() + " Method Exit");
        }
        /// <summary>
        /// Because the class lists IDisposable itself, calls through an IDisposable reference reach
        /// this method. The timer is stopped first so that no new maintenance tick starts while the
        /// base pool is disposed.
        /// </summary>
        public new void Dispose()
        {
            if (maintenanceTimer != null)
            {
                maintenanceTimer.Stop();
                maintenanceTimer.Dispose();
            }
            base.Dispose();
        }

        /// <summary>
        /// Only selected objects are used. Names are joined with commas, and a name holding a quote
        /// or comma is encoded whole: names ab and c,d give "ab,c%2cd", and spaces in an encoded
        /// name become +.
        /// </summary>
        public static string Modify_names(ObservableCollection<VizObject> worksheets)
        {
            string ws_name = string.Empty;
            foreach (VizObject ws in worksheets)
            {
                if (ws.Selected)
                {
                    string temp = ws.Name;
                    string[] chars = { "'", "\"", "," };
                    foreach (string c in chars)
                    {
                        if (temp.Contains(c))
                        {
                            temp = HttpUtility.UrlEncode(temp);
                            break;
                        }
                    }
                    ws_name += temp + ",";
                }
            }

            // TrimEnd removes the final separator; with nothing selected, the result is empty
            // text.
            ws_name = ws_name.TrimEnd(new char[] { ',' });
            return ws_name;
        }

        /// <summary>
        /// Follows the same rules for plain strings, with no selection filter; a null entry throws
        /// at Contains.
        /// </summary>
        public static string Modify_names(List<string> worksheets)
        {
            string ws_name = string.Empty;
            foreach (string ws in worksheets)
            {
                string temp = ws;
                string[] chars = { "'", "\"", "," };
                foreach (string c in chars)
                {
                    if (temp.Contains(c))
                    {
                        temp = HttpUtility.UrlEncode(temp);
                        break;
                    }
                }
                ws_name += temp + ",";
            }

            ws_name = ws_name.TrimEnd(new char[] { ',' });
            return ws_name;
        }

        /// <summary>
        /// Applies the same encoding to a single name and adds no separator; null input throws at
        /// Contains.
        /// </summary>
        public static string Modify_names(string worksheets)
        {
            string temp = worksheets;
            string[] chars = { "'", "\"", "," };
            foreach (string c in chars)
            {
                if (temp.Contains(c))
                {
                    temp = HttpUtility.UrlEncode(temp);
                    break;
                }
            }
            return temp;
        }
    }
}
