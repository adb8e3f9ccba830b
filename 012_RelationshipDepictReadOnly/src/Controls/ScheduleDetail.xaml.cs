/*
 * Exposes a schedule's fields and several commands as WPF dependency properties, and fills two
 * history lists on demand. When the pointer enters the log area or the send-record area, a handler
 * resolves the cloud schedule id from DataContext and asks SynchManage for that schedule's log. It
 * keeps only the matching operation types, sorts them newest first and maps each entry to a
 * ScheduleLogModel with a state code and display text. The result replaces LogList or SendList as
 * a new collection. Changing ScheduleId calls FindScheduleById, and two mouse handlers mark their
 * events handled so they stop routing.
 */
using Miverio.IA.Client.Common;
using EvroNix.Schedules.ReadOnly.Model;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using EvroNix.DataSynchronization;

namespace RelationshipDepict.ReadOnly.Controls
{

    /// <summary>
    /// 事项详情界面
    /// </summary>
    public partial class ScheduleDetail
    {
        #region Command

        /// <summary>
        /// 已读事项状态编辑Command
        /// </summary>
        public static readonly DependencyProperty ScheduleStateEditedCommandProperty =
            DependencyProperty.Register("ScheduleStateEditedCommand", typeof(ICommand), typeof(ScheduleDetail), new PropertyMetadata(null));

        /// <summary>
        /// 已读事项状态编辑Command
        /// </summary>
        public ICommand ScheduleStateEditedCommand
        {
            // The constructor assigns a local value to this property. A binding placed on it later
            // by a consumer replaces that value.
            get { return (ICommand)GetValue(ScheduleStateEditedCommandProperty); }
            set { SetValue(ScheduleStateEditedCommandProperty, value); }
        }





        /// <summary>
        /// 已读事项进度编辑Command
        /// </summary>
        public static readonly DependencyProperty ScheduleProgressEditedCommandProperty =
            DependencyProperty.Register("ScheduleProgressEditedCommand", typeof(ICommand), typeof(ScheduleDetail), new PropertyMetadata(null));

        /// <summary>
        /// 已读事项进度编辑Command
        /// </summary>
        public ICommand ScheduleProgressEditedCommand
        {
            // No value is assigned in this class, so this stays null until a binding or caller
            // sets it.
            get { return (ICommand)GetValue(ScheduleProgressEditedCommandProperty); }
            set { SetValue(ScheduleProgressEditedCommandProperty, value); }
        }


        #endregion Command

        #region Dependency Property

        #region 上级图Id

        /// <summary>
        /// 上级图Id
        /// </summary>
        public static readonly DependencyProperty MasterDiagramIdProperty =
            DependencyProperty.Register("MasterDiagramId", typeof(string), typeof(ScheduleDetail), new PropertyMetadata(string.Empty));

        /// <summary>
        /// 上级图Id
        /// </summary>
        public string MasterDiagramId
        {
            // Defaults to an empty string. CloudScheduleId defaults to null instead.
            get { return (string)GetValue(MasterDiagramIdProperty); }
            set { SetValue(MasterDiagramIdProperty, value); }
        }

        #endregion 上级图Id

        #region 优先级

        /// <summary>
        /// 优先级
        /// </summary>
        public static readonly DependencyProperty IconPriorityProperty =
            DependencyProperty.Register("IconPriority", typeof(IconModel), typeof(ScheduleDetail), new PropertyMetadata(null));

        public IconModel IconPriority
        {
            get { return (IconModel)GetValue(IconPriorityProperty); }
            set { SetValue(IconPriorityProperty, value); }
        }

        #endregion 优先级

        #region 事项名称

        /// <summary>
        /// 事项名称
        /// </summary>
        public static readonly DependencyProperty ScheduleNameProperty =
            DependencyProperty.Register("ScheduleName", typeof(string), typeof(ScheduleDetail), new PropertyMetadata(string.Empty));

        /// <summary>
        /// 事项名称
        /// </summary>
        public string ScheduleName
        {
            get { return (string)GetValue(ScheduleNameProperty); }
            set { SetValue(ScheduleNameProperty, value); }
        }

        #endregion 事项名称

