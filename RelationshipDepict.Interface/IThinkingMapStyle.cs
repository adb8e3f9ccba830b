/*
 * Contract for a store of style records kept by Id, plus one default style Id per diagram and
 * style type, which GetDiagramDefaultStyle reads and SetDiagramDefaultStyle writes.
 */
using System.Collections.Generic;
using RelationshipDepict.Dto;

namespace RelationshipDepict.Interface
{
    /// <summary>
    /// 风格（主题/人员样式）及各图的默认风格
    /// </summary>
    public interface IThinkingMapStyle
    {
        List<ThinkingMapStyleDto> GetAllStyles();

        /// <summary>新增或按 Id 覆盖</summary>
        void SaveStyle(ThinkingMapStyleDto dto);

        void DeleteStyle(string id);

        /// <summary>图的某类（StyleType）默认风格 Id；未设置时为 null</summary>
        string GetDiagramDefaultStyle(string diagramId, int styleType);

        void SetDiagramDefaultStyle(string diagramId, int styleType, string styleId);
    }
}
