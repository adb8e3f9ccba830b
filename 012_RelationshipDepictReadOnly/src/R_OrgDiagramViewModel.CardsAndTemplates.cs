/*
 * Applies card actions to diagram nodes as undoable commands, and saves, applies, deletes and
 * renames diagram templates stored as encrypted files. The card path filters the target nodes and
 * builds a do/undo pair around them. Both halves send each schedule change through
 * PushScheduleChanged, which builds a ScheduleDto and queues it on SynchManage.Instance. Template
 * saving strips schedule, reference and file data before writing; applying rebuilds the canvas
 * from that data and then clears undo history. DiagramSource, the undo/redo service and Info are
 * shared state that most methods read or replace.
 */
using Miverio.IA.Client.Common;
using Miverio.IA.Client.Navigation;
using Miverio.IA.Infrastructure.Core;
using Miverio.IA.Infrastructure.Core.Security;
using Miverio.IA.WebApiClient;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using ICommand = System.Windows.Input.ICommand;
using System.Windows.Media;
using Newtonsoft.Json;
using Telerik.Windows.Diagrams.Core;
using RelationshipDepict.Dto;
using RelationshipDepict.Interface;
using EvroNix.DataSynchronization;
using EvroNix.Windows;

namespace RelationshipDepict.ReadOnly
{
    public partial class R_OrgDiagramViewModel : HViewModelBase
    {
        /// <summary>
        /// Builds one undoable command from the card's Classify for the given nodes. RemoveAll acts
        /// on the caller's list, not a copy. The do and undo closures keep that same list, so redo
        /// and undo always act on the nodes that survived this filtering.
        /// </summary>
        private void AddCardToNodes(R_CardWidget tv, List<OrgTeamViewModel> nodes)
        {
            string currentClassify = tv.Classify;
            // Without an access token, "添加待办" runs the "添加事项" branch. The filter below still reads
            // tv.Classify, but both values filter on HasSchedule, so the same nodes are dropped
            // either way.
            if (string.IsNullOrWhiteSpace(SystemContext.User?.AccessToken))
            {
                if (tv.Classify == "添加待办")
                {
                    currentClassify = "添加事项";
                }
            }
            if (tv.Classify == "添加事项" || tv.Classify == "添加待办")
            {
                // Nodes that already have a schedule are dropped here, so the do and undo
                // delegates never touch them.
                nodes.RemoveAll(T => { return (T.Content as TextInfoModel)?.HasSchedule == true; });
            }
            else if (tv.Classify == "添加时间")
            {
                nodes.RemoveAll(T => { return (T.Content as TextInfoModel)?.HasTime == true; });
            }

            // When every node was filtered out, no command is built or executed, so nothing is
            // added to the undo history.
            if (nodes.Count == 0)
            {
                return;
            }

            //第一次执行do方法时初始化，redo时不重新初始化
            Dictionary<string, string> scheduleIdDic = new Dictionary<string, string>();
            // Run counter shared by the do and undo delegates. Each do run takes its own number,
            // and undo bumps it. After an awaited upload, a run whose number no longer matches
            // stops. Example: do takes version 1 and awaits an upload; undo sets runVersion to 2;
            // the upload returns, 1 != 2, and the run exits without pushing.
            int runVersion = 0;
            UndoableDelegateCommand updateCommand = new UndoableDelegateCommand(UpdateItem, async (redo) =>
              {
                  // The counter is captured before any await, so a later run or undo makes this
                  // run stale.
                  int version = ++runVersion;
                  try
                  {




                  foreach (OrgTeamViewModel OrgModel in nodes)
                  {

                      if (OrgModel.Content is TextInfoModel text)
                      {
                          #region 添加事项  go
                          if (currentClassify == "添加事项")
                          {
                              if (!text.HasSchedule)
                              {
                                  ScheduleOperateEnum operateEnum;
                                  // Looks for a schedule already tied to this node's SyncId. If a
                                  // live one exists, the node adopts it and nothing is pushed or
                                  // recorded. This avoids creating a second schedule for the same
                                  // node.
                                  var sheduleByNodeId = SynchManage.Instance.FindScheduleByNodeId(text.SyncId);
                                  if (sheduleByNodeId != null && sheduleByNodeId.IsDeleted == false)
                                  {
                                      VTAMessageBox.ShowInfo("该节点已被其他伙伴更新！");
                                      text.UpdateSchedule(sheduleByNodeId.GetScheduleDto());
                                  }
                                  else
                                  {
                                      string scheduleId = null;
                                      // The first do creates a GUID and records it. A redo finds
                                      // the entry, reuses the same id and marks the node as
                                      // reverted. Example: do gives id A and Insert; undo pushes
                                      // Delete; redo gives id A again and RevertFromDeleted.
                                      if (!scheduleIdDic.ContainsKey(text.Id))
                                      {
                                          scheduleId = Guid.NewGuid().ToString();
                                          scheduleIdDic.Add(text.Id, scheduleId);
                                      }
                                      else
                                      {
                                          scheduleId = scheduleIdDic[text.Id];
                                          text.IsRevertFromDeleted = true;
                                      }
                                      text.HasSchedule = true;
                                      text.ScheduleId = scheduleId;
                                      text.CreatorId = SystemContext.User.UserID;
                                      text.CreateTime = DateTime.Now;
                                      text.IsSendByMe = true;
                                      text.Operator = SynchManage.Instance.FindBySyncId(text.CreatorId);
                                      operateEnum = text.IsRevertFromDeleted ? ScheduleOperateEnum.RevertFromDeleted : ScheduleOperateEnum.Insert;

                                      // Attachments with no CloudFileId are deleted locally and
                                      // re-uploaded one at a time. The version check follows each
                                      // await, so an undo during an upload ends the run before
                                      // anything is pushed.
                                      if (text.Files?.Count > 0)
                                      {
                                          foreach (FileInfoModel fileInfo in text.Files)
                                          {
                                              if (string.IsNullOrEmpty(fileInfo.CloudFileId))
                                              {
                                                  ((IAttachFileService)ThinkingMapServiceProxy.Instance).DeleteAttachFile(fileInfo.Id);
                                                  await UploadFileToCloudAsync(fileInfo, text);
                                                  if (version != runVersion)
                                                  {
                                                      return;
                                                  }
                                              }
                                          }
                                      }

                                      // The push comes only after every pending upload has
                                      // finished, so the queued schedule is built from the node's
                                      // attachments after the uploads.
                                      PushScheduleChanged(text, operateEnum);
                                  }
                              }
                          }
                          #endregion
                          #region 添加时间  go
                          else if (currentClassify == "添加时间")
                          {
                              // Adding time clears any begin/end range and sets a single date of
                              // now. A sync push happens only when the node already has a
                              // schedule, as an Update; a node without one changes locally only.
                              if (!text.HasTime)
                              {
                                  text.HasTime = true;
                                  text.BeginDate = null;
                                  text.EndDate = null;
                                  text.BeginTimes = null;
                                  text.EndTimes = null;
                                  text.OneDate = DateTime.Now;
                                  ScheduleOperateEnum operateEnum;
                                  if (text.HasSchedule)
                                  {
                                      operateEnum = ScheduleOperateEnum.Update;
                                      PushScheduleChanged(text, operateEnum);
                                  }
                                  


                                  //埋点
                                  MessageEventBus.Instance.Publish(MessageTokens.ByryingPoint, null, new MessageEventArgs()
                                  {
                                      Argument = (new HCommandTracking() { ModuleType = "组件面板", EventOpera = "添加时间", OperaType = "添加时间完成" })
                                  });
                              }
                          }
                          #endregion
                          #region 添加待办  go
                          else if (currentClassify == "添加待办")
                          {
                              // Same id reuse as the "添加事项" branch. This branch also adds the
                              // current user as a participant and pushes NewAdd instead of Insert
                              // for a first run.
                              if (!text.HasSchedule)
                              {
                                  string scheduleId = null;
                                  if (!scheduleIdDic.ContainsKey(text.Id))
                                  {
                                      scheduleId = Guid.NewGuid().ToString();
                                      scheduleIdDic.Add(text.Id, scheduleId);
                                  }
                                  else
                                  {
                                      scheduleId = scheduleIdDic[text.Id];
                                      text.IsRevertFromDeleted = true;
                                  }

                                  // The user lookup uses null-conditional access, so a missing
                                  // user gives a null Operator and skips AddSyncUser.
                                  var _user = SynchManage.Instance.FindBySyncId(SystemContext.User?.UserID);

                                  text.HasSchedule = true;
                                  text.ScheduleId = scheduleId;
                                  text.CreatorId = SystemContext.User?.UserID;
                                  text.CreateTime = DateTime.Now;
                                  text.IsSendByMe = true;
                                  text.Operator = _user;
                                  if (_user != null)
                                  {
                                      AddSyncUser(text, _user, true);
                                  }
                                  ScheduleOperateEnum operateEnum = text.IsRevertFromDeleted ? ScheduleOperateEnum.RevertFromDeleted : ScheduleOperateEnum.NewAdd;

                                  if (text.Files?.Count > 0)
                                  {
                                      foreach (FileInfoModel fileInfo in text.Files)
                                      {
                                          if (string.IsNullOrEmpty(fileInfo.CloudFileId))
                                          {
                                              ((IAttachFileService)ThinkingMapServiceProxy.Instance).DeleteAttachFile(fileInfo.Id);
                                              await UploadFileToCloudAsync(fileInfo, text);
                                              if (version != runVersion)
                                              {
                                                  return;
                                              }
                                          }
                                      }
                                  }

                                  PushScheduleChanged(text, operateEnum);
                              }
                          }
                          #endregion
                      }
                  }
                  }
                  catch (Exception e)
                  {
                      // The loop is not transactional. Nodes handled before the exception keep
                      // their changes and their pushes, and the rest are left untouched.
                      ExceptionHelper.Show(e, "添加失败");
                  }
                  // Undo acts on a plain item only when this command created its schedule, as
                  // recorded in scheduleIdDic, so a node skipped by the collaborator-conflict path is left alone.
                  return;
              }, undo =>
              {
                  // Incrementing first makes any do run still awaiting an upload see a changed
                  // version and stop, so it cannot push after this undo.
                  runVersion++;

                  foreach (OrgTeamViewModel OrgModel in nodes)
                  {
                      if (OrgModel.Content is TextInfoModel text)
                      {
                          // Clearing HasSchedule before the push makes PushScheduleChanged mark
                          // the DTO as deleted.
                          if (currentClassify == "添加事项" && scheduleIdDic.ContainsKey(text.Id))
                          {
                              text.HasSchedule = false;
                              text.IsRevertFromDeleted = false;
                              PushScheduleChanged(text, ScheduleOperateEnum.Delete);
                          }
                          else if (currentClassify == "添加时间")
                          {
                              // Undo clears HasTime, OneDate and the time fields. BeginDate and
                              // EndDate were already nulled by do and stay null. Nodes with a
                              // schedule push UpdateNotApperence instead of a delete.
                              text.HasTime = false;
                              text.OneDate = null;
                              text.BeginTimes = null;
                              text.EndTimes = null;
                              if (text.HasSchedule)
                              {
                                  PushScheduleChanged(text, ScheduleOperateEnum.UpdateNotApperence);
                              }
                          }
                          else if (currentClassify == "添加待办")
                          {
                              // The to-do undo has no scheduleIdDic check. It clears the schedule
                              // flag and participants for every text node in the list and pushes
                              // DeleteSelf.
                              text.HasSchedule = false;
                              text.Participants?.Clear();
                              // Runs the Participants setter again with the same, now empty,
                              // collection instance.
                              text.Participants = text.Participants;
                              PushScheduleChanged(text, ScheduleOperateEnum.DeleteSelf);
                          }
                      }
                  }
                  return;
              });

            // The service runs the do delegate and records the command, so undo and redo later
            // call the same two closures.
            GetUndoRedoService.ExecuteCommand(updateCommand);


        }

