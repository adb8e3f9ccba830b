/*
 * Backs the detail view of one schedule item. It unpacks a ScheduleDto into bindable state:
 * participants, attachments, reminder text, status and percentage. Commands let the view edit that
 * state, and CloseCallback receives a rebuilt DTO together with the button kind that closed the
 * view. The participant and attachment collections each end with a placeholder entry ("-999" ids,
 * Source -999), which GetScheduleDto, IsOnlyOneUser and JudgeFileUploading filter out. Status
 * changes go through SetSAP, which keeps ScheduleState, the base State integer, Percentage, the
 * label text and LastState in step. Attachment deletions are queued until OK, while picked files
 * upload at once and are registered on OK.
 */
using System;
using System.Windows.Input;
using RelationshipDepict.Dto;
using System.Collections.ObjectModel;
using EvroNix.Schedules.ReadOnly.Model;
using EvroNix.AttachFileManage;
using EvroNix.DataSynchronization;
using EvroNix.Schedules.ReadOnly.Controls;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using EvroNix.Controls;
using EvroNix.Windows;
using MessageEventArgs = Miverio.IA.Client.Common.MessageEventArgs;
using System.Windows;
using Miverio.IA.Client.Common;
using System.Threading.Tasks;
using Miverio.IA.Infrastructure.Core;
using Miverio.IA.WebApiClient.Model;
using RelationshipDepict.Interface;
using EvroNix.Schedules.ReadOnly.Interface;
using EvroNix.Web.Contract.Dto;
using System.IO;

namespace EvroNix.Schedules.ReadOnly.View
{
    using AttachFileManage = global::EvroNix.AttachFileManage.AttachFileManage;
    /// <summary>
    /// Several members here share names with base members. Description and Position write through
    /// to the base. Participants is a separate ObservableCollection of SyncScheduleParticipant,
    /// distinct from base.Participants, which holds ScheduleParticipantDto items. The delete paths
    /// in this class remove a user from both lists.
    /// </summary>
    public class ScheduleDetailViewModel : ScheduleViewModel, IScheduleTime
    {
        #region 参数

        private SyncUserModel _Operator;
        private ScheduleStates _ScheduleState;
        private string _ScheduleStateStr;
        private DateTime _SendTime;
        private bool _CanEdit;
        private string _Description;
        private string _Position;
        private bool _HasRemindTime;
        private string _RemindTimeStr;

        /// <summary>
        /// The bound participant list. After construction and after an appointment it always ends
        /// with one placeholder participant whose ids are "-999".
        /// </summary>
        private ObservableCollection<SyncScheduleParticipant> _Participants = new ObservableCollection<SyncScheduleParticipant>();
        /// <summary>
        /// The bound attachment list. It ends with a placeholder whose Source is -999, and newly
        /// picked files are inserted just before it.
        /// </summary>
        private ObservableCollection<AttachFileInfoModel> _AttachFiles = new ObservableCollection<AttachFileInfoModel>();
        private bool _IsUploadingFile;
        private SyncUserModel _Creator;
        /// <summary>
        /// Files picked during this session. OkCommandExecute matches them by Id against
        /// AttachFiles and registers only those that finished uploading.
        /// </summary>
        private List<AttachFileInfoModel> newFiles = new List<AttachFileInfoModel>();//新增的文件
        /// <summary>
        /// Deletions the user confirmed. They are only carried out against the service, the cloud
        /// and the disk when OK runs; Cancel leaves them undone.
        /// </summary>
        private List<AttachFileInfoModel> deleteFiles = new List<AttachFileInfoModel>();

        #endregion


        #region 加载默认时分秒

        /// <summary>
        /// Fallback times used by SetOrderTime when a date has no start time (09:00) or no end time
        /// (19:00).
        /// </summary>
        private TimeSpan StartDefault = new TimeSpan(09, 00, 00);
        private TimeSpan EndDefault = new TimeSpan(19, 00, 00);

        #endregion

        /// <summary>
        /// Initialization order matters here. The collections are filled first, then InitCommand
        /// creates the commands, and SetSAP runs last so the status label comes from the loaded
        /// state and the current Percentage.
        /// </summary>
        public ScheduleDetailViewModel(ScheduleDto dto, Action<ScheduleDto, BtnExecute> CloseCallback)
            : base(dto, false)
        {
            this.CloseCallback = CloseCallback;
            // The creator is looked up by sync id, and the same object becomes both Creator and
            // Operator.
            SyncUserModel Creator = (SyncUserModel)(object)SynchManage.Instance.FindBySyncId(dto.Creator);
            // Every line feed is removed from the stored name.
            Name = dto.Name.Replace("\n", "");

            // Going through the property rather than the field also raises StateIsDone and copies
            // the value into the base State integer.
            ScheduleState = (ScheduleStates)dto.State;
            this.Creator = Creator;
            Operator = Creator;
            Description = dto.Description;
            Position = dto.Position;
            foreach (ScheduleParticipantDto pdto in dto?.Participants)
            {
                Participants.Add(new SyncScheduleParticipant(pdto));
            }
            // The placeholder goes after all real participants, so it stays last.
            Participants.Add(new SyncScheduleParticipant() { SyncId = "-999", UserId = "-999", Id = "-999" });



            // The reminder list and its text are rebuilt from the DTO. With reminders named A and
            // B, RemindTimeStr becomes "A" and then "A，B", and its setter also sets HasRemindTime.
            this.RemindTimeModels.Clear();
            this.RemindTimeStr = string.Empty;
            foreach (RemindTimeDto dtoRemindTime in dto?.RemindTimeDtos)
            {
                RemindTimeModel rmModel = dtoRemindTime.MapTo<RemindTimeModel>();
                this.RemindTimeModels.Add(rmModel);
                this.RemindTimeStr += (string.IsNullOrWhiteSpace(this.RemindTimeStr) ? "" : "，") + rmModel.ViewName;
            }
            if (dto.ScheduleFiles != null)
            {
                foreach (FileInfoDTO fdto in dto?.ScheduleFiles)
                {
                    AttachFiles.Add(new AttachFileInfoModel(fdto));
                }
            }
            // The attachment placeholder is added after the real files. Uploads rely on it being
            // last.
            AttachFiles.Add(new AttachFileInfoModel() { Source = -999 });

            // For a schedule received from someone else, SendTime is taken from the current user's
            // participant entry. If that entry is not found, SendTime keeps its default value.
            if (!IsSendByMe)
            {
                SyncScheduleParticipant sdpo = Participants.ToList().Find(x => x.UserId == SystemContext.User.UserID);
                if (sdpo != null)
                {
                    SendTime = sdpo.CreateTime;
                }
            }
            InitCommand();
            SetSAP(ScheduleState);
            // Removing the handler before adding it means a handler that is already attached is
            // not attached twice. Dispose removes it again.
            AttachFileManage.Instance.FileUploadFinishEvent -= FileUploadFinishEvent;
            AttachFileManage.Instance.FileUploadFinishEvent += FileUploadFinishEvent;
        }


