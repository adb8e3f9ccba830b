/*
 * A tab item for HTabControl. It adds dependency properties for an unsaved-changes flag, an icon
 * and a selected-state brush, plus a plain CLR Id that bindings can't target. A click on the
 * template part named DeleteButton is turned into a bubbling Delete routed event. OnApplyTemplate
 * hooks the click handler again each time a template is applied.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace EvroNix.Controls
{
    /// <summary>
    /// HTabControl 的选项卡：带 Id、图标、未保存标记，关闭按钮（模板部件 DeleteButton）引发 Delete
    /// </summary>
    public class HTabItem : TabItem
    {
        public static readonly DependencyProperty IsChangedProperty =
            DependencyProperty.Register(nameof(IsChanged), typeof(bool), typeof(HTabItem), new PropertyMetadata(false));
        public bool IsChanged
        {
            get => (bool)GetValue(IsChangedProperty);
            set => SetValue(IsChangedProperty, value);
        }

        public static readonly DependencyProperty ImageProperty =
            DependencyProperty.Register(nameof(Image), typeof(ImageSource), typeof(HTabItem), new PropertyMetadata(null));
        public ImageSource Image
        {
            get => (ImageSource)GetValue(ImageProperty);
            set => SetValue(ImageProperty, value);
        }

        public static readonly DependencyProperty SelectBackgroundProperty =
            DependencyProperty.Register(nameof(SelectBackground), typeof(Brush), typeof(HTabItem), new PropertyMetadata(null));
        public Brush SelectBackground
        {
            get => (Brush)GetValue(SelectBackgroundProperty);
            set => SetValue(SelectBackgroundProperty, value);
        }

        /// <summary>
        /// 选项卡标识
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Bubble routing lets a containing control handle Delete for all its tabs with one
        /// handler; the event source is the tab itself.
        /// </summary>
        public static readonly RoutedEvent DeleteEvent =
            EventManager.RegisterRoutedEvent(nameof(Delete), RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(HTabItem));
        public event RoutedEventHandler Delete
        {
            add { AddHandler(DeleteEvent, value); }
            remove { RemoveHandler(DeleteEvent, value); }
        }

        Button _deleteButton;
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Unhook the button from the previous template first, so a re-applied template does
            // not leave a second handler raising Delete.
            if (_deleteButton != null)
                _deleteButton.Click -= DeleteButton_Click;
            // The part is optional: with no Button of that name, no handler is attached and a
            // click never raises Delete.
            _deleteButton = GetTemplateChild("DeleteButton") as Button;
            if (_deleteButton != null)
                _deleteButton.Click += DeleteButton_Click;
        }

        private void DeleteButton_Click(object sender, RoutedEventArgs e)
        {
            RaiseEvent(new RoutedEventArgs(DeleteEvent, this));
        }
    }
}