        /// <summary>
        /// Deselects everything before selecting the clicked node, so it becomes the only selected
        /// item.
        /// </summary>
        private void IconCheckedCommandExecute(object obj)
        {
            if (obj is OrgTeamViewModel teamModel)
            {
                DiagramSource?.Diagram?.DeselectAll();
                teamModel.IsSelected = true;

            }
        }

        /// <summary>
        /// The icon type to remove is the argument's string form; a null or blank value does
        /// nothing.
        /// </summary>
        private void DeleteIconCommandExecute(object obj)
        {
            string objectType = obj?.ToString() ?? "";
            if (string.IsNullOrWhiteSpace(objectType))
            {
                return;
            }

            if (DiagramSource.SelectedItems?.Count() > 0)
            {
                // Groups the icon removal into a single undo transaction.
                using (GetUndoRedoService.BeginTransaction(""))
                {
                    // Snapshot of the selection, so undo and redo act on the same nodes even if
                    // the selection changes later.
                    var selectItems = DiagramSource.SelectedItems.ToList();
                    // Node Id to the Icons collection reference held before removal. Each redo
                    // overwrites the entry with the reference current at that time.
                    Dictionary<string, ObservableCollection<IconModel>> oldIconsDic = new Dictionary<string, ObservableCollection<IconModel>>();

                    UndoableDelegateCommand command = new UndoableDelegateCommand(UpdateItem, (redo) =>
                    {
                        foreach (var sel in selectItems)
                        {
                            if (sel.Content is TextInfoModel node)
                            {
                                if (oldIconsDic.ContainsKey(node.Id))
                                {
                                    oldIconsDic[node.Id] = node.Icons;
                                }
                                else
                                {
                                    oldIconsDic.Add(node.Id, node.Icons);
                                }
                                node.DeleteIcons(objectType);
                                // Statistics are recomputed after each node, not once after the
                                // loop.
                                DiagramSource.DataStatistics();
                            }
                        }
                    }, undo =>
                    {
                        foreach (var sel in selectItems)
                        {
                            if (sel.Content is TextInfoModel node && oldIconsDic.ContainsKey(node.Id))
                            {
                                // Undo puts back the stored collection reference only for nodes
                                // recorded by a do run.
                                node.Icons = oldIconsDic[node.Id];
                            }
                        }
                    }
                    );

                    GetUndoRedoService.ExecuteCommand(command);
                }
            }
        }

