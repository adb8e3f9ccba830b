using System;

namespace RelationshipDepict.ReadOnly
{
    /// <summary>
    /// Link转换器
    /// </summary>
    public interface ILinkConverter
    {
        /// <summary>
        /// 转换器
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        Link Converter(object model);

        /// <summary>
        /// 检查Key是否符合
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        bool CheckKey(string key);

        /// <summary>
        /// 检查Key是否符合
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        bool CheckKey(object model);
    }
}
