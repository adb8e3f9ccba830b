/*
 * Removes every icon of a given type from a text node by assigning a new filtered collection. A
 * null node or null icon list is left alone.
 */
using System.Collections.ObjectModel;
using System.Linq;

namespace RelationshipDepict.ReadOnly
{
    public static class TextInfoModelExtensions
    {
        /// <summary>
        /// 删除某类（IconModel.Type）图标。Icons 换成新集合，原集合不变，撤销时可把原集合放回。
        /// </summary>
        public static void DeleteIcons(this TextInfoModel node, string type)
        {
            if (node?.Icons == null)
            {
                return;
            }
            node.Icons = new ObservableCollection<IconModel>(node.Icons.Where(i => i.Type != type));
        }
    }
}
