/*
 * A month picker that keeps an optional SelectedDate and mirrors its year and month into Year and
 * Month for display. Any change to SelectedDate runs OnSelectedTimeChanged, which recomputes Year
 * and Month. The toggle buttons in gridMain act as a single-choice group of months, with each Tag
 * holding a month number. The year buttons shift SelectedDate by one year, and on Loaded the
 * button matching the current month is checked.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace EvroNix.Schedules.ReadOnly.View
{
    /// <summary>
    /// CalendarMonthSelectView.xaml 的交互逻辑
    /// </summary>
    public partial class CalendarMonthSelectView : UserControl
    {
		/// <summary>
		/// Setting SelectedDate runs OnSelectedTimeChanged, so Year and Month never need to be set
		/// by callers to stay in step.
		/// </summary>
		public static readonly DependencyProperty SelectedTimeProperty = DependencyProperty.Register("SelectedDate", typeof(DateTime?), typeof(CalendarMonthSelectView), new PropertyMetadata(default(DateTime?), OnSelectedTimeChanged));
		public static readonly DependencyProperty YearProperty = DependencyProperty.Register("Year", typeof(int), typeof(CalendarMonthSelectView), new PropertyMetadata(0));
		public static readonly DependencyProperty MonthProperty = DependencyProperty.Register("Month", typeof(int), typeof(CalendarMonthSelectView), new PropertyMetadata(0));
		public CalendarMonthSelectView()
		{
			InitializeComponent();
		}
		public DateTime? SelectedDate
		{
			get { return (DateTime?)GetValue(SelectedTimeProperty); }
			set { SetValue(SelectedTimeProperty, value); }
		}
		public int Year
		{
			get { return (int)GetValue(YearProperty); }
			set { SetValue(YearProperty, value); }
		}
		public int Month
		{
			get { return (int)GetValue(MonthProperty); }
			set { SetValue(MonthProperty, value); }
		}

		/// <summary>
		/// A null date falls back to the current year and month, so the display is never left at
		/// the default 0.
		/// </summary>
		private static void OnSelectedTimeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			CalendarMonthSelectView View = d as CalendarMonthSelectView;
			if (View != null)
			{
				if (View.SelectedDate == null)
				{
					View.Year = System.DateTime.Now.Year;
					View.Month = System.DateTime.Now.Month;
				}
				else
				{
					View.Year = View.SelectedDate.Value.Year;
					View.Month = View.SelectedDate.Value.Month;
				}
			}
		}
		/// <summary>
		/// Unchecking every other ToggleButton in gridMain makes the month buttons behave like
		/// radio buttons.
		/// </summary>
		private void ToggleButton_Checked(object sender, RoutedEventArgs e)
		{
			ToggleButton current = sender as ToggleButton;
			if (current != null)
			{
				foreach (var item in gridMain.Children)
				{
					ToggleButton it = item as ToggleButton;
					if (it != null && it != current)
					{
						it.IsChecked = false;
					}
				}
				// The Tag must convert to a month number from 1 to 12; Convert.ToInt32 throws on
				// non-numeric text.
				int month = Convert.ToInt32(current.Tag);
				DateTime time = SelectedDate ?? DateTime.Now;
				// Going back by the current month lands in December of the previous year, then
				// adding the Tag lands on that month. For example, from May with Tag 2 this goes
				// back 5 months and forward 2, ending in February of the same year. AddMonths
				// clamps the day, so day 31 becomes 28 or 29.
				SelectedDate = time.AddMonths(-time.Month).AddMonths(month);
				this.Month = month;

			}
		}

		private void prvYear_Click(object sender, RoutedEventArgs e)
		{
			// A null date counts as now, and assigning here updates Year through the change
			// callback.
			SelectedDate = (SelectedDate ?? DateTime.Now).AddYears(-1);
		}

		private void nextYear_Click(object sender, RoutedEventArgs e)
		{
			SelectedDate = (SelectedDate ?? DateTime.Now).AddYears(1);
		}

		private void userControl_Loaded(object sender, RoutedEventArgs e)
		{
			if (this.SelectedDate != null)
			{
				foreach (var item in gridMain.Children)
				{
					ToggleButton it = item as ToggleButton;
					if (it != null)
					{
						// The match compares text, so a Tag of "5" matches month 5 but "05" would
						// not.
						if (it.Tag.ToString() == this.SelectedDate.Value.Month.ToString())
						{
							it.IsChecked = true;
						}
					}
				}
			}
		}
	}
}
