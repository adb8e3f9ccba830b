/*
 * Wraps one chart task as a bindable view model whose setters store a value and raise
 * PropertyChanged, and a ThinkingChartDto converts implicitly into it. InitContextMenu and
 * InitContextMenuByScreenType build the right-click menu from the task's current flags. Each menu
 * entry runs one of the externally assigned command actions, so those actions must be set before a
 * menu is built. Identity rests on Key, which is built from Id and Modifytime and used by both
 * Equals and GetHashCode. Clear drops the thumbnail, the user info and the menu items.
 */
using Miverio.IA.Client.Common;
using Miverio.IA.Client.Navigation;
using Newtonsoft.Json;
using RelationshipDepict.Dto;
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using System.Windows.Media;
using EvroNix.Controls;
using EvroNix.DataSynchronization;

namespace RelationshipDepict
{
    /// <summary>
    /// OptOut serializes every public property except those marked [JsonIgnore], which are the
    /// menu, the thumbnail and the command actions. Get-only properties such as Key, DisplayName,
    /// OpenTimeShow and OnLineState are written out but not read back.
    /// </summary>
    [JsonObject(MemberSerialization.OptOut)]
    public class TaskInfoModel : HViewModelBase
    {

        /// <summary>
        /// Joins Id, an ampersand and fourteen digits of Modifytime's year, month, day, hour,
        /// minute and second. A null Id gives a key that starts with the ampersand, and two
        /// instances with the same Id whose Modifytime differs only below one second get the same
        /// key.
        /// </summary>
        public string Key { get { return this.Id + "&" + Modifytime.ToString("yyyyMMddHHmmss"); } }


        /// <summary>
        /// 主键ID
        /// </summary>
        private string _id;

        /// <summary>
        /// 主键ID
        /// </summary>
        public string Id
        {
            get { return _id; }
            set { _id = value; OnPropertyChanged("Id"); }
        }
        public string DiagramId { get; set; }

        /// <summary>
        /// 任务名称
        /// </summary>
        private string _Name;


        /// <summary>
        /// 任务名称
        /// </summary>
        public string Name
        {
            get { return _Name; }
            // Also notifies DisplayName because DisplayName reads Name; without this, bindings to
            // DisplayName would keep showing the old text.
            set { _Name = value; OnPropertyChanged("Name"); OnPropertyChanged("DisplayName"); }
        }


        public string DisplayName
        {
            // Returns Name alone, so it is null whenever Name is.
            get { return Name;}
        }

        /// <summary>
        /// 编号
        /// </summary>
        private string _Code;


        /// <summary>
        /// 编号
        /// </summary>
        public string Code
        {
            get { return _Code; }
            set { _Code = value; OnPropertyChanged("Code"); OnPropertyChanged("DisplayName"); }
        }

        /// <summary>
        /// 密码
        /// </summary>
        private string _Password;

        /// <summary>
        /// 密码
        /// </summary>
        public string Password
        {
            get { return _Password; }
            set { _Password = value; OnPropertyChanged("Password"); }
        }

        private string _Password2;

        /// <summary>
        /// 密码
        /// </summary>
        public string Password2
        {
            get { return _Password2; }
            set { _Password2 = value; OnPropertyChanged("Password2"); }
        }

        private string _TempPassword;

        /// <summary>
        /// 临时密码
        /// </summary>
        public string TempPassword
        {
            get { return _TempPassword; }
            set { _TempPassword = value; OnPropertyChanged("TempPassword"); }
        }

        /// <summary>
        /// 打开时间
        /// </summary>
        private DateTime _OpenTime;


        /// <summary>
        /// 打开时间
        /// </summary>
        public DateTime OpenTime
        {
            get { return _OpenTime; }
            set { _OpenTime = value; OnPropertyChanged("OpenTime"); }
        }

        /// <summary>
        /// 首次保存时间
        /// </summary>
        private DateTime _Createtime;


        /// <summary>
        /// 首次保存时间
        /// </summary>
        public DateTime Createtime
        {
            get { return _Createtime; }
            set { _Createtime = value; OnPropertyChanged("Createtime"); }
        }

        /// <summary>
        /// 最后编辑时间
        /// </summary>
        private DateTime _Modifytime;

