/*
 * Turns event-bus messages into queued desktop alerts. Register keeps a LightMessageWindow alive,
 * starts one background consumer and subscribes ShowMessageAlterEventEventHandler, which copies
 * each supported argument into a display model and enqueues it. The consumer passes items to
 * AddMessage one at a time, 400 ms apart. On the UI thread, AddMessage either builds the single
 * shared HDesktopAlert and wires its callbacks or appends to the one already open. The callbacks
 * act on the current item, call the synchronisation service, publish read-state changes and then
 * step the alert on with NextExecute.
 */
using System;
using System.Threading;
using Miverio.IA.Client.Common;
using Telerik.Windows.Controls;
using System.Collections.Generic;
using System.Windows;
using System.Collections.Concurrent;
using System.IO;
using System.IO.Pipes;
using System.Threading.Tasks;
using EvroNix.Quartz;

namespace EvroNix.Messages
{
    /// 消息弹出窗体管理器
    public class MessageHelper
    {
        /// <summary>
        /// One manager, placed at the bottom-right of the screen, shared by every alert shown here.
        /// </summary>
        private static RadDesktopAlertManager desktopAlertManager = new RadDesktopAlertManager(AlertScreenPosition.BottomRight, 5.0);
        private static ConcurrentQueue<object> MessageConsumeQueue;
        private static AutoResetEvent msgConsumeEvent;
        /// <summary>
        /// At most one alert is open at a time; null means the next AddMessage must build a new
        /// one.
        /// </summary>
        private static HDesktopAlert alert = null;
        /// <summary>
        /// 仅用于启动的产品管理器初始化方法，保证消息中心产品管理器是可用的
        /// </summary>
        public static void Register()
        {
            #region 加载消息提醒常驻内存

            // Construction subscribes the window to LightMessageEvent, and Show followed by Hide
            // gives it a native window without leaving it on screen.
            LightMessageWindow userControl = new LightMessageWindow();
            userControl.Show();
            userControl.Hide();

            #endregion
            // The consumer is created before subscribing, because the handler drops events while
            // the queue is still null.
            MessageConsumerInit();
            MessageEventBus.Instance.Subscribe(MessageTokens.ShowMessageAlterEvent, ShowMessageAlterEventEventHandler);
            // 伙伴的新版本下载完成（DesktopAlertArgs）
            MessageEventBus.Instance.Subscribe(MessageTokens.VersionDownLoadedEvent, ShowMessageAlterEventEventHandler);
        }

