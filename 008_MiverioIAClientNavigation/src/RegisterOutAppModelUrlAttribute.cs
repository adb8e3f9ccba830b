/*
 * Marks an external-program model class, which RegisterPage registers for ShowOutApp under
 * RelativeUrl, or under the class name when RelativeUrl is empty.
 */
using System;

namespace Miverio.IA.Client.Navigation
{
    /// <summary>
    /// 标记外部程序
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class RegisterOutAppModelUrlAttribute : Attribute
    {
        private string _relativeUrl;

        /// <summary>
        /// 标记视图外部程序
        /// </summary>
        /// <param name="relativeUrl">引用地址</param>
        public RegisterOutAppModelUrlAttribute(string relativeUrl = null)
        {
            if (relativeUrl != null)
            {
                _relativeUrl = relativeUrl;
            }
        }

        /// <summary>
        /// 外部程序的名称
        /// </summary>
        public string RelativeUrl
        {
            get
            {
                // Null or whitespace becomes an empty string, which RegisterPage treats as having
                // no URL.
                if (string.IsNullOrWhiteSpace(_relativeUrl))
                {
                    return string.Empty;
                }
                return $"{_relativeUrl}";
            }
        }
    }
}
