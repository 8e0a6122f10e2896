/*
 * Defines a Telerik ScheduleView week view titled "TestPlan" whose grouping comes from a public
 * GroupDescriptions collection that callers fill. The base view reads that collection through
 * GetGroupDescriptions. Each add, remove or reset raises a property change for GroupDescriptions.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using Telerik.Windows.Data;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.ScheduleView;

namespace Selvivik.CommonControls.Resources.CustomStyles.AppointmentStyle
{
    public class TestPlanViewDefinition : WeekViewDefinition
    {
        /// <summary>
        /// This field is created once in the constructor and never replaced, so callers change its
        /// contents and not the reference.
        /// </summary>
        private ObservableCollection<GroupDescription> groupDescriptions;

        public TestPlanViewDefinition()
        {
            this.groupDescriptions = new ObservableCollection<GroupDescription>();
            // The handler is attached before any item can be added, so every change made through
            // the public property is reported.
            this.groupDescriptions.CollectionChanged += OnGroupByCollectionChanged;
            this.Title = "TestPlan";
        }

        public ObservableCollection<GroupDescription> GroupDescriptions
        {
            get
            {
                return this.groupDescriptions;
            }
        }

        protected override IEnumerable<GroupDescription> GetGroupDescriptions()
        {
            // The live collection is returned rather than a copy, so later edits show up in what
            // the base class enumerates.
            return this.groupDescriptions;
        }

        private void OnGroupByCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // The expression lambda names GroupDescriptions as the changed property, so a change
            // inside the collection is reported as a change of that property.
            this.OnPropertyChanged(() => this.GroupDescriptions);
        }
    }
}
