/*
 * A Panel that hosts bare Visual objects rather than UIElements, and uses its own list as the
 * child collection that WPF enumerates for rendering.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Miverio.IA.Client.IconResource.SvgConverters
{
    public class SVGIconPanel : Panel
    {
        List<Visual> visuals = new List<Visual>();

        protected override int VisualChildrenCount
        {
            get { return visuals.Count; }
        }

        protected override Visual GetVisualChild(int index)
        {
            return visuals[index];
        }
        public void AddVisual(Visual visual)
        {
            visuals.Add(visual);
            // Logical and visual parenting are both set here and undone together in DeleteVisual,
            // which keeps the list and WPF's parent links in step.
            this.AddLogicalChild(visual);
            this.AddVisualChild(visual);
        }
        public void DeleteVisual(Visual visual)
        {
            visuals.Remove(visual);
            this.RemoveLogicalChild(visual);
            this.RemoveVisualChild(visual);
        }

    }
}
