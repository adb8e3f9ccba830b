/*
 * Walks up the visual tree from every visual hit at a point under the reference visual, stopping
 * before the reference itself. Each element of type T found on the way is collected once, in the
 * order first seen. A null reference gives an empty list.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace RelationshipDepict.ReadOnly
{
    /// <summary>
    /// 命中测试：某点下的可视元素及其上级中类型为 T 的元素，自上而下
    /// </summary>
    public static class HitTestHelper
    {
        public static IEnumerable<T> HitTestItem<T>(Visual reference, Point point, HitTestResultBehavior behavior) where T : DependencyObject
        {
            List<T> result = new List<T>();
            if (reference == null)
            {
                return result;
            }
            VisualTreeHelper.HitTest(reference, null, hit =>
            {
                DependencyObject current = hit.VisualHit;
                while (current != null && current != reference)
                {
                    if (current is T item && !result.Contains(item))
                    {
                        result.Add(item);
                    }
                    current = VisualTreeHelper.GetParent(current);
                }
                // The caller's behavior decides whether hit testing goes on to visuals lower down
                // (Continue) or ends after the topmost hit (Stop).
                return behavior;
            }, new PointHitTestParameters(point));
            return result;
        }
    }
}
