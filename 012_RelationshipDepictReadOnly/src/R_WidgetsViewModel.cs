/*
 * View model registered for R_WidgetsView with no state of its own; the view loads its icons and
 * templates itself.
 */
using Miverio.IA.Client.Navigation;

namespace RelationshipDepict.ReadOnly
{
    /// <summary>
    /// 快速选择模板-视图模型
    /// </summary>
    [RegisterViewModelUrl(typeof(R_WidgetsView))]
    public class R_WidgetsViewModel : HViewModelBase
    {
        #region 构造函数
        public R_WidgetsViewModel()
        {
            
        }
        #endregion
    }
}
