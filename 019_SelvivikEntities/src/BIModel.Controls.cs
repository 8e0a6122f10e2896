using System;

namespace Selvivik.Entities
{
    public partial class BIModel
    {
        private PartialConnectionStateEnum _connnectionState;

        /// <summary>Whether the connection's cached sessions were cleared when the program closed them.</summary>
        public PartialConnectionStateEnum ConnnectionState
        {
            get { return _connnectionState; }
            set
            {
                _connnectionState = value;
                OnPropertyChanged(() => ConnnectionState);
            }
        }

        /// <summary>
        /// Runs an action on this connection and hands the outcome to done: the connection and null
        /// when the action succeeded, the connection and the exception when it threw.
        /// </summary>
        public void DoAction(Action<BIModel> action, Action<BIModel, Exception> done)
        {
            try
            {
                action(this);
            }
            catch (Exception ex)
            {
                done(this, ex);
                return;
            }
            done(this, null);
        }
    }
}
