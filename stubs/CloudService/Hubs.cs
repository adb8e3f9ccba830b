// Stand-in for the cloud's two SignalR hubs (not the maker's server): the friend hub a signed-in
// client announces itself on, and the login hub a client waits on for a WeChat scan. Neither pushes
// anything: the client registers no handler on the friend hub, and the scan that the login hub
// would report needs WeChat.
using Microsoft.AspNetCore.SignalR;

namespace CloudService
{
    /// <summary>
    /// BrainWebSite + WebApiUrl.FriendSingalRAddress: PostServiceAddAccount(accountId) after each
    /// connect; true when the account is known.
    /// </summary>
    public sealed class FriendHub : Hub
    {
        public const string Path = "/FriendSignalr/friendhub";
        private readonly CloudServer server;

        public FriendHub(CloudServer server)
        {
            this.server = server;
        }

        public bool PostServiceAddAccount(string accountId) => server.IsAccount(accountId);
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
