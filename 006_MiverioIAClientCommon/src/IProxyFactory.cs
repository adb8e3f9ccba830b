namespace Miverio.IA.Client.Common
{
    /// <summary>
    /// 代理工厂接口
    /// </summary>
    public interface IProxyFactory
    {
        /// <summary>
        /// 创建数据代理
        /// </summary>
        /// <typeparam name="IProxyEntity"></typeparam>
        /// <returns></returns>
        IProxyEntity CreateProxy<IProxyEntity>();
    }
}
