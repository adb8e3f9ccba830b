/*
 * Defines four dialog kinds as byte values; every English and Chinese alias reuses one of those
 * four values.
 */
namespace EvroNix.Windows
{
	/// <summary>
	/// 显示警告信息类型
	/// </summary>
	public enum DialogInfoTypes : byte
	{
		提示 = 1,
		警告 = 2,
		错误 = 3,
		确认 = 4,
		Warning = 警告,
		Hit = 提示,
		Confirmation = 确认,
		Warn = 警告,
		Question = 确认,
		中止 = 错误,
		完成 = 提示,
		Info = 提示,
		Alert = 警告,
		Error = 错误,
		Stop = 错误
	}
}
