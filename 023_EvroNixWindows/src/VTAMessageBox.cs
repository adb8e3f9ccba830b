/*
 * Static helpers that show a MessageBoxView modally, owned by the active window that is not itself
 * a message box. ShowInfo displays a message on the UI thread and returns nothing. ShowConfirm
 * fills in the button texts and returns the recorded result. Exceptions raised while building or
 * showing a dialog are written to the console instead of propagating.
 */
using Miverio.IA.Client.Common;
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;

namespace EvroNix.Windows
{
	/// <summary>
	/// 消息框调用
	/// </summary>
	public class VTAMessageBox
	{
		/// <summary>
		/// 提示框
		/// </summary>
		/// <param name="message"></param>
		/// <param name="dialogInfo"></param>
		public static void ShowInfo(string message, DialogInfoTypes dialogInfo = DialogInfoTypes.提示)
		{

			// The blank check and the whole dialog run inside the delegate handed to
			// ViewModelBase.InvokeOnUIThread.
			ViewModelBase.InvokeOnUIThread(() =>
			{
				// A null, empty or whitespace message shows no dialog at all.
				if (string.IsNullOrWhiteSpace(message)) return;
				try
				{
					// The title is the enum name, and several names share each value. For example,
					// value 2 may appear as 警告, Warning, Warn or Alert, depending on which name
					// .NET picks.
					MessageBoxView dialog = new MessageBoxView
					{
						Title = dialogInfo.ToString(),
						Msg = message,
						DialogType = dialogInfo,
						Owner = GetCurrentWindow() as Window,
						WindowStartupLocation = WindowStartupLocation.CenterOwner

					};
					dialog.ShowDialog();
				}
				catch (Exception ex)
				{
					Console.WriteLine("VTAMessageBox的ShowInfo异常：" + ex.Message);
				}
			});
		}


		/// <summary>
		/// 确认提示框
		/// </summary>
		/// <param name="msg"></param>
		/// <param name="dialogInfoTypes"></param>
		/// <param name="confirmButtonText"></param>
		/// <param name="cancelButtonText"></param>
		/// <returns></returns>
		public static bool? ShowConfirm(string msg, DialogInfoTypes dialogInfoTypes = DialogInfoTypes.确认, string confirmButtonText = null, string cancelButtonText = null, bool isShowCloseButton = true)
		{
			// This overload uses "提示" as the title.
			return ShowConfirm("提示", msg, dialogInfoTypes, confirmButtonText, cancelButtonText, isShowCloseButton);
		}

		/// <summary>
		/// 确认提示框
		/// </summary>
		/// <param name="title"></param>
		/// <param name="msg"></param>
		/// <param name="dialogInfoTypes"></param>
		/// <param name="confirmButtonText"></param>
		/// <param name="cancelButtonText"></param>
		/// <returns></returns>
		public static bool? ShowConfirm(string title, string msg, DialogInfoTypes dialogInfoTypes = DialogInfoTypes.确认, string confirmButtonText = null, string cancelButtonText = null, bool isShowCloseButton = true)
		{
			bool? dialogSign = null;
			try
			{
				// Blank button texts fall back to the same strings the dependency properties use
				// by default.
				if (string.IsNullOrWhiteSpace(confirmButtonText)) confirmButtonText = "确定";
				if (string.IsNullOrWhiteSpace(cancelButtonText)) cancelButtonText = "取消";
				// Unlike ShowInfo, this runs on the caller's thread.
				MessageBoxView win = new MessageBoxView
				{
					Title = title,
					Msg = msg,
					DialogType = dialogInfoTypes,
					ButtonOKContent = confirmButtonText,
					ButtonCancelContent = cancelButtonText,
					IsReturnResult = true,
					Owner = GetCurrentWindow() as Window,
					WindowStartupLocation = WindowStartupLocation.CenterOwner
				};
				win.ShowDialog();
				// The value is true for confirm, false for cancel, and null when the window closes
				// any other way.
				dialogSign = win.DialogResult;
			}
			catch (Exception ex)
			{
				Console.WriteLine("VTAMessageBox的ShowConfirm异常：" + ex.Message);
				// Because dialogSign is assigned only after ShowDialog returns, a failure yields
				// null.
				return dialogSign;
			}
			return dialogSign;

		}

		/// <summary>
		/// 获得当前活动窗体
		/// </summary>
		/// <returns></returns>
		private static ContentControl GetCurrentWindow()
		{
			// The selection rule is the same as in VTAMaskBox.Show: the first active window that
			// is not a MessageBoxView wins.
			IEnumerator ie = Application.Current.Windows.GetEnumerator();
			if (ie != null)
			{
				while (ie.MoveNext())
				{
					var window = ie.Current as Window;
					if (!(window is MessageBoxView))
						if (window != null && window.IsActive)
						{
							return window;
						}
				}
			}
			// Falls back to the main window, which also becomes the owner when nothing else is
			// active.
			return Application.Current.MainWindow as ContentControl;
		}
	}
}
