/*
 * A submenu whose IsEnabled is set from permission entries under its AuthKey, loaded only when the
 * owner calls LoadAuth. It works like AuthMenuItem, with two differences. An IsEnabled entry with
 * an empty Condition string applies whatever this item's Condition is. Visibility1 is set to
 * Collapsed whenever a non-empty entry list is found.
 */
using Miverio.IA.Client.Common;
using System.Collections.Generic;
using System.Windows;
using EvroNix.Controls;

namespace Miverio.IA.Client.Auth.Control
{
    public class AuthSubMenuItem : SubItemContextMenu
    {
        public string AuthFuncType { get; private set; }

        public string BatchId { get; private set; }

        public string AuthKey { get; set; }

        public string Condition { get; set; }

        public Visibility Visibility1 { get; set; }

        private void SetAuthData(List<ClientAuthModel> authModels)
        {
            // This runs for every non-empty list, whatever the entries contain. It changes only
            // Visibility1, not the control's own Visibility.
            Visibility1 = Visibility.Collapsed;
            foreach (var item in authModels)
            {
                if (item.PropertyName == nameof(IsEnabled))
                {
                    if (item.PropertyValue != null)
                    {
                        // An empty Condition string makes the entry apply to every Condition. A
                        // non-empty one must match this item's Condition exactly, for example "1"
                        // with "1".
                        if (!string.IsNullOrEmpty(item.Condition.ToString()))
                        {
                            if (Condition == item.Condition.ToString())
                            {
                                this.IsEnabled = bool.Parse(item.PropertyValue);
                            }
                        }
                        else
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
                if (authModel.IsEmpty)
                {
                    return;
                }
                // BatchId records which batch the entries were last read from; the setter is
                // private.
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