        /// <summary>
        /// Replaces the bound participants with the appointment dialog's result. The dialog's own
        /// placeholder is dropped and a fresh one is appended, so exactly one placeholder ends the
        /// list.
        /// </summary>
        private void ScheduleAppointOkCommandExecute(object obj)
        {
            ScheduleAppoint scheduleAppoint = obj as ScheduleAppoint;
            if (scheduleAppoint != null)
            {

                // This assigns a new collection through the setter, which raises Participants for
                // the view; base.Participants is not touched here.
                this.Participants = new ObservableCollection<SyncScheduleParticipant>(scheduleAppoint.NewParticipants.Where(a => a.SyncId != "-999"));
                this.Participants.Add(new SyncScheduleParticipant() { SyncId = "-999", UserId = "-999", Id = "-999" });
                MessageEventBus.Instance.Publish(MessageTokens.ByryingPoint, null, new MessageEventArgs() { Argument = new Miverio.IA.Client.Common.HCommandTracking() { ModuleType = "事项", EventOpera = "事项详情", OperaType = "添加参与人" } });
            }
        }

        #region 命令

        /// <summary>
        /// 关闭回调的函数句柄
        /// </summary>
        public Action<ScheduleDto, BtnExecute> CloseCallback { get; set; }
        /// <summary>
        /// Creates every command instance. It must run before the view binds, because until then
        /// the command properties are null.
        /// </summary>
        private void InitCommand()
        {
            OkCommand = new HCommand(OkCommandExecute);
            CancelCommand = new HCommand(CancelCommandExecute);
            ScheduleDelCommand = new HCommand(ScheduleDelCommandExecute);
            ScheduleQuitCommand = new HCommand(ScheduleQuitCommandExecute);
            ScheduleAbortCommand = new HCommand(ScheduleAbortCommandExecute);
            ScheduleDoneCommand = new HCommand(ScheduleDoneCommandExecute);
            ScheduleStateChangedCommand = new LimitCommand(ScheduleStateChangedCommandExecute);
            SchedulePercentageChangedCommand = new HCommand(SchedulePercentageChangedCommandExecute);
            ScheduleDelUserCommand = new HCommand(ScheduleDelUserCommandExecute);
            ScheduleDelFileCommand = new HCommand(ScheduleDelFileCommandExecute);
            FileUploadCommand = new HCommand(FileUploadCommandExecute);
            FileOpenCommand = new HCommand(FileOpenCommandExecute);
            ScheduleAppointOkCommand = new HCommand(ScheduleAppointOkCommandExecute);
            TimePickerOkCommand = new HCommand(TimePickerOkCommandExecute);
            StopLoadCommand = new HCommand(StopLoadCommandExecute);
            LoadFailCommand = new HCommand(LoadFailCommandExecute);
        }
        public ICommand ScheduleAbortCommand { get; set; }
        public ICommand ScheduleDoneCommand { get; set; }
        public ICommand SchedulePercentageChangedCommand { get; set; }
        public ICommand ScheduleDelUserCommand { get; set; }
        public ICommand ScheduleDelFileCommand { get; set; }
        public ICommand CancelCommand { get; set; }
        public ICommand OkCommand { get; set; }

        public ICommand ScheduleAppointOkCommand { get; set; }

        public ICommand FileUploadCommand { get; set; }
        public ICommand FileOpenCommand { get; set; }
        public ICommand StopLoadCommand { get; set; }
        public ICommand LoadFailCommand { get; set; }



        /// <summary>
        /// Saves the schedule. It first performs the queued deletions, then registers and announces
        /// the new uploaded files, then hands the DTO to CloseCallback with Save. Any exception is
        /// shown with a save-failed message, and the callback is skipped.
        /// </summary>
        private void OkCommandExecute(object obj)
        {
            try
            {
                if (Participants.Count == 0)
                {
                    ScheduleState = ScheduleStates.None;
                }
                // Each queued deletion goes through DeleteFile, which logs its own failures, so
                // one bad file does not stop the rest.
                foreach (AttachFileInfoModel item in deleteFiles)
                {
                    DeleteFile(item);
                }

                //如果添加附件也取消了，那就没事了。 后面不用添加啦 202120518
                List<AttachFileInfoModel> newfiles = AttachFiles?.Where(a => !string.IsNullOrEmpty(a.CloudFileId)
                && newFiles.Any(b => b.Id == a.Id)).ToList();
                // newfiles holds only items that are still in AttachFiles, have a CloudFileId and
                // were picked in this session. A file that was picked and then removed, or whose
                // upload never finished, is skipped.
                if (newfiles?.Count > 0)
                {

                    foreach (AttachFileInfoModel item in newfiles)
                    {
                        AttachFileManage.Instance.AddAttachFile(item);
                    }
                    //预处理完成，推送消息
                    foreach (AttachFileInfoModel item in newfiles)
                    {
                        // A clone is published rather than the bound item, so subscribers get a
                        // separate object.
                        MessageEventBus.Instance.Publish(MessageTokens.AddAttachFileEvent, this, new MessageEventArgs() { Argument = item.Clone() });
                    }
                }

                // The DTO is built after the file steps, and GetScheduleDto leaves out both
                // placeholders.
                CloseCallback?.Invoke(GetScheduleDto(), BtnExecute.Save);
                MessageEventBus.Instance.Publish(MessageTokens.ByryingPoint, null, new MessageEventArgs() { Argument = new Miverio.IA.Client.Common.HCommandTracking() { ModuleType = "事项", EventOpera = "事项详情", OperaType = "保存事项" } });
            }
            catch (Exception ex)
            {
                ExceptionHelper.Show(ex, "保存失败");
            }
        }

