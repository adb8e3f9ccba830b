using Newtonsoft.Json;

namespace RelationshipDepict.ReadOnly
{
    /// <summary>
    /// 序列化使用的基类
    /// </summary>
    public interface ISysBaseModelSerialize
    {
        /// <summary>
        /// 主键
        /// </summary>
        string Id { get; set; }

        /// <summary>
        /// 获取数据
        /// </summary>
        /// <param name="ignoreOperationType">忽略操作类型，如果为true时，则会忽略OperationType值，获得完整数据</param>
        /// <returns></returns>
        object GetData(bool ignoreOperationType = false);

        /// <summary>
        /// Creates a new model of the implementing kind; the interface puts no rule on whether data
        /// is copied into it.
        /// </summary>
        ISysBaseModelSerialize CreateModel();
    }
}