        /// <summary>
        /// 推送本地的变更数据给其他伙伴
        /// </summary>
        /// <param name="txt"></param>
        /// <param name="operateEnum"></param>
        private void PushScheduleChanged(TextInfoModel txt, ScheduleOperateEnum operateEnum)
        {
            // Stamps the modifier and the local modify time. It records whether the change was
            // made while the network is disconnected.
            txt.ModifierId = SystemContext.User?.UserID;
            txt.LocalModifyTime = GetToSecDateTime(DateTime.Now);
            if (NetWorkDetection.IsNetDisconnected)
            {
                txt.IsOfflineOperation = true;
            }
            else
            {
                txt.IsOfflineOperation = false;
            }

            ScheduleDto scheduleDto = txt.GetScheduleDto();
            scheduleDto.MasterDiagramId = MasterId;
            scheduleDto.DiagramId = chartDto.DiagramId;
            // The deleted flag is derived from HasSchedule, not from operateEnum. This is why the
            // undo paths clear HasSchedule before calling here.
            scheduleDto.IsDeleted = !txt.HasSchedule;
            scheduleDto.IsSynced = 0;
            // A deleted DTO never carries the revert-from-deleted flag, even if the node still has
            // it set.
            if (scheduleDto.IsDeleted)
            {
                scheduleDto.IsRevertFromDeleted = false;
            }
            // A DTO without an Id gets a new GUID before it is queued.
            if (string.IsNullOrEmpty(scheduleDto.Id))
            {
                scheduleDto.Id = Guid.NewGuid().ToString();
            }
            SynchManage.Instance.PushScheduleToQueue(scheduleDto, operateEnum);
        }

