/*
 * A context menu item whose IsEnabled is set from permission entries stored under its AuthKey.
 * Nothing calls LoadAuth automatically, so the owner calls it after setting AuthKey and Condition.
 * There is no role check. LoadAuth records the current batch id in BatchId and applies only
 * IsEnabled entries whose Condition matches as a string.
 */
using Miverio.IA.Client.Common;
using System.Collections.Generic;
using System.Windows;
using EvroNix.Controls;

namespace Miverio.IA.Client.Auth.Control
{
    public class AuthMenuItem : ContextMenuItem
    {
        public string AuthFuncType { get; private set; }

        public string BatchId { get; private set; }

        public string AuthKey { get; set; }

        public string Condition { get; set; }

        /// <summary>
        /// The last matching entry wins. With no match, IsEnabled keeps whatever value it already
        /// had.
        /// </summary>
        private void SetAuthData(List<ClientAuthModel> authModels)
        {
            foreach (var item in authModels)
            {
                if (item.PropertyName == nameof(IsEnabled))
                {
                    if (item.PropertyValue != null)
                    {
                        if (Condition == item.Condition.ToString())
                        {
                            this.IsEnabled = bool.Parse(item.PropertyValue);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 加载权限
        /// </summary>
        public void LoadAuth()
        {
            if (!string.IsNullOrEmpty(AuthKey))
            {
                FuncAuthViewModel authModel = ClientFuncAuth.Instance.GetCurrentClientFuncAuth();
                // An empty model returns before the batch id is recorded, so BatchId keeps its old
                // value.
                if (authModel.IsEmpty)
                {
                    return;
                }
                if (authModel.BatchModel.BatchId != BatchId)
                {
                    BatchId = authModel.BatchModel.BatchId;
                }
                if (authModel != null && !authModel.IsEmpty)
                {
                    if (authModel.authDic != null)
                    {
                        if (authModel.authDic.TryGetValue(AuthKey, out List<ClientAuthModel> authlist))
                        {
                            if (authlist.Count > 0)
                            {
                                SetAuthData(authlist);
                            }
                        }
                    }
                }
            }
        }
    }
}
