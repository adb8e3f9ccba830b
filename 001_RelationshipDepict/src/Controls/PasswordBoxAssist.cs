/*
 * Keeps an attached string property and a PasswordBox's Password in step. A property change writes
 * into the box, and after that each PasswordChanged from the box writes back. The property binds
 * two-way by default, so a bound view model sees the typed text.
 */
using System.Windows;
using System.Windows.Controls;

namespace RelationshipDepict.Controls
{
    /// <summary>
    /// PasswordBox.Password is no dependency property, so views bind this attached property
    /// instead: it follows the box both ways.
    /// </summary>
    public static class PasswordBoxAssist
    {
        public static readonly DependencyProperty PasswordProperty = DependencyProperty.RegisterAttached("Password", typeof(string), typeof(PasswordBoxAssist),
            new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnPasswordChanged));

        public static string GetPassword(DependencyObject element)
        {
            return (string)element.GetValue(PasswordProperty);
        }

        public static void SetPassword(DependencyObject element, string value)
        {
            element.SetValue(PasswordProperty, value);
        }

        private static void OnPasswordChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is PasswordBox box)
            {
                // Unhooking first stops the write below from raising PasswordChanged back into
                // SetPassword. Removing before adding keeps a single subscription however often
                // the value changes.
                box.PasswordChanged -= Box_PasswordChanged;
                string value = (string)e.NewValue ?? string.Empty;
                // Skips the write when the box already holds the value, as it does when the change
                // came from the box itself.
                if (box.Password != value)
                {
                    box.Password = value;
                }
                box.PasswordChanged += Box_PasswordChanged;
            }
        }

        private static void Box_PasswordChanged(object sender, RoutedEventArgs e)
        {
            var box = (PasswordBox)sender;
            SetPassword(box, box.Password);
        }
    }
}
