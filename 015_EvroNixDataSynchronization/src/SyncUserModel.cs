/*
 * Cache entry for a person that bindings can watch. Setting Phone or NikeName also notifies
 * DisplayName, and Avatar and IsOnline notify when set. SetOnlineState and the two IsNeedUpdate
 * checks let the heartbeat decide whether the person's state changed or their info or picture has
 * to be fetched again. SetPicValue records the OSS tag and URL taken from a FriendPicDto.
 */
using System;
using System.Windows.Media;
using Miverio.IA.Client.Common;
using EvroNix.Web.Contract;

namespace EvroNix.DataSynchronization
{
    /// <summary>
    /// 同步缓存中的人员（自己、好友、协作参与人），SyncId 为账号 Id
    /// </summary>
    public class SyncUserModel : ViewModelBase, ISyncUser
    {
        public string SyncId { get; set; }

        public DateTime? ModifyTime { get; set; }

        private string _Phone;
        public string Phone
        {
            get => _Phone;
            // DisplayName depends on both Phone and NikeName, so each setter raises it too.
            set { _Phone = value; OnPropertyChanged(nameof(Phone)); OnPropertyChanged(nameof(DisplayName)); }
        }

        private string _NikeName;
        public string NikeName
        {
            get => _NikeName;
            set { _NikeName = value; OnPropertyChanged(nameof(NikeName)); OnPropertyChanged(nameof(DisplayName)); }
        }

        /// <summary>
        /// 显示名：昵称，没有昵称时为手机号
        /// </summary>
        public string DisplayName => !string.IsNullOrEmpty(NikeName) ? NikeName : Phone;

        /// <summary>
        /// 默认头像上的字：显示名的最后一个字
        /// </summary>
        public string AvatarName => string.IsNullOrEmpty(DisplayName) ? DisplayName : DisplayName.Substring(DisplayName.Length - 1);

        private ImageSource _Avatar;
        public ImageSource Avatar
        {
            get => _Avatar;
            set { _Avatar = value; OnPropertyChanged(nameof(Avatar)); }
        }

        /// <summary>
        /// 头像文件特征（OSS ETag）与地址
        /// </summary>
        public string PicETag { get; set; }

        public string AvatarUrl { get; set; }

        private bool _IsOnline;
        public bool IsOnline
        {
            get => _IsOnline;
            set { _IsOnline = value; OnPropertyChanged(nameof(IsOnline)); }
        }

        /// <summary>
        /// 同步数据
        /// </summary>
        public void SyncData(ISyncDtoBase dtoBase)
        {

        }

        public void SetPicValue(ISyncDtoBase dtoBase)
        {
            // Other dto types are ignored, and PicETag and AvatarUrl stay as they were.
            if (dtoBase is FriendPicDto pic)
            {
                PicETag = pic.OssTag;
                AvatarUrl = pic.OssUrl;
            }
        }

        /// <summary>
        /// 返回在线状态是否有变化；null 表示没有状态信息
        /// </summary>
        public bool SetOnlineState(bool? IsOnline)
        {
            // Returns false both when no state came and when it equals the current one, so
            // PropertyChanged fires only on a real flip.
            if (!IsOnline.HasValue || IsOnline.Value == this.IsOnline)
            {
                return false;
            }
            this.IsOnline = IsOnline.Value;
            return true;
        }

        public bool IsNeedUpdateInfo(DateTime? modifyTime)
        {
            // A person never synced always needs an update. Otherwise only a strictly newer time
            // counts: with a stored 10:00, an incoming 10:00 or null gives false, and 10:01 gives
            // true.
            return !ModifyTime.HasValue || (modifyTime.HasValue && modifyTime.Value > ModifyTime.Value);
        }

        public bool IsNeedUpdatePic(string eTag)
        {
            // An empty tag never triggers a download, so a picture is fetched only when the cloud
            // reports a tag different from the stored one.
            return !string.IsNullOrEmpty(eTag) && eTag != PicETag;
        }
    }
}
