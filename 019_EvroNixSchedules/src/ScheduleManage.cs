/*
 * Applies local schedule edits and hands them to the synchronization manager's queue, and opens a
 * schedule detail view whose save callback routes back into that same queue. Before queuing, each
 * schedule is marked unsynced and stamped with a second-precision local modify time. It also has
 * its revert-from-deleted flag cleared when deleted, and gets a new GUID id if it has none.
 * Per-user settings are read and written through the relationship service proxy, which is cast to
 * ISetting for lookups keyed by the current user's id.
 */
using Miverio.IA.Client.Common;
using Miverio.IA.Client.Navigation;
using Miverio.IA.Infrastructure.Core;
using Miverio.IA.LogService.LogLocal;
using Newtonsoft.Json;
using RelationshipDepict.Dto;
using RelationshipDepict.Interface;
using System;
using System.Collections.Generic;
using System.Windows;
using EvroNix.DataSynchronization;
using EvroNix.Schedules.View;
using EvroNix.Schedules.ReadOnly;
using EvroNix.Schedules.ReadOnly.View;
using EvroNix.Windows;

namespace EvroNix.Schedules
{
    public class ScheduleManage
    {
        private static IRelationshipDepict _Instance;
        public static IRelationshipDepict Instance
        {
            get
            {
                // Like RelationshipServiceProxy.Instance, a new proxy is requested on every get;
                // the field only holds the latest one.
                _Instance = SystemContext.ProxyFactory?.CreateProxy<IRelationshipDepict>();
                return _Instance;
            }
        }

        public static void PushScheduleChanged(ScheduleDto dto, ScheduleOperateEnum operateEnum)
        {
            dto.IsSynced = 0;
            dto.LocalModifyTime = GetToSecDateTime(System.DateTime.Now);
            // A deleted schedule is never queued with IsRevertFromDeleted still set.
            if (dto.IsDeleted)
            {
                dto.IsRevertFromDeleted = false;
            }
            if (string.IsNullOrEmpty(dto.Id))
            {
                dto.Id = Guid.NewGuid().ToString();
            }
            SynchManage.Instance.PushScheduleToQueue(dto, operateEnum);
        }

        /// <summary>
        /// Same stamping as PushScheduleChanged, applied to every item before the whole list is
        /// queued in one call as a Delete operation.
        /// </summary>
        public static void  PushDeleteScheduleToQueue(List<ScheduleDto> dtos)
        {
            foreach (var dto in dtos)
            {
                dto.IsSynced = 0;
                dto.LocalModifyTime = GetToSecDateTime(System.DateTime.Now);
                if (dto.IsDeleted)
                {
                    dto.IsRevertFromDeleted = false;
                }
                if (string.IsNullOrEmpty(dto.Id))
                {
                    dto.Id = Guid.NewGuid().ToString();
                }
            }
            SynchManage.Instance.PushDeleteScheduleToQueue(dtos, ScheduleOperateEnum.Delete);
        }

        /// <summary>
        /// Cycles completion: Undone and Progress become Done at 100, Done becomes Undone at 0,
        /// Abort becomes Undone with percentage kept. Other states leave both unchanged.
        /// </summary>
        public static void BtnState_Click(ref ScheduleStates states, ref int percentage)
        {
            switch (states)
            {
                case ScheduleStates.Undone:
                    states = ScheduleStates.Done;
                    percentage = 100;
                    break;
                case ScheduleStates.Done:
                    states = ScheduleStates.Undone;
                    percentage = 0;
                    break;
                case ScheduleStates.Progress:
                    states = ScheduleStates.Done;
                    percentage = 100;
                    break;
                case ScheduleStates.Abort:
                    states = ScheduleStates.Undone;
                    break;
                default:
                    break;
            }
        }

        private static DateTime GetToSecDateTime(DateTime originDt)
        {
            // Round-trips through a seconds-only string to drop sub-second ticks, e.g.
            // 10:15:30.742 becomes 10:15:30.
            return DateTime.Parse(originDt.ToString("yyyy-MM-dd HH:mm:ss"));
        }

    public static void OpenDetailView(string id)
        {
            var sm = SynchManage.Instance.FindScheduleById(id);
            // A missing schedule shows a warning and opens nothing.
            if (sm == null)
            {
                VTAMessageBox.ShowInfo("事项已被删除或无权限查看！", DialogInfoTypes.Warning);
                return;
            }
            var view = new ScheduleDetailView(new ScheduleDetailViewModel(sm.GetScheduleDto(), (dto, e) =>
            {
                if (e == ScheduleDetailViewModel.BtnExecute.Save)
                {
                    // 执行保存前先修改LocalModifyTime用于同步后的数据比对
                    dto.LocalModifyTime = DateTime.Now;
                    // PushScheduleChanged then replaces this timestamp with its second-truncated
                    // form and marks the dto unsynced.
                    ScheduleManage.PushScheduleChanged(dto, ScheduleOperateEnum.Update);
                }
                // Runs after any button, saving or not, and publishes ShowMask with no argument,
                // unlike the publish below that passes the view.
                MessageEventBus.Instance.Publish(MessageTokens.ShowMask, null, null);
            }));
            MessageEventBus.Instance.Publish(MessageTokens.ShowMask, null, new MessageEventArgs() { Argument = view });
        }

        public static void SaveSetting(string key, string vaule)
        {
            var account = SystemContext.User.UserID;
            var setting = ((RelationshipDepict.Interface.ISetting)RelationshipServiceProxy.Instance).GetUserSetting(key, account);
            // An existing setting with an id is updated in place; otherwise a new enabled setting
            // with a fresh GUID is built for this user and key.
            if (setting != null && !string.IsNullOrEmpty(setting.Id))
            {
                setting.Value = vaule;
                setting.ModifyTime = System.DateTime.Now;
            }
            else
            {
                setting = new RelationshipDepict.Dto.UserSettingDto()
                {
                    Id = System.Guid.NewGuid().ToString(),
                    Isenabled = true,
                    Key = key,
                    ModifyTime = System.DateTime.Now,
                    Userid = account,
                    Value = vaule
                };
            }
            // Either branch ends in the same save call on a newly fetched proxy.
            RelationshipServiceProxy.Instance.SaveUserSetting(setting);
        }

        public static string GetSetting(string key)
        {
            var account = SystemContext.User.UserID;
            var setting = ((RelationshipDepict.Interface.ISetting)RelationshipServiceProxy.Instance).GetUserSetting(key, account);
            // Returns null when no setting exists for the key and user.
            return setting?.Value;
        }
    }
}
