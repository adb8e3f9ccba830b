/*
 * Holds a flat, copyable snapshot of a diagram link. The implicit conversion pulls the ids, level,
 * index, content, visibility and line style out of a Link. GetDeepCopyData clones the snapshot
 * with its own content and style, and ChangeImportanceValue rewrites the source and target ids,
 * mirroring them into relation content.
 */
using System;
using System.Collections.Generic;
using Telerik.Windows.Controls.Diagrams.Extensions.ViewModels;

namespace RelationshipDepict.ReadOnly
{
    /// <summary>
    /// 关联线模型
    /// </summary>
    public class LinkModel : ICopyModel
    {
        public string SourceId { get; set; }
        public string TargetId { get; set; }
        public int Index { get; set; }
        public object Content { get; set; }
        public LineStyles LineStyle { get; set; }
        public System.Windows.Visibility Visibility { get; set; }//线可见性

        /// <summary>
        /// 节点层级
        /// </summary>
        public NodeLevelEnum level { get; set; }

        /// <summary>
        /// Content that does not implement ICopyModel becomes null here. The line style is read
        /// from the link's style map under "LineStyle".
        /// </summary>
        public static implicit operator LinkModel(Link dto)
        {
            return new LinkModel()
            {
                SourceId = dto.Source.Id,
                TargetId = dto.Target.Id,
                level=dto.Level,
                Index = dto.Index,
                Content = dto.Content as ICopyModel,
                Visibility = dto.Visibility,
                LineStyle = dto.Styles["LineStyle"] as LineStyles,
            };
        }

        /// <summary>
        /// 获取深拷贝数据
        /// </summary>
        /// <returns></returns>
        public ICopyModel GetDeepCopyData()
        {
            // MemberwiseClone copies value fields and string references. Only Content and
            // LineStyle are then replaced with their own deep copies, and content without
            // ICopyModel stays shared.
            LinkModel cloneData = MemberwiseClone() as LinkModel;
            var content = cloneData.Content as ICopyModel;
            if (content != null)
            {
                cloneData.Content = content.GetDeepCopyData();
            }
            cloneData.LineStyle =cloneData.LineStyle?.GetDeepCopyData() as LineStyles;
            return cloneData;
        }

        public void ChangeImportanceValue(Dictionary<string, object> dic)
        {
            // Each key is optional; a map holding only "TargetId" changes TargetId and leaves
            // SourceId as it was.
            if (dic.ContainsKey("SourceId"))
            {
                SourceId = dic["SourceId"].ToString();
            }
            if (dic.ContainsKey("TargetId"))
            {
                TargetId = dic["TargetId"].ToString();
            }
            // The ids are mirrored into RelationLinkBase content so the link and its content name
            // the same endpoints. Any other content is left untouched and is not passed the map.
            var content = Content as RelationLinkBase;
            if (content != null)
            {
                if (dic.ContainsKey("SourceId"))
                {
                    content.SourceId = dic["SourceId"].ToString();
                }
                if (dic.ContainsKey("TargetId"))
                {
                    content.TargetId = dic["TargetId"].ToString();
                }
            }
        }
    }
}