        private static void AddMessage(List<object> datas)
        {
            try
            {
                // A null or empty batch shows nothing and creates no alert.
                if (datas == null || datas.Count == 0)
                {
                    return;
                }
                // BeginInvoke only queues the work, so the catch below covers scheduling;
                // exceptions raised inside the lambda happen later on the UI thread.
                Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal,
                new Action(() =>
                {

                    if (alert == null)
                    {
                        alert = new HDesktopAlert();
                        // The passed list becomes the alert's own ShowDates, and later batches are
                        // appended to it with AddRange.
                        alert.ShowDates = datas;
                        // Closing through the manager and clearing the field go together; without
                        // the null, later messages would be appended to an alert no longer on
                        // screen.
                        alert.HDesktopAlertClosed += () =>
                        {
                            desktopAlertManager.CloseAlert(alert as RadDesktopAlert, true);

                            alert = null;
                        };
                        // The callbacks read the static field rather than a captured local, so
                        // they act on whatever alert the field holds when they run.
                        alert.HDesktopAlertViewDetial += () =>
                        {
                            try
                            {
                                // Chart alerts open the diagram, mark it read, ask the
                                // BrainMapPipe server to show itself and then advance; schedule
                                // reminders only open the schedule and leave the alert on the same
                                // item.
                                if (alert?.CurrentShowData is HDesktopAlertShowDataModel model)
                                {
                                    string diagramId = (alert.CurrentShowData as HDesktopAlertShowDataModel)?.DiagramId;

                                    MessageEventBus.Instance.Publish(
                                        MessageTokens.OpenChart, null, new MessageEventArgs { Argument = diagramId });

                                    MessageEventBus.Instance.Publish(
                                        MessageTokens.MessageChangeRead, null, new MessageEventArgs { Argument = model.DiagramId });

                                    // Connect has no timeout, so the write runs off the UI thread
                                    // and waits there until a server named BrainMapPipe accepts.
                                    Task.Run(() =>
                                    {
                                        try
                                        {
                                            using (var pipeClient = new NamedPipeClientStream("BrainMapPipe"))
                                            {
                                                pipeClient.Connect();
                                                using (StreamWriter writer = new StreamWriter(pipeClient))
                                                {
                                                    writer.AutoFlush = true;
                                                    writer.WriteLine("show");
                                                }
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            ExceptionHelper.CatchAndLog(ex);
                                        }
                                    });
                                    // Advancing does not wait for the pipe write, which may still
                                    // be waiting for a server.
                                    alert.NextExecute();
                                }
                                else if (alert?.CurrentShowData is MessageAlertRemindTimeModel msg)
                                {
                                    //提醒打开日程
                                    EvroNix.Schedules.ScheduleManage.OpenDetailView(msg.ScheduleId);
                                }
                            }
                            catch (Exception ex)
                            {
                                ExceptionHelper.CatchAndLog(ex);
                            }
                        };

                        alert.HDesktopAlertRefuse += () =>
                        {
                            try
                            {
                                // Refuse, agree and I-know all set MsgState to 2; ActionState is 2
                                // for refuse and 1 for the other two, and the read event carries
                                // Source 2, Source 1 or no Source respectively. Other item types
                                // are ignored, and the alert does not move.
                                if (alert.CurrentShowData is MessageAlertShowDataModel model)
                                {
                                    model.MsgState = 2;
                                    model.ActionState = 2;
                                    EvroNix.DataSynchronization.SynchManage.Instance.RefuseFriend(model.FromAccountID, model.MessageId);
                                    MessageEventBus.Instance.Publish(
                                        MessageTokens.MessageChangeRead, null, new MessageEventArgs { Argument = model.MessageId, Source = 2 });
                                    alert.NextExecute();
                                }
                            }
                            catch (Exception ex)
                            {
                                ExceptionHelper.CatchAndLog(ex);
                            }
                        };

                        alert.HDesktopAlertAgree += () =>
                        {
                            try
                            {
                                if (alert.CurrentShowData is MessageAlertShowDataModel model)
                                {
                                    model.MsgState = 2;
                                    model.ActionState = 1;
                                    EvroNix.DataSynchronization.SynchManage.Instance.AgreeFriend(model.FromAccountID, model.MessageId);
                                    // The friend list is re-synced right after the agreement call,
                                    // and the async sync is not awaited here.
                                    EvroNix.DataSynchronization.SynchManage.Instance.SyncFriendAloneAsync();
                                    MessageEventBus.Instance.Publish(
                                        MessageTokens.MessageChangeRead, null, new MessageEventArgs { Argument = model.MessageId, Source = 1 });
                                    alert.NextExecute();
                                }
                            }
                            catch (Exception ex)
                            {
                                ExceptionHelper.CatchAndLog(ex);
                            }
                        };

                        alert.HDesktopAlertIknow += () =>
                        {
                            try
                            {
                                if (alert.CurrentShowData is MessageAlertShowDataModel model)
                                {
                                    model.MsgState = 2;
                                    model.ActionState = 1;
                                    // Unlike agree and refuse, no friend call is made here; the
                                    // message is set to state 2 directly.
                                    EvroNix.DataSynchronization.SynchManage.Instance.SetMessageState(model.MessageId, 2);
                                    MessageEventBus.Instance.Publish(
                                        MessageTokens.MessageChangeRead, null, new MessageEventArgs { Argument = model.MessageId });
                                    alert.NextExecute();
                                }

                            }
                            catch (Exception ex)
                            {
                                ExceptionHelper.CatchAndLog(ex);
                            }
                        };
                    }
                    else
                    {
                        // An open alert keeps its current item; ReleaseData only refreshes the
                        // position, the total and the buttons for the longer list.
                        alert.ShowDates.AddRange(datas);
                        alert.ReleaseData();
                    }
                    alert.Click += (object o, Telerik.Windows.RadRoutedEventArgs e) =>
                    {
                    };
                    // Both branches reset the display time to 10000 ms and hand the alert to the
                    // manager again, including when it is already showing.
                    alert.ShowDuration = 10000;
                    alert.Opacity = 1;
                    desktopAlertManager.ShowAlert(alert, true);
                }));
            }
            catch (Exception ex)
            {
                ExceptionHelper.Show(ex, "AddMessage 方法执行出错");
            }

        }

