/*
 * Sorts client exceptions into known kinds, picking a display message, logging it locally and
 * announcing a lost network on the message bus. Show then asks for an error dialog for the kinds
 * that need one, while CatchAndLog only sorts and logs.
 */
using System;
using System.ServiceModel;
using Miverio.IA.Infrastructure.Core.Exceptions;
using Miverio.IA.LogService.LogLocal;

namespace Miverio.IA.Client.Common
{
    public static class ExceptionHelper
    {
        /// <summary>
        /// Returns true for the four known kinds and false for any other. msg starts as ex.Message
        /// and gets a fixed text only for endpoint and communication failures. Logging runs for
        /// every exception.
        /// </summary>
        private static bool CommonExceptionHandle(this Exception ex, ref string msg)
        {
            bool result = false;
            msg = ex.Message;
            if (ex is NetworkLostException)
            {
                MessageEventBus.Instance.Publish(MessageTokens.TemporaryMessageEvent, new TemporaryMessageArg()
                {
                    MessageEnum = TemporaryMessageEnum.NetWorkLost
                }, new MessageEventArgs());
                result = true;
            }
            else if (ex is FaultException<ExceptionDetail>)
            {
                result = true;
            }
            else if (ex is EndpointNotFoundException)
            {
                msg = "找不到服务或连接已断开！";
                result = true;
            }
            else if (ex is CommunicationException)
            {
                // EndpointNotFoundException and FaultException derive from CommunicationException,
                // so they must be tested first or they would get this generic text.
                msg = "服务请求出错！";
                result = true;
            }
            LogLocalFactory.LogError(msg, ex);
            return result;
        }
        /// <summary>
        /// 展示异常
        /// </summary>
        public static void Show(this Exception ex, string message = null)
        {
            string msg = string.Empty;
            // Unrecognised exceptions and endpoint or communication failures reach the error dialog.
            // Lost network and service faults have already been handled or logged.
            if (!CommonExceptionHandle(ex, ref msg) || !(ex is NetworkLostException || ex is FaultException<ExceptionDetail>))
            {
                MessageEventBus.Instance.Publish(MessageTokens.ShowError, null, new MessageEventArgs()
                {
                    Source = ex, Argument = msg
                });
            }
        }

        /// <summary>
        /// The boolean result is ignored, but a lost network still raises its bus notice.
        /// </summary>
        public static void CatchAndLog(this Exception ex, string message = null)
        {
            string msg = string.Empty;
            CommonExceptionHandle(ex, ref msg);
        }
    }

}
