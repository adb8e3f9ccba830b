/*
 * Wraps a WPF text input with guide text, a clear button, a reminder text and input validation,
 * and shows one of three inputs chosen by TextRule when the control loads: a single InputText box,
 * a three-box identity-card panel (6 + 8 + 4 characters), or a three-box mobile panel (3 + 4 + 4
 * digits). Each TextChanged handler joins the visible boxes into Text, runs the required-field
 * check through NecessaryValidated and then the rule check, and writes the outcome to IsValidated.
 * A change of IsValidated runs a static callback that recolors the border and reminder and toggles
 * the floating error text. Focus handlers recolor the border and call SetDeleteButtonVisibility,
 * and the segment handlers move focus forward or back as boxes fill or empty. Reminder is captured
 * at Loaded into _oringalReminder and restored on each single-box edit.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace EvroNix.Controls
{
    /// <summary>
    /// VTextBox.xaml 的交互逻辑
    /// </summary>
    public partial class VTextBox : UserControl
    {

        #region 变量

        /// <summary>
        /// 默认提示词
        /// </summary>
        private static string _defaultGuideWord = "请输入";
        /// <summary>
        /// 原始提示
        /// </summary>
        private string _oringalReminder;

        #endregion

        #region 依赖属性

        #region 文本框宽度

        /// <summary>
        /// 文本框宽度，默认为NaN
        /// </summary>
        public static readonly DependencyProperty TextBoxWidthProperty =
            DependencyProperty.Register("TextBoxWidth", typeof(double), typeof(VTextBox), new PropertyMetadata(double.NaN));
        /// <summary>
        /// 文本框宽度，默认为NaN
        /// </summary>
        public double TextBoxWidth
        {
            get { return (double)GetValue(TextBoxWidthProperty); }
            set { SetValue(TextBoxWidthProperty, value); }
        }

        #endregion

        #region 文本框高度

        /// <summary>
        /// 文本框高度，默认为NaN
        /// </summary>
        public static readonly DependencyProperty TextBoxHeightProperty =
            DependencyProperty.Register("TextBoxHeight", typeof(double), typeof(VTextBox), new PropertyMetadata(double.NaN));
        /// <summary>
        /// 文本框高度，默认为NaN
        /// </summary>
        public double TextBoxHeight
        {
            get { return (double)GetValue(TextBoxHeightProperty); }
            set { SetValue(TextBoxHeightProperty, value); }
        }

        #endregion

        #region 文本

        /// <summary>
        /// 文本框文本
        /// </summary>
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(VTextBox), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        /// <summary>
        /// 文本框文本
        /// </summary>
        public string Text
        {
            set
            {
                // Text binds two-way by default, so a binding on it receives the joined segment
                // text that the identity-card and mobile handlers write here.
                // InputText_TextChanged reads this property rather than InputText.Text when it
                // validates.
                SetValue(TextProperty, value);
            }
            get
            {
                return (string)GetValue(TextProperty);
            }
        }

        #endregion

        #region 文本限制长度

        /// <summary>
        /// 文本限制长度
        /// </summary>
        public static readonly DependencyProperty MaxLengthProperty =
            DependencyProperty.Register("MaxLength", typeof(int), typeof(VTextBox), new PropertyMetadata(0));
        /// <summary>
        /// 文本限制长度
        /// </summary>
        public int MaxLength
        {
            set
            {
                // The default of 0 means no length limit: InputText_TextChanged checks length only
                // when this is greater than 0, and only on the single-box path.
                SetValue(MaxLengthProperty, value);
            }
            get
            {
                return (int)GetValue(MaxLengthProperty);
            }
        }

        #endregion

        #region 输入提示词

        /// <summary>
        /// 输入提示词
        /// </summary>
        public static readonly DependencyProperty GuideWordProperty =
            DependencyProperty.Register("GuideWord", typeof(string), typeof(VTextBox), new PropertyMetadata(_defaultGuideWord));
        /// <summary>
        /// 输入提示词
        /// </summary>
        public string GuideWord
        {
            set
            {
                // Defaults to the static _defaultGuideWord. Clicking GuideWordTextBlock moves
                // focus to the first input box for the current TextRule.
                SetValue(GuideWordProperty, value);
            }
            get
            {
                return (string)GetValue(GuideWordProperty);
            }
        }

        #endregion

        #region 提醒文本

        /// <summary>
        /// 提醒文本
        /// </summary>
        public static readonly DependencyProperty ReminderProperty =
            DependencyProperty.Register("Reminder", typeof(string), typeof(VTextBox), new PropertyMetadata(null));
        /// <summary>
        /// 提醒文本
        /// </summary>
        public string Reminder
        {
            set
            {
                // Besides what callers set, InputText_TextChanged overwrites this with a length
                // message when MaxLength is exceeded and resets it to the value captured at Loaded
                // on every edit.
                SetValue(ReminderProperty, value);
            }
            get
            {
                return (string)GetValue(ReminderProperty);
            }
        }

        #endregion

        #region 提醒文本位置类型

        /// <summary>
        /// 提醒文本位置类型
        /// </summary>
        public static readonly DependencyProperty ReminderPositionProperty =
            DependencyProperty.Register("ReminderPosition", typeof(ReminderPositionTypes), typeof(VTextBox), new PropertyMetadata(ReminderPositionTypes.Collapsed));
        /// <summary>
        /// 提醒文本位置类型
        /// </summary>
        public ReminderPositionTypes ReminderPosition
        {
            set
            {
                // Read once in VTextBox_Loaded to dock and show ReminderText, and again on each
                // IsValidated change to decide whether ReminderErrorText is toggled. A change
                // after Loaded does not re-dock ReminderText, because only the Loaded handler sets
                // its layout.
                SetValue(ReminderPositionProperty, value);
            }
            get
            {
                return (ReminderPositionTypes)GetValue(ReminderPositionProperty);
            }
        }

        #endregion

        #region 文本规则类型

        /// <summary>
        /// 文本规则类型
        /// </summary>
        public static readonly DependencyProperty TextRuleProperty =
            DependencyProperty.Register("TextRule", typeof(TextRuleTypes), typeof(VTextBox), new PropertyMetadata(TextRuleTypes.None));
        /// <summary>
        /// 文本规则类型
        /// </summary>
        public TextRuleTypes TextRule
        {
            set
            {
                // Chooses which input is shown at Loaded and selects the branch in every handler.
                // In the handlers, any rule other than IdentityCardNumber and MobileNumber takes
                // the single-box path.
                SetValue(TextRuleProperty, value);
            }
            get
            {
                return (TextRuleTypes)GetValue(TextRuleProperty);
            }
        }

        #endregion

        #region 输入是否正确

        /// <summary>
        /// 输入是否正确
        /// </summary>
        public static readonly DependencyProperty IsValidatedProperty =
                    DependencyProperty.Register("IsValidated", typeof(bool), typeof(VTextBox), new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                                                new PropertyChangedCallback(IsValidatedChangedCallback)));
        /// <summary>
        /// 输入是否正确
        /// </summary>
        public bool IsValidated
        {
            set
            {
                // Defaults to true and binds two-way by default. WPF calls
                // IsValidatedChangedCallback only when the effective value actually changes, so
                // setting true over true causes no restyle.
                SetValue(IsValidatedProperty, value);
            }
            get
            {
                return (bool)GetValue(IsValidatedProperty);
            }
        }
        /// <summary>
        /// IsValidatedProperty属性改变时的回调函数
        /// </summary>
        /// <param name="d">发生改变的依赖属性对象</param>
        /// <param name="e">依赖属性的改变数据</param>
        private static void IsValidatedChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Static callback, so it finds the named parts of the instance through FindName
            // instead of using the generated fields.
            VTextBox tempTextBox = d as VTextBox;

            //获取自身FrameBorder边框
            Border tempFrameBorder = tempTextBox.FindName("FrameBorder") as Border;
            //获取输入框清除按钮
            Button tempDeleteButton = tempTextBox.FindName("DeleteButton") as Button;
            //获取输入框提醒文本
            VText tempReminderText = tempTextBox.FindName("ReminderText") as VText;
            //获取提醒文本
            StackPanel tempReminderErrorText = tempTextBox.FindName("ReminderErrorText") as StackPanel;
            // The new value is a boxed bool, so its string form is "True" or "False". Lowering it
            // and comparing with "false" picks the invalid branch.
            if (e.NewValue.ToString().ToLower().Equals("false"))
            {
                // When invalid, the border and the reminder take the Validation brush from
                // application resources.
                tempFrameBorder.BorderBrush = Application.Current.Resources["Vta_Brush_Validation"] as SolidColorBrush;
                tempReminderText.Foreground = Application.Current.Resources["Vta_Brush_Validation"] as SolidColorBrush;
                // Only the Suspension position uses the separate ReminderErrorText panel; for the
                // other positions ReminderText stays where Loaded docked it and only changes
                // color.
                if (tempTextBox.ReminderPosition == ReminderPositionTypes.Suspension)
                {
                    tempReminderErrorText.Visibility = Visibility.Visible;
                }
            }
            else
            {
                // When valid, the reminder returns to the gray brush, and the border then depends
                // on whether any input box of the current rule has keyboard focus.
                tempReminderText.Foreground = Application.Current.Resources["Vta_Brush_Gray"] as SolidColorBrush;
                if (tempTextBox.ReminderPosition == ReminderPositionTypes.Suspension)
                {
                    tempReminderErrorText.Visibility = Visibility.Collapsed;
                }
                switch (tempTextBox.TextRule)
                {
                    // Identity-card rule: if any of the three boxes is focused the border is
                    // highlighted and the clear button is recolored; otherwise the border goes
                    // gray and the clear button is collapsed.
                    case TextRuleTypes.IdentityCardNumber:
                        var IdentityCard_Text = tempTextBox.FindName("IdentityCard_Text") as TextBox;
                        var IdentityCard_Text2 = tempTextBox.FindName("IdentityCard_Text2") as TextBox;
                        var IdentityCard_Text3 = tempTextBox.FindName("IdentityCard_Text3") as TextBox;
                        if (IdentityCard_Text.IsFocused || IdentityCard_Text2.IsFocused || IdentityCard_Text3.IsFocused)
                        {
                            tempFrameBorder.BorderBrush = Application.Current.Resources["Vta_Brush_Secondary"] as SolidColorBrush;
                            tempDeleteButton.Foreground = Application.Current.Resources["Vta_Brush_Gray01"] as SolidColorBrush;
                        }
                        else
                        {
                            tempFrameBorder.BorderBrush = Application.Current.Resources["Vta_Brush_Gray01"] as SolidColorBrush;
                            tempDeleteButton.Visibility = Visibility.Collapsed;
                        }
                        break;
                    // Mobile rule: the same focus test as the identity-card case, over the three
                    // mobile boxes.
                    case TextRuleTypes.MobileNumber:
                        var Mobile_Text = tempTextBox.FindName("Mobile_Text") as TextBox;
                        var Mobile_Text2 = tempTextBox.FindName("Mobile_Text2") as TextBox;
                        var Mobile_Text3 = tempTextBox.FindName("Mobile_Text3") as TextBox;
                        if (Mobile_Text.IsFocused || Mobile_Text2.IsFocused || Mobile_Text3.IsFocused)
                        {
                            tempFrameBorder.BorderBrush = Application.Current.Resources["Vta_Brush_Secondary"] as SolidColorBrush;
                            tempDeleteButton.Foreground = Application.Current.Resources["Vta_Brush_Gray01"] as SolidColorBrush;
                        }
                        else
                        {
                            tempFrameBorder.BorderBrush = Application.Current.Resources["Vta_Brush_Gray01"] as SolidColorBrush;
                            tempDeleteButton.Visibility = Visibility.Collapsed;
                        }
                        break;
                    // None, Digital, Letter and any other rule use the single InputText box for
                    // the focus test.
                    default:
                        var InputText = tempTextBox.FindName("InputText") as TextBox;
                        if (InputText.IsFocused)
                        {
                            tempFrameBorder.BorderBrush = Application.Current.Resources["Vta_Brush_Secondary"] as SolidColorBrush;
                            tempDeleteButton.Foreground = Application.Current.Resources["Vta_Brush_Gray01"] as SolidColorBrush;
                        }
                        else
                        {
                            tempFrameBorder.BorderBrush = Application.Current.Resources["Vta_Brush_Gray01"] as SolidColorBrush;
                            tempDeleteButton.Visibility = Visibility.Collapsed;
                        }
                        break;
                }
            }
        }

        #endregion

        #region 是否必填

        /// <summary>
        /// 是否必填
        /// </summary>
        public static readonly DependencyProperty IsNecessaryProperty =
                    DependencyProperty.Register("IsNecessary", typeof(bool), typeof(VTextBox), new PropertyMetadata(false));
        /// <summary>
        /// 是否必填
        /// </summary>
        public bool IsNecessary
        {
            set
            {
                SetValue(IsNecessaryProperty, value);
            }
            get
            {
                return (bool)GetValue(IsNecessaryProperty);
            }
        }

        #endregion

        #endregion

        #region 载入初始化等方法

        /// <summary>
        /// 构造函数
        /// </summary>
        public VTextBox()
        {
            // InitializeComponent must run first, because it creates the named elements whose
            // events are wired below.
            InitializeComponent();
            #region 绑定
            InputText.GotFocus += InputText_GotFocus;
            InputText.LostFocus += InputText_LostFocus;
            InputText.TextChanged += InputText_TextChanged;

            // The first identity-card box gets no PreviewKeyDown handler, so the Backspace jump to
            // an earlier box applies only from the second and third boxes.
            IdentityCard_Text.GotFocus += IdentityCard_Text_GotFocus;
            IdentityCard_Text.LostFocus += IdentityCard_Text_LostFocus;
            IdentityCard_Text.TextChanged += IdentityCard_Text_TextChanged;
            IdentityCard_Text2.GotFocus += IdentityCard_Text_GotFocus;
            IdentityCard_Text2.LostFocus += IdentityCard_Text_LostFocus;
            IdentityCard_Text2.TextChanged += IdentityCard_Text_TextChanged;
            IdentityCard_Text2.PreviewKeyDown += IdentityCard_Text_PreviewKeyDown;
            IdentityCard_Text3.GotFocus += IdentityCard_Text_GotFocus;
            IdentityCard_Text3.LostFocus += IdentityCard_Text_LostFocus;
            IdentityCard_Text3.TextChanged += IdentityCard_Text_TextChanged;
            IdentityCard_Text3.PreviewKeyDown += IdentityCard_Text_PreviewKeyDown;

            // The mobile boxes are wired the same way as the identity-card boxes: shared focus and
            // text handlers for all three, and PreviewKeyDown only on the second and third.
            Mobile_Text.GotFocus += Mobile_Text_GotFocus;
            Mobile_Text.LostFocus += Mobile_Text_LostFocus;
            Mobile_Text.TextChanged += Mobile_Text_TextChanged;
            Mobile_Text2.GotFocus += Mobile_Text_GotFocus;
            Mobile_Text2.LostFocus += Mobile_Text_LostFocus;
            Mobile_Text2.TextChanged += Mobile_Text_TextChanged;
            Mobile_Text2.PreviewKeyDown += Mobile_Text_PreviewKeyDown;
            Mobile_Text3.GotFocus += Mobile_Text_GotFocus;
            Mobile_Text3.LostFocus += Mobile_Text_LostFocus;
            Mobile_Text3.TextChanged += Mobile_Text_TextChanged;
            Mobile_Text3.PreviewKeyDown += Mobile_Text_PreviewKeyDown;

            GuideWordTextBlock.MouseLeftButtonUp += GuideWords_MouseLeftButtonUp;
            // The clear button acts on the tunneling mouse-down preview, so the boxes are cleared
            // when the button is pressed rather than when it is released.
            DeleteButton.PreviewMouseLeftButtonDown += DeleteButton_PreviewMouseLeftButtonDown;
            #endregion
            // Layout that depends on ReminderPosition, Reminder and TextRule waits for Loaded,
            // because values set in markup or by bindings are applied after the constructor
            // returns.
            this.Loaded += VTextBox_Loaded;
        }

        /// <summary>
        /// VTextBox载入事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void VTextBox_Loaded(object sender, RoutedEventArgs e)
        {
            // AfterText docks the reminder to the right with a 5-unit left gap, and UnderText
            // docks it to the bottom with a 2-unit top gap. Suspension and any other value
            // collapse ReminderText; for Suspension the callback shows ReminderErrorText instead.
            switch (ReminderPosition)
            {
                case ReminderPositionTypes.AfterText:
                    ReminderText.Visibility = Visibility.Visible;
                    DockPanel.SetDock(ReminderText, Dock.Right);
                    ReminderText.Margin = new Thickness(5, 0, 0, 0);
                    break;
                case ReminderPositionTypes.UnderText:
                    ReminderText.Visibility = Visibility.Visible;
                    DockPanel.SetDock(ReminderText, Dock.Bottom);
                    ReminderText.Margin = new Thickness(0, 2, 0, 0);
                    break;
                case ReminderPositionTypes.Suspension:
                    ReminderText.Visibility = Visibility.Collapsed;
                    break;
                default:
                    ReminderText.Visibility = Visibility.Collapsed;
                    break;
            }

            // The reminder is captured only if it is non-null at load. If it stays null,
            // InputText_TextChanged sets Reminder back to null on every edit.
            if (Reminder != null)
            {
                _oringalReminder = Reminder;
            }

            // None, Digital and Letter share the single InputText box; only IdentityCardNumber and
            // MobileNumber swap in their three-box panels. An unlisted value leaves the
            // visibilities as the XAML sets them.
            switch (TextRule)
            {
                case TextRuleTypes.None:
                    InputText.Visibility = Visibility.Visible;
                    IdentityCardPanel.Visibility = Visibility.Collapsed;
                    MobilePanel.Visibility = Visibility.Collapsed;
                    break;
                case TextRuleTypes.Digital:
                    InputText.Visibility = Visibility.Visible;
                    IdentityCardPanel.Visibility = Visibility.Collapsed;
                    MobilePanel.Visibility = Visibility.Collapsed;
                    break;
                case TextRuleTypes.Letter:
                    InputText.Visibility = Visibility.Visible;
                    IdentityCardPanel.Visibility = Visibility.Collapsed;
                    MobilePanel.Visibility = Visibility.Collapsed;
                    break;
                case TextRuleTypes.IdentityCardNumber:
                    InputText.Visibility = Visibility.Collapsed;
                    IdentityCardPanel.Visibility = Visibility.Visible;
                    MobilePanel.Visibility = Visibility.Collapsed;
                    break;
                case TextRuleTypes.MobileNumber:
                    InputText.Visibility = Visibility.Collapsed;
                    IdentityCardPanel.Visibility = Visibility.Collapsed;
                    MobilePanel.Visibility = Visibility.Visible;
                    break;
                default:
                    break;
            }
        }

        #endregion

        #region 文本框通用功能

        /// <summary>
        /// 清除按钮的点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DeleteButton_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Clearing each segment raises that box's TextChanged, so Text and IsValidated are
            // recomputed after every box is emptied. Focus then returns to the first box.
            switch (TextRule)
            {
                case TextRuleTypes.IdentityCardNumber:
                    IdentityCard_Text.Text = string.Empty;
                    IdentityCard_Text2.Text = string.Empty;
                    IdentityCard_Text3.Text = string.Empty;
                    IdentityCard_Text.Focus();
                    break;
                case TextRuleTypes.MobileNumber:
                    Mobile_Text.Text = string.Empty;
                    Mobile_Text2.Text = string.Empty;
                    Mobile_Text3.Text = string.Empty;
                    Mobile_Text.Focus();
                    break;
                default:
                    InputText.Text = string.Empty;
                    InputText.Focus();
                    break;
            }
        }

        #endregion

        #region 常规文本输入框功能

        /// <summary>
        /// 文本框获取鼠标焦点
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void InputText_GotFocus(object sender, RoutedEventArgs e)
        {
            // The border takes the highlight brush while focused and valid, or the Validation
            // brush if the input is currently invalid.
            if (IsValidated)
            {
                FrameBorder.BorderBrush = Application.Current.Resources["Vta_Brush_Secondary"] as SolidColorBrush;
            }
            else
            {
                FrameBorder.BorderBrush = Application.Current.Resources["Vta_Brush_Validation"] as SolidColorBrush;
            }
            SetDeleteButtonVisibility();
        }

        /// <summary>
        /// 文本框释放鼠标焦点
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void InputText_LostFocus(object sender, RoutedEventArgs e)
        {
            // When focus leaves, a valid input's border goes back to gray, and an invalid one
            // keeps the Validation brush.
            if (IsValidated)
            {
                FrameBorder.BorderBrush = Application.Current.Resources["Vta_Brush_Gray01"] as SolidColorBrush;
            }
            else
            {
                FrameBorder.BorderBrush = Application.Current.Resources["Vta_Brush_Validation"] as SolidColorBrush;
            }
            SetDeleteButtonVisibility();
            // Leaving the box runs the required check, so a required field that was never typed in
            // becomes invalid on blur. The returned flag is not needed here.
            NecessaryValidated();
        }

        /// <summary>
        /// 文本框里面的文本发生变化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void InputText_TextChanged(object sender, TextChangedEventArgs e)
        {
            SetDeleteButtonVisibility();
            // The original reminder is restored before any checks, so an earlier length-limit
            // message disappears as soon as the text changes.
            Reminder = _oringalReminder;
            // A required field that is empty or whitespace has already been marked invalid by
            // NecessaryValidated, so no further checks run.
            if (!NecessaryValidated())
            {
                return;
            }
            // An empty optional field is always valid, whatever TextRule and MaxLength are.
            if (string.IsNullOrWhiteSpace(Text) && !IsNecessary)
            {
                IsValidated = true;
            }
            else
            {
                double temp = 0;
                switch (TextRule)
                {
                    case TextRuleTypes.None:
                        IsValidated = true;
                        break;
                    case TextRuleTypes.Digital:
                        // Digital accepts anything double.TryParse accepts in the current culture;
                        // for example "12.5" and "-3" are valid and "12a" is not.
                        if (!double.TryParse(Text, out temp))
                        {
                            IsValidated = false;
                        }
                        else
                        {
                            IsValidated = true;
                        }
                        break;
                    case TextRuleTypes.Letter:
                        // Letter accepts only ASCII letters. Text cannot be null here, because
                        // null text either returned early above or took the empty-optional branch.
                        IsValidated = IsAllChar(Text);
                        break;
                    default:
                        IsValidated = true;
                        break;
                }
                // Once the rule check has failed, the length check below is skipped so it cannot
                // turn IsValidated back to true.
                if (TextRule != TextRuleTypes.None && !IsValidated)
                {
                    return;
                }
                if (MaxLength > 0)
                {
                    // Example: with MaxLength 5, "abcdef" (6 characters) is invalid and gets the
                    // over-limit reminder, while "abc" is valid.
                    if (Text.Length > MaxLength)
                    {
                        IsValidated = false;
                        Reminder = "输入超过上限";
                    }
                    else
                    {
                        IsValidated = true;
                    }
                }
            }
        }

        #endregion

        #region 身份证输入框功能

        /// <summary>
        /// 文本框获取鼠标焦点
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void IdentityCard_Text_GotFocus(object sender, RoutedEventArgs e)
        {
            // Focusing any identity-card segment hides the guide text, so it does not overlap the
            // boxes.
            GuideWordTextBlock.Visibility = Visibility.Collapsed;
            if (IsValidated)
            {
                FrameBorder.BorderBrush = Application.Current.Resources["Vta_Brush_Secondary"] as SolidColorBrush;
            }
            else
            {
                FrameBorder.BorderBrush = Application.Current.Resources["Vta_Brush_Validation"] as SolidColorBrush;
            }
            SetDeleteButtonVisibility();
        }

        /// <summary>
        /// 文本框释放鼠标焦点
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void IdentityCard_Text_LostFocus(object sender, RoutedEventArgs e)
        {
            // Applies the same border rule as the single box on blur: gray if valid, Validation
            // brush if not.
            if (IsValidated)
            {
                FrameBorder.BorderBrush = Application.Current.Resources["Vta_Brush_Gray01"] as SolidColorBrush;
            }
            else
            {
                FrameBorder.BorderBrush = Application.Current.Resources["Vta_Brush_Validation"] as SolidColorBrush;
            }
            SetDeleteButtonVisibility();
            // Leaving a segment runs the required check on the joined Text built by the
            // TextChanged handler.
            NecessaryValidated();
        }

        /// <summary>
        /// 文本框里面的文本发生变化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void IdentityCard_Text_TextChanged(object sender, TextChangedEventArgs e)
        {
            SetDeleteButtonVisibility();
            // Text is rebuilt from all three segments on every keystroke; for example "110101" +
            // "19900101" + "123X" gives an 18-character value.
            Text = IdentityCard_Text.Text + IdentityCard_Text2.Text + IdentityCard_Text3.Text;
            if (!NecessaryValidated())
            {
                return;
            }
            double temp = 0;
            // The first segment must be exactly 6 characters and the second exactly 8, and each
            // must parse as a double.
            bool istext1Right = IdentityCard_Text.Text.Length == 6 && double.TryParse(IdentityCard_Text.Text, out temp) ? true : false;
            bool istext2Right = IdentityCard_Text2.Text.Length == 8 && double.TryParse(IdentityCard_Text2.Text, out temp) ? true : false;
            bool istext3Right = false;
            // The third segment must be exactly 4 characters: the first three parse as a number
            // and the last is a digit or x, matched after ToLower so X also passes. "123X" and
            // "1234" pass, while "12a4" and "123" fail.
            if (IdentityCard_Text3.Text.Length == 4 && double.TryParse(IdentityCard_Text3.Text.Substring(0, 3), out temp))
            {
                char lastChar = IdentityCard_Text3.Text.ToLower().ToCharArray()[3];
                if (double.TryParse(lastChar.ToString(), out temp) || lastChar == 'x')
                {
                    istext3Right = true;
                }
            }
            // The input is valid either when it is empty and optional, or when all three segments
            // pass. A required empty value never gets here, because NecessaryValidated returned
            // false first.
            IsValidated = (string.IsNullOrWhiteSpace(Text) && !IsNecessary) || (istext1Right && istext2Right && istext3Right);
            // 长度理应越写越长
            if (e.Changes.First().AddedLength > 0)
            {
                // After an insertion fills segment one to 6 characters while segment two is empty,
                // focus moves to segment two; a full segment two with an empty segment three moves
                // focus to segment three. The return skips the deletion branch.
                if (IdentityCard_Text.Text.Length == 6 && IdentityCard_Text2.Text.Length == 0)
                {
                    IdentityCard_Text2.Focus();
                    return;
                }
                else if (IdentityCard_Text2.Text.Length == 8 && IdentityCard_Text3.Text.Length == 0)
                {
                    IdentityCard_Text3.Focus();
                    return;
                }
            }
            // 长度理应越改越小
            if (e.Changes.First().RemovedLength > 0)
            {
                // After a deletion, focus steps back to the last full segment if the next one is
                // now empty. For example, deleting the only character of segment two leaves
                // segment one full and segment two empty, so focus returns to segment one.
                if (IdentityCard_Text.Text.Length == 6 && IdentityCard_Text2.Text.Length == 0)
                {
                    IdentityCard_Text.Focus();
                }
                else if (IdentityCard_Text2.Text.Length == 8 && IdentityCard_Text3.Text.Length == 0)
                {
                    IdentityCard_Text2.Focus();
                }
            }
        }

        /// <summary>
        /// 文本框用户按下按键之前产生这些事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void IdentityCard_Text_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Runs before the key is applied. The two checks are independent, so when segments two
            // and three are both empty, focus ends on segment one.
            if (e.Key == Key.Back)
            {
                //如果第三个文本已经删除完成
                if (IdentityCard_Text3.Text.Length == 0)
                {
                    IdentityCard_Text2.Focus();
                }
                //如果第二个文本已经删除完成
                if (IdentityCard_Text2.Text.Length == 0)
                {
                    IdentityCard_Text.Focus();
                }
            }
        }

        #endregion

        #region 手机号输入框功能

        /// <summary>
        /// 文本框获取鼠标焦点
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Mobile_Text_GotFocus(object sender, RoutedEventArgs e)
        {
            // Focusing any mobile segment hides the guide text, as in the identity-card panel.
            GuideWordTextBlock.Visibility = Visibility.Collapsed;
            if (IsValidated)
            {
                FrameBorder.BorderBrush = Application.Current.Resources["Vta_Brush_Secondary"] as SolidColorBrush;
            }
            else
            {
                FrameBorder.BorderBrush = Application.Current.Resources["Vta_Brush_Validation"] as SolidColorBrush;
            }
            SetDeleteButtonVisibility();
        }

        /// <summary>
        /// 文本框释放鼠标焦点
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Mobile_Text_LostFocus(object sender, RoutedEventArgs e)
        {
            // On blur, the border is gray if valid and keeps the Validation brush if not.
            if (IsValidated)
            {
                FrameBorder.BorderBrush = Application.Current.Resources["Vta_Brush_Gray01"] as SolidColorBrush;
            }
            else
            {
                FrameBorder.BorderBrush = Application.Current.Resources["Vta_Brush_Validation"] as SolidColorBrush;
            }
            SetDeleteButtonVisibility();
            // Leaving a mobile segment runs the required check on the joined Text.
            NecessaryValidated();
        }

        /// <summary>
        /// 文本框里面的文本发生变化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Mobile_Text_TextChanged(object sender, TextChangedEventArgs e)
        {
            SetDeleteButtonVisibility();
            // The three mobile segments are joined into Text, for example "138" + "1234" + "5678"
            // gives an 11-digit value.
            Text = Mobile_Text.Text + Mobile_Text2.Text + Mobile_Text3.Text;
            if (!NecessaryValidated())
            {
                return;
            }
            double temp = 0;
            // The segments must be exactly 3, 4 and 4 characters, and each must parse as a number.
            bool istext1Right = Mobile_Text.Text.Length == 3 && double.TryParse(Mobile_Text.Text, out temp) ? true : false;
            bool istext2Right = Mobile_Text2.Text.Length == 4 && double.TryParse(Mobile_Text2.Text, out temp) ? true : false;
            bool istext3Right = Mobile_Text3.Text.Length == 4 && double.TryParse(Mobile_Text3.Text, out temp) ? true : false;
            // The first segment must start with "1": "138" passes and "238" fails. Substring
            // cannot throw here, because istext1Right already guarantees a length of 3.
            if (istext1Right && Mobile_Text.Text.Substring(0, 1) != "1")
            {
                istext1Right = false;
            }
            // As in the identity-card panel, the input is valid either when it is empty and
            // optional, or when all three segments pass.
            IsValidated = (string.IsNullOrWhiteSpace(Text) && !IsNecessary) || (istext1Right && istext2Right && istext3Right);
            // 长度理应越写越长
            if (e.Changes.First().AddedLength > 0)
            {
                // Typing the third digit of segment one with segment two empty moves focus
                // forward; a full segment two with an empty segment three moves focus to segment
                // three.
                if (Mobile_Text.Text.Length == 3 && Mobile_Text2.Text.Length == 0)
                {
                    Mobile_Text2.Focus();
                    return;
                }
                else if (Mobile_Text2.Text.Length == 4 && Mobile_Text3.Text.Length == 0)
                {
                    Mobile_Text3.Focus();
                    return;
                }
            }
            // 长度理应越改越小
            if (e.Changes.First().RemovedLength > 0)
            {
                // A deletion that leaves the next segment empty after a full one sends focus back
                // to the full segment.
                if (Mobile_Text.Text.Length == 3 && Mobile_Text2.Text.Length == 0)
                {
                    Mobile_Text.Focus();
                }
                else if (Mobile_Text2.Text.Length == 4 && Mobile_Text3.Text.Length == 0)
                {
                    Mobile_Text2.Focus();
                }
            }
        }

        /// <summary>
        /// 文本框用户按下按键之前产生这些事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Mobile_Text_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Only the second and third mobile boxes raise this. An empty segment three sends
            // focus to segment two, and an empty segment two then sends it on to segment one.
            if (e.Key == Key.Back)
            {
                //如果第三个文本已经删除完成
                if (Mobile_Text3.Text.Length == 0)
                {
                    Mobile_Text2.Focus();
                }
                //如果第二个文本已经删除完成
                if (Mobile_Text2.Text.Length == 0)
                {
                    Mobile_Text.Focus();
                }
            }
        }

        #endregion

        #region 抽离出来的方法

        /// <summary>
        /// 输入框输入引导文字的鼠标点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GuideWords_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Clicking the guide text puts focus in the first box of whichever input TextRule
            // shows.
            switch (TextRule)
            {
                case TextRuleTypes.IdentityCardNumber:
                    IdentityCard_Text.Focus();
                    break;
                case TextRuleTypes.MobileNumber:
                    Mobile_Text.Focus();
                    break;
                default:
                    InputText.Focus();
                    break;
            }
        }

        /// <summary>
        /// 设置输入框清除按钮是否可见
        /// </summary>
        private void SetDeleteButtonVisibility()
        {
            // Visibility is decided in two passes. The first pass sets it by whether any box has
            // text. The second pass forces it visible while the input is invalid, even if empty,
            // and hides it when the input is valid and no box has focus. For example: valid,
            // focused and non-empty gives visible; valid and unfocused gives hidden; invalid gives
            // visible.
            switch (TextRule)
            {
                case TextRuleTypes.IdentityCardNumber:
                    // In the segment panels, whitespace-only text counts as empty and the button
                    // is Hidden, which keeps its layout space.
                    if (string.IsNullOrWhiteSpace(IdentityCard_Text.Text) && string.IsNullOrWhiteSpace(IdentityCard_Text2.Text) && string.IsNullOrWhiteSpace(IdentityCard_Text3.Text))
                    {
                        DeleteButton.Visibility = Visibility.Hidden;
                    }
                    else
                    {
                        DeleteButton.Visibility = Visibility.Visible;
                    }
                    if (!IsValidated)
                    {
                        DeleteButton.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        if (!IdentityCard_Text.IsFocused && !IdentityCard_Text2.IsFocused && !IdentityCard_Text3.IsFocused)
                        {
                            DeleteButton.Visibility = Visibility.Hidden;
                        }
                    }
                    break;
                case TextRuleTypes.MobileNumber:
                    if (string.IsNullOrWhiteSpace(Mobile_Text.Text) && string.IsNullOrWhiteSpace(Mobile_Text2.Text) && string.IsNullOrWhiteSpace(Mobile_Text3.Text))
                    {
                        DeleteButton.Visibility = Visibility.Hidden;
                    }
                    else
                    {
                        DeleteButton.Visibility = Visibility.Visible;
                    }
                    if (!IsValidated)
                    {
                        DeleteButton.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        if (!Mobile_Text.IsFocused && !Mobile_Text2.IsFocused && !Mobile_Text3.IsFocused)
                        {
                            DeleteButton.Visibility = Visibility.Hidden;
                        }
                    }
                    break;
                default:
                    // The single-box path treats only an empty string as empty and uses Collapsed,
                    // which frees the button's layout space.
                    if (string.IsNullOrEmpty(InputText.Text))
                    {
                        DeleteButton.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        DeleteButton.Visibility = Visibility.Visible;
                    }
                    if (!IsValidated)
                    {
                        DeleteButton.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        if (!InputText.IsFocused)
                        {
                            DeleteButton.Visibility = Visibility.Collapsed;
                        }
                    }
                    break;
            }

        }

        /// <summary>
        /// 字符串是否全为字母
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        private bool IsAllChar(string text)
        {
            // Returns true for an empty string. "abc" and "ABz" pass, while "ab1" and accented
            // letters fail, because only the A–Z and a–z ranges are accepted.
            char[] charArr = text.ToCharArray();
            foreach (var item in charArr)
            {
                if (!((item >= 'a' && item <= 'z') || (item >= 'A' && item <= 'Z')))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 检查是否是必填选项
        /// </summary>
        private bool NecessaryValidated()
        {
            // Has a side effect: when IsNecessary is set and Text is null, empty or whitespace, it
            // sets IsValidated to false and returns false. In every other case it returns true and
            // leaves IsValidated unchanged, so callers use the result only to stop further checks.
            bool temp = true;
            if (IsNecessary)
            {
                if (string.IsNullOrWhiteSpace(Text) || string.IsNullOrEmpty(Text))
                {
                    IsValidated = false;
                    temp = false;
                }
            }
            return temp;
        }

        #endregion




    }
}
