/*
 * Carries the view type, optional URL name and static flag that RegisterPage reads to build a view
 * model's DataTemplate and its navigation registrations; StaticScheme is also the host
 * GetModelHost uses for static names.
 */
using System;

namespace Miverio.IA.Client.Navigation
{
    /// <summary>
    /// ViewModel的登记使用标签
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class RegisterViewModelUrlAttribute : Attribute
    {
        /// <summary>
        /// 动态加载URI
        /// </summary>
        public const string DynamicScheme = "dynamicmodel.view";
        /// <summary>
        /// 静态加载URI
        /// </summary>
        public const string StaticScheme = "stationarymodel.view";

        private string _relativeUrl;
        private Type _ViewType;
        private bool _isStatic;

        /// <summary>
        /// ViewModel的登记使用标签
        /// </summary>
        /// <param name="view">对应的View类型</param>
        /// <param name="relativeUrl">标识ViewModel的名称</param>
        /// <param name="isStatic">静态加载标识</param>
        /// <param name="isInit">The main view model passes it; nothing reads it.</param>
        public RegisterViewModelUrlAttribute(Type view = null, string relativeUrl = null, bool isStatic = false, bool isInit = false)
        {
            // Null arguments leave the fields at their defaults, so with no view no DataTemplate
            // is created for the class.
            if (view != null)
            {
                _ViewType = view;
            }
            if (relativeUrl != null)
            {
                _relativeUrl = relativeUrl;
            }
            _isStatic = isStatic;
        }
        /// <summary>
        /// ViewModel对应的View类型
        /// </summary>
        public Type ViewType
        {
            get
            {
                return _ViewType;
            }
        }
        /// <summary>
        /// ViewModel的中文名称
        /// </summary>
        public string RelativeUrl
        {
            get
            {
                // Whitespace-only names count as empty, so RegisterPage falls back to the class
                // name.
                if (string.IsNullOrWhiteSpace(_relativeUrl))
                {
                    return string.Empty;
                }
                return $"{_relativeUrl}";
            }
        }
        /// <summary>
        /// ViewModel静态加载标识
        /// </summary>
        public bool IsStatic
        {
            get
            {
                return _isStatic;
            }
        }
    }
}
