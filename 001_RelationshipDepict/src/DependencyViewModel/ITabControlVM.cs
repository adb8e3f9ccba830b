namespace BrainMap.DependencyViewModel
{
    /// <summary>
    /// 主界面选项卡内容的视图模型：未保存标记、保存、关闭询问，以及再次打开时带入的数据
    /// </summary>
    public interface ITabControlVM
    {
        /// <summary>有未保存的修改（选项卡的 IsChanged 绑定它）</summary>
        bool HasChanged { get; }

        /// <summary>保存；失败时为 false</summary>
        bool Save();

        /// <summary>关闭前询问：null 取消关闭，true 已保存，false 不保存</summary>
        bool? Closing();

        /// <summary>选项卡已打开时再次打开，initData 为要定位的图 Id</summary>
        void Open(string initData);
    }
}