        #region 创建时间

        /// <summary>
        /// 创建时间
        /// </summary>
        public static readonly DependencyProperty CreateTimeProperty =
            DependencyProperty.Register("CreateTime", typeof(DateTime), typeof(ScheduleDetail), new PropertyMetadata(DateTime.Now));

        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreateTime
        {
            // The DateTime.Now default is evaluated once, when the static field is registered.
            // Every instance that never sets CreateTime returns that same moment, not its own
            // construction time.
            get { return (DateTime)GetValue(CreateTimeProperty); }
            set { SetValue(CreateTimeProperty, value); }
        }

        #endregion 创建时间

        #region 派发时间

        /// <summary>
        /// 派发时间
        /// </summary>
        public static readonly DependencyProperty SendTimeProperty =
            DependencyProperty.Register("SendTime", typeof(DateTime), typeof(ScheduleDetail), new PropertyMetadata(DateTime.Now));

        /// <summary>
        /// 派发时间
        /// </summary>
        public DateTime SendTime
        {
            // Like CreateTime, the default here is the time the type was first initialized, shared
            // by all instances until a value is set.
            get { return (DateTime)GetValue(SendTimeProperty); }
            set { SetValue(SendTimeProperty, value); }
        }

        #endregion 派发时间

        #region 创建人

        /// <summary>
        /// 创建人
        /// </summary>
        public static readonly DependencyProperty OperatorProperty =
            DependencyProperty.Register("Operator", typeof(SyncUserModel), typeof(ScheduleDetail), new PropertyMetadata(null));

        /// <summary>
        /// 创建人
        /// </summary>
        public SyncUserModel Operator
        {
            get { return (SyncUserModel)GetValue(OperatorProperty); }
            set { SetValue(OperatorProperty, value); }
        }

        #endregion 创建人

        #region 事项状态

        /// <summary>
        /// 事项状态
        /// </summary>
        public static readonly DependencyProperty StateProperty =
            DependencyProperty.Register("State", typeof(ScheduleStates), typeof(ScheduleDetail), new PropertyMetadata(ScheduleStates.None));

        /// <summary>
        /// 事项状态
        /// </summary>
        public ScheduleStates State
        {
            // Starts at None (0). The state codes 1 and 2 that the log handlers write into
            // ScheduleLogModel.State match Undone and Done in ScheduleStates.
            get { return (ScheduleStates)GetValue(StateProperty); }
            set { SetValue(StateProperty, value); }
        }

        #endregion 事项状态

        #region 进度

        /// <summary>
        /// 进度
        /// </summary>
        public static readonly DependencyProperty ScheduleProgressProperty =
            DependencyProperty.Register("ScheduleProgress", typeof(int), typeof(ScheduleDetail), new PropertyMetadata(0));

        /// <summary>
        /// 进度
        /// </summary>
        public int ScheduleProgress
        {
            // No validation or coercion callback is registered, so any int is accepted here,
            // including negative values and values above 100.
            get { return (int)GetValue(ScheduleProgressProperty); }
            set { SetValue(ScheduleProgressProperty, value); }
        }

        #endregion 进度

        #region 参与人列表

        /// <summary>
        /// 参与人列表
        /// </summary>
        public static readonly DependencyProperty ParticipantsProperty =
            DependencyProperty.Register("Participants", typeof(ObservableCollection<SyncScheduleParticipant>), typeof(ScheduleDetail),
                new PropertyMetadata(new ObservableCollection<SyncScheduleParticipant>()));

        /// <summary>
        /// 参与人列表
        /// </summary>
        public ObservableCollection<SyncScheduleParticipant> Participants
        {
            // The default collection in the metadata is created once at registration. Every
            // instance that has not assigned its own collection returns that same object, so items
            // added to it are visible to all such instances.
            get { return (ObservableCollection<SyncScheduleParticipant>)GetValue(ParticipantsProperty); }
            set { SetValue(ParticipantsProperty, value); }
        }

        #endregion 参与人列表

        #region 是否是自己派发的