        /// <summary>
        /// 最后编辑时间
        /// </summary>
        public DateTime Modifytime
        {
            get { return _Modifytime; }
            set { _Modifytime = value; OnPropertyChanged("Modifytime"); }
        }

        public string OpenTimeShow
        {
            get
            {
                // Shows minute precision on a 24-hour clock. The OpenTime setter notifies only
                // "OpenTime", so a binding to this property refreshes only when it re-reads the
                // value.
                return OpenTime.ToString("yyyy-MM-dd HH:mm");
            }
        }

        private bool _IsChecked;

        /// <summary>
        /// 是否选中
        /// </summary>
        public bool IsChecked
        {
            get { return _IsChecked; }
            set { _IsChecked = value; OnPropertyChanged("IsChecked"); }
        }
        private bool _IsTop;

        /// <summary>
        /// 是否置顶
        /// </summary>
        public bool IsTop
        {
            get { return _IsTop; }
            set { _IsTop = value; OnPropertyChanged("IsTop"); }
        }
        private bool _IsEncryption;

        /// <summary>
        /// 是否加密
        /// </summary>
        public bool IsEncryption
        {
            get { return _IsEncryption; }
            set { _IsEncryption = value; OnPropertyChanged("IsEncryption"); }
        }

        /// <summary>
        /// 状态  0 正常    1 归档
        /// </summary>
        private int _State;
        /// <summary>
        /// 状态  0 正常    1 归档
        /// </summary>
        public int State
        {
            // InitContextMenu treats only the value 1 as archived; 0 or any other value gets the
            // archive entry instead of the unarchive one.
            get { return _State; }
            set { _State = value; OnPropertyChanged("State"); }
        }

        /// <summary>
        /// 是否有数据更新（拉取的中心库中的还未导入，有待后续处理）
        /// </summary>
        private bool _HasUpdate;
        /// <summary>
        /// 是否有数据更新（拉取的中心库中的还未导入，有待后续处理）
        /// </summary>
        public bool HasUpdate
        {
            get { return _HasUpdate; }
            set { _HasUpdate = value; OnPropertyChanged("HasUpdate"); }
        }

        private bool _isNewRelease;
        public bool IsNewRelease { get => _isNewRelease; set { _isNewRelease = value; OnPropertyChanged("IsNewRelease"); } }

        /// <summary>
        ///列表右键菜单
        /// </summary>
        private ObservableCollection<ContextMenuItem> _ContextMenuList;
        /// <summary>
        /// 列表右键菜单
        /// </summary>
        [JsonIgnore]
        public ObservableCollection<ContextMenuItem> ContextMenuList
        {
            get { return _ContextMenuList; }
            // InitContextMenu and InitContextMenuByScreenType each assign a new collection here,
            // and the notification lets bindings switch to the new instance.
            set { _ContextMenuList = value; OnPropertyChanged("ContextMenuList"); }
        }

        private bool _CanIsTop;
        /// <summary>
        /// 是否可以置顶
        /// </summary>
        public bool CanIsTop
        {

            get { return _CanIsTop; }


            set { _CanIsTop = value; OnPropertyChanged("CanIsTop"); }

        }

        /// <summary>
        /// 缩略图
        /// </summary>
        private ImageSource _Thumbnail;

        /// <summary>
        /// 缩略图
        /// </summary>
        [JsonIgnore]
        public ImageSource Thumbnail
        {
            get { return _Thumbnail; }
            set { _Thumbnail = value; OnPropertyChanged("Thumbnail"); }
        }

        private bool _IsCheckingPassword;

        /// <summary>
        /// 正在检验密码
        /// </summary>
        public bool IsCheckingPassword
        {
            get { return _IsCheckingPassword; }
            set { _IsCheckingPassword = value; OnPropertyChanged("IsCheckingPassword"); }
        }

        private int _chartType;
        /// <summary>
        /// 图类型 0 思维导图类型 1 关系图类型 2 轨迹图类型
        /// </summary>
        public int ChartType
        {
            get { return _chartType; }
            set { _chartType = value; OnPropertyChanged("ChartType"); }
        }

        private string _bindUser;

        /// <summary>
        /// 绑定的用户
        /// </summary>
        public string BindUser
        {
            get { return _bindUser; }
            set { _bindUser = value; OnPropertyChanged("BindUser"); }
        }

