/*
 * Prepares schedule DTOs for synchronization and hands them to SynchManage's queue. Each DTO is
 * marked unsynced, stamped with a second-precision local modify time and given a new Guid Id if it
 * has none. OpenDetailView loads a schedule by Id, shows it through the message bus and routes a
 * Save back through PushScheduleChanged. BtnState_Click gives the next state when a schedule is
 * clicked. SaveSetting and GetSetting read and write per-user key/value settings through
 * RelationshipServiceProxy, keyed by the current SystemContext user.
 */
using Miverio.IA.Client.Common;
using Miverio.IA.Client.Navigation;
using RelationshipDepict.Interface;
using System;
using System.Collections.Generic;
using EvroNix.DataSynchronization;
using EvroNix.Schedules.ReadOnly.View;
using EvroNix.Windows;

namespace EvroNix.Schedules.ReadOnly
{
    public class ScheduleManage
    {
        private static IRelationshipDepict _Instance;

        public static IRelationshipDepict Instance
        {
            get
            {
                _Instance = SystemContext.ProxyFactory?.CreateProxy<IRelationshipDepict>();
                return _Instance;
            }
        }


        /// <summary>
        /// 提交数据方法
        /// </summary>
        /// <param name="dto"></param>
        /// <param name="operateEnum"></param>
        public static void PushScheduleChanged(RelationshipDepict.Dto.ScheduleDto dto, ScheduleOperateEnum operateEnum)
        {
            // IsSynced 0 and the fresh timestamp are set before queuing, so the queued item
            // already counts as an unsynced local change.
            dto.IsSynced = 0;
            dto.LocalModifyTime = GetToSecDateTime(DateTime.Now);
            // A deleted item cannot also be flagged as reverted from deletion, so the revert flag
            // is cleared whenever IsDeleted is true.
            if (dto.IsDeleted) dto.IsRevertFromDeleted = false;
            // Only a null or empty Id is replaced, so an existing schedule keeps its identity and
            // a new one gets a Guid string.
            if (string.IsNullOrEmpty(dto.Id)) dto.Id = Guid.NewGuid().ToString();
            SynchManage.Instance.PushScheduleToQueue(dto, operateEnum);
        }

        /// <summary>
        /// 进行提交删除指定的事项dto
        /// </summary>
        /// <param name="dtos"></param>
        public static void PushDeleteScheduleToQueue(List<RelationshipDepict.Dto.ScheduleDto> dtos)
        {
            // Each item is stamped the same way as in PushScheduleChanged; a null list throws
            // here, while an empty list still reaches the queue call.
            foreach (var dto in dtos)
            {
                dto.IsSynced = 0;
                dto.LocalModifyTime = GetToSecDateTime(DateTime.Now);
                if (dto.IsDeleted) dto.IsRevertFromDeleted = false;
                if (string.IsNullOrEmpty(dto.Id)) dto.Id = Guid.NewGuid().ToString();
            }
            // The whole list goes to the queue in one call under DeleteBySchedules rather than one
            // push per item.
            SynchManage.Instance.PushDeleteScheduleToQueue(dtos, ScheduleOperateEnum.DeleteBySchedules);
        }


        /// <summary>
        /// 设置事项状态ui切换
        /// </summary>
        /// <param name="states">事项状态</param>
        /// <param name="percentage">百分比</param>
        public static void BtnState_Click(ref ScheduleStates states, ref int percentage)
        {
            // Clicks cycle the state. Undone and Progress go to Done at 100%, and Done goes to
            // Undone at 0%. Abort goes to Undone with its percentage unchanged. None and any other
            // state are left as they are.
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


        /// <summary>
        /// 取时间的秒制时间
        /// </summary>
        /// <param name="originDt"></param>
        /// <returns></returns>
        private static DateTime GetToSecDateTime(DateTime originDt)
        {
            // Formatting and parsing back drops everything below a second, e.g. 14:05:37.482
            // becomes 14:05:37.000; the parsed value has DateTimeKind Unspecified, not Local.
            return DateTime.Parse(originDt.ToString("yyyy-MM-dd HH:mm:ss"));
        }


        /// <summary>
        /// 打开事项单个事项
        /// </summary>
        /// <param name="id"></param>
        public static void OpenDetailView(string id)
        {
            var data = SynchManage.Instance.FindScheduleById(id);
            // A null result means the Id was not found, so the user gets a warning and no view is
            // built.
            if (data == null)
            {
                VTAMessageBox.ShowInfo("事项已被删除或无权限查看！", DialogInfoTypes.Warning);
                return;
            }
            var argument = data.GetScheduleDto();
            // The callback gets the edited dto and the button pressed; only Save pushes a change.
            ScheduleDetailView detailView = new ScheduleDetailView(new ScheduleDetailViewModel(argument, (dto, e) =>
            {
                if (e == ScheduleDetailViewModel.BtnExecute.Save)
                {
                    // PushScheduleChanged overwrites this value with the second-truncated current
                    // time.
                    dto.LocalModifyTime = DateTime.Now;
                    PushScheduleChanged(dto, ScheduleOperateEnum.EditBySchedule);
                }
                // ShowMask is published with no arguments after any button, while the opening
                // publish below carries the view as Argument.
                MessageEventBus.Instance.Publish(MessageTokens.ShowMask, null, null);
            }));
            MessageEventBus.Instance.Publish(MessageTokens.ShowMask, null, new MessageEventArgs { Argument = detailView });
        }


        /// <summary>
        /// 保存用户对应key的设置值
        /// </summary>
        /// <param name="key"></param>
        /// <param name="vaule"></param>
        public static void SaveSetting(string key, string vaule)
        {
            // SystemContext.User must be set, or this throws before any lookup.
            var uid = SystemContext.User.UserID;
            var theModel = RelationshipServiceProxy.Instance.GetUserSetting(key, uid);
            // A setting counts as existing only if it is non-null with a non-empty Id; otherwise a
            // new enabled setting with a new Guid Id is built.
            if (theModel != null && !string.IsNullOrEmpty(theModel.Id))
            {
                theModel.Value = vaule;
                theModel.ModifyTime = DateTime.Now;
            }
            else
            {
                theModel = new RelationshipDepict.Dto.UserSettingDto
                {
                    Id = Guid.NewGuid().ToString(),
                    Isenabled = true,
                    Key = key,
                    ModifyTime = DateTime.Now,
                    Userid = uid,
                    Value = vaule
                };
            }
            // The same save call is used for both the updated and the new setting.
            RelationshipServiceProxy.Instance.SaveUserSetting(theModel);
        }

        /// <summary>
        /// 获取用户对应key的设置值
        /// </summary>
        /// <param name="key"></param>
        public static string GetSetting(string key)
        {
            var uid = SystemContext.User.UserID;
            // Returns null when no setting exists for this key and user.
            var value = RelationshipServiceProxy.Instance.GetUserSetting(key, uid)?.Value;
            return value;
        }

    }
}
