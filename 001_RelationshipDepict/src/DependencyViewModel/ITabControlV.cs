/*
 * Contract for a tab's content view: exposes its view model and releases it.
 */
namespace BrainMap.DependencyViewModel
{
    /// <summary>
    /// 主界面选项卡的内容视图：MainViewModel 经它取视图模型，关闭选项卡时释放它
    /// </summary>
    public interface ITabControlV
    {
        ITabControlVM DataContextVm { get; }

        void Dispose();
    }
}
