namespace RelationshipDepict.ReadOnly
{
    /// <summary>
    ///  不同级别的非Diagram样式设置
    /// </summary>
    public class ObjectStyleModel
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public ObjectStyleModel()
        {
            //实例化节点样式集合
            this.nodeStyles = new ObservableDictionary<string, object>();
            //实例化线样式集合
            this.lineStyles = new ObservableDictionary<string, object>();
        }

        /// <summary>
        /// 节点样式
        /// </summary>
        public ObservableDictionary<string, object> nodeStyles { get; set; }

        /// <summary>
        /// 线样式
        /// </summary>
        public ObservableDictionary<string, object> lineStyles { get; set; }

        /// <summary>
        /// 级别
        /// </summary>
        public NodeLevelEnum levelEnum { get; set; }

    }

}
