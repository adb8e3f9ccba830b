/*
 * Severity levels that LogFileHelper maps onto log4net methods.
 */
namespace Miverio.IA.LogService.LogLocal
{
    /// <summary>
    /// 异常等级
    /// </summary>
    enum LogLocalType
    {
        Info,
        Warning,
        Error,
        Fatal,
        Debug
    }
}
