namespace RelationshipDepict
{
    /// <summary>
    /// 输出数据的附加手输信息模型
    /// </summary>
    public class DiagramExportInfo
    {
        /// <summary>
        /// 图片的版本
        /// </summary>
        public string Version { get; set; }
        public string TaskId { get; set; }   // 用来协同判断再次添加的独立的任务id
        /// <summary>
        /// Same name as NameConstants.IsOnlyExportDiagram, which takes priority over
        /// IsOnlyExportRelation.
        /// </summary>
        public bool IsOnlyExportDiagram { get; set; }

    }


}
