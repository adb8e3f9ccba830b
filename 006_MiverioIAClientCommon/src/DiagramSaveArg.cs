/*
 * Defines an argument class whose only member is an empty public constructor.
 */
namespace Miverio.IA.Client.Common
{
    public class DiagramSaveArg
    {
        /// <summary>
        /// 图
        /// </summary>
        public DiagramSaveArg()
        {

        }
    }
}
