// Stand-in for Telerik UI for WPF: the schedule view's appointment model, grouping and style selection.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Telerik.Windows.Controls.ScheduleView
{
    public class TimeMarker
    {
        private readonly string name;

        private TimeMarker(string name)
        {
            this.name = name;
        }

        public static TimeMarker Free { get; } = new TimeMarker("Free");
        public static TimeMarker Busy { get; } = new TimeMarker("Busy");
        public static TimeMarker OutOfOffice { get; } = new TimeMarker("Out Of Office");
        public static TimeMarker Tentative { get; } = new TimeMarker("Tentative");

        public override string ToString() => name;
    }

    public class Resource
    {
        public Resource()
        {
        }

        public string ResourceName { get; set; }
        public string ResourceType { get; set; }
        public string DisplayName { get; set; }

        public override string ToString() => DisplayName ?? ResourceName;
    }

    /// <summary>
    /// Only the subject, times, time marker and resources are kept here; Telerik's Appointment also
    /// has Body, Location, IsAllDayEvent and RecurrenceRule.
    /// </summary>
    public class Appointment : INotifyPropertyChanged
    {
        private string subject;
        private DateTime start;
        private DateTime end;
        private TimeMarker timeMarker;

        public event PropertyChangedEventHandler PropertyChanged;

        public string Subject { get => subject; set => Set(ref subject, value, nameof(Subject)); }
        public DateTime Start { get => start; set => Set(ref start, value, nameof(Start)); }
        public DateTime End { get => end; set => Set(ref end, value, nameof(End)); }
        public TimeMarker TimeMarker { get => timeMarker; set => Set(ref timeMarker, value, nameof(TimeMarker)); }
        public ObservableCollection<Resource> Resources { get; } = new ObservableCollection<Resource>();

        protected void OnPropertyChanged(string propertyName) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        private void Set<T>(ref T field, T value, string name)
        {
            if (Equals(field, value))
                return;
            field = value;
            OnPropertyChanged(name);
        }

        public override string ToString() => Subject;
    }

    /// <summary>Groups appointments by their resource of one resource type.</summary>
    public class ResourceGroupDescription : GroupDescription
    {
        public string ResourceType { get; set; }
        public bool ShowNullGroup { get; set; }

        public override object GroupNameFromItem(object item, int level, CultureInfo culture)
        {
            var resource = (item as Appointment)?.Resources.FirstOrDefault(r => r.ResourceType == ResourceType);
            return resource != null ? resource.ToString() : ShowNullGroup ? string.Empty : null;
        }
    }

    public struct DateTimeInterval
    {
        public DateTimeInterval(int days)
        {
            Days = days;
        }

        public int Days { get; }
    }

    public abstract class ViewDefinitionBase : ViewModelBase
    {
        private string title;

        public string Title
        {
            get => title;
            set
            {
                title = value;
                OnPropertyChanged(nameof(Title));
            }
        }

        public Orientation Orientation { get; set; } = Orientation.Vertical;

        public Orientation GetOrientation() => Orientation;

        protected virtual IEnumerable<GroupDescription> GetGroupDescriptions() => Enumerable.Empty<GroupDescription>();
    }

    public class WeekViewDefinition : ViewDefinitionBase
    {
    }

    /// <summary>Picks the horizontal or vertical appointment style by the active view's orientation.</summary>
    public class OrientedAppointmentItemStyleSelector : StyleSelector
    {
        public Style HorizontalStyle { get; set; }
        public Style VerticalStyle { get; set; }

        public virtual Style SelectStyle(object item, DependencyObject container, ViewDefinitionBase activeViewDefinition) =>
            activeViewDefinition?.GetOrientation() == Orientation.Horizontal ? HorizontalStyle : VerticalStyle;
    }
}

namespace Telerik.Windows.Controls
{
    /// <summary>The schedule view's group descriptions, edited in place by its owner.</summary>
    public class GroupDescriptionCollection : ObservableCollection<GroupDescription>
    {
    }

    /// <summary>
    /// The window a schedule dialog opens in; the dialog is its content.
    /// </summary>
    public class SchedulerWindow : RadWindow
    {
    }

    /// <summary>
    /// A schedule dialog's content host, held by a SchedulerWindow.
    /// </summary>
    public class SchedulerDialog : ContentControl
    {
    }

    /// <summary>
    /// The data context of a confirmation dialog: the appointments it asks about.
    /// </summary>
    public class ConfirmDialogViewModel
    {
        public ConfirmDialogViewModel(IEnumerable<ScheduleView.Appointment> appointments)
        {
            Appointments = new ReadOnlyCollection<ScheduleView.Appointment>(appointments.ToList());
        }

        public ReadOnlyCollection<ScheduleView.Appointment> Appointments { get; }
    }
}
