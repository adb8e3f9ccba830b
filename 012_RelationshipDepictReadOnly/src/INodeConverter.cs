using System;

namespace RelationshipDepict.ReadOnly
{
    /// <summary>
    /// Model对象转Node对象的转换器接口
    /// </summary>
    public interface INodeConverter
    {
        /// <summary>
        /// 转换器
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        OrgTeamViewModel Converter(object model);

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

        /// <summary>
        /// 转换完成后执行
        /// </summary>
        /// <param name="node"></param>
        void Complate(OrgTeamViewModel node);
    }
}
