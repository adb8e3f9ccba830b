/*
 * A ContentControl with one string dependency property, Classify, which defaults to null and can
 * be set or bound in XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace RelationshipDepict.ReadOnly
{
    /// <summary>
    /// 组件面板上的卡片：“添加事项”、“添加待办”、“添加时间”，或以模板为数据上下文的模板卡片。
    /// 点击或拖到节点上时按 Classify 处理。
    /// </summary>
    public class R_CardWidget : ContentControl
    {
        public static readonly DependencyProperty ClassifyProperty =
            DependencyProperty.Register("Classify", typeof(string), typeof(R_CardWidget), new PropertyMetadata(null));

        public string Classify
        {
            get { return (string)GetValue(ClassifyProperty); }
            set { SetValue(ClassifyProperty, value); }
        }
    }
}
