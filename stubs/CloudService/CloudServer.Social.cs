// Stand-in for the maker's cloud web API (see CloudServer.cs): partners (friend requests, groups,
// remarks), the messages a friend request leaves, and the signed-in account's own profile, password
// and mobile, all from what clients sent.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json.Linq;

namespace CloudService
{
    public sealed partial class CloudServer
    {
        /// <summary>
        /// BrainMessageDto: DataState 1 is a friend request; MsgState 0 unread, 2 read; ActionState 1 agreed, 2 refused.
        /// </summary>
        private readonly List<JObject> messages = new List<JObject>();
        private readonly Dictionary<string, byte[]> pictures = new Dictionary<string, byte[]>();

        /// <summary>
        /// The signed-in account's routes (controller/action) of the friend, message and account services; null: not one of them.
        /// </summary>
        private Reply Social(string action, Account account, HttpRequest request, string body, JObject json)
        {
            Account other;
            JObject message;
            switch (action)
            {
                case "brainaccount/getuserinfoforpc":
                    var info = (JObject)account.Profile.DeepClone();
                    info["id"] = account.Id;
                    info["nickName"] = account.NickName;
                    info["mobile"] = account.Mobile;
                    info["picETag"] = PictureTag(account.Id);
                    return Ok(info);
                case "account/changeuserinfo":
                    foreach (string field in new[] { "sex", "eMail", "address", "organization", "major", "signature", "birthDate" })
                    {
                        account.Profile[field] = json[field]?.DeepClone();
                    }
                    account.NickName = string.IsNullOrWhiteSpace((string)json["nickName"]) ? account.NickName : (string)json["nickName"];
                    if ((bool?)json["isPicChange"] == true)
                    {
                        pictures[account.Id] = json["pic"]?.Type == JTokenType.String ? Convert.FromBase64String((string)json["pic"]) : new byte[0];
                    }
                    account.ModifyTime = Now();
                    return Ok(true);
                case "innerprivilege/setnewpassword":
                    if ((string)json["id"] != account.Id || string.IsNullOrEmpty((string)json["password"]))
                    {
                        return Fail(400, "400", "只能设置自己的密码");
                    }
                    account.Password = (string)json["password"];
                    return Ok(true);
                case "account/resetpasswordbypassword":
                    if ((string)json["oldPassword"] != account.Password)
                    {
                        return Fail(400, "400", "原密码错误");
                    }
                    account.Password = (string)json["password"];
                    return Ok(true);
                case "account/mobilecodeverifybyaccount":
                    return Ok(CodeMatches(account.Mobile, (string)json["code"]));
                case "account/setnewmobile":
                    string mobile = (string)json["mobile"];
                    if (accounts.Values.Any(a => a.Mobile == mobile))
                    {
                        return Fail(400, "400", "该手机号已注册");
                    }
                    if (!CodeMatches(mobile, (string)json["code"]))
                    {
                        return Fail(400, "400", "验证码错误");
                    }
                    account.Mobile = mobile;
                    account.ModifyTime = Now();
                    return Ok(true);
                case "account/wechatnewaccountandpass":
                    if ((string)json["password"] != (string)json["confirmPassword"] || !CodeMatches((string)json["phone"], (string)json["verificationCode"]))
                    {
                        return Fail(400, "400", "验证码或密码错误");
                    }
                    account.Mobile = (string)json["phone"];
                    account.Password = (string)json["password"];
                    return Ok(true);
                case "account/miveriobindplatforminfo":
                    // Only a WeChat scan binds a platform, and the scan needs WeChat: no account here has one.
                    return Ok(new object[0]);
                case "account/personalcenterbindplatforminfo":
                    return Fail(400, "400", "微信扫码未完成");
                case "account/miveriounbound":
                    return Fail(400, "400", "没有绑定该平台");

                case "friend/getallfriendbyaccount":
                    return Ok(account.Groups.Select(g => new
                    {
                        g.Id, AccountID = account.Id, TeamName = g.Name, g.IsHide, g.CreateTime, g.ModifyTime,
                        Friends = account.Friends.Where(f => f.Value.GroupId == g.Id)
                            .Select(f => new { GroupId = g.Id, GroupName = g.Name, FriendId = f.Key, FriendNick = f.Value.Nick, f.Value.ModifyTime })
                    }));
                case "friend/getallfriendinfo":
                    return Ok(Ids(json, "accountIds").Where(accounts.ContainsKey).Select(id => UserInfo(accounts[id])));
                case "friend/getfriendpicinfo":
                    return Ok(Ids(json, "accountIds").Where(pictures.ContainsKey).Select(id => new { AccountId = id, OssTag = PictureTag(id), OssUrl = BrainWebSite + "/pictures/" + id }));
                case "friend/searchfriend":
                    string key = Arg(request, body, "searchKey");
                    other = accounts.Values.FirstOrDefault(a => a.Mobile == key || a.Id == key);
                    return other == null ? Fail(400, "400", "未找到该用户") : Ok(UserInfo(other));
                case "friend/addfriend":
                    // A friend request: the other account finds it among its messages and agrees or refuses.
                    string friendId = (string)json["FriendId"];
                    if (friendId == account.Id || !accounts.TryGetValue(friendId ?? string.Empty, out other))
                    {
                        return Fail(400, "400", "未找到该用户");
                    }
                    if (account.Friends.ContainsKey(friendId))
                    {
                        return Fail(400, "400", "已经是伙伴");
                    }
                    string groupId = account.Groups.Any(g => g.Id == (string)json["GroupId"]) ? (string)json["GroupId"] : account.Groups[0].Id;
                    messages.RemoveAll(m => Pending(m) && (string)m["FromAccountID"] == account.Id && (string)m["ToAccountID"] == friendId);
                    messages.Add(JObject.FromObject(new
                    {
                        Id = Guid.NewGuid().ToString(), FromAccountID = account.Id, ToAccountID = friendId, DataState = 1, IsSend = false, MsgState = 0,
                        CreateTime = Now(), IsPopuped = false,
                        messageDto = new { Msg = account.NickName + " 请求添加你为伙伴", FromAccountId = account.Id, ToAccountId = friendId, GroupId = groupId, ActionType = 1, ActionState = 0 }
                    }));
                    // The requested account's heartbeat sees its friends changed and syncs them, which shows the request.
                    other.FriendTime = Now();
                    return Ok(true);
                case "friend/agreefriend":
                case "friend/refusefriend":
                    message = Message(account, Arg(request, body, "messageId"));
                    if (message == null || !Pending(message) || (string)message["FromAccountID"] != Arg(request, body, "friendId") || !accounts.TryGetValue((string)message["FromAccountID"], out other))
                    {
                        return Fail(400, "400", "该请求已处理或不存在");
                    }
                    bool agreed = action == "friend/agreefriend";
                    message["MsgState"] = 2;
                    message["messageDto"]["ActionState"] = agreed ? 1 : 2;
                    if (agreed)
                    {
                        Befriend(other, account, (string)message["messageDto"]["GroupId"]);
                    }
                    return Ok(true);
                case "friend/deletefriend":
                    friendId = Arg(request, body, "friendId");
                    DateTime removed = Now();
                    if (account.Friends.Remove(friendId ?? string.Empty) && accounts.TryGetValue(friendId, out other))
                    {
                        other.Friends.Remove(account.Id);
                        other.FriendTime = removed;
                    }
                    account.FriendTime = removed;
                    return Ok(removed);
                case "friend/updatefriendnickname":
                    if (!account.Friends.TryGetValue((string)json["FriendId"] ?? string.Empty, out Friend friend))
                    {
                        return Fail(400, "400", "不是伙伴");
                    }
                    friend.Nick = (string)json["toNickName"];
                    account.FriendTime = friend.ModifyTime = Now();
                    return Ok(true);
                case "friend/updatefriendteam":
                    if (!account.Friends.TryGetValue((string)json["FriendId"] ?? string.Empty, out friend) || account.Groups.All(g => g.Id != (string)json["toTeamId"]))
                    {
                        return Fail(400, "400", "不是伙伴或分组不存在");
                    }
                    friend.GroupId = (string)json["toTeamId"];
                    account.FriendTime = friend.ModifyTime = Now();
                    return Ok(true);
                case "friendgroup/addnewgroup":
                    DateTime now = Now();
                    var group = new Group { Id = Guid.NewGuid().ToString(), Name = Arg(request, body, "groupName"), CreateTime = now, ModifyTime = now };
                    account.Groups.Add(group);
                    account.FriendTime = now;
                    return Ok(new { group.Id, AccountID = account.Id, TeamName = group.Name, group.IsHide, group.CreateTime, group.ModifyTime, Friends = new object[0] });
                case "friendgroup/updategroupname":
                    group = account.Groups.FirstOrDefault(g => g.Id == (string)json["groupId"] && !g.IsHide);
                    if (group == null || string.IsNullOrWhiteSpace((string)json["groupName"]))
                    {
                        return Fail(400, "400", "分组不存在或不能改名");
                    }
                    group.Name = (string)json["groupName"];
                    account.FriendTime = group.ModifyTime = Now();
                    return Ok(true);

                case "brainmessage/getbrainmessagedtos":
                    return Ok(messages.Where(m => (string)m["ToAccountID"] == account.Id));
                case "brainmessage/getbrainmessagedtobymsgstate":
                    return Ok(messages.Where(m => (string)m["ToAccountID"] == account.Id && (int)m["MsgState"] == 0));
                case "brainmessage/setmessagestate":
                    message = Message(account, Arg(request, body, "id"));
                    return Ok(message != null && Set(message, "MsgState", int.Parse(Arg(request, body, "msgState") ?? "2", CultureInfo.InvariantCulture)));
                case "brainmessage/setallmessagereadstate":
                    foreach (JObject read in messages.Where(m => (string)m["ToAccountID"] == account.Id && (string)m["DataState"] == Arg(request, body, "dataState")))
                    {
                        read["MsgState"] = 2;
                    }
                    return Ok(true);
                case "brainmessage/deletemessagebyid":
                    message = Message(account, Arg(request, body, "messageId"));
                    return Ok(message != null && messages.Remove(message));
                case "brainmessage/setmessagepopupstate":
                    message = Message(account, Arg(request, body, "messageId"));
                    return Ok(message != null && Set(message, "IsPopuped", bool.Parse(Arg(request, body, "isPopuped") ?? "true")));
            }
            return null;
        }