        /// <summary>
        /// Clears the conflict flag on every selected text node; other content types are skipped.
        /// </summary>
        private void CancleSelectedNodeConflict()
        {
            var nodes = DiagramSource.SelectedItems;
            if (nodes != null)
            {
                foreach (var node in nodes)
                {
                    if (node.Content is TextInfoModel vm)
                    {
                        vm.IsConflict = false;
                    }
                }
            }

        }

        /// <summary>
        /// Maps a node's schedule state to a sync operation. When HasSchedule is false the result
        /// is always Delete. Otherwise None gives DoNotFinish, Undone gives Revert and Done gives
        /// Complete. Any other state keeps the initial Revert. Example: (Done, true) gives
        /// Complete; (Done, false) gives Delete.
        /// </summary>
        private ScheduleOperateEnum GetOperateEnumByState(ScheduleStates scheduleStates, bool HasSchedule)
        {
            ScheduleOperateEnum operateEnum = ScheduleOperateEnum.Revert;
            if (HasSchedule)
            {
                switch (scheduleStates)
                {
                    case ScheduleStates.None:
                        operateEnum = ScheduleOperateEnum.DoNotFinish;
                        break;
                    case ScheduleStates.Undone:
                        operateEnum = ScheduleOperateEnum.Revert;
                        break;
                    case ScheduleStates.Done:
                        operateEnum = ScheduleOperateEnum.Complete;
                        break;
                }
            }
            else
            {
                operateEnum = ScheduleOperateEnum.Delete;
            }
            return operateEnum;
        }