        /// <summary>
        /// 是否是自己派发的
        /// </summary>
        public static readonly DependencyProperty IsSendByMeProperty =
            DependencyProperty.Register("IsSendByMe", typeof(bool), typeof(ScheduleDetail), new PropertyMetadata(false));

        /// <summary>
        /// 是否是自己派发的
        /// </summary>
        public bool IsSendByMe
        {
            get { return (bool)GetValue(IsSendByMeProperty); }
            set { SetValue(IsSendByMeProperty, value); }
        }

        #endregion 是否是自己派发的

        #region 云端事项Id

        /// <summary>
        /// 云端事项Id
        /// </summary>
        public static readonly DependencyProperty CloudScheduleIdProperty =
            DependencyProperty.Register("CloudScheduleId", typeof(string), typeof(ScheduleDetail), new PropertyMetadata(null));

        /// <summary>
        /// 云端事项Id
        /// </summary>
        public string CloudScheduleId
        {
            // The log handlers do not read this property. GetCloudScheduleId takes the id from
            // DataContext, so setting only this property does not change which log is loaded.
            get { return (string)GetValue(CloudScheduleIdProperty); }
            set { SetValue(CloudScheduleIdProperty, value); }
        }

        #endregion 云端事项Id

        #region 日志列表

        /// <summary>
        /// 日志列表
        /// </summary>
        public static readonly DependencyProperty LogListProperty =
            DependencyProperty.Register("LogList", typeof(ObservableCollection<ScheduleLogModel>), typeof(ScheduleDetail),
            new PropertyMetadata(new ObservableCollection<ScheduleLogModel>()));

        /// <summary>
        /// 日志列表
        /// </summary>
        public ObservableCollection<ScheduleLogModel> LogList
        {
            // Like Participants, the default is one shared collection. tb_log_MouseEnter always
            // assigns a new collection rather than adding to the current one.
            get { return (ObservableCollection<ScheduleLogModel>)GetValue(LogListProperty); }
            set { SetValue(LogListProperty, value); }
        }

        #endregion 日志列表

        #region 派发记录

        /// <summary>
        /// 派发记录
        /// </summary>
        public static readonly DependencyProperty SendListProperty =
            DependencyProperty.Register("SendList", typeof(ObservableCollection<ScheduleLogModel>), typeof(ScheduleDetail),
            new PropertyMetadata(new ObservableCollection<ScheduleLogModel>()));

        /// <summary>
        /// 派发记录
        /// </summary>
        public ObservableCollection<ScheduleLogModel> SendList
        {
            // tb_send_MouseEnter replaces this collection on every successful hover, so bound
            // views receive a property change, not item-level notifications.
            get { return (ObservableCollection<ScheduleLogModel>)GetValue(SendListProperty); }
            set { SetValue(SendListProperty, value); }
        }

        #endregion 派发记录


        #region 事项ID

        /// <summary>
        /// 事项ID
        /// </summary>
        public static readonly DependencyProperty ScheduleIdProperty =
            DependencyProperty.Register("ScheduleId", typeof(string), typeof(ScheduleDetail), new PropertyMetadata(null, ScheduleIdChanged));

        /// <summary>
        /// 事项ID
        /// </summary>
        public string ScheduleId
        {
            // Setting this property runs ScheduleIdChanged. WPF raises that callback only when the
            // new value differs from the old one.
            get { return (string)GetValue(ScheduleIdProperty); }
            set { SetValue(ScheduleIdProperty, value); }
        }

        /// <summary>
        /// 事项ID更改回调
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void ScheduleIdChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The property is registered with ScheduleDetail as owner, so the pattern check only
            // guards the cast. The callback then reads the new value back through the CLR
            // property.
            if(d is ScheduleDetail detail)
            {
               // This runs for every distinct value, including a change back to null.
               SynchManage.Instance.FindScheduleById(detail.ScheduleId);
            }
        }

        #endregion 事项ID

        #region 事项状态更改Command

        /// <summary>
        /// 事项状态更改Command
        /// </summary>
        public static readonly DependencyProperty ScheduleStateChangedCommandProperty =
            DependencyProperty.Register("ScheduleStateChangedCommand", typeof(ICommand), typeof(ScheduleDetail), new PropertyMetadata(null));

