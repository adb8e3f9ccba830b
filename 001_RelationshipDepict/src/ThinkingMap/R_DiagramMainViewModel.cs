/*
 * Read-only chart tab: IsEditable is false, so HasChanged stays false and Save does nothing.
 */
using RelationshipDepict.ThinkingMap;

namespace RelationshipDepict.ReadOnly
{
    /// <summary>
    /// 只读的图表选项卡（协同中的普通成员）：可查看，不能编辑，不保存
    /// </summary>
    public class R_DiagramMainViewModel : DiagramTabViewModel
    {
        public override bool IsEditable => false;
    }
}
