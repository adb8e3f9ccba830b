/*
 * Holds one message for display in a bound view. Each setter stores its backing field and then
 * raises a notification with the property's name as a string literal, so renaming a property means
 * changing its literal too. MapMessageViewModel fills the instance from a BrainMessageDto: the
 * text and VersionId come from the nested messageDto, and the time, state and id come from the
 * outer object.
 */
using Miverio.IA.Client.Common;
using Miverio.IA.Client.Navigation;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using EvroNix.Controls;
using EvroNix.Web.Contract;

namespace EvroNix.Messages
{
    public class MessageViewModel : HViewModelBase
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

        private string diagramId;
        public string DiagramId
        {
            get { return diagramId; }
            set
            {
                diagramId = value;
                RaisePropertyChanged("DiagramId");
            }
        }

        /// <summary>
        /// A plain auto-property: assigning it raises no notification, so a binding made before the
        /// assignment will not see the new command.
        /// </summary>
        public ICommand ViewChartCommand { get; set; }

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
        /// Starts as an empty collection, so readers never get null unless null is assigned. The
        /// setter swaps the whole collection and announces it; items added to the current
        /// collection are reported by the collection itself.
        /// </summary>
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
        /// Reads dto.messageDto without a null check, so a dto without one throws before anything
        /// is assigned. The text is written straight to the messageContent field, so unlike the
        /// other five assignments it raises no MessageContent notification.
        /// </summary>
        public void MapMessageViewModel(BrainMessageDto dto)
        {
            messageContent = dto.messageDto.Msg;
            DiagramId = dto.messageDto.VersionId;
            CreateTime = dto.CreateTime;
            MsgState = dto.MsgState;
            MessageId = dto.Id;
            DataState = dto.DataState;
        }
    }
}