        #region 保存为模板

        #region 绑定命令

        public ICommand TemplateApplyCommand { get; set; }

        public ICommand TemplateDeleteCommand { get; set; }
        public ICommand TemplateRenameCommand { get; set; }
        #endregion

        /// <summary>
        /// 当前画布以 name 存为自定义模板（主题取图的默认主题）
        /// </summary>
        public void SaveToTemplate(string name)
        {
            // Takes the theme from the diagram's default style, which may be null. It serializes
            // the current diagram with a thumbnail into the custom template directory.
            var theme = ThinkingMapStyleCache.Instance.GetDiagramDefaultStyle(DiagramSource.DiagramId, DataEnum.主题);
            SaveToTemplate(new TemplateModel { Name = name, DiagramData = Serialize(CreateDiagramInfo()), ThemeId = theme?.Id, Thumbnail = CreateThumbnail() }, FileAndFolderConstants.LocalApplicationCustomTemplatePath);
        }

        /// <summary>
        /// 保存为模板
        /// </summary>
        public void SaveToTemplate(TemplateModel template, string Dir)
        {
            // Writes a template as DES-encrypted JSON to Dir. The file is named by template Id, so
            // saving the same template again overwrites its file; renaming relies on this.
            try
            {
                if (!Directory.Exists(Dir))
                {
                    Directory.CreateDirectory(Dir);
                }
                // Round-trips DiagramData through DiagramInfo with the shared converters, so node
                // Content arrives typed and the association data can be stripped.
                DiagramInfo TemplateInfo = JsonConvert.DeserializeObject<DiagramInfo>(template.DiagramData, JsonConverters.ToArray());

                //清除关联信息
                foreach (var node in TemplateInfo.Nodes)
                {
                    if (node.Content is TextInfoModel txt)
                    {
                        // HasSchedule itself is kept, while the id, state and participants are
                        // cleared. Applying the template gives such nodes a fresh schedule.
                        if (txt.HasSchedule)
                        {
                            txt.ScheduleId = String.Empty;
                            txt.ScheduleState = ScheduleStates.None;
                            txt.Participants.Clear();
                        }
                        if (txt.HasDiagaramReference)
                        {
                            txt.HasDiagaramReference = false;
                            txt.QuoteName = string.Empty;
                        }
                        if (txt.HasFile)
                        {
                            txt.HasFile = false;
                            txt.Files.Clear();
                        }
                    }
                }


                // Re-serializes the stripped diagram into the template, then serializes and
                // encrypts the whole template.
                template.DiagramData = JsonConvert.SerializeObject(TemplateInfo, JsonConverters.ToArray());
                string path = Path.Combine(Dir, template.Id + FileAndFolderConstants.TemplateFileSuffix);
                string contentJsonStr = DESCode.EncryptDES(JsonConvert.SerializeObject(template));
                File.WriteAllText(path, contentJsonStr);
                // Tells listeners to reload the template list after the file is written.
                MessageEventBus.Instance.Publish(MessageTokens.RefreshTemplateListEvent, this, null);
                MessageEventBus.Instance.Publish(MessageTokens.ByryingPoint, null, new MessageEventArgs()
                {
                    Argument = (new HCommandTracking() { ModuleType = "组件面板", EventOpera = "模板", OperaType = "保存为模板" })
                });

            }
            catch (Exception e)
            {
                // Failures are shown and not rethrown. The directory may already have been created
                // before the failure.
                ExceptionHelper.Show(e, "保存模板失败");
            }
        }

