using System;

namespace RelationshipDepict.ReadOnly
{
    /// <summary>
    /// 模型更新
    /// </summary>
    public class ModelDynanmic
    {
        /// <summary>
        /// 模型属性的字典key
        /// </summary>
        public string ModelPropertyKey { get; set; }
        /// <summary>
        /// 默认值
        /// </summary>
        public string DefaultValue { get; set; }
        /// <summary>
        /// 获取模型属性的属性
        /// </summary>
        public string GetModelProperty { get; set; }
        /// <summary>
        /// 设置模型属性的属性
        /// </summary>
        public string SetModelProperty { get; set; }
        /// <summary>
        /// 模型类型
        /// </summary>
        public Type ModelType { get; set; }

        /// <summary>
        /// 是否是多元素（具有排序功能的元素，如MultipleAssociationModel/TagModel，目前MultipleAssociationModel/TagModel无任何地方进行了绑定，均为模型维护，info暂时未作区分）
        /// 若修改（添加、删除、调整）了多个模型的属性，注意修改该属性的设置方式，如去除Update属性
        /// 目前需要手动维护属性
        /// </summary>
        public bool IsMultiple { get; set; }
        /// <summary>
        /// 是否是必填信息
        /// </summary>
        public bool IsMust { get; set; }
    }
}
