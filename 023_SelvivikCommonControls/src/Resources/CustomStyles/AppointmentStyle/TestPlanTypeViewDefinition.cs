using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq.Expressions;
using Telerik.Windows.Controls.ScheduleView;

namespace Selvivik.CommonControls.Resources.CustomStyles.AppointmentStyle
{
    /// <summary>
    /// Represents Time View definitions which are defined by a date interval and number of days in a week.
    /// </summary>
    public class TestPlanTypeViewDefinition : WeekViewDefinition
    {
        /// <summary>
        /// Created once in the constructor and never replaced. The change handler is attached to
        /// this instance only, so swapping the collection would stop change notifications.
        /// </summary>
        private ObservableCollection<GroupDescription> groupDescriptions;

        /// <summary>
        /// Initializes a new instance of the <see cref="TestPlanTypeViewDefinition"/> class.
        /// </summary>
        public TestPlanTypeViewDefinition()
        {
            this.groupDescriptions = new ObservableCollection<GroupDescription>();
            // Subscribing here turns every Add, Remove, Clear or Replace on the collection into a
            // GroupDescriptions property change.
            this.groupDescriptions.CollectionChanged += this.OnGroupByCollectionChanged;

            this.Title = "TestPlanType";
        }

        /// <summary>
        /// Gets the grouping descriptions that ScheduleView should use when grouping occurs in this view.
        /// </summary>
        public ObservableCollection<GroupDescription> GroupDescriptions
        {
            get
            {
                return this.groupDescriptions;
            }
        }

        /// <summary>
        /// ScheduleView reads the grouping from here, and this returns the same live collection
        /// exposed by GroupDescriptions.
        /// </summary>
        protected override IEnumerable<GroupDescription> GetGroupDescriptions()
        {
            return this.groupDescriptions;
        }

        /// <summary>
        /// Raises a change for GroupDescriptions on every collection edit, even though the
        /// collection reference stays the same. Listeners can then read the grouping again after
        /// items change.
        /// </summary>
        private void OnGroupByCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            this.OnPropertyChanged<ObservableCollection<GroupDescription>>((Expression<Func<ObservableCollection<GroupDescription>>>) (() => this.GroupDescriptions));
        }
    }
}
