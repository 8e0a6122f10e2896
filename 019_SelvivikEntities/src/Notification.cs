/*
 * Stores one notification subscriber entry: person name, email address, notification type, plan id
 * and test plan. The full constructor also saves these values in a private snapshot. EndEdit
 * copies the current values into the snapshot and CancelEdit copies them back, so edits can be
 * rolled back to the last commit. BeginEdit does nothing, so the restore point is construction or
 * the most recent EndEdit.
 */
using System;
using System.ComponentModel;

namespace Selvivik.Entities
{
    public class Notification
    {
        /// <summary>
        /// A struct field is never null, so after the parameterless constructor CancelEdit still
        /// runs and resets to defaults. Name and EmailAddress then read as empty through their
        /// getters, the type becomes AllNotifications, ID becomes 0 and the plan becomes null.
        /// </summary>
        Notification.NotifyData backupNotifyData;
        /// <summary>
        /// Values run from 0 to 3, and Subscribed and Unsubscribed reuse 2 and 3, so code that
        /// compares values cannot tell them from SubscriptionType and NotificationType.
        /// </summary>
        public enum NotificationType
        {
            [Description("All Notifications")]
            AllNotifications,
            [Description("Failures Only")]
            FailuresOnly,
            SubscriptionType,
            NotificationType,
            // The same values as SubscriptionType and NotificationType, under the names some plan types set.
            [Description("Subscribed")]
            Subscribed = SubscriptionType,
            [Description("Unsubscribed")]
            Unsubscribed = NotificationType
        };

        /// <summary>
        /// As a struct the snapshot is copied by value, but nTestPlan holds a reference, so changes
        /// made inside that TestPlan object are not undone by CancelEdit.
        /// </summary>
        public struct NotifyData
        {
            internal string name;
            internal string emailAddress;
            internal Notification.NotificationType Notification_Type;
            internal int id;          
            internal TestPlan nTestPlan;
        }

        private string _name;
        public string Name
        {           
           get
           {
               // A null name is replaced with an empty string and stored, so readers never see
               // null.
               if (Object.ReferenceEquals(_name, null))
               {
                   _name = string.Empty;
               }
               return _name;
           }
            set 
           {
               _name = value;
           }
        }

        private string _emailAddress;
        public string EmailAddress
        {
            get
            {
                if (Object.ReferenceEquals(_emailAddress, null))
                {
                    _emailAddress = string.Empty;
                }
                return _emailAddress;
            }
            set
            {
                _emailAddress = value;
            } 

        }

        private NotificationType _notifyType;

        public NotificationType Notification_Type
        {
            get
            {
                return _notifyType;
            }
            set
            {
                _notifyType = value;
            }
        }

        private int _id;

        public int ID
        {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
            }
        }
        private TestPlan _Notifytestplan;
        public TestPlan Notifytestplan
        {
            get
            {
                return _Notifytestplan;
            }
            set 
            {
                _Notifytestplan = value;
            }
        }


       

        public Notification()
        {
         
        }

        /// <summary>The notification itself, as the grid's binding hands it on.</summary>
        public object WrappedObjectFromBinding
        {
            get { return this; }
        }

        public Notification(string PersonName, string Email, NotificationType notifyType, int PlanID, TestPlan Ntestplan)
        {
            backupNotifyData = new NotifyData();

            backupNotifyData.name = PersonName;
            this.Name = PersonName;
            
            backupNotifyData.emailAddress = Email;
            this.EmailAddress = Email;

            backupNotifyData.Notification_Type = notifyType;
            this.Notification_Type = notifyType;

            backupNotifyData.id = PlanID;
            this.ID = PlanID;

            backupNotifyData.nTestPlan = Ntestplan;
            this.Notifytestplan = Ntestplan;

        }


        public void BeginEdit()
        {


        }

        public void CancelEdit()
        {
            this.Name = backupNotifyData.name;
            this.EmailAddress = backupNotifyData.emailAddress;
            this.Notification_Type = backupNotifyData.Notification_Type;
            this.ID = backupNotifyData.id;
            this.Notifytestplan = backupNotifyData.nTestPlan;

        }

        public void EndEdit()
        {
            backupNotifyData.name = this.Name;
            backupNotifyData.emailAddress = this.EmailAddress;
            backupNotifyData.Notification_Type = this.Notification_Type;
            backupNotifyData.id = this.ID;
            backupNotifyData.nTestPlan = this.Notifytestplan;
        }
    }
}
