/*
 * Holds one verification message that the user can answer, for a bound view. Every notifying
 * setter calls OnPropertyChanged with a literal property name. MapVerifyMessageViewModel copies
 * ten values from a BrainMessageDto: content, chart id, action type and action state come from the
 * nested messageDto, and id, account ids, times and states come from the outer object. The three
 * answer commands and the menu items are not set by the mapping and are left for the creating code
 * to assign.
 */
using Miverio.IA.Client.Navigation;
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using EvroNix.Controls;
using EvroNix.Web.Contract;

namespace EvroNix.Messages
{
    public class VerifyMessageViewModel : HViewModelBase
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
                this.OnPropertyChanged("MessageId");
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
                this.OnPropertyChanged("MessageContent");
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
                this.OnPropertyChanged("CreateTime");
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
                this.OnPropertyChanged("DataState");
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
                this.OnPropertyChanged("MsgState");
            }
        }

        /// <summary>
        /// Holds messageDto.ActionState as a raw int. Nothing in this class checks it against any
        /// enum range, so any value the dto carries is kept.
        /// </summary>
        private int actionState;
        public int ActionState
        {
            get { return actionState; }
            set
            {
                actionState = value;
                this.OnPropertyChanged("ActionState");
            }
        }

        private int actionType;
        public int ActionType
        {
            get { return actionType; }
            set
            {
                actionType = value;
                this.OnPropertyChanged("ActionType");
            }
        }

        /// <summary>
        /// This and ToAccountID are plain auto-properties. Changing either after binding raises no
        /// notification, so a view shows only the value present when it first read the property.
        /// </summary>
        public string FromAccountID { get; set; }

        public string ToAccountID { get; set; }


        /// <summary>
        /// Filled from messageDto.VersionId, the same source the message view model uses for
        /// DiagramId.
        /// </summary>
        private string chartId;
        public string ChartId
        {
            get { return chartId; }
            set
            {
                chartId = value;
                this.OnPropertyChanged("ChartId");
            }
        }


        private bool isShowLable;
        public bool IsShowLable
        {
            get { return isShowLable; }
            set
            {
                isShowLable = value;
                this.OnPropertyChanged("IsShowLable");
            }
        }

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

        /// <summary>
        /// None of the three commands is created in this class. Each stays null until assigned, and
        /// assigning one later raises no notification.
        /// </summary>
        public ICommand AgreeCommand { get; set; }
        public ICommand RefuseCommand { get; set; }
        public ICommand IknewCommand { get; set; }
        #endregion

        /// <summary>
        /// Reads dto.messageDto before any assignment, so a null nested object throws and leaves
        /// the instance untouched. The content goes to the field directly, so it alone of the ten
        /// values raises no notification. The account ids also raise none, because their properties
        /// never notify.
        /// </summary>
        public void MapVerifyMessageViewModel(BrainMessageDto dto)
        {
            messageContent = dto.messageDto.Msg;
            ChartId = dto.messageDto.VersionId;
            CreateTime = dto.CreateTime;
            ActionType = dto.messageDto.ActionType;
            MessageId = dto.Id;
            ActionState = dto.messageDto.ActionState;
            FromAccountID = dto.FromAccountID;
            ToAccountID = dto.ToAccountID;
            MsgState = dto.MsgState;
            DataState = dto.DataState;
        }
    }
}
