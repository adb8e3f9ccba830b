namespace EvroNix.Windows
{
	/// <summary>
	/// Implementers put the close check in Closing and the initial data loading in InitData.
	/// </summary>
	public interface IMainWindowBase
	{
		/// <summary>
		/// 关闭检查
		/// </summary>
		void Closing();

		/// <summary>
		/// 初始化数据
		/// </summary>
		void InitData();
	}
}
