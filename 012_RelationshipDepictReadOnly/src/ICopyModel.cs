using System.Collections.Generic;
using System.ComponentModel;

namespace RelationshipDepict.ReadOnly
{
    /// <summary>
    /// 复制所使用的接口
    /// </summary>
    public interface ICopyModel
    {
        /// <summary>
        /// 深拷贝Model数据
        /// </summary>
        /// <returns></returns>
        ICopyModel GetDeepCopyData();

        /// <summary>
        /// 更改重要性数值
        /// </summary>
        /// <param name="dic"></param>
        void ChangeImportanceValue(Dictionary<string, object> dic);
    }
}
