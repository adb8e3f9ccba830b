/*
 * A ListBox that calls ScrollIntoView(null) once while it is being built, and overrides preview
 * key-down with an empty body that never calls the base method.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace RelationshipDepict.ReadOnly.Controls
{
    /// <summary>
    /// 自定义ListBox
    /// </summary>
    public class MiverioListBox : ListBox
    {
        public MiverioListBox()
        {
            //ScrollIntoView,解决在内嵌在ScrollViewer时会跳动问题
            base.ScrollIntoView(null);
        }

        /// <summary>
        /// 重写屏蔽回车键处理
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
        }
    }
}
