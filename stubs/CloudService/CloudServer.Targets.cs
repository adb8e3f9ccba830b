// Stand-in for the maker's cloud web API (see CloudServer.cs): shared targets (charts) and their
// participants, invite codes, version read state, and the schedule log and target-wide schedule
// deletion, all from what clients sent.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json.Linq;

namespace CloudService
{
    public sealed partial class CloudServer
    {
        /// <summary>
        /// BrainInviteResultDto.
        /// </summary>
        private readonly List<JObject> invites = new List<JObject>();

        /// <summary>
        /// The signed-in account's target, version-read, invite and schedule routes (controller/action); null: not one of them.
        /// </summary>
        private Reply Targets(string action, Account account, HttpRequest request, string body, JObject json)
        {
            string targetId = Arg(request, body, "targetId") ?? (string)json["TargetId"];
            targets.TryGetValue(targetId ?? string.Empty, out Target target);
            int role = target != null && target.Participants.TryGetValue(account.Id, out int r) ? r : 0;
            // Creator (10) and organizer (20) manage a target; collaborators (30) and onlookers (40) don't.
            bool manages = role == 10 || role == 20;
            switch (action)
            {
                case "brainversion/setversionread":
                    JObject version = TargetsOf(account).SelectMany(t => t.Versions).FirstOrDefault(v => (string)v["VersionId"] == Arg(request, body, "versionId"));
                    if (version == null)
                    {
                        return Fail(400, "400", "版本不存在");
                    }
                    var readers = (JArray)(version["ReadAccountIds"] ??= new JArray());
                    if (readers.All(id => (string)id != account.Id))
                    {
                        readers.Add(account.Id);
                    }
                    return Ok(true);
                case "brainauthconfig/getclientauth":
                    // The role on each target; the stand-in keeps no per-role button rules, so every button keeps its default.
                    return Ok(TargetsOf(account).Where(t => !t.Deleted && t.Participants.ContainsKey(account.Id)).Select(t => new { targetId = t.Id, AuthorityType = t.Participants[account.Id], ClientAuths = new object[0] }));
                case "braintarget/getmodifydataencryptionids":
                    // Target passwords reach the cloud only through CreatePassword/UpdatePassword, which no client calls.
                    return Ok(new object[0]);

                case "brainauthority/istargetauthority":
                    return Ok(new { IsSuccess = role != 0 && !target.Deleted, Msg = role != 0 ? string.Empty : "您已不是该目标的参与者", AuthorityType = role });
                case "braintarget/istargetdelete":
                    return Ok(new { IsSuccess = target?.Deleted == true, Msg = target?.Deleted == true ? "该目标已被创建者删除" : string.Empty });
                case "brainauthority/authorityadd":
                    string accountId = (string)json["AccountId"];
                    if (!manages || !accounts.ContainsKey(accountId ?? string.Empty) || target.Deleted)
                    {
                        return Ok(new { IsSuccess = false, Msg = "没有添加参与人的权限" });
                    }
                    DateTime added = Join(target, accountId, (int)json["AuthorityType"]);
                    return Ok(new { IsSuccess = true, ModifyTime = added, Participant = new { personId = accountId, authority = target.Participants[accountId], IsSendTo = false } });
                case "brainauthority/authortitydelete":
                    accountId = (string)json["AccountId"];
                    if (role == 0 || !(manages || accountId == account.Id) || accountId == target.Creator && accountId != account.Id || !target.Participants.ContainsKey(accountId ?? string.Empty))
                    {
                        return Ok(new { IsSuccess = false, Msg = "没有移除该参与人的权限" });
                    }
                    int removedRole = target.Participants[accountId];
                    if (accountId == target.Creator)
                    {
                        // The creator removing themselves deletes the target, and with it everyone's part in it.
                        target.Deleted = true;
                    }
                    else
                    {
                        target.Participants.Remove(accountId);
                        target.Former.Add(accountId);
                    }
                    return Ok(new
                    {
                        IsSuccess = true, IsSelfAuthorityDelete = accountId == account.Id, ModifyTime = Touch(target, true),
                        Participant = new { personId = accountId, authority = removedRole, IsSendTo = false }
                    });
                case "braintarget/targetdelete":
                    if (role != 10)
                    {
                        return Ok(new { IsSuccess = false, Msg = "只有创建者能删除目标" });
                    }
                    target.Deleted = true;
                    return Ok(new { IsSuccess = true, ModifyTime = Touch(target, true) });
                case "braintarget/targetplaceonfile":
                case "braintarget/targetcancelfile":
                    if (!manages)
                    {
                        return Ok(new { IsSuccess = false, Msg = "没有归档该目标的权限" });
                    }
                    target.IsEnd = action == "braintarget/targetplaceonfile";
                    target.Modifier = account.Id;
                    return Ok(new { IsSuccess = true, ModifyTime = Touch(target, false) });
                case "braintarget/targetchangename":
                    if (!manages || string.IsNullOrWhiteSpace((string)json["Name"]))
                    {
                        return Ok(new { IsSuccess = false, Msg = "没有修改该目标名称的权限" });
                    }
                    target.Name = (string)json["Name"];
                    target.Modifier = account.Id;
                    return Ok(new { IsSuccess = true, ModifyTime = Touch(target, false) });

                case "braininvite/getnewinvitecode":
                    string versionId = Arg(request, body, "versionId");
                    target = targets.Values.FirstOrDefault(t => !t.Deleted && t.Versions.Any(v => (string)v["VersionId"] == versionId));
                    if (target == null || !(target.Participants.TryGetValue(account.Id, out role) && (role == 10 || role == 20)))
                    {
                        return Fail(400, "400", "没有邀请的权限");
                    }
                    DateTime now = Now();
                    string code;
                    do
                    {
                        code = RandomNumberGenerator.GetInt32(100000, 1000000).ToString();
                    }
                    while (invites.Any(i => (string)i["InviteCode"] == code));
                    var invite = JObject.FromObject(new
                    {
                        Id = Guid.NewGuid().ToString(), CreateTime = now, Creator = account.Id, VersionID = versionId, UserID = account.Id,
                        Role = int.Parse(Arg(request, body, "role") ?? "30"), InviteCode = code, BeginDateTime = now, EndDateTime = now.AddDays(7)
                    });
                    invites.Add(invite);
                    return Ok(invite);
                case "braininvite/getinviteinfobycode":
                    invite = Invite(Arg(request, body, "code"));
                    return invite == null ? Fail(400, "400", "邀请码无效") : Ok(invite);
                case "braininvite/joinbrainbyinvitecode":
                    invite = Invite(Arg(request, body, "code"));
                    target = targets.Values.FirstOrDefault(t => !t.Deleted && t.Versions.Any(v => (string)v["VersionId"] == (string)invite?["VersionID"]));
                    if (invite == null || target == null || Arg(request, body, "userId") != account.Id)
                    {
                        return Ok(new { IsSuccess = false, Msg = "邀请码无效" });
                    }
                    if (!target.Participants.ContainsKey(account.Id))
                    {
                        Join(target, account.Id, (int)invite["Role"]);
                    }
                    return Ok(new { IsSuccess = true, Msg = string.Empty, InviteInfoData = invite });

                case "brainschedule/schedulelogimport":
                    var log = (JObject)json.DeepClone();
                    log["Id"] = Guid.NewGuid().ToString();
                    log["OperationName"] = accounts.TryGetValue((string)json["OperationAccountId"] ?? string.Empty, out Account operation) ? operation.NickName : account.NickName;
                    scheduleLogs.Add(log);
                    return Ok(new { IsSuccess = true, ModifyTime = Now() });
                case "brainschedule/getschedulelogbystatus":
                    List<string> scheduleIds = Ids(json, "ScheduleIds"), types = Ids(json, "OperationTypes");
                    return Ok(scheduleLogs.Where(l => scheduleIds.Contains((string)l["ScheduleId"]) && types.Contains((string)l["OperationType"])));
                case "brainschedule/scheduledeletebytargetidenqueue":
                    if (role == 0 && schedules.Values.All(s => (string)s["Creator"] != account.Id || (string)s["TargetId"] != targetId))
                    {
                        return Ok(new { IsSuccess = false, Msg = "没有该目标的事项" });
                    }
                    now = Now();
                    foreach (JObject schedule in schedules.Values.Where(s => (string)s["TargetId"] == targetId && s.Value<bool?>("IsDeleted") != true))
                    {
                        schedule["IsDeleted"] = true;
                        schedule["DeleteTime"] = schedule["OperationTime"] = now;
                        schedule["LastModifier"] = account.Id;
                        foreach (string id in Ids(schedule, "VisibleAccountIds").Where(accounts.ContainsKey))
                        {
                            accounts[id].ScheduleTime = now;
                        }
                    }
                    return Ok(new { IsSuccess = true, ModifyTime = now });
            }
            return null;
        }

        /// <summary>
        /// A change of the target (false: its data, true: its participants) that everyone on it, or just removed from it, is told of.
        /// </summary>
        private DateTime Touch(Target target, bool authority)
        {
            DateTime now = Now();
            foreach (Account account in target.Participants.Keys.Concat(target.Former).Where(accounts.ContainsKey).Select(id => accounts[id]))
            {
                if (authority)
                {
                    account.AuthorityTime = now;
                }
                else
                {
                    account.VersionTime = now;
                }
            }
            if (authority)
            {
                target.AuthorityModifyTime = now;
            }
            else
            {
                target.ModifyTime = now;
            }
            return now;
        }

        /// <summary>
        /// Puts the account on the target with the role (no longer a former participant); the time of the change.
        /// </summary>
        private DateTime Join(Target target, string accountId, int role)
        {
            target.Participants[accountId] = role;
            target.Former.Remove(accountId);
            DateTime joined = Touch(target, true);
            accounts[accountId].VersionTime = target.Joined[accountId] = joined;
            return joined;
        }

        private JObject Invite(string code)
        {
            return invites.FirstOrDefault(i => (string)i["InviteCode"] == code && (DateTime)i["EndDateTime"] > DateTime.Now);
        }
    }
}
