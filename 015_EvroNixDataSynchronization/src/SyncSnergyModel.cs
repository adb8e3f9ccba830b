/*
 * Cache entry for a collaboration version. It keeps the latest modify time and an unread count,
 * and Unread is the only property here that raises PropertyChanged.
 */
using System;
using Miverio.IA.Client.Common;
using EvroNix.Web.Contract;

namespace EvroNix.DataSynchronization
{
    /// <summary>
    /// 同步缓存中的协作版本，SyncId 为版本（图表）Id
    /// </summary>
    public class SyncSnergyModel : ViewModelBase, ISyncSnergy
    {
        public string SyncId { get; set; }

        public DateTime? ModifyTime { get; set; }

        public string MasterDiagramId { get; set; }

        private int _Unread;
        /// <summary>
        /// 未读计数
        /// </summary>
        public int Unread
        {
            get => _Unread;
            set { _Unread = value; OnPropertyChanged(nameof(Unread)); }
        }

        public void SyncData(ISyncDtoBase dtoBase)
        {
            // A null dto, or one that gives no modify time, keeps the current ModifyTime.
            ModifyTime = dtoBase?.GetModifyTime() ?? ModifyTime;
        }

        public void SetUnReadState(int UnReadCount)
        {
            Unread = UnReadCount;
        }
    }
}
