using Miverio.IA.Client.Common;
using RelationshipDepict.Interface;

namespace EvroNix.AttachFileManage
{
    /// <summary>
    /// 附件服务代理：每次读取都向 ProxyFactory 取服务，ProxyFactory 未设置时为 null。
    /// </summary>
    public class AttachFileServiceProxy
    {
        public static IAttachFileService Instance => SystemContext.ProxyFactory?.CreateProxy<IAttachFileService>();
    }
}
