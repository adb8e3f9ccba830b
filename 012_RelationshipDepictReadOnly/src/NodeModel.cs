/*
 * Captures a diagram node view model as a copyable node model. The implicit conversion reads
 * identity, position and layout flags, plus style entries (ZIndex, Font, Appearance, Outline,
 * DisplayItem), from the view model's style map. Outline view models are routed to
 * OutLineConvertToNode, which also copies the outline size and the child node list.
 * GetDeepCopyData clones the model with independent content, styles and lists.
 * ChangeImportanceValue then rewrites the ids and passes the same map on to the content.
 */
using RelationshipDepict.Interface;
using System.Collections.Generic;
using Telerik.Windows.Controls.Diagrams.Extensions.ViewModels;

namespace RelationshipDepict.ReadOnly
{
    /// <summary>
    /// 节点模型
    /// </summary>
    public class NodeModel: ICopyModel
    {
        public string Id { get; set; }
        public System.Windows.Visibility Visibility { get; set; }
        public System.Windows.Point Position { get; set; }
        public object Content { get; set; }
        public int ZIndex { get; set; }
        public int Sort { get; set; }
        public bool IsExpanded { get; set; }
        public bool IsDraged { get; set; }
        public int ChildCount { get; set; }
        public Font FontStyle { get; set; }
        public Appearance AppearanceStyle { get; set; }
        public Outline OutlineStyles { get; set; }
        //大纲专用属性，非大纲界面可忽略
        public string ParentNodeId { get; set; }
        public double OutlineRectWidth { get; set; }
        public double OutlineRectHeight { get; set; }
        public List<string> OutlineNodes { get; set; }
        public List<CustomDisplayItem> DisplayItemSource { get; set; }

        public static implicit operator NodeModel(OrgTeamViewModel dto)
        {
            if (dto == null) return null;
            // The outline check must come first; otherwise an outline view model would be
            // converted below without its outline size and node list.
            if (dto is OutlineViewModel outline)
            {
                return OutLineConvertToNode(outline);
            }
            NodeModel model = new NodeModel();
            model.ParentNodeId = dto?.ParentNode?.Id;//大纲专用
            model.Id = dto.Id;
            model.Sort = dto.Sort;
            model.Position = dto.Position;
            model.Content = dto.Content as ICopyModel;
            model.Visibility = dto.Visibility;
            // A missing ZIndex entry gives 0, and a present one must be a boxed int or the cast
            // throws.
            model.ZIndex = dto.Styles["ZIndex"] == null ? 0 : (int)dto.Styles["ZIndex"];
            // Font and DisplayItem are looked up only when their keys exist, so a node without
            // them gets null for these members.
            model.FontStyle = dto.Styles.ContainsKey("Font") ? dto.Styles["Font"] as Font : null;
            model.IsExpanded = dto.IsExpanded;
            model.ChildCount = dto.ChildCount;
            model.IsDraged = dto.IsDrag;
            model.AppearanceStyle = dto.Styles["Appearance"] as Appearance;
            model.OutlineStyles = dto.Styles["Outline"] as Outline;
            model.DisplayItemSource = dto.Styles.ContainsKey("DisplayItem") ? dto.Styles["DisplayItem"] as List<CustomDisplayItem> : null;
            // Conversion throws when the content is missing or does not implement ICopyModel,
            // because the cast above yields null in both cases.
            if (model.Content==null)
            {
                throw new Miverio.IA.Infrastructure.Core.Exceptions.MiverioException("节点转换失败");
            }
           
           
            return model;
        }
        /// <summary>
        /// 大纲转普通节点
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        static NodeModel OutLineConvertToNode(OutlineViewModel dto)
        {
            // Performs the same mapping as the general conversion and additionally copies the
            // outline rectangle size and the OutlineNodes list reference.
            if (dto == null) return null;
            NodeModel model = new NodeModel();
            model.ParentNodeId = dto?.ParentNode?.Id;//大纲专用
            model.Id = dto.Id;
            model.Sort = dto.Sort;
            model.Position = dto.Position;
            model.Content = dto.Content as ICopyModel;
            model.Visibility = dto.Visibility;
            model.ZIndex = dto.Styles["ZIndex"] == null ? 0 : (int)dto.Styles["ZIndex"];
            model.FontStyle = dto.Styles.ContainsKey("Font") ? dto.Styles["Font"] as Font : null;
            model.IsExpanded = dto.IsExpanded;
            model.ChildCount = dto.ChildCount;
            model.IsDraged = dto.IsDrag;
            model.AppearanceStyle = dto.Styles["Appearance"] as Appearance;
            model.OutlineStyles = dto.Styles["Outline"] as Outline;
            model.DisplayItemSource = dto.Styles.ContainsKey("DisplayItem") ? dto.Styles["DisplayItem"] as List<CustomDisplayItem> : null;
            model.OutlineRectHeight = dto.OutlineRectHeight;
            model.OutlineRectWidth = dto.OutlineRectWidth;
            model.OutlineNodes = dto.OutlineNodes;
            if (model.Content == null)
            {
                throw new Miverio.IA.Infrastructure.Core.Exceptions.MiverioException("节点转换失败");
            }

            return model;
        }

