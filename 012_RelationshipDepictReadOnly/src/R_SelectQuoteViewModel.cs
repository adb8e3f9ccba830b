/*
 * Lets the user pick one of their own charts in a fixed 360 by 360, non-resizable dialog, and
 * hands the chosen chart's resolved id to ConfirmComplated. InitParm must run before the view
 * reads Charts, because the list is only filled there. A chart's id is resolved the same way in
 * the filter and on confirm: the service's master chart id if there is one, else DiagramId. This
 * lets the chart passed in as "data" be left out by comparing like with like. Cancel just closes
 * the window.
 */
using EvroNix.DataSynchronization;
using Miverio.IA.Client.Common;
using Miverio.IA.Client.Navigation;
using RelationshipDepict.Dto;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Telerik.Windows.Controls;

namespace RelationshipDepict.ReadOnly
{
    /// <summary>
    /// 添加引用：从当前用户的图中选一张（data 为引用方的目标 Id，它不在列表里），确定时交出所选图的目标 Id
    /// </summary>
    [RegisterViewModelUrl(typeof(R_SelectQuoteView))]
    public class R_SelectQuoteViewModel : HViewModelBase
    {
        private DelegateCommand _confirmCommand;
        private DelegateCommand _cancelCommand;

        public R_SelectQuoteViewModel()
        {
            this.Name = "添加引用";
            this.ResizeMode = ResizeMode.NoResize;
            this.Height = 360d;
            this.Width = 360d;
        }

        public List<ThinkingChartDto> Charts { get; private set; }

        public ThinkingChartDto SelectedChart { get; set; }

        public Action<string> ConfirmComplated { get; set; }

        public DelegateCommand ConfirmCommand
        {
            get { return _confirmCommand ?? (_confirmCommand = new DelegateCommand(ExecuteConfirmCommand)); }
        }

        public DelegateCommand CancelCommand
        {
            get { return _cancelCommand ?? (_cancelCommand = new DelegateCommand(o => this.Windowbase.Close())); }
        }

        private void ExecuteConfirmCommand(object obj)
        {
            // With nothing selected, confirm does nothing and the dialog stays open.
            if (SelectedChart != null)
            {
                // This uses the same resolution as the filter in InitParm, so the id handed back
                // matches what the filter compared against. The callback runs before the window
                // closes.
                ConfirmComplated?.Invoke(ThinkingMapServiceProxy.Instance.GetMasterChartId(SelectedChart.Id) ?? SelectedChart.DiagramId);
                this.Windowbase.Close();
            }
        }

        public override void InitParm(Dictionary<string, object> param = null)
        {
            base.InitParm(param);
            string masterId = param?["data"] as string;
            // Without a signed-in user id, the machine code serves as the owner key, so anonymous
            // sessions still list their local charts.
            string userId = string.IsNullOrEmpty(SystemContext.User?.UserID) ? SystemContext.MachineCode : SystemContext.User.UserID;
            var service = ThinkingMapServiceProxy.Instance;
            // This drops every chart whose resolved id equals masterId, not only the exact chart
            // object. Each candidate costs one GetMasterChartId call.
            Charts = service.GetAllChartByUserId(userId).Where(t => (service.GetMasterChartId(t.Id) ?? t.DiagramId) != masterId).ToList();
        }
    }
}