        /// <summary>
        /// requester's friend request agreed by accepter: each sees the other, the requester in the group it asked for.
        /// </summary>
        private void Befriend(Account requester, Account accepter, string groupId)
        {
            DateTime now = Now();
            requester.Friends[accepter.Id] = new Friend { GroupId = requester.Groups.Any(g => g.Id == groupId) ? groupId : requester.Groups[0].Id, ModifyTime = now };
            accepter.Friends[requester.Id] = new Friend { GroupId = accepter.Groups[0].Id, ModifyTime = now };
            requester.FriendTime = accepter.FriendTime = now;
        }

        private static bool Pending(JObject message) => (int)message["DataState"] == 1 && (int)message["messageDto"]["ActionState"] == 0;

        private JObject Message(Account account, string id) => messages.FirstOrDefault(m => (string)m["Id"] == id && (string)m["ToAccountID"] == account.Id);

        private static bool Set(JObject message, string field, JToken value)
        {
            message[field] = value;
            return true;
        }

        private string PictureTag(string accountId)
        {
            return pictures.TryGetValue(accountId, out byte[] picture) ? Convert.ToHexString(MD5.HashData(picture)) : string.Empty;
        }

        private object UserInfo(Account account)
        {
            JObject p = account.Profile;
            return new
            {
                AccountId = account.Id, account.Mobile, LoginName = account.Mobile, account.NickName, account.ModifyTime, PicETag = PictureTag(account.Id),
                Signature = (string)p["signature"], Sex = int.TryParse((string)p["sex"], out int sex) ? sex : 0, Email = (string)p["eMail"],
                Area = (string)p["address"], Company = (string)p["organization"], Major = (string)p["major"],
                BirthDate = DateTime.TryParse((string)p["birthDate"], out DateTime birth) ? birth : (DateTime?)null
            };
        }
    }
}
