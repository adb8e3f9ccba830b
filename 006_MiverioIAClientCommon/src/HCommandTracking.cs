/*
 * Carries three tracking strings; nothing here validates or restricts their values.
 */
namespace Miverio.IA.Client.Common
{
    public class HCommandTracking
    {
        public string ModuleType { get; set; }

        public string EventOpera { get; set; }

        public string OperaType { get; set; }
    }
}
