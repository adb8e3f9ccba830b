/*
 * A button exposing corner radius (4 by default), text and a built-in style as dependency
 * properties for its template to use; when loaded without an explicit height, it takes a height of
 * 28.
 */
using System.Windows;
using System.Windows.Controls;

namespace EvroNix.Controls
{
	/// <summary>
	/// 文本按钮
	/// </summary>
	public partial class VTextButton : Button
	{
		private const double _defaultWidth = 100;
		private const double _defaultHeight = 28;

		public VTextButton()
		{
			InitializeComponent();
		}

		#region 公开属性
		public static readonly DependencyProperty CornerRadiusProperty =
			DependencyProperty.Register("CornerRadius", typeof(CornerRadius), typeof(VTextButton), new PropertyMetadata(new CornerRadius(4)));
		/// <summary>
		/// 按钮的圆角
		/// </summary>
		public CornerRadius CornerRadius
		{
			get { return (CornerRadius)GetValue(CornerRadiusProperty); }
			set { SetValue(CornerRadiusProperty, value); }
		}

		/// <summary>
		/// 按钮文字
		/// </summary>
		public static readonly DependencyProperty TextProperty =
			DependencyProperty.Register("Text", typeof(string), typeof(VTextButton));
		public string Text
		{
			get { return (string)GetValue(TextProperty); }
			set { SetValue(TextProperty, value); }
		}

		/// <summary>
		/// 内置使用样式
		/// </summary>
		public BuiltInButtonStyleTypes BuiltInStyle
		{
			get { return (BuiltInButtonStyleTypes)GetValue(BuiltInStyleProperty); }
			set { SetValue(BuiltInStyleProperty, value); }
		}
		/// <summary>
		/// Defaults to the theme background with white foreground.
		/// </summary>
		public static readonly DependencyProperty BuiltInStyleProperty =
			DependencyProperty.Register("BuiltInStyle", typeof(BuiltInButtonStyleTypes), typeof(VTextButton), new PropertyMetadata(BuiltInButtonStyleTypes.ThemeBackground_WhiteForeground));
		#endregion 公开属性

		#region 事件区域
		/// <summary>
		/// A NaN Height means none was set, so only then is the default applied; an explicit height
		/// is kept, and the width is never changed here.
		/// </summary>
		private void CustomButton_Loaded(object sender, RoutedEventArgs e)
		{
			if (double.IsNaN(this.Height))
				this.Height = _defaultHeight;

		}
		#endregion 事件区域
	}
}
