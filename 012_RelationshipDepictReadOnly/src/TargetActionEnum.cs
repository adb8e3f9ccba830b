namespace RelationshipDepict.ReadOnly
{
    /// <summary>
    /// 节点动作
    /// </summary>
    public enum TargetActionEnum
    {
        /// <summary>
        /// 无
        /// </summary>
        无 = 0,

        /// <summary>
        /// 节点批量加载
        /// </summary>
        图元批量加载,

        /// <summary>
        /// 节点不处理
        /// </summary>
        图元不处理,

        /// <summary>
        /// 节点强制进入视图
        /// </summary>
        图元强制进入视图,

        /// <summary>
        /// 画布第一次加载
        /// </summary>
        画布第一次加载,

        /// <summary>
        /// 画布载入
        /// </summary>
        画布载入,

        /// <summary>
        /// 元素卸载
        /// </summary>
        图元卸载,

        /// <summary>
        /// 元素变形
        /// </summary>
        图元变形,

        /// <summary>
        /// 图表切换
        /// </summary>
        图表切换,

        /// <summary>
        /// 图表退出
        /// </summary>
        图表退出,

        /// <summary>
        /// 重新刷新
        /// </summary>
        重新刷新,
    }
}
