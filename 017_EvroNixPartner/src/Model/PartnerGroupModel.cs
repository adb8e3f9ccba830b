/*
 * Bindable friend group. GroupName and IsEdit raise change notifications for the view, while
 * SavedName keeps the last stored name so an edited name can be put back.
 */
using Miverio.IA.Client.Common;

namespace EvroNix.Partner.Model
{
    /// <summary>
    /// 伙伴分组
    /// </summary>
    public class PartnerGroupModel : ViewModelBase
    {
        private string _GroupName;
        private bool _IsEdit;

        /// <summary>
        /// Passed as the group id to PartnerDataManage calls; AddFriend picks the first
        /// non-editable group's ID as the default group.
        /// </summary>
        public string ID { get; set; }

        /// <summary>
        /// 显示与编辑中的名称
        /// </summary>
        public string GroupName
        {
            get { return _GroupName; }
            set { _GroupName = value; RaisePropertyChanged(); }
        }

        /// <summary>
        /// 已保存的名称（改名失败时恢复）
        /// </summary>
        public string SavedName { get; set; }

        /// <summary>
        /// 默认分组不能改名、删除
        /// </summary>
        public bool CanEditAndDelete { get; set; }

        public bool IsEdit
        {
            get { return _IsEdit; }
            set { _IsEdit = value; RaisePropertyChanged(); }
        }
    }
}
