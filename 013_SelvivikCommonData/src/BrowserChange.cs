namespace Selvivik.Common.Data
{
    /// <summary>
    /// To manage browser from DAO function when the connection to the backend database fails.
    /// </summary>
    public class BrowserChange
    {
        #region Singleton Implementation Section

        private static BrowserChange instance;

        private static object sysobj = new object();
        /// <summary>
        /// Static Instance of Browser Change
        /// </summary>
        public static BrowserChange Instance
        {
            get
            {
                // The outer null check skips the lock once the instance exists, and the inner
                // check under the lock stops two threads that both saw null from each creating an
                // instance.
                if (instance == null)
                {
                    lock (sysobj) 
                    {
                        if (instance == null)
                            instance = new BrowserChange();
                    }
                
                }
                return instance;   
            }
        }

        #endregion

        #region Variable Declartion
        

       /// <summary>
       /// This is a plain field with no locking, so a value written on one thread has no ordering
       /// guarantee relative to other shared state read on another thread.
       /// </summary>
       bool _Is_browser_Changed;
        #endregion
        /// <summary>
        /// get Or set the value if any DB exception is thrown
        /// </summary>
        public bool Is_browser_Changed
        {
            get
            {
                return _Is_browser_Changed;
            }
            set
            {
                _Is_browser_Changed = value;
            }
        }
        #region Constractor

        /// <summary>
        /// The constructor is public, so instances made with new are separate from the shared
        /// Instance and do not see its flag.
        /// </summary>
        public BrowserChange()
        { 
        }
        
        #endregion       
    }
}