        private string _bindUserName;
        /// <summary>
        /// 绑定的用户姓名
        /// </summary>
        public string BindUserName
        {
            get { return _bindUserName; }
            set { _bindUserName = value; OnPropertyChanged("BindUserName"); }
        }
        private SyncUserModel _userInfo;
        /// <summary>
        /// 绑定的用户信息
        /// </summary>
        public SyncUserModel UserInfo
        {
            get { return _userInfo; }
            set { _userInfo = value; OnPropertyChanged("UserInfo"); }
        }

        private bool _hasSynergy;
        public bool HasSynergy
        {
            get { return _hasSynergy; }
            set { _hasSynergy = value; OnPropertyChanged("HasSynergy"); }
        }

        private string _OnLineState;
        /// <summary>
        /// 在线状态
        /// </summary>
        public string OnLineState
        {
            get
            {
                // Either a non-empty BindUser or HasSynergy makes the result "协同".
                if (!string.IsNullOrEmpty(BindUser))
                {
                    _OnLineState = "协同";
                }
                if (HasSynergy)
                {
                    _OnLineState = "协同";
                }
                // The backing field is assigned nowhere else and never reset. It stays null until
                // one condition holds, and afterwards keeps "协同" even if BindUser is emptied and
                // HasSynergy turns false.
                return _OnLineState;
            }
        }
        /// <summary>
        /// 设置置顶
        /// </summary>
        [JsonIgnore]
        public Action<object> SetIsTopCommandExecute { get; set; }

        /// <summary>
        /// 修改
        /// </summary>
        [JsonIgnore]
        public Action<object> ModifyTaskCommandExecute { get; set; }

        /// <summary>
        /// 删除
        /// </summary>
        [JsonIgnore]
        public Action<object> DeleteTaskCommandExecute { get; set; }

        /// <summary>
        /// 添加标签
        /// </summary>
        [JsonIgnore]
        public Action<object> AddTagTaskCommandExecute { get; set; }
       
        /// <summary>
        /// 协同情况下取消协作
        /// </summary>
        [JsonIgnore]
        public Action<object> JoinOutTaskCommandExecute { get; set; }

        /// <summary>
        /// 导出
        /// </summary>
        [JsonIgnore]
        public Action<object> ExportTaskCommandExecute { get; set; }

        /// <summary>
        /// 取消加密
        /// </summary>
        [JsonIgnore]
        public Action<object> CancleEncryptionCommandExecute { get; set; }

        /// <summary>
        /// 加密
        /// </summary>
        [JsonIgnore]
        public Action<object> EncryptionCommandExecute { get; set; }
        /// <summary>
        /// 归档
        /// </summary>
        [JsonIgnore]
        public Action<object> PlaceFileCommandExecute { get; set; }
        /// <summary>
        /// 右键菜单
        /// </summary>
        private void AddContextMenuItem(string header, object icon, Action<object> execute)
        {
            // Requires ContextMenuList to be non-null; both Init methods assign a fresh collection
            // before their first call here.
            ContextMenuItem item = new ContextMenuItem
            {
                Header = header,
                Icon = icon
            };
            // The separator is chosen by comparing header text, so it appears only before the
            // export entry and only while that entry is added with exactly this header.
            if (header == "导出文件")
            {
                ContextMenuList.Add(new SeparateItem());
            }
            item.ClickedCommand = new HCommand(execute, null);
            ContextMenuList.Add(item);
        }

