using System.Linq;
using EvroNix.Partner;
using Miverio.IA.Client.Common;
using Xunit;

namespace RelationshipDepict.Tests
{
    /// <summary>
    /// Partner data through PartnerDataManage: the friend routes answered by LocalApi, the friends
    /// synchronised into the temporary BrainMap.db and read back from it.
    /// </summary>
    [Collection("SystemContext.User")]
    public class PartnerTests : IClassFixture<LocalApi>
    {
        private readonly LocalApi api;
        private readonly string user = LocalData.NewId();
        private bool added;

        public PartnerTests(LocalApi api)
        {
            this.api = api;
            lock (api.Requests) api.Requests.Clear();
            _ = LocalData.Service;
            SystemContext.User = new AppUserInfo { UserID = user, AccessToken = "token" };
            // The cloud: one default group, holding Bob once he is added.
            api.Reply = path =>
            {
                string route = path.Substring(path.LastIndexOf('/') + 1);
                switch (route)
                {
                    case "SearchFriend":
                        return (200, "{\"success\":true,\"result\":{\"AccountId\":\"bob\",\"NickName\":\"Bob\",\"Mobile\":\"13800000000\"}}");
                    case "AddFriend":
                        added = true;
                        return (200, "{\"success\":true,\"result\":true}");
                    case "GetAllFriendByAccount":
                        string friends = added ? "{\"GroupId\":\"g1\",\"GroupName\":\"我的伙伴\",\"FriendId\":\"bob\",\"FriendNick\":\"\"}" : "";
                        return (200, "{\"success\":true,\"result\":[{\"Id\":\"g1\",\"AccountID\":\"" + user + "\",\"TeamName\":\"我的伙伴\",\"IsHide\":true,\"Friends\":[" + friends + "]}]}");
                    case "GetAllFriendInfo":
                        return (200, "{\"success\":true,\"result\":[{\"AccountId\":\"bob\",\"NickName\":\"Bob\",\"Mobile\":\"13800000000\"}]}");
                    default:
                        return (404, "{}");
                }
            };
        }

        [Fact]
        public void ASearchedUserAddedAsFriendShowsUpInThePartnerList()
        {
            var manage = PartnerDataManage.Instance;
            manage.InitData();
            Assert.Empty(manage.Partners);

            var found = manage.Search("13800000000");
            Assert.True(found.IsSuccess);
            Assert.True(found.Data.CanAdd);
            Assert.True(manage.AddFriend(found.Data.AccountId));

            var bob = Assert.Single(manage.Partners);
            Assert.Equal(("Bob", "我的伙伴", "g1"), (bob.Name, bob.GroupName, bob.GroupId));
            var add = api.Requests.Single(r => r.Path.EndsWith("/Friend/AddFriend"));
            Assert.Contains("\"FriendId\":\"bob\"", add.Body);
            Assert.Contains("\"GroupId\":\"g1\"", add.Body);
            Assert.False(manage.Search("13800000000").Data.CanAdd);
        }
    }
}
