// Stand-in for the cloud's two SignalR hubs (not the maker's server): the friend hub a signed-in
// client announces itself on (its connection is what shows the account online to its partners), and
// the login hub a client waits on for a WeChat scan. Neither pushes anything: the client registers no
// handler on the friend hub, and the scan that the login hub would report needs WeChat.
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.SignalR;

namespace CloudService
{
    /// <summary>
    /// BrainWebSite + WebApiUrl.FriendSingalRAddress: PostServiceAddAccount(accountId) after each
    /// connect; true when the account is known, which is then online until the connection ends.
    /// </summary>
    public sealed class FriendHub : Hub
    {
        public const string Path = "/FriendSignalr/friendhub";
        private readonly CloudServer server;

        public FriendHub(CloudServer server)
        {
            this.server = server;
        }

        public bool PostServiceAddAccount(string accountId) => server.Online(Context.ConnectionId, accountId);

        public override Task OnDisconnectedAsync(Exception exception)
        {
            server.Online(Context.ConnectionId, null);
            return base.OnDisconnectedAsync(exception);
        }
    }

    /// <summary>
    /// MainWebSite + WebApiUrl.privilegeSingalRAddress: PostLoginKey(sign) with the sign of a
    /// LoginQRCode ticket; true while that ticket is valid.
    /// </summary>
    public sealed class LoginHub : Hub
    {
        public const string Path = "/Privilegelogin/privilegehub";
        private readonly CloudServer server;

        public LoginHub(CloudServer server)
        {
            this.server = server;
        }

        public bool PostLoginKey(string key) => server.IsLoginTicket(key);
    }
}
