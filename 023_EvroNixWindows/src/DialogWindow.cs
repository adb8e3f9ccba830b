/*
 * A fixed-size, owner-centred MetroWindow dialog. The constructor applies its styling, takes
 * title-bar and close-button brushes from application resources, and wires the close and drag
 * commands. When an HViewModelBase becomes its DataContext, the window copies that view model's
 * title visibility, size limits and name.
 */
using Miverio.IA.Client.Common;
using Miverio.IA.Client.Navigation;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace EvroNix.Windows
{
	/// <summary>
	/// 一些通用窗体样式
	/// </summary>
	public class DialogWindow : MetroWindow //需引用WindowsBase System.Xaml PresentationCore PresentationFramework
	{
		public DialogWindow()
		{
			//设置窗体样式
			this.BorderBrush = Brushes.Transparent;
			this.BorderThickness = new Thickness(1);
			this.Background = Brushes.White;
			this.ResizeMode = ResizeMode.NoResize;
			this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
			this.ShowInTaskbar = true;
			this.CanShowMinButton = false;
			this.CanShowRestoreButton = false;
			// Each lookup ends in "as Brush", so a resource that is missing or is not a brush
			// leaves that property null.
			this.TitleBarBackground = Application.Current.Resources["Window_Title_Background"] as Brush;
			this.TitleBarForeground = Application.Current.Resources["Vta_Brush_Gray_02"] as Brush;
			this.CloseButtonBackground = Application.Current.Resources["Window_Title_Background"] as Brush;
			this.CloseButtonForeground = Application.Current.Resources["Vta_Brush_Gray_01"] as Brush;
			this.CloseButtonHoverBackground = Application.Current.Resources["Window_Title_Background"] as Brush;
			this.CloseButtonHoverForeground = Application.Current.Resources["Vta_Brush_Gray_02"] as Brush;

			//绑定关闭窗体命令
			this.CloseCommand = new HCommand(this.CloseWindow);
			//绑定窗体移动命令
			this.MoveCommand = new HCommand(this.Move);

			this.IsCanClose = true;

			this.DataContextChanged += this.RsToolWindow_DataContextChanged;
		}

		/// <summary>
		/// Only an HViewModelBase DataContext is applied; any other value, including null, leaves
		/// the window unchanged.
		/// </summary>
		private void RsToolWindow_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			HViewModelBase viewModelBase = e.NewValue as HViewModelBase;
			if (viewModelBase != null)
			{
				if (viewModelBase.IsShowTitle)
					this.ShowTitle = Visibility.Visible;
				else
					this.ShowTitle = Visibility.Collapsed;
				// 非自定义窗口 高度设定
				if (viewModelBase.Height > SystemParameters.PrimaryScreenHeight - 40d)
				{
					// The height is capped at 40 below the primary screen height, and the cap is
					// also written back to the view model. For example, on a 1080 screen a height
					// of 1200 becomes 1040.
					viewModelBase.Height = SystemParameters.PrimaryScreenHeight - 40d;
				}
				this.Height = viewModelBase.Height;
				this.Width = viewModelBase.Width;
				//记录未手动设置大小限制条件
				if (!viewModelBase.HasSetSize)
				{
					// This runs after Height and Width are set because setting them would reset
					// SizeToContent to Manual. Here content sizing wins whenever the view model
					// has not set a size.
					this.SizeToContent = SizeToContent.WidthAndHeight;
				}

				// A null Name gives an empty title.
				this.Title = viewModelBase.Name ?? "";
			}
		}

		#region dependency property  

		public bool IsCanClose
		{
			get { return (bool)GetValue(IsCanCloseProperty); }
			set { SetValue(IsCanCloseProperty, value); }
		}

		public static readonly DependencyProperty IsCanCloseProperty =
			DependencyProperty.Register("IsCanClose", typeof(bool), typeof(DialogWindow), new PropertyMetadata(true));

		#endregion

		#region property

		public ICommand CloseCommand { get; set; }

		public ICommand MoveCommand { get; set; }
		#endregion



		#region private Method

		/// <summary>
		/// DragMove throws InvalidOperationException unless the left mouse button is down, so
		/// MoveCommand must be raised from a left-button press.
		/// </summary>
		private void Move(object obj)
		{
			this.DragMove();
		}

		private void CloseWindow(object obj)
		{
			this.Close();
		}

		#endregion
	}
}
