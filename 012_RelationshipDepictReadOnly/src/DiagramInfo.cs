/*
 * Plain settable data object holding a diagram's view and content: zoom, colours, viewport, grid
 * flag, tree layout type, nodes, links and theme id.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using RelationshipDepict.Dto;
using Telerik.Windows.Diagrams.Core;

namespace RelationshipDepict.ReadOnly
{
    public class DiagramInfo
    {
        /// <summary>
        /// A new instance starts with Zoom at 1.
        /// </summary>
        public double Zoom
        {
            get; set;
        } = 1;
        public Color Background
        {
            get; set;
        } = Colors.White;
        public DiagramInfo()
        {
        }

        /// <summary>
        /// Null means no viewport rectangle has been set.
        /// </summary>
        public Rect? Viewport { get; set; }

        public bool IsGridding { get; set; }

        public StyleColorModel HBackground { get; set; }

        public TreeLayoutType LayoutType { get; set; }

        /// <summary>
        /// Nodes and Links stay null until assigned, because neither the constructor nor an
        /// initializer creates the lists.
        /// </summary>
        public List<NodeModel> Nodes { get; set; }

        public List<LinkModel> Links { get; set; }

        public string ThemeId { get; set; }
    }
}
