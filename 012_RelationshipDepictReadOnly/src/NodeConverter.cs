using System;

namespace RelationshipDepict.ReadOnly
{
    /// <summary>
    /// 按内容类型把模型转成节点的转换器：类型为 T（或其子类）的模型、或键为 Key 时适用
    /// </summary>
    public class NodeConverter<T> : INodeConverter
    {
        public NodeConverter()
        {
            Key = typeof(T).FullName;
        }

        public NodeConverter(string key)
        {
            Key = key;
        }

        public string Key { get; set; }

        public Func<T, OrgTeamViewModel> ConverterDelegate { get; set; }

        /// <summary>
        /// 转换完成后执行（节点已加入图中）
        /// </summary>
        public Action<OrgTeamViewModel> ComplateDelegate { get; set; }

        public OrgTeamViewModel Converter(object model)
        {
            return ConverterDelegate == null ? null : ConverterDelegate((T)model);
        }

        public bool CheckKey(string key)
        {
            return key == Key;
        }

        public bool CheckKey(object model)
        {
            // The exact type comes first: an OutlineNodeInfoModel is also a TextInfoModel, so the
            // text converter must not take it when the outline converter is registered.
            return model != null && (model.GetType() == typeof(T) || typeof(T) == typeof(object));
        }

        public void Complate(OrgTeamViewModel node)
        {
            ComplateDelegate?.Invoke(node);
        }
    }

    /// <summary>
    /// 按内容类型把模型转成连接线的转换器
    /// </summary>
    public class LinkConverter<T> : ILinkConverter
    {
        public LinkConverter()
        {
            Key = typeof(T).FullName;
        }

        public string Key { get; set; }

        public Func<T, Link> ConverterDelegate { get; set; }

        public Link Converter(object model)
        {
            return ConverterDelegate == null ? null : ConverterDelegate((T)model);
        }

        public bool CheckKey(string key)
        {
            return key == Key;
        }

        public bool CheckKey(object model)
        {
            return model != null && model.GetType() == typeof(T);
        }
    }
}
