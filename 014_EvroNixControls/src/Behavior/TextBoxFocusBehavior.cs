/*
 * Attached properties that put keyboard focus into a TextBox and select all of its text. EventType
 * picks when that happens: once the box has loaded, or each time it becomes visible. IsFocused
 * does it whenever it is set to true, then resets itself to false when the box loses focus. Both
 * property-changed callbacks attach handlers that close over the TextBox they were set on.
 */
using System.Windows;
using System.Windows.Controls;

namespace EvroNix.Controls.Behavior
{
    public class TextBoxFocusBehavior
    {
        #region EventType
        public enum EventTypes
        {
            None,
            Loaded,
            Visibility,
            LostFocus,
            TextChanged
        }
        public static readonly DependencyProperty EventTypeProperty = DependencyProperty.RegisterAttached("EventType", typeof(EventTypes), typeof(TextBoxFocusBehavior), new PropertyMetadata(EventTypes.None, EventTypeProperty_PropertyChanged));

        public static EventTypes GetEventType(DependencyObject obj)
        {
            return (EventTypes)obj.GetValue(EventTypeProperty);
        }

        public static void SetEventType(DependencyObject obj, EventTypes value)
        {
            obj.SetValue(EventTypeProperty, value);
        }
        #endregion

        /// <summary>
        /// Runs when EventType changes on any object, but only a TextBox gets Focusable set and
        /// handlers attached. The switch handles Loaded and Visibility; any other value only makes
        /// the box focusable.
        /// </summary>
        private static void EventTypeProperty_PropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TextBox tb = d as TextBox;
            if (tb != null)
            {
                tb.Focusable = true;
                switch (GetEventType(d))
                {
                    case EventTypes.Loaded:
                        tb.Loaded += delegate (object o, RoutedEventArgs ex)
                        {
                            if (tb.Focusable)
                            {
                                tb.Focus();
                            }
                            // The text is selected even when Focusable was false and no focus was
                            // taken.
                            tb.SelectionStart = 0;
                            tb.SelectionLength = tb.Text.Length;
                            tb.SelectedText = tb.Text;
                        };
                        break;
                    case EventTypes.Visibility:
                        // The control has no event for Visibility changes, so the property
                        // descriptor is used to watch that property on this TextBox.
                        System.ComponentModel.DependencyPropertyDescriptor descriptor = System.ComponentModel.DependencyPropertyDescriptor.FromProperty(UIElement.VisibilityProperty, typeof(TextBox));
                        System.EventHandler handler = delegate (object o, System.EventArgs ex)
                        {
                            if (tb.Visibility == Visibility.Visible)
                            {
                                tb.Focus();
                                tb.SelectionStart = 0;
                                tb.SelectionLength = tb.Text.Length;
                                tb.SelectedText = tb.Text;
                            }
                        };
                        descriptor.AddValueChanged(tb, handler);
                        // Removing before adding means each load leaves the handler registered
                        // exactly once, even after earlier unloads and reloads.
                        tb.Loaded += delegate
                        {
                            descriptor.RemoveValueChanged(tb, handler);
                            descriptor.AddValueChanged(tb, handler);
                        };
                        // Unregistering on unload stops the descriptor from calling the handler
                        // while the box is out of the tree.
                        tb.Unloaded += delegate
                        {
                            descriptor.RemoveValueChanged(tb, handler);
                        };
                        break;
                }
            }
        }

        #region IsFocused
        public static readonly DependencyProperty IsFocusedProperty = DependencyProperty.RegisterAttached("IsFocused", typeof(bool), typeof(TextBoxFocusBehavior), new PropertyMetadata(false, IsFocusedProperty_PropertyChanged));
        public static bool GetIsFocused(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsFocusedProperty);
        }

        public static void SetIsFocused(DependencyObject obj, bool value)
        {
            obj.SetValue(IsFocusedProperty, value);
        }
        #endregion

        private static void IsFocusedProperty_PropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TextBox tb = d as TextBox;
            // Only a change to true acts, and only if the box is focusable; a change to false does
            // nothing.
            if ((bool)e.NewValue && tb.Focusable)
            {
                tb.Focus();
                tb.SelectionStart = 0;
                tb.SelectionLength = tb.Text.Length;
                tb.SelectedText = tb.Text;
                // Setting the value back to false on lost focus means a later true is a real
                // change, so this callback runs again and refocuses the box.
                tb.LostFocus += delegate (object c, RoutedEventArgs o)
                {
                    TextBoxFocusBehavior.SetIsFocused(tb, false);
                };
            }
        }
    }
}
