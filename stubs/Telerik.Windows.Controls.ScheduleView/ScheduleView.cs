// Stand-in for Telerik UI for WPF (Telerik.Windows.Controls.ScheduleView): the schedule view control with its appointments, slots and view definitions; nothing is drawn.
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Telerik.Windows.Controls.ScheduleView;

[assembly: XmlnsDefinition("http://schemas.telerik.com/2008/xaml/presentation", "Telerik.Windows.Controls")]

namespace Telerik.Windows.Controls.ScheduleView
{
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
    public class RadScheduleView : Control
    {
        public static readonly DependencyProperty CurrentDateProperty =
            DependencyProperty.Register(nameof(CurrentDate), typeof(DateTime), typeof(RadScheduleView), new FrameworkPropertyMetadata(DateTime.Today, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public DateTime CurrentDate
        {
            get { return (DateTime)GetValue(CurrentDateProperty); }
            set { SetValue(CurrentDateProperty, value); }
        }

        public ObservableCollection<ViewDefinitionBase> ViewDefinitions { get; } = new ObservableCollection<ViewDefinitionBase>();
        public object SelectedAppointment { get; set; }
        public Slot SelectedSlot { get; set; }
        public Slot MouseOverSlot { get; set; }

        public event EventHandler<AppointmentEditedEventArgs> AppointmentEdited;
    }
}
