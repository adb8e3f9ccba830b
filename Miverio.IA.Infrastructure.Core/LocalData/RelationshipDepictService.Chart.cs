/*
 * Saves edited chart content, updating the existing row in place and inserting the full chart only
 * when no row has the Id.
 */
using RelationshipDepict.Dto;

namespace Miverio.IA.Infrastructure.Core.LocalData
{
    /// <summary>
    /// 编辑器保存图数据：只改内容列，图表的其余列（密码、打开时间、置顶……）保持不变。
    /// </summary>
    public partial class RelationshipDepictService
    {
        public void SaveChartData(ThinkingChartDto dto)
        {
            LocalDb.Run(s =>
            {
                // IFNULL keeps the stored thumbnail when dto.Thumbnail is null.
                int rows = s.Execute("UPDATE t_rs_thinkingchart SET DiagramData = @p1, Subject = @p2, Modifyerid = @p3, Modifytime = @p4, Thumbnail = IFNULL(@p5, Thumbnail) WHERE Id = @p0",
                    dto.Id, dto.DiagramData, dto.Subject, dto.Modifyerid, dto.Modifytime, dto.Thumbnail);
                // Zero affected rows means no chart has this Id, so every column in ChartFields is
                // written.
                if (rows == 0)
                {
                    s.Save("t_rs_thinkingchart", dto, ChartFields);
                }
            });
        }
    }
}
