using System;

namespace RelationshipDepict
{
    /// <summary>
    /// A fresh instance allows 20 charts and 30 repeats per line; HasAdjusted starts false.
    /// </summary>
    [Serializable]
    public class LimitChartModel
    {
        /// <summary>
        /// 最大处理数量
        /// </summary>
        public int LimitChartCount { get; set; } = 20;

        /// <summary>
        /// 单条线路最大重复
        /// </summary>
        public int MaxNumber { get; set; } = 30;

        /// <summary>
        /// 是否已经调整过参数
        /// </summary>
        public bool HasAdjusted { get; set; } = false;
    }
}
