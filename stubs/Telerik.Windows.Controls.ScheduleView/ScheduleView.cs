// Stand-in for Telerik UI for WPF (Telerik.Windows.Controls.ScheduleView): the schedule view control with its appointments, slots and view definitions; no calendar is drawn, the appointments are listed by subject.
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Telerik.Windows.Controls.ScheduleView;

[assembly: XmlnsDefinition("http://schemas.telerik.com/2008/xaml/presentation", "Telerik.Windows.Controls")]

namespace Telerik.Windows.Controls.ScheduleView
{
    /// <summary>
    /// This stub's properties raise no change notification, unlike Telerik's Appointment, which
    /// notifies bindings when they change.
    /// </summary>
    public class Appointment
    {
        public string Subject { get; set; }
        public string Location { get; set; }
        public DateTime Start { get; set; }
        public DateTime End { get; set; }
    }

    /// <summary>A time range of the view.</summary>
    public class Slot
    {
        public Slot(DateTime start, DateTime end)
        {
            Start = start;
            End = end;
        }

        public DateTime Start { get; private set; }
        public DateTime End { get; private set; }
    }
}

namespace Telerik.Windows.Controls
{
    public class ViewDefinitionBase
    {
    }

    public class MonthViewDefinition : ViewDefinitionBase
    {
    }

    public class AppointmentEditedEventArgs : EventArgs
    {
        public AppointmentEditedEventArgs(object appointment)
        {
            Appointment = appointment;
        }

        public object Appointment { get; private set; }
    }

    [ContentProperty(nameof(ViewDefinitions))]
    public class RadScheduleView : ListBox
    {
        public RadScheduleView()
        {
            DisplayMemberPath = nameof(Appointment.Subject);
        }

        public static readonly DependencyProperty AppointmentsSourceProperty =
            DependencyProperty.Register(nameof(AppointmentsSource), typeof(IEnumerable), typeof(RadScheduleView), new PropertyMetadata(null, (d, e) => ((RadScheduleView)d).ItemsSource = (IEnumerable)e.NewValue));
        public IEnumerable AppointmentsSource
        {
            get { return (IEnumerable)GetValue(AppointmentsSourceProperty); }
            set { SetValue(AppointmentsSourceProperty, value); }
        }

        public static readonly DependencyProperty CurrentDateProperty =
            DependencyProperty.Register(nameof(CurrentDate), typeof(DateTime), typeof(RadScheduleView), new FrameworkPropertyMetadata(DateTime.Today, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public DateTime CurrentDate
        {
            get { return (DateTime)GetValue(CurrentDateProperty); }
            set { SetValue(CurrentDateProperty, value); }
        }

        public ObservableCollection<ViewDefinitionBase> ViewDefinitions { get; } = new ObservableCollection<ViewDefinitionBase>();
        public object SelectedAppointment { get { return SelectedItem; } set { SelectedItem = value; } }
        /// <summary>
        /// Nothing here sets these, unlike Telerik, where selecting or hovering slots updates them.
        /// </summary>
        public Slot SelectedSlot { get; set; }
        public Slot MouseOverSlot { get; set; }

        /// <summary>
        /// Never raised in this stub; Telerik raises it once an appointment edit is committed.
        /// </summary>
        public event EventHandler<AppointmentEditedEventArgs> AppointmentEdited;
    }
}
