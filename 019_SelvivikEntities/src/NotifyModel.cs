using Selvivik.Common;
using Newtonsoft.Json;
using System.Xml.Serialization;

namespace Selvivik.Entities
{
    /// <summary>
    /// Notification subscriber for a test plan. It raises no change events, so bound views do not
    /// see later edits.
    /// </summary>
    public class NotifyModel 
    {

        private int _ID;
        /// <summary>
        /// Gets or sets the ID.
        /// </summary>
        /// <value>
        /// The ID.
        /// </value>
        public int ID
        {
            get
            {
                return _ID;
            }
            set
            {
                _ID = value;
            }
        }

        private int _TestPlan_ID;
        /// <summary>
        /// Gets or sets the TEST_PLAN_ID.
        /// </summary>
        /// <value>
        /// The TEST_PLAN_ID.
        /// </value>
        public int TestPlan_ID
        {
            get
            {
                return _TestPlan_ID;
            }
            set
            {
                _TestPlan_ID = value;
            }
        }

        private string _NAME;
        /// <summary>
        /// Gets or sets the NAME.
        /// </summary>
        /// <value>
        /// The NAME.
        /// </value>
        public string NAME
        {
            // As with every string property here, null is stored back as an empty string on first
            // read, so null never reaches callers.
            get
            {
                if (string.IsNullOrEmpty(_NAME))
                {
                    _NAME = string.Empty;
                }
                return _NAME;
            }
            set
            {
                _NAME = value;
            }
        }

        private string _EMAIL_ADDRESS;
        /// <summary>
        /// Gets or sets the EMAIL_ADDRESS.
        /// </summary>
        /// <value>
        /// The EMAIL_ADDRESS.
        /// </value>
        public string EMAIL_ADDRESS
        {
            get
            {
                if (string.IsNullOrEmpty(_EMAIL_ADDRESS))
                {
                    _EMAIL_ADDRESS = string.Empty;
                }
                return _EMAIL_ADDRESS;
            }
            set
            {
                _EMAIL_ADDRESS = value;
            }
        }

        private string _NOTIFY_LEVEL;
        /// <summary>
        /// Gets or sets the NOTIFY_LEVEL.
        /// </summary>
        /// <value>
        /// The NOTIFY_LEVEL.
        /// </value>
        public string NOTIFY_LEVEL
        {
            get
            {
                if (string.IsNullOrEmpty(_NOTIFY_LEVEL))
                {
                    _NOTIFY_LEVEL = string.Empty;
                }
                return _NOTIFY_LEVEL;
            }
            set
            {
                _NOTIFY_LEVEL = value;
            }
        }
        
        /// <summary>
        /// Kept as text; the values it may hold are not checked here.
        /// </summary>
        private string _INACTIVE_FLAG;
        /// <summary>
        /// Gets or sets the INACTIVE_FLAG.
        /// </summary>
        /// <value>
        /// The INACTIVE_FLAG.
        /// </value>
        public string INACTIVE_FLAG
        {
            get
            {
                if (string.IsNullOrEmpty(_INACTIVE_FLAG))
                {
                    _INACTIVE_FLAG = string.Empty;
                }
                return _INACTIVE_FLAG;
            }
            set
            {
                _INACTIVE_FLAG = value;
            }
        }

        private string _COMMENTS;
        /// <summary>
        /// Gets or sets the COMMENTS.
        /// </summary>
        /// <value>
        /// The COMMENTS.
        /// </value>
        public string COMMENTS
        {
            get
            {
                if (string.IsNullOrEmpty(_COMMENTS))
                {
                    _COMMENTS = string.Empty;
                }
                return _COMMENTS;
            }
            set
            {
                _COMMENTS = value;
            }
        }
        
        private string _EMAIL_SUBSCRIPTION;
        /// <summary>
        /// Gets or sets the EMAIL_SUBSCRIPTION.
        /// </summary>
        /// <value>
        /// The EMAIL_SUBSCRIPTION.
        /// </value>
        public string EMAIL_SUBSCRIPTION
        {
            get
            {
                if (string.IsNullOrEmpty(_EMAIL_SUBSCRIPTION))
                {
                    _EMAIL_SUBSCRIPTION = string.Empty;
                }
                return _EMAIL_SUBSCRIPTION;
            }
            set
            {
                _EMAIL_SUBSCRIPTION = value;
            }
        }
    }
}
