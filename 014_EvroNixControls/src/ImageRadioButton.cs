/*
 * A RadioButton with a Geometry and a CornerRadius, both dependency properties for its XAML
 * template to bind to. The template comes from a dictionary merged into the application resources
 * the first time the type is used.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace EvroNix.Controls
{
	public class ImageRadioButton : RadioButton
	{
        public static readonly DependencyProperty NormalPathProperty =
            DependencyProperty.Register(nameof(NormalPath),typeof(Geometry),typeof(ImageRadioButton),new PropertyMetadata(null));
        public Geometry NormalPath
        {
            get => (Geometry)GetValue(NormalPathProperty);
            set => SetValue(NormalPathProperty, value);
        }

        public static readonly DependencyProperty CornerRadiusProperty =
            DependencyProperty.Register(nameof(CornerRadius),typeof(CornerRadius),typeof(ImageRadioButton),new PropertyMetadata(default(CornerRadius)));
        public CornerRadius CornerRadius
        {
            get => (CornerRadius)GetValue(CornerRadiusProperty);
            set => SetValue(CornerRadiusProperty, value);
        }
        /// <summary>
        /// Merges the dictionary once per type, so Application.Current must exist before the first
        /// ImageRadioButton is created.
        /// </summary>
        static ImageRadioButton()
        {
            ResourceDictionary resourceDictionary = new ResourceDictionary();
            resourceDictionary.Source = new System.Uri(@"/EvroNix.Controls;component/ImageRadioButton/ImageRadioButton.xaml", System.UriKind.RelativeOrAbsolute);
            Application.Current.Resources.MergedDictionaries.Add(resourceDictionary);

        }
    }
}