        /// <summary>
        /// 事项状态更改Command
        /// </summary>
        public ICommand ScheduleStateChangedCommand
        {
            get { return (ICommand)GetValue(ScheduleStateChangedCommandProperty); }
            set { SetValue(ScheduleStateChangedCommandProperty, value); }
        }


        #endregion 事项状态更改Command

        #region 删除用户Command

        /// <summary>
        /// 删除用户Command
        /// </summary>
        public static readonly DependencyProperty ScheduleDelUserCommandProperty =
            DependencyProperty.Register("ScheduleDelUserCommand", typeof(ICommand), typeof(ScheduleDetail), new PropertyMetadata(null));

        /// <summary>
        /// 删除用户Command
        /// </summary>
        public ICommand ScheduleDelUserCommand
        {
            get { return (ICommand)GetValue(ScheduleDelUserCommandProperty); }
            set { SetValue(ScheduleDelUserCommandProperty, value); }
        }


        #endregion 删除用户Command

        #region 删除事项Command

        /// <summary>
        /// 删除事项Command
        /// </summary>
        public static readonly DependencyProperty SchedulDeleteCommandProperty =
            DependencyProperty.Register("SchedulDeleteCommand", typeof(ICommand), typeof(ScheduleDetail), new PropertyMetadata(null));

        /// <summary>
        /// 删除事项Command
        /// </summary>
        public ICommand SchedulDeleteCommand
        {
            get { return (ICommand)GetValue(SchedulDeleteCommandProperty); }
            set { SetValue(SchedulDeleteCommandProperty, value); }
        }


        #endregion 删除事项Command

        #endregion Dependency Property



        /// <summary>
        /// 初始化 <see cref="ScheduleDetail"/> 类的新实例。
        /// </summary>
        public ScheduleDetail()
        {
            // InitializeComponent must run before the command is assigned and before Loaded is
            // hooked, so the named elements from the markup already exist.
            InitializeComponent();
            ScheduleStateEditedCommand = new HCommand(ScheduleStateEditedCommandExecute, null);
            this.Loaded += ScheduleDetail_Loaded1;
        }

