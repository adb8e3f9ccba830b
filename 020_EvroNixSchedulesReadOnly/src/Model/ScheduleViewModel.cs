using Miverio.IA.Client.Common;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RelationshipDepict.Dto;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using EvroNix.DataSynchronization;

namespace EvroNix.Schedules.ReadOnly.Model
{
    /// <summary>
    /// 事项列表里的一项（ScheduleNode.Data），也是事项详情 ScheduleDetailViewModel 的基类
    /// </summary>
    public class ScheduleViewModel : SyncScheduleModel
    {
        /// <param name="isListItem">列表项：勾选框直接切换完成状态并提交；详情页自己设置这些命令</param>
        public ScheduleViewModel(ScheduleDto dto, bool isListItem) : base(dto)
        {
            // With no user logged in the right side is null, so this is true only when Creator is
            // also null.
            IsSendByMe = dto.Creator == SystemContext.User?.UserID;
            // A null reminder list is read as no reminders.
            foreach (var item in dto.RemindTimeDtos ?? new List<RemindTimeDto>())
            {
                RemindTimeModels.Add(new RemindTimeModel(item));
            }
            if (!string.IsNullOrEmpty(dto.IconsData))
            {
                // Only the first icon in the "优先级" group is kept. If there is none, IconPriority
                // stays null.
                IconPriority = JsonConvert.DeserializeObject<List<IconModel>>(dto.IconsData).Find(x => x.Group == "优先级");
            }
            if (isListItem)
            {
                ScheduleStateChangedCommand = new HCommand(ScheduleStateChangedCommandExecute);
            }
        }

        private bool _IsSendByMe;
        /// <summary>
        /// 是否是我发起的
        /// </summary>
        public bool IsSendByMe
        {
            get { return _IsSendByMe; }
            set { _IsSendByMe = value; OnPropertyChanged("IsSendByMe"); }
        }

        private bool _CanJump;
        /// <summary>
        /// 所在目标可打开
        /// </summary>
        public bool CanJump
        {
            get { return _CanJump; }
            set { _CanJump = value; OnPropertyChanged("CanJump"); }
        }

        private string _DayTips;
        /// <summary>
        /// 已延期N天 / 已进行N天
        /// </summary>
        public string DayTips
        {
            get { return _DayTips; }
            set { _DayTips = value; OnPropertyChanged("DayTips"); }
        }

        private IconModel _IconPriority;
        /// <summary>
        /// 优先级图标，GetScheduleDto 写回 IconsData
        /// </summary>
        public IconModel IconPriority
        {
            get { return _IconPriority; }
            set { _IconPriority = value; OnPropertyChanged("IconPriority"); }
        }

        private ObservableCollection<RemindTimeModel> _RemindTimeModels = new ObservableCollection<RemindTimeModel>();
        /// <summary>
        /// 提醒时间，GetScheduleDto 按它生成 RemindTimeDtos
        /// </summary>
        public ObservableCollection<RemindTimeModel> RemindTimeModels
        {
            get { return _RemindTimeModels; }
            set { _RemindTimeModels = value; OnPropertyChanged("RemindTimeModels"); }
        }

        public ICommand ScheduleStateChangedCommand { get; set; }
        public ICommand ScheduleDelCommand { get; set; }
        public ICommand ScheduleQuitCommand { get; set; }
        public ICommand TimePickerOkCommand { get; set; }

        /// <summary>
        /// 列表项的完成勾选：未完成→完成(100%)，完成→未完成(0%)，并提交到同步队列
        /// </summary>
        private void ScheduleStateChangedCommandExecute(object obj)
        {
            bool done = State != (int)ScheduleStates.Done;
            if (done)
            {
                // LastState keeps the state from before completion. Unmarking does not restore it
                // and always sets Undone.
                LastState = State;
            }
            State = (int)(done ? ScheduleStates.Done : ScheduleStates.Undone);
            Percentage = done ? 100 : 0;
            // All fields are set before GetScheduleDto builds the dto that gets pushed.
            StateChangeTime = DateTime.Now;
            ScheduleManage.PushScheduleChanged(GetScheduleDto(), done ? ScheduleOperateEnum.标记为已完成 : ScheduleOperateEnum.标记为未完成);
        }

        /// <summary>
        /// 从参与人 dto 列表中移除指定用户
        /// </summary>
        public void DelUserOfParticipants(string userId)
        {
            Participants.RemoveAll(a => a.UserId == userId);
        }

        /// <summary>
        /// 在基类 dto 上写入当前的提醒和优先级：IconsData 里 "优先级" 组的图标换成 IconPriority，其余图标原样保留
        /// </summary>
        public new ScheduleDto GetScheduleDto()
        {
            var dto = base.GetScheduleDto();
            dto.RemindTimeDtos = RemindTimeModels.Select(a => a.GetDto()).ToList();
            // Empty IconsData starts a new array, so icons of other groups are never lost.
            var icons = string.IsNullOrEmpty(dto.IconsData) ? new JArray() : JArray.Parse(dto.IconsData);
            // ToList copies the matches first, because removing tokens would otherwise change the
            // array while it is being enumerated.
            foreach (var icon in icons.Where(a => (string)a["Group"] == "优先级").ToList())
            {
                icon.Remove();
            }
            // A priority with an empty Key means "no priority": the old priority icons are removed
            // and nothing is added.
            if (!string.IsNullOrEmpty(IconPriority?.Key))
            {
                icons.Add(JObject.FromObject(IconPriority));
            }
            // The JSON is written without indentation.
            dto.IconsData = icons.ToString(Formatting.None);
            return dto;
        }
    }
}
