/*
 * Shows a string either in a selectable text box or in a plain text block, with an optional red
 * star, a built-in font size and colour, and ellipsis trimming that puts the full text in a
 * tooltip when it does not fit. Brushes and font sizes are static, read once from application
 * resources and shared by every instance; the constructor loads them before any styling runs. On
 * load, ControlLoaded captures the foreground, applies the style, trims, and picks which display
 * is visible. Later Text changes, and width changes of more than 10 px, re-run SetToolTip, which
 * defers its measuring to Background dispatcher priority. Ctrl+X is swallowed, and Ctrl+C copies
 * either the selection or, when the selection holds an ellipsis, the full Text.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace EvroNix.Controls
{
	/// <summary>
	/// 文本
	/// </summary>
	public partial class VText : UserControl
	{
		/// <summary>
		/// Shared by all instances; null means GetResources has not filled it yet.
		/// </summary>
		private static SolidColorBrush _defaultForeground = null;
		private static SolidColorBrush _darkBrush = null;
		private static SolidColorBrush _lightBrush = null;
		private static SolidColorBrush _titleBrush = null;
		private static SolidColorBrush _errorBrush = null;

		/// <summary>
		/// Zero marks a size not yet read; the unboxing casts in GetResources throw if a key is
		/// missing or its value is not a double.
		/// </summary>
		private static double _fontsize16 = 0;
		private static double _fontsize14 = 0;
		private static double _fontsize13 = 0;
		private static double _fontsize12 = 0;

		/// <summary>
		/// This control's own colour: the theme default, or the caller's colour when it is not black.
		/// </summary>
		private SolidColorBrush _foreground;
		/// <summary>
		/// Captured on the first SetToolTip pass that finds a non-empty text box, and kept
		/// afterwards because it is only assigned while empty.
		/// </summary>
		private string _defaultText;
		private int _showWordsCount;
		private Rect _defaultRect;
		/// <summary>
		/// Measuring against infinite space lets the hidden measuring block report the text's full
		/// single-line width.
		/// </summary>
		private Size _defaultSize = new Size(double.PositiveInfinity, double.PositiveInfinity);

		/// <summary>
		/// Each resource is read only while its field is unset, so the call from every constructor
		/// costs only the checks after the first time.
		/// </summary>
		public static void GetResources()
		{
			if (_darkBrush == null)
				_darkBrush = Application.Current.Resources["Vta_Brush_Text_Default"] as SolidColorBrush;

			if (_lightBrush == null)
				_lightBrush = Application.Current.Resources["Vta_Brush_Title_Secondary"] as SolidColorBrush;

			if (_titleBrush == null)
				_titleBrush = Application.Current.Resources["Vta_Brush_Title_Primary"] as SolidColorBrush;

			if (_errorBrush == null)
				_errorBrush = Application.Current.Resources["Vta_Brush_Validation"] as SolidColorBrush;

			// Same key as _darkBrush, so when ControlLoaded substitutes this for black, the
			// "differs from dark" test in SetBuiltInStyle fails and the style's own brush is used.
			if (_defaultForeground == null)
				_defaultForeground = Application.Current.Resources["Vta_Brush_Text_Default"] as SolidColorBrush;
			if (_fontsize12 == 0d)
				_fontsize12 = (double)Application.Current.Resources["Vta_FontSize_12"];
			if (_fontsize13 == 0d)
				_fontsize13 = (double)Application.Current.Resources["Vta_FontSize_13"];
			if (_fontsize14 == 0d)
				_fontsize14 = (double)Application.Current.Resources["Vta_FontSize_Default"];
			if (_fontsize16 == 0d)
				_fontsize16 = (double)Application.Current.Resources["Vta_FontSize_16"];
		}

		public VText()
		{
			InitializeComponent();
			this.VerticalAlignment = VerticalAlignment.Center;
			this.HorizontalAlignment = HorizontalAlignment.Left;

			// Must run before ControlLoaded, because SetBuiltInStyle compares against _darkBrush
			// and assigns the cached brushes.
			GetResources();

			// Preview handling lets these shortcuts be settled before the inner text box acts on
			// them.
			this.PreviewKeyDown += VText_PreviewKeyDown;
		}

		#region 公开属性
		public static readonly DependencyProperty HasRedStarProperty =
			DependencyProperty.Register("HasRedStar", typeof(bool), typeof(VText), new PropertyMetadata(false));
		public bool HasRedStar
		{
			get { return (bool)GetValue(HasRedStarProperty); }
			set { SetValue(HasRedStarProperty, value); }
		}

		/// <summary>
		/// 内置使用样式
		/// </summary>
		public BuiltInVTextStyleTypes BuiltInStyle
		{
			get { return (BuiltInVTextStyleTypes)GetValue(BuiltInStyleProperty); }
			set { SetValue(BuiltInStyleProperty, value); }
		}
		public static readonly DependencyProperty BuiltInStyleProperty =
			DependencyProperty.Register("BuiltInStyle", typeof(BuiltInVTextStyleTypes), typeof(VText), new PropertyMetadata(BuiltInVTextStyleTypes.Text_Dark_14px));

		#region 文本内容
		public static readonly DependencyProperty TextProperty =
			DependencyProperty.Register("Text", typeof(string), typeof(VText), new FrameworkPropertyMetadata() { AffectsRender = true, PropertyChangedCallback = new PropertyChangedCallback(OnTextChang) });
		public string Text
		{
			get { return (string)GetValue(TextProperty); }
			set { SetValue(TextProperty, value); }
		}
		/// <summary>
		/// Copies the new value into both displays, then SetToolTip re-trims it for the current
		/// width.
		/// </summary>
		private static void OnTextChang(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			VText vt = d as VText;

			vt.CustomTextBox.Text = e.NewValue as string;
			vt.CustomTextBlock.Text = e.NewValue as string;
			vt.SetToolTip();
		}

		public static readonly DependencyProperty IsCanSelectedProperty = DependencyProperty.Register("IsCanSelected", typeof(bool), typeof(VText),
			new FrameworkPropertyMetadata() { AffectsRender = true, DefaultValue = false });
		public bool IsCanSelected
		{
			get { return (bool)GetValue(IsCanSelectedProperty); }
			set { SetValue(IsCanSelectedProperty, value); }
		}
		public static readonly DependencyProperty TextWrappingProperty =
			DependencyProperty.Register("TextWrapping", typeof(TextWrapping), typeof(VText), new FrameworkPropertyMetadata() { AffectsRender = true, DefaultValue = TextWrapping.NoWrap });
		public TextWrapping TextWrapping
		{
			get { return (TextWrapping)GetValue(TextWrappingProperty); }
			set { SetValue(TextWrappingProperty, value); }
		}
		public static readonly DependencyProperty TextTrimmingProperty =
			DependencyProperty.Register("TextTrimming", typeof(TextTrimming), typeof(VText), new FrameworkPropertyMetadata() { AffectsRender = true, DefaultValue = TextTrimming.None });
		public TextTrimming TextTrimming
		{
			get { return (TextTrimming)GetValue(TextTrimmingProperty); }
			set { SetValue(TextTrimmingProperty, value); }
		}
		#endregion 文本内容

		#endregion 公开属性



		#region 事件处理区域

		private void VText_Loaded(object sender, RoutedEventArgs e)
		{
			ControlLoaded();
		}

		private void VText_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			// The modifier test is exact, so Ctrl+Shift+X or Ctrl+Shift+C do not match and pass
			// through.
			if (Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.X)
			{
				e.Handled = true;
			}
			else if (Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.C)
			{
				string text = CustomTextBox.SelectedText;

				// A selection containing the ellipsis includes trimmed display text, so the whole
				// Text is copied instead; e.g. selecting "Hello wor…" copies "Hello world".
				if (!text.Contains('…'))
				{
					Clipboard.SetDataObject(text);
				}
				else
				{
					Clipboard.SetDataObject(this.Text);
				}

				e.Handled = true;
			}
		}

		/// <summary>
		/// Sets the font size per style; the colour is _foreground unless it equals the dark brush,
		/// in which case the style's brush is used. _foreground must already be set by
		/// ControlLoaded.
		/// </summary>
		private void SetBuiltInStyle()
		{
			switch (BuiltInStyle)
			{
				// When _foreground matches the dark brush, this style assigns no foreground and
				// leaves the current one.
				case BuiltInVTextStyleTypes.Text_Dark_13px:
					this.FontSize = _fontsize13;
					// This control's colour, when it differs from the dark brush, counts as a
					// caller colour and wins over the style's own brush.
					if (_foreground.Color != _darkBrush.Color)
						this.Foreground = _foreground;
					break;
				case BuiltInVTextStyleTypes.Reminder_Normal:
					this.FontSize = _fontsize12;
					if (_foreground.Color != _darkBrush.Color)
						this.Foreground = _foreground;
					else
						this.Foreground = _lightBrush;
					break;
				case BuiltInVTextStyleTypes.Reminder_Red:
					this.FontSize = _fontsize12;
					if (_foreground.Color != _darkBrush.Color)
						this.Foreground = _foreground;
					else
						this.Foreground = _errorBrush;
					break;
				case BuiltInVTextStyleTypes.Text_Light_13px:
					this.FontSize = _fontsize13;
					if (_foreground.Color != _darkBrush.Color)
						this.Foreground = _foreground;
					else
						this.Foreground = _lightBrush;
					break;
				case BuiltInVTextStyleTypes.Text_Light_14px:
					this.FontSize = _fontsize14;
					if (_foreground.Color != _darkBrush.Color)
						this.Foreground = _foreground;
					else
						this.Foreground = _lightBrush;
					break;
				// This brush is looked up on every call instead of being cached with the others.
				case BuiltInVTextStyleTypes.Guide_Word:
					this.FontSize = _fontsize12;
					if (_foreground.Color != _darkBrush.Color)
						this.Foreground = _foreground;
					else
						this.Foreground = Application.Current.Resources["Vta_Brush_Gray"] as SolidColorBrush;
					break;
				// Only the title styles set FontWeight; the other styles leave it as it is.
				case BuiltInVTextStyleTypes.Title_Big:
					this.FontSize = _fontsize16;
					this.FontWeight = FontWeights.Bold;
					if (_foreground.Color != _darkBrush.Color)
						this.Foreground = _foreground;
					else
						this.Foreground = _titleBrush;
					break;
				case BuiltInVTextStyleTypes.Title_Small_Dark:
					this.FontSize = _fontsize14;
					this.FontWeight = FontWeights.Bold;
					if (_foreground.Color != _darkBrush.Color)
						this.Foreground = _foreground;
					else
						this.Foreground = _titleBrush;
					break;
				case BuiltInVTextStyleTypes.Title_Small_Light:
					this.FontSize = _fontsize14;
					this.FontWeight = FontWeights.Bold;
					if (_foreground.Color != _darkBrush.Color)
						this.Foreground = _foreground;
					else
						this.Foreground = _lightBrush;
					break;
				// Covers Text_Dark_14px, the property's default, and any value not listed above.
				default:
					this.FontSize = _fontsize14;
					if (_foreground.Color != _darkBrush.Color)
						this.Foreground = _foreground;
					else
						this.Foreground = _darkBrush;
					break;
			}
		}

		/// <summary>
		/// 设置悬停文字
		/// </summary>
		private void SetToolTip(bool isSizeChangeSmall = false)
		{
			string text = this.Text;
			CustomTextBox.Text = text;
			CustomTextBlock.Text = text;

			CustomTextBox.Dispatcher.BeginInvoke(new Action(() =>
			{
				// Nothing has been captured and the box is blank, so there is nothing to trim.
				if (string.IsNullOrEmpty(_defaultText) && string.IsNullOrWhiteSpace(CustomTextBox.Text))
				{
					return;
				}

				if (string.IsNullOrEmpty(text))
				{
					text = string.Empty;
				}

				if (string.IsNullOrEmpty(_defaultText))
				{
					_defaultText = CustomTextBox.Text;
				}

				if (string.IsNullOrEmpty(text))
				{
					text = string.Empty;
				}

				// Without trimming the full text stays, and the tooltip is left as it was.
				if (TextTrimming == TextTrimming.None)
				{
					_showWordsCount = _defaultText.Length;
					return;
				}

				// Only single-line text is trimmed; wrapped text keeps its full content.
				if (TextWrapping == TextWrapping.NoWrap)
				{
					tbl_text.Text = text;

					tbl_text.Measure(_defaultSize);
					tbl_text.Arrange(_defaultRect);

					double trueWidth = tbl_text.ActualWidth;
					double noteWidth = double.NaN;
					// Available width is the explicit Width, else a finite MaxWidth, else the text
					// box's laid-out width.
					if (double.IsNaN(this.Width))
					{
						if (double.IsInfinity(this.MaxWidth))
						{
							noteWidth = CustomTextBox.ActualWidth;
						}
						else
						{
							noteWidth = this.MaxWidth;
						}
					}
					else
					{
						noteWidth = this.Width;
					}

					if (trueWidth > noteWidth)
					{
						int count = text.Length;
						while (count > 0 && tbl_text.ActualWidth > noteWidth)
						{
							// Each pass drops about a third of the overflow's share of the
							// characters, but at least one. E.g. count 30, width 300, limit 200
							// gives 30/3*100/300 = 3.33, so 3 are dropped and count becomes 27.
							count -= Math.Max(1, (int)(count / 3.0 * (tbl_text.ActualWidth - noteWidth) / tbl_text.ActualWidth));
							if (count <= 0)
							{
								// Once count reaches zero, even the ellipsis is dropped and the
								// loop ends.
								tbl_text.Text = string.Empty;
							}
							else
							{
								tbl_text.Text = text.Substring(0, count) + "…";
							}
							tbl_text.Measure(_defaultSize);
							tbl_text.Arrange(_defaultRect);
						}

						string showText = tbl_text.Text;
						CustomTextBox.Text = showText;
						CustomTextBlock.Text = showText;
						// The tooltip holds the untrimmed text, wrapped, at the 14 px size.
						this.ToolTip = new ToolTip() { Content = new TextBlock() { Text = text, FontSize = _fontsize14, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(10, 4, 10, 4) } };
					}
					else
					{
						// The text fits, so it is shown whole and any earlier tooltip is removed.
						CustomTextBox.Text = text;
						CustomTextBlock.Text = text;
						this.ToolTip = null;
					}
				}
			}), DispatcherPriority.Background);
		}

		/// <summary>
		/// Re-trims only when both widths are positive and differ by more than 10 px; e.g. 200→195
		/// is ignored, while 200→180 re-trims with the flag set to true because the control shrank.
		/// Height changes never re-trim.
		/// </summary>
		private void VText_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			bool smallOrNot = false;
			double w = Math.Abs(e.PreviousSize.Width - e.NewSize.Width);
			if (e.PreviousSize.Width > 0 && ((e.NewSize.Width > 0 && w > 10)))
			{
				double i = e.PreviousSize.Width - e.NewSize.Width;
				if (i > 0)
				{
					smallOrNot = true;
				}
				SetToolTip(smallOrNot);
			}
		}

		/// <summary>
		/// Order matters: _foreground must be set before SetBuiltInStyle reads its Color, and the
		/// style is applied before SetToolTip queues its measurement. The cast requires Foreground
		/// to be a SolidColorBrush.
		/// </summary>
		private void ControlLoaded()
		{
			var c1 = new SolidColorBrush(Colors.Black).Color;
			// Black is treated as no colour chosen and replaced by the theme default. Any other
			// colour is this control's own, which its built-in style keeps.
			if (((SolidColorBrush)this.Foreground).Color == c1)
			{
				this.Foreground = _foreground = _defaultForeground;
			}
			else
			{
				_foreground = (SolidColorBrush)this.Foreground;
			}

			this.SetBuiltInStyle();
			this.SetToolTip();

			if (this.HasRedStar == false)
			{
				StarTextBlock.Visibility = Visibility.Collapsed;
			}
			else
			{
				StarTextBlock.Visibility = Visibility.Visible;
			}

			// Chosen once at load: the selectable text box, where the copy handler reads the
			// selection, or the plain text block.
			if (this.IsCanSelected == true)
			{
				CustomTextBox.Visibility = Visibility.Visible;
				CustomTextBlock.Visibility = Visibility.Collapsed;
			}
			else
			{
				CustomTextBox.Visibility = Visibility.Collapsed;
				CustomTextBlock.Visibility = Visibility.Visible;
			}
		}
		#endregion 事件处理区域
	}
}
