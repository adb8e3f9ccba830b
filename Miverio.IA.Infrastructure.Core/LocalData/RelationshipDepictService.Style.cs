/*
 * Reads, saves and deletes map styles and the per-diagram default style of each style type.
 */
using System.Collections.Generic;
using RelationshipDepict.Dto;

namespace Miverio.IA.Infrastructure.Core.LocalData
{
    /// <summary>
    /// 风格（t_rs_thinkingmapstyle）与图的默认风格（t_rs_diagramdefaultstyle）。
    /// </summary>
    public partial class RelationshipDepictService
    {
        /// <summary>
        /// Serves as both the SELECT list and the saved columns, so a style reads back exactly what
        /// SaveStyle wrote.
        /// </summary>
        private static readonly string[] StyleFields = { "Id", "Name", "Ico", "StyleType", "Sort", "IsSystemPreinstall", "IsHide", "StyleData", "CreateTime", "ModifyTime", "ApplyTime" };

        public List<ThinkingMapStyleDto> GetAllStyles()
        {
            return LocalDb.Query<ThinkingMapStyleDto>($"SELECT {string.Join(",", StyleFields)} FROM t_rs_thinkingmapstyle ORDER BY Sort, CreateTime");
        }

        public void SaveStyle(ThinkingMapStyleDto dto)
        {
            LocalDb.Run(s => s.Save("t_rs_thinkingmapstyle", dto, StyleFields));
        }

        public void DeleteStyle(string id)
        {
            // References from diagram defaults are removed in the same transaction, so no default
            // points at the deleted style.
            LocalDb.Run(s =>
            {
                s.Execute("DELETE FROM t_rs_diagramdefaultstyle WHERE StyleId = @p0", id);
                s.Execute("DELETE FROM t_rs_thinkingmapstyle WHERE Id = @p0", id);
            });
        }

        public string GetDiagramDefaultStyle(string diagramId, int styleType)
        {
            // Null when no default is set.
            return LocalDb.Run(s => s.Scalar("SELECT StyleId FROM t_rs_diagramdefaultstyle WHERE DiagramId = @p0 AND StyleType = @p1", diagramId, styleType) as string);
        }

        public void SetDiagramDefaultStyle(string diagramId, int styleType, string styleId)
        {
            // Replaces any row that conflicts on the table's key.
            LocalDb.Execute("INSERT OR REPLACE INTO t_rs_diagramdefaultstyle (DiagramId, StyleType, StyleId) VALUES (@p0, @p1, @p2)", diagramId, styleType, styleId);
        }
    }
}
