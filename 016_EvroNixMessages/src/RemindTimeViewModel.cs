/*
 * Holds one reminder message for display in a bound view. Its setters store the field and then
 * raise a notification named by a string literal. MapRemindTimeViewModel fills the instance from a
 * BrainMessageDto and takes ScheduleId, not VersionId, from the nested messageDto. Time, state and
 * id come from the outer object. The command and the menu items are left for the creating code to
 * assign.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Miverio.IA.Client.Navigation;
using EvroNix.Controls;
using EvroNix.Web.Contract;

namespace EvroNix.Messages
{
    public class RemindTimeViewModel : HViewModelBase
    {
        #region 属性
        private string messageId;
        /// <summary>
        /// 消息ID
        /// </summary>
        public string MessageId
        {
            get { return messageId; }
            set
            {
                messageId = value;
                RaisePropertyChanged("MessageId");
            }
        }

        private string messageContent;
        /// <summary>
        /// 消息内容
        /// </summary>
        public string MessageContent
        {
            get { return messageContent; }
            set
            {
                messageContent = value;
                RaisePropertyChanged("MessageContent");
            }
        }

        private DateTime createTime;
        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreateTime
        {
            get { return createTime; }
            set
            {
                createTime = value;
                RaisePropertyChanged("CreateTime");
            }
        }

        private int dataState;
        /// <summary>
        /// 消息类型
        /// </summary>
        public int DataState
        {
            get { return dataState; }
            set
            {
                dataState = value;
                RaisePropertyChanged("DataState");
            }
        }

        private int msgState;
        /// <summary>
        /// 消息状态
        /// </summary>
        public int MsgState
        {
            get { return msgState; }
            set
            {
                msgState = value;
                RaisePropertyChanged("MsgState");
            }
        }

        /// <summary>
        /// Filled from messageDto.ScheduleId by the mapping method below, where the message view
        /// model keeps the VersionId instead.
        /// </summary>
        private string scheduleId;
        public string ScheduleId
        {
            get { return scheduleId; }
            set
            {
                scheduleId = value;
                RaisePropertyChanged("ScheduleId");
            }
        }

        private bool isShowLable;
        public bool IsShowLable
        {
            get { return isShowLable; }
            set
            {
                isShowLable = value;
                RaisePropertyChanged("IsShowLable");
            }
        }
        /// <summary>
        /// An auto-property with no notification, so it has to be assigned before the view binds
        /// for the binding to pick it up.
        /// </summary>
        public ICommand ViewChartCommand { get; set; }

        private ObservableCollection<ContextMenuItem> _ContextMenuList = new ObservableCollection<ContextMenuItem>();
        public ObservableCollection<ContextMenuItem> ContextMenuList
        {
            get => _ContextMenuList;
            set
            {
                _ContextMenuList = value;
                this.OnPropertyChanged("ContextMenuList");
            }
        }


        #endregion
        /// <summary>
        /// Fails with a NullReferenceException on its first line if dto.messageDto is null, leaving
        /// every field unchanged. messageContent is set through the field, so no MessageContent
        /// notification is raised, while each later assignment goes through its setter and raises
        /// one.
        /// </summary>
        public void MapRemindTimeViewModel(BrainMessageDto dto)
        {
            messageContent = dto.messageDto.Msg;
            ScheduleId = dto.messageDto.ScheduleId;
            CreateTime = dto.CreateTime;
            MsgState = dto.MsgState;
            MessageId = dto.Id;
            DataState = dto.DataState;
        }
    }
}
