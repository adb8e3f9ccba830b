/*
 * A RadioButton with only a CornerRadius dependency property, styled by its own XAML dictionary.
 * The static constructor merges that dictionary into the application resources on first use, which
 * requires Application.Current to exist.
 */
using System.Windows;
using System.Windows.Controls;

namespace EvroNix.Controls
{
	public class NoImageRadioButton : RadioButton
	{
        public static readonly DependencyProperty CornerRadiusProperty =
            DependencyProperty.Register(nameof(CornerRadius),typeof(CornerRadius),typeof(NoImageRadioButton),new PropertyMetadata(default(CornerRadius)));
        public CornerRadius CornerRadius
        {
            get => (CornerRadius)GetValue(CornerRadiusProperty);
            set => SetValue(CornerRadiusProperty, value);
        }

        static NoImageRadioButton()
        {
            ResourceDictionary resourceDictionary = new ResourceDictionary();
            resourceDictionary.Source = new System.Uri(@"/EvroNix.Controls;component/ImageRadioButton/NoImageRadioButton.xaml", System.UriKind.RelativeOrAbsolute);
            Application.Current.Resources.MergedDictionaries.Add(resourceDictionary);

        }
    }
}
