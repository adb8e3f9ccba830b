using System.Windows.Input;

namespace RelationshipDepict.ReadOnly
{
    /// <summary>
    /// 选用按钮控件时，按钮控件的事件关联配置
    /// </summary>
    public class InputBindingModel
    {
        /// <summary>
        /// 关联命令所属对象，如“RelationshipDepict”，而non是指无需对其进行绑定
        /// </summary>
        public object Source { get; set; }

        /// <summary>
        /// 命令名称
        /// </summary>
        public string CommandPropertyPath { get; set; }

        /// <summary>
        /// 命令参数（也是事件参数）路径，如“”，”SelectedItem“，“SelectedItems”，配置后相应事件传入参数为Source的
        /// </summary>
        public string ParamPropertyPath { get; set; }

        /// <summary>
        /// 触发的键
        /// </summary>
        public Key Key { get; set; }

        /// <summary>
        /// 触发的键的修饰符
        /// </summary>
        public ModifierKeys Modifiers { get; set; }
    }
}
