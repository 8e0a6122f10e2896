/*
 * Keeps the current login model in one shared object for the application, available through a
 * lazily created Instance property.
 */
namespace Selvivik.Entities
{
    public class LoginUserData : SelvivikViewModelBase
    {
        #region Property
        
        /// <summary>
        /// Starts as a new model, so LoginCredentials is non-null unless null is assigned.
        /// </summary>
        LoginUserModel _loginCredentials = new LoginUserModel();
        
        public LoginUserModel LoginCredentials
        {
            get { return _loginCredentials; }
            set
            {
                _loginCredentials = value;
                OnPropertyChanged(() => LoginCredentials);
            }
        }
        
       
        #endregion

        #region Constructors

        public LoginUserData()
        {

        }

        #endregion

        #region Singleton Pattern

        private static object sysobj = new object();
        private static LoginUserData instance;

        ///<summary> Singleton Instance for the class - LoginUserData</summary>
        public static LoginUserData Instance
        {
            get
            {
                // Double-checked locking: the outer test skips the lock once the instance exists,
                // and the inner test stops two threads that both passed the outer test from each
                // creating one.
                if (instance == null)
                {
                    lock (sysobj)
                    {
                        if (instance == null)
                        {
                            instance = new LoginUserData();
                        }
                    }
                }
                return instance;
            }
        }

        #endregion
    }
}
