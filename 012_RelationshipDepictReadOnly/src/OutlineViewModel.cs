/*
 * Represents a tree node for an outline element. It is created with Level Outline, cannot be moved
 * or get same-level siblings, and is skipped by its base class's sibling navigation. Direction and
 * OutlineNodes are mirrored into Content when that is an OutlineNodeInfoModel; the other
 * properties only store their value and notify.
 */
using System.Collections.Generic;
using System.Windows.Media;

namespace RelationshipDepict.ReadOnly
{
    public class OutlineViewModel : OrgTeamViewModel
    {
        private int direction;

        private double outlineRectWidth;

        private double outlineRectHeight;

        private Geometry linePath;

        private List<string> outlineNodes = new List<string>();

        public OutlineViewModel()
        {
            CanAddSameLevel = false;
            CanMove = false;
            // SetParentNode later replaces this Level when the parent's level is Root, First or
            // Normal.
            Level = NodeLevelEnum.Outline;
        }

        public int Direction
        {
            get
            {
                return direction;
            }

            set
            {
                direction = value;
                // Content of any other type keeps its own value; only this view model's field
                // changes.
                if (base.Content is OutlineNodeInfoModel)
                {
                    var content1 = base.Content as OutlineNodeInfoModel;
                    content1.Direction = value;
                }
                OnPropertyChanged("Direction");
            }
        }

        public double OutlineRectWidth
        {
            get
            {
                return outlineRectWidth;
            }

            set
            {
                outlineRectWidth = value;
                OnPropertyChanged("OutlineRectWidth");
            }
        }

        public double OutlineRectHeight
        {
            get
            {
                return outlineRectHeight;
            }

            set
            {
                outlineRectHeight = value;
                OnPropertyChanged("OutlineRectHeight");
            }
        }

        public Geometry LinePath
        {
            get
            {
                return linePath;
            }

            set
            {
                linePath = value;
                OnPropertyChanged("LinePath");
            }
        }

        public List<string> OutlineNodes
        {
            get
            {
                return outlineNodes;
            }

            set
            {
                outlineNodes = value;
                if (base.Content is OutlineNodeInfoModel)
                {
                    var content1 = base.Content as OutlineNodeInfoModel;
                    // The same list instance is handed over, so later edits to it show through
                    // both objects.
                    content1.OutlineNodes = value;
                }
                OnPropertyChanged("OutlineNodes");
            }
        }
    }
}
