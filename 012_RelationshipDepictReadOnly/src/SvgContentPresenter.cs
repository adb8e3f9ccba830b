/*
 * Shows a resource chosen by key. Whenever TargetSource changes, the key is looked up from this
 * control's resource scope outward and then in the application's resources, and the result becomes
 * the control's Content.
 */
using System.Windows;
using System.Windows.Controls;

namespace RelationshipDepict.ReadOnly
{
    /// <summary>
    /// 按资源键显示图标：TargetSource 为图标资源（IconResource 的 SVG 图标）的键
    /// </summary>
    public class SvgContentPresenter : ContentControl
    {
        public static readonly DependencyProperty TargetSourceProperty =
            DependencyProperty.Register("TargetSource", typeof(string), typeof(SvgContentPresenter), new PropertyMetadata(null, OnTargetSourceChanged));

        public string TargetSource
        {
            get { return (string)GetValue(TargetSourceProperty); }
            set { SetValue(TargetSourceProperty, value); }
        }

        private static void OnTargetSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SvgContentPresenter presenter = (SvgContentPresenter)d;
            string key = e.NewValue as string;
            // A null or empty key clears Content, and a key found nowhere also leaves it null.
            // Lookup happens only when the key changes, so a resource added later is not picked up
            // until TargetSource is set to a different value.
            presenter.Content = string.IsNullOrEmpty(key) ? null : (presenter.TryFindResource(key) ?? Application.Current?.TryFindResource(key));
        }
    }
}