        /// <summary>
        /// 获取深拷贝数据
        /// </summary>
        /// <returns></returns>
        public virtual ICopyModel  GetDeepCopyData()
        {
            // MemberwiseClone gives a shallow copy. Each reference-typed member with a copy method
            // is then replaced, so edits to the clone do not reach the original.
            NodeModel cloneData = MemberwiseClone() as NodeModel;
            var content= cloneData.Content as ICopyModel;
            if (content!=null)
            {
                cloneData.Content =content.GetDeepCopyData();
            }
            cloneData.FontStyle = cloneData.FontStyle?.GetDeepCopyData() as Font;
            cloneData.AppearanceStyle = cloneData.AppearanceStyle?.GetDeepCopyData() as Appearance;
            cloneData.OutlineStyles = cloneData.OutlineStyles?.GetDeepCopyData() as Outline;
          
            // DisplayItemSource always ends up as a new list, so a null source becomes an empty
            // list in the clone.
            var temps = new List<CustomDisplayItem>();
            if (cloneData.DisplayItemSource!=null)
            {
                foreach (var item in cloneData.DisplayItemSource)
                {
                    temps.Add(item.GetDeepCopyData() as CustomDisplayItem);
                }
            }
            cloneData.DisplayItemSource = temps;
            // OutlineNodes is copied into a new list only when it has items; a null or empty list
            // stays as the same reference or null.
            if (cloneData.OutlineNodes!=null && cloneData.OutlineNodes.Count>0)
            {
                var temp = new List<string>();
                temp.AddRange(cloneData.OutlineNodes);
                cloneData.OutlineNodes = temp;
            }
            return cloneData;
        }
        public virtual void ChangeImportanceValue(Dictionary<string, object> dic)
        {
            // Each key is optional and overwrites one field when present; a map with only "Id"
            // changes Id and leaves ParentNodeId alone.
            if (dic.ContainsKey("Id"))
            {
                Id = dic["Id"].ToString();
            }
            if (dic.ContainsKey("ParentNodeId"))
            {
                ParentNodeId = dic["ParentNodeId"].ToString();
            }
            
            // The map key is "OutlineNodeIds", and a value that is not a List<string> sets
            // OutlineNodes to null.
            if (dic.ContainsKey("OutlineNodeIds"))
            {
                OutlineNodes = dic["OutlineNodeIds"] as List<string>;
            }
            // The whole map is forwarded unchanged to the content's own ChangeImportanceValue.
            var content = Content as ICopyModel;
            if (content!=null)
            {
                content.ChangeImportanceValue(dic);
            }
        }
    }
    
}
