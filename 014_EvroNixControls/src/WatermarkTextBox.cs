/*
 * A TextBox that raises a bubbling Search routed event in three cases: when Enter is released,
 * when the template's search button is clicked, and after the template's delete button clears the
 * text. OnApplyTemplate finds the template buttons by name. The style dictionary is merged into
 * application resources once, before the first instance is built.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace EvroNix.Controls
{
    public class WatermarkTextBox : TextBox
    {
        /// <summary>
        /// Runs once per type, so the dictionary is merged a single time; it needs
        /// Application.Current to be set.
        /// </summary>
        static WatermarkTextBox()
        {
            var rsd = new ResourceDictionary();
            rsd.Source = new Uri("/EvroNix.Controls;component/WatermarkTextBox/WatermarkTextBoxStyle.xaml", UriKind.RelativeOrAbsolute);
            Application.Current.Resources.MergedDictionaries.Add(rsd);
        }

        Button _delButton;
        Button _searchButton;
        /// <summary>
        /// These are dependency properties, so they can be set from XAML, styled or bound.
        /// </summary>
        public static readonly DependencyProperty MarkTextProperty = DependencyProperty.Register("MarkText", typeof(string), typeof(WatermarkTextBox), new PropertyMetadata("请输入"));
        public static readonly DependencyProperty MarkTextVerticalAlignmentProperty = DependencyProperty.Register("MarkTextVerticalAlignment", typeof(VerticalAlignment), typeof(WatermarkTextBox), new PropertyMetadata(VerticalAlignment.Center));
        public static readonly DependencyProperty ShowSearchButtonProperty = DependencyProperty.Register("ShowSearchButton", typeof(bool), typeof(WatermarkTextBox), new PropertyMetadata(true));
        public static readonly RoutedEvent SearchEvent = EventManager.RegisterRoutedEvent("Search", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(WatermarkTextBox));
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Detaches from the previous template's button first, so re-applying the template
            // leaves no handler on the old button; a part the template lacks is left null.
            if (_delButton != null)
                _delButton.Click -= _delButton_Click;
            _delButton = GetTemplateChild("delButton") as Button;
            if (_delButton != null)
                _delButton.Click += _delButton_Click;

            if (_searchButton != null)
                _searchButton.Click -= _searchButton_Click;
            _searchButton = GetTemplateChild("searchButton") as Button;
            if (_searchButton != null)
                _searchButton.Click += _searchButton_Click;

            // Removing before adding keeps exactly one subscription to each event, however often
            // the template is applied.
            TextChanged -= this.WatermarkTextBox_TextChanged;
            KeyUp -= this.WatermarkTextBox_KeyUp;
            TextChanged += this.WatermarkTextBox_TextChanged;//TextBox 正在输入触发事件
            KeyUp += this.WatermarkTextBox_KeyUp;
        }

        private void WatermarkTextBox_KeyUp(object sender, KeyEventArgs e)
        {
            // Only Enter starts a search, and the event fires when the key is released.
            if (e.Key == Key.Enter)
            {
                RaiseEvent(new RoutedEventArgs(SearchEvent));
            }
        }

        private void WatermarkTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            
        }

        private void _searchButton_Click(object sender, RoutedEventArgs e)
        {
            RaiseEvent(new RoutedEventArgs(SearchEvent));
        }

        private void _delButton_Click(object sender, RoutedEventArgs e)
        {

            // Because the text is cleared first, TextChanged runs before Search, and Search
            // handlers already see the empty text.
            Text = string.Empty;
            RaiseEvent(new RoutedEventArgs(SearchEvent));
        }

        public string MarkText
        {
            get { return (string)GetValue(MarkTextProperty); }
            set { SetValue(MarkTextProperty, value); }
        }

        public VerticalAlignment MarkTextVerticalAlignment
        {
            get { return (VerticalAlignment)GetValue(MarkTextVerticalAlignmentProperty); }
            set { SetValue(MarkTextVerticalAlignmentProperty, value); }
        }

        public bool ShowSearchButton
        {
            get { return (bool)GetValue(ShowSearchButtonProperty); }
            set { SetValue(ShowSearchButtonProperty, value); }
        }

        /// <summary>
        /// Goes through AddHandler so that handlers on ancestor elements or in XAML receive the
        /// bubbling event.
        /// </summary>
        public event RoutedEventHandler Search
        {
            add { AddHandler(SearchEvent, value); }
            remove { RemoveHandler(SearchEvent, value); }
        }
    }
}