        /// <summary>
        /// Closes without saving. Queued deletions are dropped and uploaded new files are not
        /// registered, but the current DTO is still passed with Cancel.
        /// </summary>
        private void CancelCommandExecute(object obj)
        {
            CloseCallback?.Invoke(GetScheduleDto(), BtnExecute.Cancel);
            MessageEventBus.Instance.Publish(MessageTokens.ByryingPoint, null, new MessageEventArgs() { Argument = new Miverio.IA.Client.Common.HCommandTracking() { ModuleType = "事项", EventOpera = "事项详情", OperaType = "取消编辑" } });
        }
        /// <summary>
        /// Deletes the schedule only after the user confirms.
        /// </summary>
        private void ScheduleDelCommandExecute(object obj)
        {
            if (true == VTAMessageBox.ShowConfirm("确认删除事项任务？", DialogInfoTypes.Confirmation))
            {
                //删除任务,推送计划任务消息
                base.IsDeleted = true;
                // IsDeleted is set on the line above before any DTO is built, so both the pushed
                // DTO and the callback DTO carry it.
                ScheduleManage.PushScheduleChanged(this.GetScheduleDto(), ScheduleOperateEnum.Delete);
                CloseCallback?.Invoke(GetScheduleDto(), BtnExecute.Delete);
                MessageEventBus.Instance.Publish(MessageTokens.ByryingPoint, null, new MessageEventArgs() { Argument = new Miverio.IA.Client.Common.HCommandTracking() { ModuleType = "事项", EventOpera = "事项详情", OperaType = "删除事项" } });
            }
        }
        /// <summary>
        /// Lets the current user leave the schedule. This is refused when IsOnlyOneUser is true,
        /// meaning only one real participant remains.
        /// </summary>
        private void ScheduleQuitCommandExecute(object obj)
        {
            if (IsOnlyOneUser)
            {
                //当前事项只剩一人！
                VTAMessageBox.ShowInfo("当前事项只剩一人，不能退出！", DialogInfoTypes.Hit);
                return;
            }
            if (true == VTAMessageBox.ShowConfirm("确认退出事项任务？", DialogInfoTypes.Confirmation))
            {
                // The current user is removed from both participant lists before the Exit change
                // is pushed, so the pushed DTO no longer contains them.
                DelUserOfParticipants(SystemContext.User?.UserID);
                ScheduleManage.PushScheduleChanged(this.GetScheduleDto(), ScheduleOperateEnum.Exit);
                CloseCallback?.Invoke(GetScheduleDto(), BtnExecute.Quit);
                MessageEventBus.Instance.Publish(MessageTokens.ByryingPoint, null, new MessageEventArgs() { Argument = new Miverio.IA.Client.Common.HCommandTracking() { ModuleType = "事项", EventOpera = "事项详情", OperaType = "退出事项" } });
            }
        }

        /// <summary>
        /// Saves the current State as LastState before aborting. This lets
        /// ScheduleStateChangedCommandExecute restore it later.
        /// </summary>
        private void ScheduleAbortCommandExecute(object obj)
        {
            this.LastState = State;
            SetSAP(ScheduleStates.Abort);
            MessageEventBus.Instance.Publish(MessageTokens.ByryingPoint, null, new MessageEventArgs() { Argument = new Miverio.IA.Client.Common.HCommandTracking() { ModuleType = "事项", EventOpera = "事项详情", OperaType = "中止事项" } });
        }