        /// <summary>
        /// 初始化右键菜单项
        /// </summary>
        public void InitContextMenu()
        {
            // Starting from a new collection discards earlier items. After IsTop, IsEncryption,
            // State, BindUser or HasSynergy changes, this method must run again, because the
            // labels do not update by themselves.
            ContextMenuList = new ObservableCollection<ContextMenuItem>();
            object iconObj = null;

            #region 置顶
            // Pinned tasks get the unpin label and others get the pin label; both entries run
            // SetIsTopCommandExecute, so that action must work out the direction on its own.
            if (IsTop)
            {
                AddContextMenuItem("取消置顶", iconObj, SetIsTopCommandExecute);
            }
            else
            {
                AddContextMenuItem("置顶", iconObj, SetIsTopCommandExecute);
            }
            #endregion


            // The encrypt and decrypt entries use different actions, unlike the pin toggle.
            if (!IsEncryption)
            {
                AddContextMenuItem("加密", iconObj, EncryptionCommandExecute);
            }
            else
            {
                AddContextMenuItem("取消加密", iconObj, CancleEncryptionCommandExecute);
            }
            // Both archive labels run PlaceFileCommandExecute, and these two entries pass a null
            // icon rather than iconObj.
            if (State == 1)
            {
                AddContextMenuItem("取消归档", null, PlaceFileCommandExecute);
            }
            else
            {
                AddContextMenuItem("归档", null, PlaceFileCommandExecute);
            }
            // Rename and delete are always added, whatever the task's flags.
            AddContextMenuItem("重命名", iconObj, ModifyTaskCommandExecute);
            AddContextMenuItem("删除", iconObj, DeleteTaskCommandExecute);
            // Export is offered only when OnLineState is null or empty, the task is not encrypted
            // and an export action is set. An encrypted task, or one whose OnLineState is "协同",
            // therefore gets neither the export entry nor its separator.
            if (string.IsNullOrEmpty(this.OnLineState) && !IsEncryption)
            {
                if (ExportTaskCommandExecute != null)
                {
                    AddContextMenuItem("导出文件", iconObj, ExportTaskCommandExecute);
                }
            }
        }

        public void InitContextMenuByScreenType()
        {
            // Builds only the pin toggle and the leave-collaboration entry, so no separator is
            // added here.
            ContextMenuList = new ObservableCollection<ContextMenuItem>();
            object iconObj = null;

            #region 置顶
            if (IsTop)
            {
                AddContextMenuItem("取消置顶", iconObj, SetIsTopCommandExecute);
            }
            else
            {
                AddContextMenuItem("置顶", iconObj, SetIsTopCommandExecute);
            }
            #endregion
            AddContextMenuItem("退出协同", iconObj, JoinOutTaskCommandExecute);
        }

        public static implicit operator TaskInfoModel(ThinkingChartDto dto)
        {
            TaskInfoModel taskInfoModel = new TaskInfoModel();
            // Casting to object forces a reference comparison, so any == operator defined for the
            // DTO type is bypassed.
            if ((object)dto == null)
            {
                // A null DTO yields an empty model rather than null, so callers of the conversion
                // never receive null.
                return taskInfoModel;
            }

            // Only the properties listed below are copied. Code, the passwords, ChartType,
            // BindUserName and UserInfo keep their defaults, and each assignment raises its change
            // notification.
            taskInfoModel.Id = dto.Id;
            taskInfoModel.Name = dto.Name;
            taskInfoModel.OpenTime = dto.OpenTime;
            taskInfoModel.IsTop = dto.IsTop;
            taskInfoModel.IsEncryption = dto.IsEncryption;
            taskInfoModel.State = dto.State;
            taskInfoModel.Createtime = dto.Createtime;
            taskInfoModel.Modifytime = dto.Modifytime;
            taskInfoModel.BindUser = dto.BindUser;
            taskInfoModel.HasSynergy = dto.HasSynergy;
            taskInfoModel.DiagramId = dto.DiagramId;
            taskInfoModel.HasUpdate = dto.HasUpdate;
            taskInfoModel.IsNewRelease = dto.IsNewRelease;
            return taskInfoModel;
        }

        public override bool Equals(object obj)
        {
            // A null argument or one of another type fails the cast and yields false.
            TaskInfoModel model = obj as TaskInfoModel;
            if (model !=null)
            {
                // Compares the keys as strings, so tasks are equal exactly when Id and Modifytime,
                // to the second, both match.
                return this.Key.Equals(model.Key);
            }
            return false;
        }

        public override int GetHashCode()
        {
            // Uses the same Key as Equals, so changing Id or Modifytime changes the hash. Those
            // values must stay fixed while the instance sits in a hash-based collection, or it can
            // no longer be found there.
            return this.Key.GetHashCode();
        }

        internal void Clear()
        {
                // Clears only these three members; Id, Name, the flags and the command actions
                // keep their values.
                Thumbnail = null;
           
                UserInfo = null;
         
                // The null-conditional call skips a menu that was never built, and otherwise
                // empties the existing collection in place instead of replacing it.
                ContextMenuList?.Clear();
           
        }
    }
}
