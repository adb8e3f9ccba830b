/*
 * Declares a control that takes a list of AuthModel permission entries.
 */
using System.Collections.Generic;

namespace Miverio.IA.Client.Auth
{
    interface IAuthControl
    {
        /// <summary>
        /// 设置权限数据 
        /// </summary>
        void SetAuthData(List<AuthModel> authModels);
    }
}