       private void ScheduleDetail_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var viewModel = this.DataContext as ScheduleModel;
        }

        private void ScheduleDetail_Loaded1(object sender, RoutedEventArgs e)
        {
           
        }

        /// <summary>
        /// 事项状态更改
        /// </summary>
        /// <param name="obj"></param>
        private void ScheduleStateEditedCommandExecute(object obj)
        {
        }




        /// <summary>
        /// 本地图事项数据改变
        /// </summary>
        private void LocalScheduleChanged(object sender, MessageEventArgs args)
        {
            System.Console.WriteLine(this.GetHashCode());
        }

        private void ScheduleDetail_Loaded(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// 日志记录鼠标移入
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tb_log_MouseEnter(object sender, MouseEventArgs e)
        {
            // The id comes from DataContext, not from the CloudScheduleId property.
            string testCloudId = GetCloudScheduleId();
            // On a null or whitespace id the method returns without touching LogList, so the list
            // from the previous hover, or the shared default, stays visible.
            if (string.IsNullOrWhiteSpace(testCloudId))
            {
                return;
            }

            // This fetches the schedule's whole log, and the next step narrows it.
            var list = EvroNix.DataSynchronization.SynchManage.Instance.GetScheduleLog(testCloudId);
            // Keeps only Undone and Done operations and sorts them by OperationTime descending, so
            // index 0 is the newest entry. ToList gives a new list, so the reassignment does not
            // reorder the fetched one.
            list = list.FindAll(x => x.OperationType == (int)ScheduleOperateEnum.Undone ||
               x.OperationType == (int)ScheduleOperateEnum.Done).OrderByDescending(x => x.OperationTime).ToList();

            // An empty filtered list skips the loop and produces an empty collection.
            List<ScheduleLogModel> models = new List<ScheduleLogModel>();
            for (int i = 0; i < list.Count; i++)
            {
                ScheduleLogModel model = new ScheduleLogModel();
                // IsLaster is true only for the final index, which after the descending sort is
                // the oldest entry. With three entries, only i = 2 gets true.
                model.IsLaster = list.Count - 1 == i;
                model.ModifyTime = list[i].OperationTime;
                model.Name = list[i].OperationName;

                // The operation type is stored as an int and cast back to ScheduleOperateEnum to
                // choose the state code and text.
                switch ((ScheduleOperateEnum)list[i].OperationType)
                {
                    case ScheduleOperateEnum.Undone:
                        // Undone maps to state 1, the same value as ScheduleStates.Undone.
                        model.State = 1;
                        model.Content = $"标记为未完成";
                        break;
                    case ScheduleOperateEnum.Done:
                        model.Content = $"标记为已完成";
                        // Done maps to state 2, the same value as ScheduleStates.Done.
                        model.State = 2;
                        break;
                    default:
                        model.State = 0;
                        break;

                }

                models.Add(model);
            }

            // A new collection is built on each hover instead of editing the existing one.
            LogList = new ObservableCollection<ScheduleLogModel>(models);
        }

        /// <summary>
        /// 派发记录鼠标移入
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tb_send_MouseEnter(object sender, MouseEventArgs e)
        {
            // The id is resolved the same way as for the log list, and a blank id again leaves
            // SendList unchanged.
            string testCloudId = GetCloudScheduleId();
            if (string.IsNullOrWhiteSpace(testCloudId))
            {
                return;
            }
            var list = EvroNix.DataSynchronization.SynchManage.Instance.GetScheduleLog(testCloudId);
            // Keeps only Send and Cancel operations, newest first, so the send history is kept
            // separate from the done/undone history.
            list = list.FindAll(x => x.OperationType == (int)ScheduleOperateEnum.Send ||
               x.OperationType == (int)ScheduleOperateEnum.Cancel).OrderByDescending(x => x.OperationTime).ToList();

            List<ScheduleLogModel> models = new List<ScheduleLogModel>();
            for (int i = 0; i < list.Count; i++)
            {
                ScheduleLogModel model = new ScheduleLogModel();
                // As in the log handler, only the last (oldest) item is flagged.
                model.IsLaster = list.Count - 1 == i;
                model.ModifyTime = list[i].OperationTime;
                model.Name = list[i].OperationName;

                switch ((ScheduleOperateEnum)list[i].OperationType)
                {
                    case ScheduleOperateEnum.Send:
                        // Send takes state 2. The entry's Content is placed in the text, so a
                        // Content of "A" produces "派发了事项给A".
                        model.State = 2;
                        model.Content = $"派发了事项给{list[i].Content}";
                        break;
                    case ScheduleOperateEnum.Cancel:
                        // Cancel takes state 1, with Content placed the same way, for example
                        // "取消了A的事项".
                        model.State = 1;
                        model.Content = $"取消了{list[i].Content}的事项";
                        break;
                    default:
                        model.State = 0;
                        break;

                }

                models.Add(model);
            }

            // Replaces the whole collection, like LogList in the other handler.
            SendList = new ObservableCollection<ScheduleLogModel>(models);

        }

        private void Popup_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Marking the preview event handled stops the bubbling right-button-down from reaching
            // handlers that did not register for handled events.
            e.Handled = true;
        }


        /// <summary>
        /// 获取数据
        /// </summary>
        /// <returns></returns>
        private string GetCloudScheduleId()
        {
            // Stays null when DataContext is neither of the two model types, and callers treat
            // that as "nothing to load".
            string cloudScheduleId = null;

            var model = this.DataContext as TextInfoModel;
            if (model != null)
            {
                cloudScheduleId = model.CloudScheduleId;
            }

            // This check runs after the TextInfoModel check. If DataContext matched both casts,
            // the ScheduleModel value would overwrite the one read above.
            var scheduleModel = this.DataContext as ScheduleModel;

            if (scheduleModel != null)
            {
                cloudScheduleId = scheduleModel.CloudScheduleId;
            }

            return cloudScheduleId;
        }

        /// <summary>
        /// 屏蔽节点事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Setting Handled stops the left-button-down from bubbling further up, so ancestor
            // elements' ordinary handlers do not receive the click.
            e.Handled = true;
        }
    }
}
