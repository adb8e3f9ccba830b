/*
 * A DispatcherObject whose static Init has an empty body and does nothing.
 */
using System.Windows.Threading;

namespace RelationshipDepict
{
    public class IconSvgXamlResourceController: DispatcherObject
    {
        public static void Init()
        {
        }
    }
}