        /// <summary>
        /// The argument is a card whose DataContext is the template. After confirmation it replaces
        /// the whole canvas with the template's nodes and links and clears undo history.
        /// </summary>
        private void TemplateApplyCommandexecute(object obj)
        {
            if (DiagramSource == null)
            {
                return;
            }
            if (obj is R_CardWidget card)
            {

                if (card.DataContext is TemplateModel template)
                {
                    try
                    {
                        // Declining or closing the confirmation leaves the canvas untouched.
                        bool? result = VTAMessageBox.ShowConfirm("应用模板，将覆盖当前画布并不能撤销\r\n确认应用？"); if (result == null || !result.Value) { return; }
                        using (GetUndoRedoService.BeginTransaction(""))
                        {
                            try
                            {
                                // A fresh Info and empty item and link sets, so the deserialized
                                // template is the only content. The loops below read Info's nodes
                                // and links after Deserialize.
                                Info = new DiagramInfo();
                                DiagramSource.DeleteItems(DiagramSource.InternalItems.ToArray());
                                DiagramSource.DeleteLinks(DiagramSource.InternalLinks.ToArray());
                                string templateStr = DiagramJsonExt.GetTemplateDateStr(template.DiagramData);
                                Deserialize(templateStr);

                                foreach (var item in Info.Nodes)
                                {
                                    // Template nodes that kept HasSchedule get a new schedule id,
                                    // cleared cloud id, the current user as creator, empty
                                    // participants and an Insert push. Each apply therefore
                                    // creates new schedules instead of reusing ids.
                                    if (item.Content is TextInfoModel txt && txt.HasSchedule)
                                    {
                                        txt.HasSchedule = true;
                                        txt.IsSendByMe = true;
                                        txt.ScheduleId = Guid.NewGuid().ToString();
                                        txt.CloudScheduleId = string.Empty;
                                        txt.CreateTime = DateTime.Now;
                                        txt.CreatorId = SystemContext.User.UserID;
                                        txt.Operator = SynchManage.Instance.FindBySyncId(txt.CreatorId);
                                        txt.ScheduleState = ScheduleStates.None;
                                        txt.Participants = new ObservableCollection<SyncScheduleParticipant>();
                                        txt.ModifierId = SystemContext.User?.UserID;
                                        txt.CreatorId = SystemContext.User?.UserID;
                                        txt.HasDiagaramReference = false;
                                        txt.QuoteName = string.Empty;
                                        PushScheduleChanged(txt, ScheduleOperateEnum.Insert);
                                    }
                                    // Each colour whose alpha is not 128 is copied into its
                                    // H-prefixed property and replaced with the fixed colour. A
                                    // colour already at alpha 128 is left alone, so an earlier
                                    // saved copy is not overwritten.
                                    if (item.AppearanceStyle.IconBackground.A != 128)
                                    {
                                        item.AppearanceStyle.HIconBackground = new StyleColorModel(item.AppearanceStyle.IconBackground);
                                        item.AppearanceStyle.IconBackground = Color.FromArgb(128, 0, 0, 0);
                                    }
                                    if (item.AppearanceStyle.IconStroke.A != 128)
                                    {
                                        item.AppearanceStyle.HIconStroke = new StyleColorModel(item.AppearanceStyle.IconStroke);
                                        item.AppearanceStyle.IconStroke = Color.FromArgb(128, 0, 0, 0);
                                    }

                                    if (item.FontStyle.Background.A != 128)
                                    {
                                        item.FontStyle.HBackground = new StyleColorModel(item.FontStyle.Background);
                                        item.FontStyle.Background = Color.FromArgb(128, 0, 0, 0);
                                    }
                                    if (item.FontStyle.Foreground.A != 128)
                                    {
                                        item.FontStyle.HForeground = new StyleColorModel(item.FontStyle.Foreground);
                                        item.FontStyle.Foreground = Color.FromArgb(128, 0, 0, 0);
                                    }
                                    if (item.OutlineStyles != null)
                                    {
                                        if (item.OutlineStyles.Stroke.A != 128)
                                        {
                                            item.OutlineStyles.HStroke = new StyleColorModel(item.OutlineStyles.Stroke);
                                            item.OutlineStyles.Stroke = Color.FromArgb(128, 0, 0, 0);
                                        }
                                    }


                                }

                                // Roots are nodes without a parent, in Sort order. Non-outline
                                // roots are added first, and outline roots wait until the links
                                // exist.
                                List<NodeModel> nodeModels = Info.Nodes.Where(T => { return string.IsNullOrEmpty(T.ParentNodeId); }).OrderBy(T => T.Sort).ToList();
                                IEnumerable<NodeModel> outlineNodes = nodeModels.Where(T => T.Content is OutlineNodeInfoModel);
                                List<OrgTeamViewModel> rootItems = new List<OrgTeamViewModel>();
                                OrgTeamViewModel orgItem = null;
                                foreach (var node in nodeModels)
                                {
                                    if (!(node.Content is OutlineNodeInfoModel))
                                    {
                                        orgItem = DiagramSource.AddNodeItem(null, node, false);
                                        rootItems.Add(orgItem);
                                    }

                                }

                                foreach (var item in rootItems)
                                {
                                    // Each root receives the full node list ordered by ZIndex to
                                    // build its children from.
                                    InitChildNode(item, Info.Nodes.OrderBy(T => T.ZIndex).ToList());
                                }

                                foreach (var link in Info.Links)
                                {
                                    // Endpoints are looked up by Id among the items just added; an
                                    // Id with no match gives a null endpoint.
                                    var source = DiagramSource.InternalItems.FirstOrDefault(t => t.Id == link.SourceId);
                                    var target = DiagramSource.InternalItems.FirstOrDefault(t => t.Id == link.TargetId);
                                    //手绘线
                                    if (link.Content is ManualRelationLink manualLink)
                                    {
                                        // Manual links get Index int.MinValue and take cap,
                                        // thickness and stroke colour from the link's LineStyle.
                                        link.Index = int.MinValue;
                                        manualLink.CapDirection = link.LineStyle.CapType;
                                        manualLink.StrokeThickness = link.LineStyle.StrokeThickness;
                                        manualLink.HStrokeColor = link.LineStyle.HStroke;
                                    }
                                    Link l = DiagramSource.AddLinkItem(link, source, target, true);
                                    l.Styles["LineStyle"] = link.LineStyle;
                                }
                                // Links are sorted once all of them are added, then outline nodes
                                // are added and indexes and node order are reset.
                                DiagramSource.LinkSort();
                                foreach (var item in outlineNodes)
                                {
                                    orgItem = DiagramSource.AddNodeItem(null, item, false);
                                }
                                DiagramSource.ResetLinesIndex();
                                DiagramSource.ResetNodeSort();

                                DiagramSource.DataStatistics();

                                SetDiagramSourceInfo();
                                LayoutSet(Info.LayoutType);
                                // Only a system-preinstalled theme becomes the diagram's default
                                // style; other theme ids leave the default unchanged.
                                var style = ThinkingMapStyleCache.Instance.GetStyleById(template.ThemeId);
                                if (style != null && style.IsSystemPreinstall)
                                {
                                    ThinkingMapStyleCache.Instance.SetDiagramDefaultStyle(DiagramSource.DiagramId, style.Id);
                                }
                                StyleDefaultFresh(null, null);
                                AutoLayout();
                                // AutoFit is queued at Background priority, so it runs after work
                                // already queued on the dispatcher at higher priority.
                                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    DiagramSource.Diagram.AutoFit();
                                }), System.Windows.Threading.DispatcherPriority.Background);
                                DiagramLoaded?.Invoke(this);
                            }
                            catch (Exception e)
                            {
                                // On failure the method returns inside the transaction, so the
                                // undo history is not cleared and no tracking event is sent.
                                ExceptionHelper.Show(e, "应用模板失败");
                                return;


                            }
                        }
                        // Clearing history after the transaction makes the apply impossible to
                        // undo, as the confirmation text says.
                        DiagramSource.UndoRedoService.Clear();
                        MessageEventBus.Instance.Publish(MessageTokens.ByryingPoint, null, new MessageEventArgs()
                        {
                            Argument = (new HCommandTracking() { ModuleType = "组件面板", EventOpera = "模板", OperaType = "应用模板" })
                        });
                    }
                    catch (Exception )
                    {


                    }
                }
            }

        }

        /// <summary>
        /// 删除模板
        /// </summary>
        /// <param name="obj"></param>
        private void TemplateDeleteCommandExecute(object obj)
        {

            if (obj is TemplateModel template)
            {
                try
                {
                    bool? result = VTAMessageBox.ShowConfirm("确认删除模板？"); if (result == null || !result.Value) { return; }

                    // Builds the same Id-plus-suffix path that SaveToTemplate writes. A missing
                    // file is skipped, and the list refresh still runs.
                    string FilePath = Path.Combine(FileAndFolderConstants.LocalApplicationCustomTemplatePath, template.Id + FileAndFolderConstants.TemplateFileSuffix);
                    if (File.Exists(FilePath))
                    {
                        File.Delete(FilePath);
                    }

                    MessageEventBus.Instance.Publish(MessageTokens.RefreshTemplateListEvent, this, null);
                    MessageEventBus.Instance.Publish(MessageTokens.ByryingPoint, null, new MessageEventArgs()
                    {
                        Argument = (new HCommandTracking() { ModuleType = "组件面板", EventOpera = "模板", OperaType = "模板删除" })
                    });
                }
                catch (Exception)
                {

                }

            }
        }

        /// <summary>
        /// 重命名
        /// </summary>
        /// <param name="obj"></param>
        private void TemplateRenameCommandExecute(object obj)
        {
            // 重命名面板以模板名打开，确定后模板以新名写回自定义模板目录（与删除同一目录）
            if (obj is TemplateModel template)
            {
                // The rename dialog opens with the current name as its parameter. Confirming sets
                // the new name and saves the template back under its existing Id.
                NavigationService.OpenWindow<DialogWindow>(new Uri("vta://R_UpdateSnergyNameViewModel"), vm =>
                {
                    if (vm is R_UpdateSnergyNameViewModel rename)
                    {
                        rename.ConfirmComplated = name =>
                        {
                            template.Name = name;
                            SaveToTemplate(template, FileAndFolderConstants.LocalApplicationCustomTemplatePath);
                        };
                    }
                }, template.Name);
            }
        }
        #endregion
    }
}
