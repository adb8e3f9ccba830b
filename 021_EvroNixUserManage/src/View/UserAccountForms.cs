/*
 * Sends SMS codes and submits register or reset forms, turning every outcome into one string:
 * empty on success, otherwise the text to show.
 */
using System;
using Miverio.IA.WebApiClient;
using EvroNix.Web.Contract;

namespace EvroNix.UserManage.View
{
    /// <summary>
    /// 注册与找回密码页共用的请求：返回给用户看的错误，成功时为空
    /// </summary>
    internal static class UserAccountForms
    {
        public static string SendNoteMessage(string mobile, string range)
        {
            if (string.IsNullOrEmpty(mobile))
            {
                return "请输入手机号";
            }
            return Post(WebApiUrl.SendNoteMessage, new NoteMessageDto() { Mobile = mobile, Range = range });
        }

        public static string Submit(string route, object dto, string mobile, string password, string code)
        {
            // Only these three fields are checked here; the caller's dto is posted as it is.
            if (string.IsNullOrEmpty(mobile) || string.IsNullOrEmpty(password) || string.IsNullOrEmpty(code))
            {
                return "请填写手机号、验证码和密码";
            }
            return Post(route, dto);
        }

        private static string Post(string route, object dto)
        {
            try
            {
                // A false reply and an exception both become a message, so callers never receive
                // an exception from here.
                return WebApiClient.Post<bool>(route, null, dto) ? string.Empty : "操作未成功，请稍后再试";
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }
    }
}
