/*
 * A modal message window whose buttons run three LimitCommand properties. Confirm records true and
 * cancel records false, each then closing the window. Know-it closes without recording anything.
 * Callers set the message, button texts and IsReturnResult before ShowDialog, then read
 * DialogResult afterwards.
 */
using Miverio.IA.Client.Common;
using Miverio.IA.Client.Navigation;
using System.Windows;

namespace EvroNix.Windows
{
	/// <summary>
	/// MessageBoxView.xaml 的交互逻辑
	/// </summary>
	public partial class MessageBoxView : MetroWindow
	{
		/// <summary>
		/// This public field hides Window.DialogResult, so assigning it does not end ShowDialog by
		/// itself. Each command closes the window explicitly, and callers must read the field
		/// through a MessageBoxView reference.
		/// </summary>
		public bool? DialogResult;

		public MessageBoxView()
		{
			this.InitializeComponent();
			// The commands are registered without default metadata, so they stay null until these
			// assignments run.
			this.ConfirmCommand = new LimitCommand(this.ConfirmExecute);
			this.CancelCommand = new LimitCommand(this.CancelExecute);
			this.KnowItCommand = new LimitCommand(this.KnowItExecute);
			//窗体样式设定
			this.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
			this.ShowInTaskbar = true;
			this.CanShowMinButton = false;
			this.CanShowRestoreButton = false;

		}

		/// <summary>
		/// 弹框类型
		/// </summary>
		public DialogInfoTypes DialogType { get; internal set; }

		/// <summary>
		/// If no text is supplied, the confirm button shows "确定".
		/// </summary>
		public static readonly DependencyProperty ButtonOKContentProperty =
			DependencyProperty.Register("ButtonOKContent", typeof(string), typeof(MessageBoxView), new PropertyMetadata("确定"));
		/// <summary>
		/// OK按钮内容
		/// </summary>
		public string ButtonOKContent
		{
			get { return (string)GetValue(ButtonOKContentProperty); }
			set { this.SetValue(ButtonOKContentProperty, value); }
		}
		/// <summary>
		/// If no text is supplied, the cancel button shows "取消".
		/// </summary>
		public static readonly DependencyProperty ButtonCancelContentProperty =
			DependencyProperty.Register("ButtonCancelContent", typeof(string), typeof(MessageBoxView), new PropertyMetadata("取消"));

		/// <summary>
		/// 取消按钮内容
		/// </summary>
		public string ButtonCancelContent
		{
			get { return (string)GetValue(ButtonCancelContentProperty); }
			set { this.SetValue(ButtonCancelContentProperty, value); }
		}
		public static readonly DependencyProperty MsgProperty =
			DependencyProperty.Register("Msg", typeof(string), typeof(MessageBoxView), new PropertyMetadata(string.Empty));
		/// <summary>
		/// 提示信息
		/// </summary>
		public string Msg
		{
			get { return (string)GetValue(MsgProperty); }
			set { this.SetValue(MsgProperty, value); }
		}

		/// <summary>
		/// ShowConfirm sets this to true; ShowInfo leaves it at the default false.
		/// </summary>
		public static readonly DependencyProperty IsReturnResultProperty =
			DependencyProperty.Register("IsReturnResult", typeof(bool), typeof(MessageBoxView), new PropertyMetadata(false));
		/// <summary>
		/// 弹框是否返回结果
		/// </summary>
		public bool IsReturnResult
		{
			get { return (bool)GetValue(IsReturnResultProperty); }
			set { this.SetValue(IsReturnResultProperty, value); }
		}

		public static readonly DependencyProperty ConfirmCommandProperty =
			DependencyProperty.Register("ConfirmCommand", typeof(LimitCommand), typeof(MessageBoxView));
		/// <summary>
		/// 确认命令
		/// </summary>
		public LimitCommand ConfirmCommand
		{
			get { return (LimitCommand)GetValue(ConfirmCommandProperty); }
			set { this.SetValue(ConfirmCommandProperty, value); }
		}


		private void ConfirmExecute(object obj)
		{
			// Setting the result before Close lets ShowConfirm read it as soon as ShowDialog
			// returns.
			DialogResult = true;
			this.Close();
		}

		/// <summary>
		/// 取消命令
		/// </summary>
		public LimitCommand CancelCommand
		{
			get { return (LimitCommand)GetValue(CancelCommandProperty); }
			set { this.SetValue(CancelCommandProperty, value); }
		}


		public static readonly DependencyProperty CancelCommandProperty =
	DependencyProperty.Register("CancelCommand", typeof(LimitCommand), typeof(MessageBoxView));

		private void CancelExecute(object obj)
		{
			DialogResult = false;
			this.Close();
		}

		/// <summary>
		/// 知道了命令
		/// </summary>
		public LimitCommand KnowItCommand
		{
			get { return (LimitCommand)GetValue(KnowItCommandProperty); }
			set { this.SetValue(KnowItCommandProperty, value); }
		}

		public static readonly DependencyProperty KnowItCommandProperty =
			DependencyProperty.Register("KnowItCommand", typeof(LimitCommand), typeof(MessageBoxView));
		/// <summary>
		/// Closing here leaves DialogResult untouched, so a fresh window reports null.
		/// </summary>
		private void KnowItExecute(object obj)
		{
			this.Close();
		}


	}
}
