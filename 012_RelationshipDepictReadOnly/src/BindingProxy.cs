/*
 * Holds one arbitrary object in the Data dependency property so that XAML bindings can reach it
 * through this object. It derives from Freezable because Freezable objects placed in resources
 * take part in WPF's inheritance context.
 */
using System.Windows;

namespace RelationshipDepict.ReadOnly
{
    /// <summary>
    /// 绑定代理
    /// </summary>
    public class BindingProxy : Freezable
    {
        /// <summary>
        /// 代理对象
        /// </summary>
        public static readonly DependencyProperty DataProperty =
            DependencyProperty.Register("Data", typeof(object), typeof(BindingProxy), new UIPropertyMetadata(null));

        /// <summary>
        /// 代理对象
        /// </summary>
        public object Data
        {
            get { return this.GetValue(DataProperty); }
            set { this.SetValue(DataProperty, value); }
        }
        /// <summary>
        /// 构造
        /// </summary>
        public BindingProxy()
        {
        }

        /// <summary>
        /// 创建实例
        /// </summary>
        /// <returns></returns>
        protected override Freezable CreateInstanceCore()
        {
            // Freezable calls this when it needs a new blank instance, for example while cloning.
            // Property values are copied onto the fresh object by the Freezable machinery, not
            // here.
            return new BindingProxy();
        }
    }
}
