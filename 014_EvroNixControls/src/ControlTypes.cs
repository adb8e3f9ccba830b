/*
 * Declares the option sets the controls choose from: input rules for a text box, where a reminder
 * text is placed, and the built-in styles for VText and VTextButton. No member sets a value, so
 * each takes its position counted from zero.
 */
namespace EvroNix.Controls
{
    /// <summary>
    /// 文本框输入规则
    /// </summary>
    public enum TextRuleTypes
    {
        None,
        Digital,
        Letter,
        IdentityCardNumber,
        MobileNumber
    }

    /// <summary>
    /// 提示文字位置
    /// </summary>
    public enum ReminderPositionTypes
    {
        Collapsed,
        AfterText,
        UnderText,
        Suspension
    }

    /// <summary>
    /// VText 内置样式
    /// </summary>
    public enum BuiltInVTextStyleTypes
    {
        Text_Dark_14px,
        Text_Dark_13px,
        Text_Light_14px,
        Text_Light_13px,
        Reminder_Normal,
        Reminder_Red,
        Guide_Word,
        Title_Big,
        Title_Small_Dark,
        Title_Small_Light
    }

    /// <summary>
    /// VTextButton 内置样式
    /// </summary>
    public enum BuiltInButtonStyleTypes
    {
        /// <summary>
        /// This is the only built-in button style, so it is also the default value, 0.
        /// </summary>
        ThemeBackground_WhiteForeground
    }
}
