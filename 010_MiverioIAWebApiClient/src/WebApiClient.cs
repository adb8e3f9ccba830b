/*
 * Static gateway between the desktop client and its web servers. It signs users in against an
 * identity server, either with a password or with a key through a custom grant, and refreshes
 * their tokens. It also opens browser pages with automatic sign-in, posts API calls and downloads
 * files. Every HTTP path first finds the token endpoint through the discovery document or a base
 * address from AppContext, and sign-in results are built from JWT claims into a UserToken handed
 * to a callback. API calls go through GetUrl, which turns a "{Main}" or "{Brain}" marker into a
 * base address, and the AppRequestResult envelope's Result string is converted to the requested
 * type. The token-maintenance helpers read and update the session user held in SystemContext.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using RestSharp;
using IdentityModel.Client;
using Miverio.IA.WebApiClient.Model;
using Newtonsoft.Json;
using Miverio.IA.LogService.LogLocal;
using System.Net.NetworkInformation;
using System.Threading;
using Miverio.IA.Infrastructure.Core.Exceptions;
using Miverio.IA.Client.Common;
using System.Security.Claims;
using EvroNix.Web.Contract;
using Microsoft.Win32;

namespace Miverio.IA.WebApiClient
{
    /// <summary>
    /// All members are static, so the configured addresses and the cached user-info endpoint are
    /// shared by the whole process.
    /// </summary>
    public class WebApiClient
    {
        #region 公共属性

        /// <summary>
        /// Base address for "{Main}" resources and for the autologin page; reading it throws when
        /// the "mainwebsite" AppContext entry is missing, empty or not a string.
        /// </summary>
        internal static string MainWebSiteAdress
        {
            get {
                if (string.IsNullOrEmpty(_mainWebSiteAdress))
                {
                    throw new Exception("没有设置访问地址。");
                }
                return _mainWebSiteAdress;
            }
        }
        /// <summary>
        /// Base address for "{Brain}" resources, with the same check on the "brainwebsite"
        /// AppContext entry.
        /// </summary>
        internal static string BrainWebSiteAdress
        {
            get
            {
                if (string.IsNullOrEmpty(_brainWebSiteAdress))
                {
                    throw new Exception("没有设置访问地址。");
                }
                return _brainWebSiteAdress;
            }
        }
        /// <summary>
        /// Read once during type initialization. The as-cast gives null for a non-string value,
        /// which the properties then reject.
        /// </summary>
        private static readonly string _mainWebSiteAdress = AppContext.GetData("mainwebsite") as string;
        private static readonly string _brainWebSiteAdress = AppContext.GetData("brainwebsite") as string;
        #endregion

        #region 登录登出

        /// <summary>
        /// Static initializers run in textual order, so this runs after _mainWebSiteAdress is set.
        /// Because it reads MainWebSiteAdress, a missing "mainwebsite" value makes the first use of
        /// any member of this class fail with a type initialization error.
        /// </summary>
        private static readonly string id4Adress = $"{MainWebSiteAdress}/Id4";

        /// <summary>
        /// Filled by the first successful discovery in Navigate(url, token) and reused afterwards;
        /// while empty, each call tries discovery again.
        /// </summary>
        private static string Id4UserInfoEndpoint = string.Empty;

        /// <summary>
        /// 获取Id服务器的发现文档
        /// </summary>
        /// <param name="client"></param>
        /// <returns></returns>
        private static DiscoveryDocumentResponse GetDocumentResponse(HttpClient client)
        {
            // Blocks the calling thread until discovery completes. The address comes from
            // UserToken rather than from this class's id4Adress, and issuer name checking is off,
            // so the reported issuer need not match that address.
            DiscoveryDocumentResponse response = client.GetDiscoveryDocumentAsync(new DiscoveryDocumentRequest()
            {
                Address = UserToken.id4Adress,
                Policy =
                {
                    ValidateIssuerName = false
                }
            }).GetAwaiter().GetResult();
            return response;
        }

        public static void PasswordLogin(string userName, string password, Action<UserToken, Exception> loginComplated = null)
        {
            try
            {
                // A new HttpClient is made for each sign-in and used for both the discovery call
                // and the token call.
                HttpClient client = new HttpClient();
                DiscoveryDocumentResponse response = GetDocumentResponse(client);

                // GetException gets a null description here, so it always returns a plain
                // Exception. A discovery failure therefore reaches the callback as the fixed
                // network-failure message, not the server's error text.
                if (response.IsError)
                {
                    Exception ex = GetException(response.Error, null);
                    if (ex is MiverioException)
                    {
                        throw ex;
                    }
                    loginComplated?.Invoke(null, new Exception("网络异常，连接服务器失败"));
                    return;
                }

                // Resource-owner password grant against the discovered token endpoint; like
                // discovery, it blocks until the server answers.
                var tokenResponse = client.RequestPasswordTokenAsync(new PasswordTokenRequest
                {
                    Address = response.TokenEndpoint,
                    ClientId = "https_wpf2",
                    UserName = userName,
                    Password = password,

                    // 由于用户名密码登录是属于资源所有者密码凭据，是高权限的一种模式，所以ClientSecret一定要验证
                    ClientSecret = "secret"
                }).GetAwaiter().GetResult();


                // Only token errors that carry a description become MiverioException and go up to
                // the caller. Errors without one reach the callback.
                if (tokenResponse.IsError)
                {
                    var ex = GetException(tokenResponse.Error, tokenResponse.ErrorDescription);
                    if (ex is MiverioException)
                    {
                        throw ex;
                    }
                    loginComplated?.Invoke(null, ex);
                    return;
                }

                UserToken loginToken = new UserToken();

                // ReadJwtToken only decodes the token to read its claims; it does not check the
                // signature.
                var jwtArray = new JwtSecurityTokenHandler().ReadJwtToken(tokenResponse.AccessToken);
                var expMcType = jwtArray.Claims;
                var expClaim = expMcType.FirstOrDefault(t => t.Type == @"exp");
                // The standard exp claim holds Unix seconds, for example "1700000000". A value
                // that does not fit an int fails TryParse, and the expiry is then left unset.
                if (expClaim != null && int.TryParse(expClaim.Value, out int esInt))
                {
                    loginToken.SetExpTime(esInt);
                }
                // The user id comes from the custom "id" claim; without it UserId stays unset.
                var idClaim = expMcType.FirstOrDefault(t => t.Type == @"id");
                if (idClaim != null)
                {
                    loginToken.UserId = idClaim.Value;
                }

                loginToken.UserAccount = userName;
                // The password is kept on the token because RefreshToken checks whether the
                // session user has one to choose which client id to refresh under.
                loginToken.Password = password;
                loginToken.AccessToken = tokenResponse.AccessToken;
                loginToken.IdentityToken = tokenResponse.IdentityToken;
                loginToken.RefreshToken = tokenResponse.RefreshToken;
                // The callback gets a token only on this path; every failure path passes null with
                // an exception or throws.
                loginComplated?.Invoke(loginToken, null);
            }
            catch (Exception ex)
            {
                // MiverioException always goes up to the caller. Any other failure is reported
                // only through the callback, so with a null callback it disappears.
                if (ex is MiverioException)
                {
                    throw ex;
                }
                loginComplated?.Invoke(null, ex);
            }
        }

        /// <summary>
        /// 解析报错信息
        /// </summary>
        /// <param name="error"></param>
        /// <param name="ErrorDescription"></param>
        /// <returns></returns>
        private static Exception GetException(string error, string ErrorDescription)
        {
            // With no description the server error code becomes a plain Exception. With one, the
            // description becomes a MiverioException, which callers treat as a message for the
            // user.
            if (string.IsNullOrEmpty(ErrorDescription))
            {
                return new Exception(error);
            }
            return new MiverioException(ErrorDescription, null);
        }

        /// <summary>
        /// 登出
        /// </summary>
        /// <param name="loginToken"></param>
        public static void LogOut(UserToken loginToken)
        {
            try
            {
                // The bearer header comes from the current session user in SystemContext, not from
                // the token passed in.
                Dictionary<string, string> headers = new Dictionary<string, string>();
                string accesstoken = SystemContext.User.AccessToken;
                headers.Add("Authorization", AuthenticationHeader.CreateAuthenticationHeader(accesstoken));

                // Sends no form parameters; the returned value is discarded.
                Request<dynamic>(WebApiUrl.CSLoginOut, null, headers);
            }
            catch (Exception ex)
            {
                // Every failure is logged and swallowed, so signing out never throws to the
                // caller.
                LogLocalFactory.LogError("帐号登出异常：", ex);
            }
        }
        #endregion
        #region RefreshToken

        public static void RefreshToken(string RefreshToken, Action<UserToken, Exception> refreshComplated = null)
        {
            // Same discovery step as sign-in, on a new HttpClient that also carries the refresh
            // request.
            HttpClient client = new HttpClient();
            DiscoveryDocumentResponse response = GetDocumentResponse(client);

            // On a discovery failure it returns without calling the callback, so the caller gets
            // no token and no error.
            if (response.IsError)
            {
                return;
            }

            // The offline_access scope asks the server to issue a new refresh token along with the
            // new access token; this call blocks like the others.
            var tokenResponse = client.RequestRefreshTokenAsync(new RefreshTokenRequest
            {
                RefreshToken = RefreshToken,
                Address = response.TokenEndpoint,
                // A refresh token is good only for the client it was issued to: a password sign-in
                // keeps its password, a WeChat sign-in has none.
                ClientId = string.IsNullOrEmpty(SystemContext.User?.Password) ? "custom_wechat" : "https_wpf2",
                ClientSecret = "secret",
                Scope = "openid profile offline_access ctapi"
            }).GetAwaiter().GetResult();

            // A token error becomes a plain Exception holding only the error code.
            Exception ex = null;
            if (tokenResponse.IsError)
            {
                ex = new Exception(tokenResponse.Error);
            }

            // The token is built and passed even when ex is set, so a callback must check the
            // exception as well as the token.
            var loginToken = new UserToken
            {
                AccessToken = tokenResponse.AccessToken,
                RefreshToken = tokenResponse.RefreshToken,
                IdentityToken = tokenResponse.IdentityToken,
            };
            var jwtArray = new JwtSecurityTokenHandler().ReadJwtToken(tokenResponse.AccessToken);
            var expMcType = jwtArray.Claims;
            var expClaim = expMcType.FirstOrDefault(t => t.Type == @"exp");
            if (expClaim != null && int.TryParse(expClaim.Value, out int esInt))
            {
                loginToken.SetExpTime(esInt);
            }

            // The callback runs on the calling thread before this method returns.
            if (refreshComplated != null)
            {
                refreshComplated(loginToken, ex);
            }
        }

        #endregion

        #region 访问Ac服务
        /// <summary>
        /// 新建窗口访问web资源
        /// </summary>
        /// <param name="url"></param>
        public static void Navigate(string url)
        {
            // With UseShellExecute the URL is handed to the shell, which opens it in the default
            // handler for its scheme.
            Process.Start(new ProcessStartInfo { FileName = url, UseShellExecute = true });
        }

        /// <summary>
        /// 携带登录凭证以自动登录的方式访问web资源
        /// </summary>
        /// <param name="url"></param>
        /// <param name="loginTokenInfo"></param>
        public static async void Navigate(string url, UserToken loginTokenInfo)
        {
            // Without a usable access token it simply opens the target URL with no automatic
            // sign-in.
            if (loginTokenInfo == null || string.IsNullOrEmpty(loginTokenInfo.AccessToken))
            {
                Process.Start(new ProcessStartInfo { FileName = url, UseShellExecute = true });
            }
            else
            {
                string loginToken = "";
                using (HttpClient client = new HttpClient())
                {
                    // Discovery here requires HTTPS and runs only until the user-info endpoint is
                    // cached.
                    if (string.IsNullOrEmpty(Id4UserInfoEndpoint))
                    {
                        var disco = await client.GetDiscoveryDocumentAsync(new DiscoveryDocumentRequest
                        {
                            Address = id4Adress,
                            Policy = new DiscoveryPolicy
                            {
                                RequireHttps = true,
                                ValidateIssuerName = false
                            }
                        });

                        // If discovery fails the cache stays empty and the user-info call below is
                        // made with an empty address.
                        if (disco != null && !disco.IsError)
                        {
                            Id4UserInfoEndpoint = disco.UserInfoEndpoint;
                        }
                    }
                    // A successful user-info call confirms the access token is accepted and
                    // supplies the "id" claim used below.
                    var userResponse = await client.GetUserInfoAsync(new UserInfoRequest
                    {
                        Address = Id4UserInfoEndpoint,
                        Token = loginTokenInfo.AccessToken
                    });

                    if (userResponse != null && !userResponse.IsError)
                    {
                        //获取ac临时授权
                        Dictionary<string, string> headers = new Dictionary<string, string>();
                        // The temporary key request is authorized with the session user's token,
                        // not with loginTokenInfo.
                        string accesstoken = SystemContext.User.AccessToken;
                        headers.Add("Authorization", AuthenticationHeader.CreateAuthenticationHeader(accesstoken));
                        try
                        {
                            // The subject id is the "id" claim from user info; when that claim is
                            // absent the query value is empty. The Data member of the dynamic
                            // result is taken as the temporary login token.
                            dynamic result = Request<dynamic>(WebApiUrl.GetTempKey + "?loginTokenSubjectId=" + userResponse.Claims.FirstOrDefault(f => f.Type == "id")?.Value, null, headers);
                            loginToken = result.Data;
                        }
                        catch (Exception ex)
                        {
                            // If the key request fails, logintoken is sent empty and the page
                            // still opens.
                            loginToken = "";
                            LogLocalFactory.LogError("WebApiClient的Navigate异常：", ex);
                        }
                    }
                }

                // The target url goes last, as redirecturl, and is escaped as a query value.
                string fullUrl = MainWebSiteAdress + "/autologin?subjectid=" + loginTokenInfo.UserId + "&logintoken=" + loginToken + "&redirecturl=" + Uri.EscapeDataString(url ?? string.Empty);

                // Opened through the shell, like the plain Navigate overload.
                ProcessStartInfo psi = new ProcessStartInfo { FileName = fullUrl, UseShellExecute = true };

                Process.Start(psi);
            }
        }

        /// <summary>
        /// 访问Api
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="resource"></param>
        /// <param name="parameters"></param>
        /// <param name="headers"></param>
        /// <returns></returns>
        public static T Request<T>(string resource, Dictionary<string, object> parameters, Dictionary<string, string> headers = null, string url = "")
        {
            // Sends no JSON body; only form parameters and headers go with the request.
            return Request<T>(resource, parameters, null, headers, url);
        }

        private static T Request<T>(string resource, Dictionary<string, object> parameters, object postdata, Dictionary<string, string> headers, string url = "")
        {
            // Checked before anything else, so a known disconnected state throws
            // NetworkLostException without building a request.
            if (NetWorkDetection.IsNetDisconnected)
            {
                throw new NetworkLostException("");
            }

            // Item1 is the base address and Item2 the resource path with its marker removed; see
            // GetUrl.
            Tuple<string, string> urlInfos = GetUrl(resource, url);

            var restClient = new RestClient(urlInfos.Item1);
            // Every call is a POST, including the ones named Request.
            var request = new RestRequest(urlInfos.Item2, Method.POST);



            if (parameters != null)
            {
                // Each dictionary entry becomes one RestSharp parameter, in dictionary order.
                parameters.ToList().ForEach(p => { request.AddParameter(p.Key, p.Value); });
            }

            if (headers != null)
            {
                headers.ToList().ForEach(p => { request.AddHeader(p.Key, p.Value); });
            }

            // When present, postdata is serialized as the JSON body.
            if (postdata != null)
            {
                request.AddJsonBody(postdata);
            }

            // Synchronous execution; the body is deserialized into the AppRequestResult envelope.
            IRestResponse<AppRequestResult> result = restClient.Execute<AppRequestResult>(request);

            // A failure that still carries an envelope with Success false is reported with the
            // server's message, with its error code as the inner exception's message. Any other
            // failure uses RestSharp's transport error.
            if (!result.IsSuccessful)
            {
                if (result.Data != null && !result.Data.Success)
                {
                    throw new Exception(result.Data.Error.Message, new Exception(result.Data.Error.Code));
                }

                throw new Exception(result.ErrorMessage, result.ErrorException);
            }

            // The payload is the envelope's Result string, not the raw response body.
            string json = result.Data?.Result;
            if (json != null)
            {
                // Strings and structs are converted directly: with T as int, a Result of "42"
                // gives 42. Enums are excluded because their base type is Enum, so they go through
                // the JSON path.
                if (typeof(T) == typeof(string) || typeof(T).BaseType == typeof(ValueType))
                {
                    return (T)System.Convert.ChangeType(json, typeof(T));
                }
                else
                {
                    return JsonConvert.DeserializeObject<T>(json != null ? json.ToString() : null);
                }
            }
            // When Result is null, the envelope's own string form is deserialized instead.
            return JsonConvert.DeserializeObject<T>(result.Data.ToString());
        }

        #endregion
        #region 异步请求

        /// <summary>
        /// Fire-and-forget POST with a JSON body; the callback gets the converted result.
        /// </summary>
        public static void PostAsync<T>(string resource, Dictionary<string, object> parameters, object postdata, Dictionary<string, string> headers = null, Action<T> complated = null, string url = "")
        {
            RequestAsync(resource, parameters, postdata, headers, complated, url);
        }

        /// <summary>
        /// Blocking POST with a JSON body; it throws the same exceptions as Request.
        /// </summary>
        public static T Post<T>(string resource, Dictionary<string, object> parameters, object postdata, Dictionary<string, string> headers = null, string url = "")
        {
            return Request<T>(resource, parameters, postdata, headers, url);
        }
        /// <summary>
        /// Asynchronous form-parameter POST without a JSON body.
        /// </summary>
        public static void RequestAsync<T>(string resource, Dictionary<string, object> parameters, Dictionary<string, string> headers = null, Action<T> complated = null, string url = "")
        {
            RequestAsync(resource, parameters, null, headers, complated, url);
        }

        private static void RequestAsync<T>(string resource, Dictionary<string, object> parameters, object postdata, Dictionary<string, string> headers, Action<T> complated = null, string url = "")
        {
            // This check and GetUrl still run synchronously and can throw to the caller; later
            // errors happen inside the continuation.
            if (NetWorkDetection.IsNetDisconnected)
            {
                throw new NetworkLostException("");
            }
            Tuple<string, string> urlInfos = GetUrl(resource, url);

            var restClient = new RestClient(urlInfos.Item1);
            var request = new RestRequest(urlInfos.Item2, Method.POST);

            if (parameters != null)
            {
                parameters.ToList().ForEach(p => { request.AddParameter(p.Key, p.Value); });
            }

            if (headers != null)
            {
                headers.ToList().ForEach(p => { request.AddHeader(p.Key, p.Value); });
            }

            if (postdata != null)
            {
                request.AddJsonBody(postdata);
            }

            // The continuation is not awaited or returned, so this method returns as soon as the
            // request is started.
            restClient.ExecuteAsync<AppRequestResult>(request, new CancellationToken()).ContinueWith(t =>
            {
                // If any step below fails, the callback still runs, with default(T) as its
                // argument.
                T reault = default(T);
                try
                {
                    IRestResponse<AppRequestResult> result = t.Result;

                    if (!result.IsSuccessful)
                    {
                        if (result.Data != null)
                        {
                            // Unlike the synchronous path, any envelope present on failure is
                            // used, and the inner exception carries Details instead of Code.
                            throw new Exception(result.Data.Error?.Message, new Exception(result.Data.Error?.Details));
                        }

                        throw new Exception(result.StatusCode.ToString(), result.ErrorException);
                    }

                    string json = result.Data?.Result;
                    if (json != null)
                    {
                        if (typeof(T) == typeof(string) || typeof(T).BaseType == typeof(ValueType))
                        {
                            reault = (T)System.Convert.ChangeType(json, typeof(T));
                        }
                        else
                        {
                            reault = JsonConvert.DeserializeObject<T>(json != null ? json.ToString() : null);
                        }
                    }
                    else
                    {
                        reault = JsonConvert.DeserializeObject<T>(result.Data.ToString());
                    }
                }
                catch (Exception ex)
                {
                    // Failures whose inner message contains the phrase for an unresolvable remote
                    // name are not logged; all other failures are.
                    if (ex.InnerException == null || !ex.InnerException.Message.Contains("未能解析此远程名称"))
                    {
                        LogLocalFactory.LogError(null, ex);
                    }
                }
                // The callback runs on a separate thread-pool task, not on the continuation
                // thread.
                return complated == null ? null : Task.Run(() => complated(reault));
            });
        }



        #endregion

        #region 请求URL

        /// <summary>
        /// Example: "{Main}/api/x" gives (MainWebSiteAdress, "/api/x"). A non-empty url replaces
        /// the base address, but the marker is still removed.
        /// </summary>
        private static Tuple<string, string> GetUrl(string resource, string url = "")
        {
            Tuple<string, string> result = null;
            if (resource.Contains("{Main}"))
            {
                resource = resource.Replace("{Main}", "");
                result = new Tuple<string, string>(url == "" ? MainWebSiteAdress : url, resource);
            }
            // Checked after "{Main}" has been removed, so a resource that carries both markers
            // ends up on the Brain address.
            if (resource.Contains("{Brain}"))
            {
                resource = resource.Replace("{Brain}", "");
                result = new Tuple<string, string>(url == "" ? BrainWebSiteAdress : url, resource);
            }
            // Null when the resource has neither marker.
            return result;
        }

        #endregion

        #region 异步文件下载

        public static void DownFile(string url, string fileName, Action<long, long> progressAction, Action<bool, Exception> completed)
        {
            // The download starts before the handlers below are attached.
            WebClient webClient = new WebClient();
            webClient.DownloadFileAsync(new Uri(url), fileName);

            // Each progress report is sent to progressAction on a thread-pool task, so reports may
            // arrive out of order.
            webClient.DownloadProgressChanged += (sender, e) =>
            {
                Task.Run(() =>
                {
                    progressAction(e.BytesReceived, e.TotalBytesToReceive);
                });

            };

            // The callback gets the cancelled flag and any error; the file is written to fileName.
            webClient.DownloadFileCompleted += (sender, e) =>
            {
                completed?.Invoke(e.Cancelled, e.Error);
            };
        }
        /// <summary>
        /// Returns the WebClient so the caller can cancel the transfer, for example with
        /// CancelAsync.
        /// </summary>
        public static WebClient DownBytes(string url, Action<long, long> progressAction, Action<bool, Byte[], Exception> completed)
        {
            // The progress handler is attached before the download starts, unlike in DownFile.
            WebClient webClient = new WebClient();

            webClient.DownloadProgressChanged += (sender, e) =>
            {
                Task.Run(() => progressAction?.Invoke(e.BytesReceived, e.TotalBytesToReceive));
            };

            // The returned task is read only in the completion handler, after the download has
            // finished.
            var tResult = webClient.DownloadDataTaskAsync(new Uri(url));



            webClient.DownloadDataCompleted += (sender, e) =>
            {
                try
                {
                    // The result is read only when the download succeeded. The empty catch keeps
                    // any exception thrown by the callback out of the completion event.
                    completed?.Invoke(e.Cancelled, (e.Cancelled || e.Error != null) ? null : tResult.Result, e.Error);
                }
                catch (Exception)
                {
                }
            };
            // The completion handler is attached after the download has started.
            return webClient;
        }

        #endregion

        #region Token

        /// <summary>
        /// 是否存在登录凭证过期情况
        /// </summary>
        /// <returns></returns>
        private static bool IsNeedReLogin(DateTime? AccessTokenExpitation)
        {
            // A missing expiry counts as expired. Example: an expiry one minute in the past
            // returns true, one in the future returns false.
            if (!AccessTokenExpitation.HasValue)
            {
                return true;
            }

            if (AccessTokenExpitation.Value < DateTime.Now)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 刷新处理
        /// </summary>
        /// <returns></returns>
        private static void RefreshTokenHandle()
        {
            // With no session user, the app is told to show the sign-in again.
            if (SystemContext.User == null)
            {
                //弹出重新登录
                SystemContext.AppDataChanged(UserStatueExecuteEnum.ReLogin);
                return;
            }

            if (IsNeedReLogin(SystemContext.User.AccessTokenExpiration))
            {
                //弹出重新登录
                SystemContext.AppDataChanged(UserStatueExecuteEnum.ReLogin);
                return;
            }

            // The remaining lifetime is measured in local time, the same clock IsNeedReLogin uses.
            var diffDate = SystemContext.User.AccessTokenExpiration.Value.Subtract(DateTime.Now);

            // Example: an expiry three days away gives 3 < 5, so the token is refreshed; ten days
            // away does nothing.
            if (diffDate.TotalDays < 5)
            {
                //执行刷新处理
                RefreshAccessToken();
            }
        }

        /// <summary>
        /// 刷新访问令牌
        /// </summary>
        private static void RefreshAccessToken()
        {
            //执行刷新处理
            try
            {
                // Refresh needs both tokens; if either is missing it does nothing.
                if (string.IsNullOrEmpty(SystemContext.User.RefreshToken) || string.IsNullOrEmpty(SystemContext.User.AccessToken))
                {
                    return;
                }

                // RefreshToken calls this callback synchronously, so the surrounding try also
                // catches failures thrown inside it.
                RefreshToken(SystemContext.User.RefreshToken, (userToken, error) =>
                {
                    if (userToken != null)
                    {
                        // New values are copied onto the existing session user, not into a new
                        // object.
                        SystemContext.User.AccessToken = userToken.AccessToken;
                        SystemContext.User.RefreshToken = userToken.RefreshToken;
                        SystemContext.User.AccessTokenExpiration = userToken.AccessTokenExpiration;
                        //重置LoginToken
                        if (SystemContext.User.Data != null && SystemContext.User.Data.ContainsKey("LoginToken"))
                        {
                            // A UserToken stored under the "LoginToken" key in the user's Data
                            // gets the same new tokens and expiry, plus the new identity token.
                            UserToken loginToken = (SystemContext.User?.Data["LoginToken"] as UserToken);
                            loginToken.AccessToken = userToken.AccessToken;
                            loginToken.RefreshToken = userToken.RefreshToken;
                            loginToken.AccessTokenExpiration = userToken.AccessTokenExpiration;
                            loginToken.IdentityToken = userToken.IdentityToken;
                        }
                    }
                    // An error is logged even when a token was also delivered.
                    if (error != null)
                    {
                        LogLocalFactory.LogFileError(error, "");
                    }
                });
            }
            catch (Exception ex)
            {
                LogLocalFactory.LogError(null, ex);
            }
        }

        #endregion





        #region 微信登录Id服务器
        /// <summary>
        /// 登录Id服务器
        /// </summary>
        /// <param name="rediskey"></param>
        /// <param name="loginComplated"></param>
        public static void PasswordLoginForWeChat(string rediskey, Action<UserToken, Exception> loginComplated = null)
        {
            try
            {
                // Follows PasswordLogin's discovery and error handling, but requests the token
                // with a hand-built form post instead of a password grant.
                HttpClient client = new HttpClient();
                DiscoveryDocumentResponse response = GetDocumentResponse(client);

                if (response.IsError)
                {
                    Exception ex = GetException(response.Error, null);
                    if (ex is MiverioException)
                    {
                        throw ex;
                    }
                    loginComplated?.Invoke(null, new Exception("网络异常，连接服务器失败"));
                    return;
                }

                // The form carries the client credentials, a custom grant type and the key as
                // UserName.
                MultipartFormDataContent multipartFormDataContent = new MultipartFormDataContent();

                //添加头   
                multipartFormDataContent.Headers.Add("ContentType", "multipart/form-data");
                //这里可以添加多个不同参数，结束的时候使用Client.PostAsync的重载方法
                multipartFormDataContent.Add(new StringContent("custom_wechat"), "client_id");
                multipartFormDataContent.Add(new StringContent("secret"), "client_secret");
                multipartFormDataContent.Add(new StringContent("custom_wechat"), "grant_type");
                multipartFormDataContent.Add(new StringContent(rediskey), "UserName");

                // Blocks until the token endpoint responds.
                var tokenResponse = client.PostAsync(response.TokenEndpoint, multipartFormDataContent).GetAwaiter().GetResult();

                // The body is read as JSON whatever the status code. If it has no access_token,
                // ReadJwtToken below throws, and the catch passes that exception to the callback.
                var loginResult = Newtonsoft.Json.JsonConvert.DeserializeObject<id4ClientResult>(tokenResponse.Content.ReadAsStringAsync().Result);


                UserToken loginToken = new UserToken();

                // Claims are read the same way as in PasswordLogin: exp sets the expiry, id sets
                // UserId.
                var jwtArray = new JwtSecurityTokenHandler().ReadJwtToken(loginResult.access_token);
                var expMcType = jwtArray.Claims;
                var expClaim = expMcType.FirstOrDefault(t => t.Type == @"exp");
                if (expClaim != null && int.TryParse(expClaim.Value, out int esInt))
                {
                    loginToken.SetExpTime(esInt);
                }
                var idClaim = expMcType.FirstOrDefault(t => t.Type == @"id");
                if (idClaim != null)
                {
                    loginToken.UserId = idClaim.Value;
                }

                // The key is stored as the account and no password is set, so RefreshToken later
                // picks the custom-grant client id for this session.
                loginToken.UserAccount = rediskey;
                loginToken.AccessToken = loginResult.access_token;
                loginToken.IdentityToken = loginResult.id_token;
                loginToken.RefreshToken = loginResult.refresh_token;
                loginComplated?.Invoke(loginToken, null);
            }
            catch (Exception ex)
            {
                if (ex is MiverioException)
                {
                    throw ex;
                }
                loginComplated?.Invoke(null, ex);
            }
        }
        #endregion
    }
}