        /// <summary>
        /// A checked CheckBox forces Done at 100%, and an unchecked one forces Undone at 0%. Any
        /// other sender does nothing.
        /// </summary>
        private void ScheduleDoneCommandExecute(object obj)
        {
            CheckBox ck = obj as CheckBox;
            if (ck != null)
            {
                if (ck.IsChecked == true)
                {
                    SetSAP(ScheduleStates.Done, 100);
                    return;
                }
                SetSAP(ScheduleStates.Undone, 0);
            }
        }
        /// <summary>
        /// Toggles the status. Undone or Progress becomes Done at 100%, Done becomes Undone at 0%,
        /// and Abort returns to LastState. Example: a schedule at Progress 40% is aborted, which
        /// stores LastState = Progress. Toggling then calls SetSAP(Progress) with the current
        /// Percentage, so it returns to Progress 40%.
        /// </summary>
        private void ScheduleStateChangedCommandExecute(object obj)
        {
            switch (ScheduleState)
            {
                case ScheduleStates.None:
                    break;
                case ScheduleStates.Undone:
                case ScheduleStates.Progress:
                    SetSAP(ScheduleStates.Done, 100);
                    break;
                case ScheduleStates.Done:
                    SetSAP(ScheduleStates.Undone, 0);
                    break;
                case ScheduleStates.Abort:
                    // A LastState of 0 means nothing was recorded, so Abort falls back to Undone
                    // at 0%.
                    if (LastState != 0)
                    {
                        SetSAP((ScheduleStates)LastState);
                        return;
                    }
                    SetSAP(ScheduleStates.Undone, 0);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Derives the state from the chosen percentage: 0 gives Undone, 100 gives Done and
        /// anything else gives Progress. Selecting 50 gives Progress with a tracking label of state
        /// text followed by "50%". A value that does not parse as an integer changes nothing.
        /// </summary>
        private void SchedulePercentageChangedCommandExecute(object obj)
        {
            MiverioComboBox ck = obj as MiverioComboBox;
            if (ck != null)
            {
                if (int.TryParse(ck.SelectedValue?.ToString(), out int per))
                {
                    this.Percentage = per;
                    if (per == 0)
                    {
                        SetSAP(ScheduleStates.Undone, per);
                    }
                    else if (per == 100)
                    {
                        SetSAP(ScheduleStates.Done, per);
                    }
                    else
                    {
                        SetSAP(ScheduleStates.Progress, per);
                    }
                    ByryingPoint(ScheduleState, Percentage);
                }
            }
        }
        private void ScheduleDelUserCommandExecute(object obj)
        {
            SyncScheduleParticipant ssp = obj as SyncScheduleParticipant;
            if (ssp != null)
            {
                // The participant is removed from the bound collection, and IsOnlyOneUser is
                // raised because its result may have changed.
                if (Participants.Contains(ssp))
                {
                    Participants.Remove(ssp);
                    OnPropertyChanged("IsOnlyOneUser");
                }
                // The matching DTO in base.Participants is found by UserId, not by reference,
                // because that list holds different objects.
                var iIndex = base.Participants.FindIndex(x => x.UserId == ssp.UserId);
                if (iIndex >= 0)
                {
                    base.Participants.RemoveAt(iIndex);
                }
                if (Participants.Count == 0)
                {
                    ScheduleState = ScheduleStates.None;
                }
                MessageEventBus.Instance.Publish(MessageTokens.ByryingPoint, null, new MessageEventArgs() { Argument = new Miverio.IA.Client.Common.HCommandTracking() { ModuleType = "事项", EventOpera = "事项详情", OperaType = "移除参与人" } });
            }
        }

        /// <summary>
        /// The user confirms before the sender is even checked. The file is then taken out of both
        /// lists, and its real deletion is deferred to OK.
        /// </summary>
        private void ScheduleDelFileCommandExecute(object obj)
        {
            if (true != VTAMessageBox.ShowConfirm("确认删除附件？", DialogInfoTypes.Confirmation))
            {
                return;
            }
            AttachFileInfoModel file = obj as AttachFileInfoModel;
            if (file != null)
            {
                try
                {
                    deleteFiles.Add(file);
                    if (AttachFiles.Contains(file))
                    {
                        AttachFiles.Remove(file);
                    }
                    // The base ScheduleFiles list is matched by Id, since it holds separate
                    // objects from AttachFiles.
                    var iIndex = ScheduleFiles.FindIndex(x => x.Id == file.Id);
                    if (iIndex >= 0)
                    {
                        this.ScheduleFiles.RemoveAt(iIndex);
                    }
                    // Removing a file that was still uploading can clear IsUploadingFile.
                    JudgeFileUploading();

                    MessageEventBus.Instance.Publish(MessageTokens.ByryingPoint, null, new MessageEventArgs() { Argument = new Miverio.IA.Client.Common.HCommandTracking() { ModuleType = "事项", EventOpera = "事项详情", OperaType = "删除附件" } });
                }
                catch (Exception ex)
                {
                    ExceptionHelper.CatchAndLog(ex);
                }


            }
        }

        /// <summary>
        /// Picks files, tags each with this schedule's identifiers and Source 2, and shows them at
        /// once. It then uploads them one after another. Because this is async void, exceptions
        /// cannot reach the caller.
        /// </summary>
        private async void FileUploadCommandExecute(object obj)
        {
            List<AttachFileInfoModel> files = AttachFileManage.Instance.SelectFiles(true);

            if (files?.Count > 0)
            {
                // The flag is raised before any upload starts. JudgeFileUploading lowers it once
                // every real file has a cloud id and a finished state.
                IsUploadingFile = true;
            }
            foreach (AttachFileInfoModel file in files)
            {
                file.NodeId = this.NodeId;
                file.MasterDiagramId = this.MasterDiagramId;
                file.DiagramId = this.DiagramId;
                file.ScheduleId = this.ScheduleId;
                file.Source = 2;

                // Inserting at Count - 1 keeps the placeholder last. For [a, placeholder], Count
                // is 2, the insert goes at 1 and the list becomes [a, new, placeholder].
                AttachFiles.Insert(AttachFiles.Count - 1, file);
                newFiles.Add(file);



            }
            // Uploads are awaited one by one, and the flag is recomputed after each.
            foreach (AttachFileInfoModel file in files)
            {
                await AttachFileManage.Instance.UploadFileToCloudAsync(file);
                JudgeFileUploading();
            }
            if (files.Count > 0)
            {
                MessageEventBus.Instance.Publish(MessageTokens.ByryingPoint, null, new MessageEventArgs() { Argument = new Miverio.IA.Client.Common.HCommandTracking() { ModuleType = "事项", EventOpera = "事项详情", OperaType = "插入附件" } });
            }
        }

        /// <summary>
        /// Hands the file to the shared manager to download and open; a sender that is not an
        /// attachment is ignored.
        /// </summary>
        private void FileOpenCommandExecute(object obj)
        {
            AttachFileInfoModel file = obj as AttachFileInfoModel;
            if (file != null)
            {
                AttachFileManage.Instance.DownloadAndOpenFile(file);
            }
        }
        /// <summary>
        /// Applies the date picker's result. The parameter must be an object array of two items
        /// whose second item is the HDateTimePicker. An invalid range returns before anything is
        /// changed or tracked.
        /// </summary>
        private void TimePickerOkCommandExecute(object obj)
        {
            if (obj is object[] oArray)
            {
                if (oArray.Length == 2)
                {
                    if (oArray[1] is HDateTimePicker datetimePikcer)
                    {
                        if (datetimePikcer.BeginDate != null && datetimePikcer.EndDate != null)
                        {
                            // Rejects a begin date after the end date.
                            if (datetimePikcer.BeginDate.Value > datetimePikcer.EndDate.Value)
                            {
                                return; //报错正确时间范围！
                            }
                            // On the same day, a begin time after the end time is rejected; a
                            // missing time skips this check.
                            if (datetimePikcer.BeginDate == datetimePikcer.EndDate)
                            {
                                if (datetimePikcer.BeginTime != null)
                                    if (datetimePikcer.EndTime != null)
                                    {
                                        if (datetimePikcer.BeginTime.Value > datetimePikcer.EndTime.Value)
                                        {
                                            return; //报错正确时间范围！
                                        }
                                    }


                            }
                        }
                        // In single-date mode the same time-order check applies to the one date.
                        if (datetimePikcer.OneDate != null)
                        {
                            if (datetimePikcer.BeginTime != null)
                                if (datetimePikcer.EndTime != null)
                                {
                                    if (datetimePikcer.BeginTime.Value > datetimePikcer.EndTime.Value)
                                    {
                                        return; //报错正确时间范围！
                                    }
                                }
                        }
                        // All five date and time fields are copied as they are, including nulls,
                        // so the picker's values replace the old ones completely.
                        this.OneDate = datetimePikcer.OneDate;
                        this.StartDate = datetimePikcer.BeginDate;
                        this.StartTime = datetimePikcer.BeginTime;
                        this.EndDate = datetimePikcer.EndDate;
                        this.EndTime = datetimePikcer.EndTime;
                        // Each reminder is stamped with the current user, this schedule id and
                        // object type 2 before it is stored.
                        List<RemindTimeModel> remindTimeModels = datetimePikcer.RemindTimes as List<RemindTimeModel>;
                        foreach (RemindTimeModel item in remindTimeModels)
                        {
                            item.UserId = SystemContext.User.UserID;
                            item.ObjectId = this.ScheduleId;
                            item.ObjectType = 2;
                        }
                        // RemindTimeStr is rebuilt with the same full-width comma join used in the
                        // constructor.
                        RemindTimeModels = new ObservableCollection<RemindTimeModel>(remindTimeModels);
                        RemindTimeStr = string.Empty;
                        foreach (RemindTimeModel dtoRemindTime in RemindTimeModels)
                        {
                            RemindTimeStr += (string.IsNullOrWhiteSpace(RemindTimeStr) ? "" : "，") + dtoRemindTime.ViewName;
                        }
                    }
                }
                // This is published for any object-array parameter, even one that does not have
                // the expected shape.
                MessageEventBus.Instance.Publish(MessageTokens.ByryingPoint, null, new MessageEventArgs() { Argument = new Miverio.IA.Client.Common.HCommandTracking() { ModuleType = "事项", EventOpera = "事项详情", OperaType = "添加时间" } });
            }

        }

        #region 新 逻辑
        /// <summary>
        /// Cancels an active transfer for the sender file. A cancelled upload also removes the file
        /// from the list, deletes it and announces the deletion. A cancelled download keeps the
        /// file but detaches its events. Any other state does nothing except recompute the upload
        /// flag.
        /// </summary>
        private void StopLoadCommandExecute(object obj)
        {
            try
            {
                if (obj is AttachFileInfoModel af)
                {
                    bool isUploadFinish = false;
                    switch (af.FileLoadState)
                    {
                        // Cancelling an upload removes the file completely, so it is not in
                        // AttachFiles when OK filters newfiles.
                        case FileLoadStates.Uploading:
                            AttachFileManage.Instance.CancelUpLoad(af.FilePath);
                            this.AttachFiles.Remove(af);
                            DeleteFile(af);
                            MessageEventBus.Instance.Publish(MessageTokens.DeleteAttachFileEvent, this, new MessageEventArgs() { Argument = af });
                            MessageEventBus.Instance.Publish(MessageTokens.LightMessageEvent, new LightMessageArgs { Message = "已取消上传附件", MessageImage = MessageImages.Hit }, new MessageEventArgs());
                            isUploadFinish = true;
                            break;
                        case FileLoadStates.Downloading:
                            AttachFileManage.Instance.CancleDownLoad(af.FilePath, af.CloudFileId);
                            af.RemoveEvents();
                            MessageEventBus.Instance.Publish(MessageTokens.LightMessageEvent, new LightMessageArgs { Message = "已取消下载", MessageImage = MessageImages.Hit }, new MessageEventArgs());
                            isUploadFinish = true;
                            break;
                        case FileLoadStates.UploadFail:
                            break;
                        case FileLoadStates.UploadSuccess:
                            break;
                        case FileLoadStates.DownloadFail:
                            break;
                        case FileLoadStates.None:
                            break;
                        default:
                            break;
                    }

                    // The state is reset to None only after a cancel, so the file no longer reads
                    // as uploading or downloading.
                    if (isUploadFinish)
                    {
                        af.FileLoaded(FileLoadStates.None);
                    }
                }

                JudgeFileUploading();
            }
            catch (Exception ex)
            {
                ExceptionHelper.Show(ex);
            }
        }

        /// <summary>
        /// Clears a failed transfer. A failed upload is removed and deleted if it is still listed,
        /// and a failed download has its local file deleted. In both cases the state returns to
        /// None.
        /// </summary>
        private void LoadFailCommandExecute(object obj)
        {
            try
            {
                if (obj is AttachFileInfoModel af)
                {
                    switch (af.FileLoadState)
                    {
                        case FileLoadStates.None:
                            break;
                        case FileLoadStates.Uploading:
                            break;
                        case FileLoadStates.Downloading:
                            break;
                        case FileLoadStates.UploadFail:
                            if (AttachFiles != null)
                            {
                                if (AttachFiles.Contains(af))
                                {
                                    AttachFiles.Remove(af);
                                    DeleteFile(af);
                                }
                            }
                            af.FileLoaded(FileLoadStates.None);
                            break;
                        case FileLoadStates.UploadSuccess:
                            break;
                        case FileLoadStates.DownloadFail:
                            // Only the local path is deleted; the cloud copy and the list entry
                            // stay.
                            File.Delete(af.FilePath);
                            af.FileLoaded(FileLoadStates.None);
                            break;
                        default:
                            break;
                    }
                }
                JudgeFileUploading();
            }
            catch (Exception ex)
            {
                ExceptionHelper.CatchAndLog(ex);
            }
        }





        /// <summary>
        /// Deletes the attachment record in the service, then the cloud copy, then the local file.
        /// These share one try block, so a failure in an early step skips the later ones and is
        /// only logged.
        /// </summary>
        private void DeleteFile(AttachFileInfoModel file)
        {
            try
            {
                ((IAttachFileService)AttachFileServiceProxy.Instance).DeleteAttachFile(file.Id);
                AttachFileManage.Instance.DeleteFileFromCould(file.MasterDiagramId, file.CloudFileId);
                AttachFileManage.Instance.DeleteFile(file.FilePath);
            }
            catch (Exception ex)
            {
                ExceptionHelper.CatchAndLog(ex);
            }
        }
        /// <summary>
        /// 异步上传文件到OSS并触发成功调用方法
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        private async Task<bool> UploadFileToCloudAsync(AttachFileInfoModel file)
        {
            return await Task.Run(async () =>
            {
                var ret = await AttachFileManage.Instance.UploadFileToOSS(file);
                if (ret.IsSuccess)
                {
                    BrainFileStorageDto dto = new BrainFileStorageDto
                    {
                        MD5 = file.MD5,
                        Hash = file.SHA1,
                        FileName = file.Name,
                        FilePath = ret.OSSPath,
                        FilePathType = 2,
                        FileSize = file.FileSize,
                        OSSETag = ret.ETag,
                        Extensions = file.Extension,
                    };
                    var uploadRet = AttachFileManage.Instance.SetUploadFinish(dto);
                    //附件转存，设置文件信息，并且关联到异步节点
                    file.CloudFileId = uploadRet?.fileStorageDto?.Id;
                    AttachFileManage.Instance.UpdateAttachFile(file);
                    AttachFileManage.Instance.UpdateNodeAttachFileState(file, false);
                    MessageEventBus.Instance.Publish(MessageTokens.AddAttachFileEvent, this, new MessageEventArgs() { Argument = file.Clone() });
                    return true;
                }
                else
                {
                    MessageEventBus.Instance.Publish(MessageTokens.LightMessageEvent, new LightMessageArgs { Message = "附件上传失败", MessageImage = MessageImages.Hit }, new MessageEventArgs());
                    return false;
                }
            });
        }

        #endregion
        #endregion


        #region 进度和状态切换

        /// <summary>
        /// Changes state while keeping the current Percentage. This is used where progress should
        /// survive, such as abort and restore.
        /// </summary>
        private void SetSAP(ScheduleStates states)
        {
            SetSAP(states, Percentage);
        }
        /// <summary>
        /// The single funnel for status changes. It sets the label, records LastState when moving
        /// into Done, always sets Percentage, and updates ScheduleState and StateChangeTime only
        /// when the state really changes.
        /// </summary>
        private void SetSAP(ScheduleStates states, int percentage)
        {
            switch (states)
            {
                case ScheduleStates.None:
                    ScheduleStateStr = "";
                    break;
                case ScheduleStates.Undone:
                    ScheduleStateStr = "进行中";
                    break;
                case ScheduleStates.Done:
                    ScheduleStateStr = "已完成";
                    // Going Done to Done would overwrite LastState with Done and lose the state to
                    // return to, so the current State is kept only when it is not already Done.
                    if (State != (int)ScheduleStates.Done)//已完成状态不能设置前置状态
                    {
                        LastState = State;
                    }
                    break;
                case ScheduleStates.Progress:
                    ScheduleStateStr = "进行中";
                    break;
                case ScheduleStates.Abort:
                    ScheduleStateStr = "已中止";
                    break;
            }
            // Percentage is set even when the state is unchanged. SetSAP(Progress, 60) on a
            // Progress 40 item therefore moves it to 60 without touching StateChangeTime.
            this.Percentage = percentage;
            if (ScheduleState != states)
            {
                ScheduleState = states;
                StateChangeTime = DateTime.Now;
            }
        }

        /// <summary>
        /// Builds the tracking label from the state text followed by the percentage. Undone and
        /// Progress share the same text, so only the number tells them apart.
        /// </summary>
        private void ByryingPoint(ScheduleStates states, int percentage)
        {
            string content = string.Empty;
            switch (states)
            {
                case ScheduleStates.None:
                    content = "";
                    break;
                case ScheduleStates.Undone:
                    content = "进行中";
                    break;
                case ScheduleStates.Done:
                    content = "已完成";
                    break;
                case ScheduleStates.Progress:
                    content = "进行中";
                    break;
                case ScheduleStates.Abort:
                    content = "已中止";
                    break;
            }

            MessageEventBus.Instance.Publish(MessageTokens.ByryingPoint, null, new MessageEventArgs() { Argument = new Miverio.IA.Client.Common.HCommandTracking() { ModuleType = "事项", EventOpera = "事项详情", OperaType = $"标记为{content}{percentage}%" } });
        }
        /// <summary>
        /// Two-way binding shortcut for a done checkbox. Setting true means Done at 100%, and false
        /// means Undone at 0%.
        /// </summary>
        public bool StateIsDone
        {
            get
            {
                return ScheduleState == ScheduleStates.Done;
            }
            set
            {
                if (value)
                {
                    SetSAP(ScheduleStates.Done, 100);
                }
                else
                {
                    SetSAP(ScheduleStates.Undone, 0);
                }
                RaisePropertyChanged("StateIsDone");
            }
        }

        public bool IsOnlyOneUser
        {
            get
            {
                // Counts real participants only. With [u1, placeholder] the result is true, so
                // quitting is blocked.
                return Participants.Where(a => a.SyncId != "-999").Count() == 1;
            }
            set
            {
                RaisePropertyChanged("IsOnlyOneUser");
            }
        }
        #endregion

        #region 绑定属性
        public SyncUserModel Operator
        {
            get { return _Operator; }
            set
            {
                _Operator = value;
                OnPropertyChanged("Operator");
            }
        }
        /// <summary>
        /// The base State integer is updated on every set, which keeps SetSAP's LastState logic and
        /// the DTO in step with this enum.
        /// </summary>
        public ScheduleStates ScheduleState
        {
            get { return _ScheduleState; }
            set
            {
                _ScheduleState = value;
                OnPropertyChanged("ScheduleState");
                OnPropertyChanged("StateIsDone");
                this.State = (int)value;
            }
        }
        public string ScheduleStateStr
        {
            get { return _ScheduleStateStr; }
            set
            {
                _ScheduleStateStr = value;
                RaisePropertyChanged("ScheduleStateStr");
            }
        }
        public DateTime SendTime
        {
            get { return _SendTime; }
            set
            {
                _SendTime = value;
                OnPropertyChanged("SendTime");
            }
        }
        public bool CanEdit
        {
            get { return _CanEdit; }
            set
            {
                _CanEdit = value;
                OnPropertyChanged("CanEdit");
            }
        }
        /// <summary>
        /// Writes through to the base, so GetScheduleDto picks up the edited text.
        /// </summary>
        public string Description
        {
            get { return _Description; }
            set
            {
                _Description = value;
                base.Description = value;
                OnPropertyChanged("Description");
            }
        }
        /// <summary>
        /// Also writes through to the base, like Description.
        /// </summary>
        public string Position
        {
            get { return _Position; }
            set
            {
                _Position = value; base.Position = value;
                RaisePropertyChanged("Position");
            }
        }
        public ObservableCollection<SyncScheduleParticipant> Participants
        {
            get { return _Participants; }
            set
            {
                _Participants = value;
                OnPropertyChanged("Participants");
            }
        }
        public bool HasRemindTime
        {
            get { return _HasRemindTime; }
            set
            {
                _HasRemindTime = value;
                RaisePropertyChanged("HasRemindTime");
            }
        }
        /// <summary>
        /// HasRemindTime is derived here, so the two can never disagree; an empty or whitespace
        /// string clears it.
        /// </summary>
        public string RemindTimeStr
        {
            get { return _RemindTimeStr; }
            set
            {
                _RemindTimeStr = value;
                HasRemindTime = !string.IsNullOrWhiteSpace(value);
                RaisePropertyChanged("RemindTimeStr");
            }
        }
        public ObservableCollection<AttachFileInfoModel> AttachFiles
        {
            get { return _AttachFiles; }
            set
            {
                _AttachFiles = value;
                OnPropertyChanged("AttachFiles");
            }
        }

        public bool IsUploadingFile
        {
            get { return _IsUploadingFile; }
            set
            {
                _IsUploadingFile = value;
                OnPropertyChanged("IsUploadingFile");
            }
        }
        #endregion

        #region 逻辑函数

        /// <summary>
        /// 添加用户
        /// </summary>
        /// <param name="user"></param>
        public void AddUser(SyncScheduleParticipant user)
        {
            // Add appends after the placeholder, whereas uploads insert before their placeholder.
            this.Participants.Add(user);
        }
        /// <summary>
        /// 删除用户，如果用户创建人也为空，没有用户人为空
        /// </summary>
        /// <param name="user"></param>
        public void DelUser(SyncScheduleParticipant user)
        {
            // Removes the user from the bound list by reference and from base.Participants by
            // UserId. The state is cleared to None when the bound list ends up empty.
            if (user == null)
                return;
            this.Participants.Remove(user);
            ScheduleParticipantDto dto = base.Participants.FirstOrDefault(a => a.UserId == user?.UserId);
            if (dto != null)
            {
                base.Participants.Remove(dto);
            }
            if (this.Participants.Count == 0)
            {
                ScheduleState = ScheduleStates.None;
            }
        }

        /// <summary>
        /// 删除指定里面的user 都是选择后，才调用的。
        /// </summary>
        /// <param name="userId"></param>
        public new void DelUserOfParticipants(string userId)
        {
            // Does nothing when the id is not found. Otherwise the user leaves the bound list, and
            // the base method is called with the same id.
            SyncScheduleParticipant ssp = this.Participants.ToList().Find(x => x.UserId == userId);
            if (ssp == null)
            {
                return;
            }
            if (ssp != null)
            {
                Participants.Remove(ssp);
            }
            //这个位置是dto
            base.DelUserOfParticipants(userId);
        }

        /// <summary>
        /// 优先级下拉的选项，与新建时相同（快速新建读入的 "优先级" 图标）；当前优先级顶替同 Key 的那一项，下拉便选中它
        /// </summary>
        public List<IconModel> PriorityIcons => AddScheduleTextBoxViewModel.PriorityIconDic.Values.Select(x => x.Key == IconPriority?.Key ? IconPriority : x).ToList();

        /// <summary>
        /// 优先级
        /// </summary>
        public new IconModel IconPriority
        {
            get { return base.IconPriority; }
            set
            {
                base.IconPriority = value;
                RaisePropertyChanged("IconPriority");
            }
        }
        public SyncUserModel Creator
        {
            get { return _Creator; }
            set
            {
                _Creator = value;
                OnPropertyChanged("Creator");
            }
        }
        /// <summary>
        /// Time to the relevant start or end of the schedule, used as a sort key. It is negative
        /// once that moment has passed.
        /// </summary>
        public TimeSpan OrderByTime { get; private set; }
        /// <summary>
        /// Chooses the moment to measure to. With a single date it is that day's start, or its end
        /// once the start has passed. With a range it is the start, then the end once the start has
        /// passed. With no dates it falls back to SendTime.
        /// </summary>
        public void SetOrderTime()
        {
            DateTime lastTime;
            if (OneDate.HasValue)
            {
                lastTime = OneDate.Value.Date;
                if (!StartTime.HasValue)
                    lastTime = lastTime.Add(StartDefault);
                else
                    lastTime = lastTime.Add(StartTime.Value);
                // Example: OneDate is today with no StartTime, so the start is 09:00. At 08:00 the
                // result is 1 hour.
                if (DateTime.Now < lastTime)
                {
                    OrderByTime = lastTime - DateTime.Now; return;
                }

                // Once the start has passed, the end is used. That is EndTime when set, or 19:00
                // when neither time is set. With only StartTime set, lastTime stays at the start
                // and the span is negative.
                if (!EndTime.HasValue)
                {
                    if (!StartTime.HasValue)
                    {
                        lastTime = OneDate.Value.Date;
                        lastTime = lastTime.Add(EndDefault);
                    }
                }
                else
                {
                    lastTime = OneDate.Value.Date;
                    lastTime = lastTime.Add(EndTime.Value);
                }
                OrderByTime = lastTime - DateTime.Now; return;
            }
            if (StartDate.HasValue)
            {
                lastTime = StartDate.Value.Date;
                if (StartTime.HasValue)
                    lastTime = lastTime.Add(StartTime.Value);
                else
                    lastTime = lastTime.Add(StartDefault);
                // The span to the start is stored before the check. It stays as the result if the
                // start is still ahead or if there is no EndDate.
                OrderByTime = lastTime - DateTime.Now;
                if (DateTime.Now < lastTime)
                {
                    return;
                }
                if (!EndDate.HasValue)
                {
                    return;
                }
            }

            // Also reached when only an end date exists. A missing EndTime defaults to 19:00 on
            // that date.
            if (EndDate.HasValue)
            {
                lastTime = EndDate.Value.Date;
                if (EndTime.HasValue)
                    lastTime = lastTime.Add(EndTime.Value);
                else
                    lastTime = lastTime.Add(EndDefault);
                OrderByTime = lastTime - DateTime.Now;
                // With no dates at all, the span is DateTime.MaxValue minus SendTime instead, so a
                // later SendTime gives a smaller span.
                return;
            }
            //无其他时间的情况下，按照创建时间排序
            OrderByTime = DateTime.MaxValue - SendTime;
            return;
        }
        /// <summary>
        /// 获取用于保存/查看事项的dto
        /// </summary>
        /// <returns></returns>
        public ScheduleDto GetScheduleDto()
        {
            // Starts from the base DTO and replaces both lists with fresh ones built from the
            // bound collections.
            ScheduleDto scheduleDto = base.GetScheduleDto();
            scheduleDto.Participants = new List<ScheduleParticipantDto>();
            // The placeholder participant is skipped.
            foreach (SyncScheduleParticipant pdto in Participants.Where(a => a.SyncId != "-999"))
            {
                scheduleDto.Participants.Add(pdto.GetDto());
            }
            scheduleDto.ScheduleFiles = new List<FileInfoDTO>();
            // The placeholder attachment (Source -999) is skipped.
            foreach (AttachFileInfoModel item in AttachFiles.Where(a => (a.Source != -999)))
            {
                scheduleDto.ScheduleFiles.Add(item.GetDto());
            }
            return scheduleDto;
        }

        public ScheduleTimeModel GetScheduleTimeModel()
        {
            // HasRemindTime is set to true regardless of whether any reminders exist. The
            // reminders are copied with MapTo, so the model gets its own instances.
            ScheduleTimeModel scheduleTimeModel = new ScheduleTimeModel()
            {
                HasRemindTime = true,
                BeginDate = this.StartDate,
                BeginTimes = this.StartTime,
                EndDate = this.EndDate,
                EndTimes = this.EndTime,
                OneDate = this.OneDate
            };
            if (RemindTimeModels != null && RemindTimeModels.Count != 0)
            {
                foreach (RemindTimeModel item in RemindTimeModels)
                {
                    scheduleTimeModel.RemindTimeModels.Add(item.MapTo<RemindTimeModel>());
                }
            }
            return scheduleTimeModel;

        }
        #endregion


        #region 释放系类代码



        /// <summary>
        /// 重写父类的方法，用来释放父类的私有变量
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // The handler on the singleton manager is detached first; otherwise the manager's
            // event would keep referencing this view model.
            AttachFileManage.Instance.FileUploadFinishEvent -= FileUploadFinishEvent;
            base.Dispose(disposing);
        }
        #endregion

        #region 附件上传下载 
        /// <summary>
        /// Any upload finishing in the shared manager, not only this schedule's uploads, triggers a
        /// recompute of the flag.
        /// </summary>
        private void FileUploadFinishEvent(object sender, FileProgressArgs e)
        {
            JudgeFileUploading();
        }
        /// <summary>
        /// 判断文件是否保存结束
        /// </summary>
        private void JudgeFileUploading()
        {
            // The flag is false only when every real file has a CloudFileId and a state of None or
            // UploadSuccess. A list holding only the placeholder gives false. A file still
            // uploading, or one without a cloud id, gives true.
            if (AttachFiles.Where(a => a.Source != -999).All(a => !string.IsNullOrEmpty(a.CloudFileId)
             && ((a.FileLoadState == FileLoadStates.None) || (a.FileLoadState == FileLoadStates.UploadSuccess))))
            {
                IsUploadingFile = false;
            }
            else
            {
                IsUploadingFile = true;
            }
        }
        #endregion

        #region 枚举

        /// <summary>
        /// 结束按钮类，主要用来区分按钮，提供保存之类的功能
        /// </summary>
        public enum BtnExecute
        {
            /// <summary>
            /// None is not passed by any command here. The other values mark the save, cancel, quit
            /// and delete callbacks.
            /// </summary>
            None = 0,
            Save = 1,
            Cancel = 2,
            Quit = 3,
            Delete = 4
        }

        #endregion
    }
}
