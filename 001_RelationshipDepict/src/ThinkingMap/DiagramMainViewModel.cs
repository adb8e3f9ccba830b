/*
 * Editable chart tab model: creates new charts, blank, from imported XML or from template data,
 * after a trial-limit check. CreateChart stores a new chart record through the local data proxy
 * and loads it into the editor. It then refreshes the style panel, makes the chart the current
 * target for role checks, and announces the change so the archive list reloads.
 */
using System;
using System.Xml;
using EvroNix.Windows;
using Miverio.IA.Client.Common;
using RelationshipDepict.Dto;
using RelationshipDepict.ServiceProxy;

namespace RelationshipDepict.ThinkingMap
{
    /// <summary>
    /// 可编辑的图表选项卡：新建（空白、导入、模板）与打开的图，修改经本地数据服务保存
    /// </summary>
    public class DiagramMainViewModel : DiagramTabViewModel
    {
        /// <summary>
        /// 正在释放选项卡的视图（DiagramMainView.Dispose 置位，MainViewModel 释放后复位）
        /// </summary>
        public static bool IsDisposing { get; set; }

        public DiagramMainViewModel()
        {
            SaveToTemplateCommand = new HCommand(() => Diagram.SaveToTemplate(Name));
        }

        /// <summary>
        /// 组件面板的“保存为模板”：当前图以图名存为自定义模板
        /// </summary>
        public HCommand SaveToTemplateCommand { get; }

        public override bool IsEditable => true;

        /// <summary>
        /// 新建一张图并打开，返回其目标 Id（选项卡 Id）；有导入的 Xml 时按它建节点。
        /// 试用版（产品没有高于最低版本的授权）的目标数达到上限时不建，返回 null。
        /// </summary>
        public string AddDiagram(string name, XmlDocument xml = null)
        {
            string id = CreateChart(name, null);
            // A null id means creation was refused, so nothing is built; only an imported document
            // is built and saved at once.
            if (id != null && xml != null)
            {
                BuildFromXml(xml);
                Save();
            }
            return id;
        }

        /// <summary>
        /// 由模板的图数据新建一张图并打开，返回其目标 Id；数量限制同 AddDiagram
        /// </summary>
        public string AddDiagramFromData(string name, string diagramData)
        {
            return CreateChart(name, diagramData);
        }

        private string CreateChart(string name, string diagramData)
        {
            // Without a logged-in user id the machine code is used as both creator and owner, and
            // the limit check counts charts under it.
            string userId = string.IsNullOrEmpty(SystemContext.User?.UserID) ? SystemContext.MachineCode : SystemContext.User.UserID;
            if (!CanAddChart(userId))
            {
                return null;
            }
            // One timestamp fills the creation, modification and open times so they match exactly.
            DateTime now = DateTime.Now;
            var chart = new ThinkingChartDto
            {
                Id = Guid.NewGuid().ToString(),
                DiagramId = Guid.NewGuid().ToString(),
                Name = name,
                DiagramData = diagramData,
                Creatorid = userId,
                UserId = userId,
                Createtime = now,
                Modifytime = now,
                OpenTime = now
            };
            RelationshipDepictProxy.Instance.AddChart(chart);
            Name = name;
            Diagram.LoadChart(chart, chart.DiagramId);
            LoadStylePanel();
            InitRoleData(chart.DiagramId);
            MessageEventBus.Instance.Publish(MessageTokens.RefreshSurveyArchiveListEvent);
            return chart.DiagramId;
        }

        /// <summary>
        /// 最低版本只能建 ApplicationHelper.GetLimitChartCount() 个目标
        /// </summary>
        private static bool CanAddChart(string userId)
        {
            // A product licensed above its minimum level has no limit. For example, with a limit
            // of 3, a minimum-level user holding 2 charts may add one more, while one holding 3
            // gets the warning and null.
            if (!SystemContext.Product.MaxLevelIsMinLevel())
            {
                return true;
            }
            int limit = ApplicationHelper.GetLimitChartCount();
            if (RelationshipDepictProxy.Instance.GetAllChartByUserId(userId).Count < limit)
            {
                return true;
            }
            VTAMessageBox.ShowInfo($"当前版本最多可创建{limit}个目标愿景，升级后可创建更多。", DialogInfoTypes.Warning);
            return false;
        }
    }
}
