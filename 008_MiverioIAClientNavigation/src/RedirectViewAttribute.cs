/*
 * Marks a view class with the view-model type it should display. RegisterPage turns each mark into
 * a DataTemplate that replaces any template already registered for that view model.
 */
using System;

namespace Miverio.IA.Client.Navigation
{
    /// <summary>
    /// 自定义重定向属性,给ViewModel重载默认的 DataTemplate。
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class RedirectViewAttribute : Attribute
    {
        private Type _ViewModelType;
        /// <summary>
        /// 自定义重定向属性
        /// </summary>
        /// <param name="viewModel">视图类型</param>
        public RedirectViewAttribute(Type viewModel = null)
        {
            // A null argument leaves ViewModelType null.
            if (viewModel != null)
            {
                _ViewModelType = viewModel;
            }
        }

        /// <summary>
        /// 视图类型
        /// </summary>
        public Type ViewModelType
        {
            get
            {
                return _ViewModelType;
            }
        }
    }
}
