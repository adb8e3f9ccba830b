/*
 * Shows partner verification requests and exposes agree, reject and delete commands for the host
 * to bind as dependency properties. In this code-behind only the delete menu item calls a command:
 * it sends every selected request in lboVerify to VerifyDelCommand as a list of VerifyModel.
 * AgreeCommand and RejectCommand are only stored and read here. Each command defaults to null, and
 * the menu handler uses a null-conditional call, so deleting with no command bound does nothing
 * and throws nothing.
 */
using Miverio.IA.Infrastructure.Core;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using EvroNix.Partner.Model;

namespace EvroNix.Partner.View
{
    /// <summary>
    /// PartnerVerify.xaml 的交互逻辑
    /// </summary>
    public partial class PartnerVerify : UserControl
    {
        public PartnerVerify()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 确定
        /// </summary>
        public ICommand AgreeCommand
        {
            get { return (ICommand)GetValue(AgreeCommandProperty); }
            set { SetValue(AgreeCommandProperty, value); }
        }
        public static readonly DependencyProperty AgreeCommandProperty =
            DependencyProperty.Register("AgreeCommand", typeof(ICommand), typeof(PartnerVerify), new PropertyMetadata(null));

        /// <summary>
        /// 忽略
        /// </summary>
        public ICommand RejectCommand
        {
            get { return (ICommand)GetValue(RejectCommandProperty); }
            set { SetValue(RejectCommandProperty, value); }
        }
        public static readonly DependencyProperty RejectCommandProperty =
            DependencyProperty.Register("RejectCommand", typeof(ICommand), typeof(PartnerVerify), new PropertyMetadata(null));

        /// <summary>
        /// 删除
        /// </summary>
        public ICommand VerifyDelCommand
        {
            get { return (ICommand)GetValue(VerifyDelCommandProperty); }
            set { SetValue(VerifyDelCommandProperty, value); }
        }
        public static readonly DependencyProperty VerifyDelCommandProperty =
            DependencyProperty.Register("VerifyDelCommand", typeof(ICommand), typeof(PartnerVerify), new PropertyMetadata(null));


        private void MenuDelete_Click(object sender, RoutedEventArgs e)
        {
            // An empty selection still produces a call with an empty list whenever a command is
            // bound.
            VerifyDelCommand?.Execute(lboVerify.SelectedItems.MapToList<VerifyModel>());
        }
    }
}