        private static void MessageConsumerInit()
        {
            if (MessageConsumeQueue == null)
            {
                lock (lockObj)
                {
                    if (MessageConsumeQueue == null)
                    {
                        MessageConsumeQueue = new ConcurrentQueue<object>();
                        msgConsumeEvent = new AutoResetEvent(true);
                        // A single background loop drains the queue fully, one item per AddMessage
                        // call with a 400 ms pause between them, then sleeps on the event until a
                        // handler sets it; because the event starts signalled, the first wait
                        // returns at once. Example: three items queued together reach the UI about
                        // 0, 400 and 800 ms apart, and the second and third are appended to the
                        // alert the first one opened, if it is still open.
                        Task.Factory.StartNew(() =>
                        {
                            while (true)
                            {
                                while (MessageConsumeQueue.Count > 0)
                                {
                                    if (MessageConsumeQueue.TryDequeue(out var message))
                                    {

                                        // Each item gets its own list; when no alert is open, that
                                        // list becomes the new alert's ShowDates.
                                        AddMessage(new List<object> { message });

                                        Thread.Sleep(400);
                                    }
                                }
                                if (!msgConsumeEvent.WaitOne())
                                {
                                    break;
                                }
                            }
                        });
                    }
                }
            }
        }
        /// <summary>
        /// Static initialisers run before any static method, so this lock exists even though it is
        /// declared after its first use.
        /// </summary>
        private static object lockObj = new object();

        private static void ShowMessageAlterEventEventHandler(object sender, MessageEventArgs args)
        {

            // Argument types are tried in order: DesktopAlertArgs, then MessageAlertShowDataModel,
            // then MessageRemindTimeModel; anything else is ignored.
            if (args.Argument != null)
            {
                DesktopAlertArgs alertArgs = args.Argument as DesktopAlertArgs;
                if (alertArgs != null)
                {
                    // Fields are copied into a new display model, so the queued item is a separate
                    // object from the publisher's argument; ShowFileName is the argument's
                    // ToString text.
                    var model = new HDesktopAlertShowDataModel
                    {
                        ShowFileName = args.Argument.ToString(),
                        UploadTime = alertArgs.MessageDate,
                        MessageDate = alertArgs.MessageDate,
                        ActionName = alertArgs.ActionName,
                        UserName = alertArgs.UserName,
                        Version = alertArgs.Version,
                        ProjectName = alertArgs.ProjectName,
                        Avatar = alertArgs.Avatar,
                        DiagramId = alertArgs.DiagramId
                    };
                    // The first two branches return after enqueuing; while the queue is still
                    // null, the code falls through to the later type checks.
                    if(MessageConsumeQueue!=null)
                            
                    {
                        MessageConsumeQueue.Enqueue(model);
                        msgConsumeEvent.Set();
                        return;
                    }

                }

            }

            if (args.Argument != null)
            {
                MessageAlertShowDataModel data = args.Argument as MessageAlertShowDataModel;
                if (data != null)
                {
                    // Same copy pattern: the alert callbacks later set MsgState and ActionState on
                    // this copy, not on the published object.
                    var model = new MessageAlertShowDataModel
                    {
                        MessageId = data.MessageId,
                        ActionState = data.ActionState,
                        ActionType = data.ActionType,
                        CreateTime = data.CreateTime,
                        DataState = data.DataState,
                        Msg = data.Msg,
                        MsgState = data.MsgState,
                        TargetId = data.TargetId,
                        VersionId = data.VersionId,
                        FromAccountID = data.FromAccountID,
                        ToAccountID = data.ToAccountID
                    };
                    if (MessageConsumeQueue != null)
                    {
                        MessageConsumeQueue.Enqueue(model);
                        msgConsumeEvent.Set();
                        return;
                    }
                }
            }

               

            //日程提醒时间到
            if (args.Argument != null)
            {
                MessageRemindTimeModel data = args.Argument as MessageRemindTimeModel;
                if (data != null)
                {
                    var model = new MessageAlertRemindTimeModel
                    {
                        FromAccountID = data.FromAccountID,
                        ScheduleId = data.ScheduleId,
                        DataState = data.DataState,
                        MsgState = data.MsgState,
                        CreateTime = data.CreateTime,
                        ToAccountID = data.ToAccountID,
                        Msg = data.RemindMsg + "【" + data.ScheduleName + "】"
                    };
                    if (MessageConsumeQueue != null)
                    {
                        MessageConsumeQueue.Enqueue(model);
                        msgConsumeEvent.Set();
                    }
                }
            }
        }
    }
}
