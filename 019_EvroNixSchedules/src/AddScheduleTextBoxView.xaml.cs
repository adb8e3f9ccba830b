using System.Windows.Controls;

namespace EvroNix.Schedules
{
    /// <summary>
    /// 事项页的快速新建框：输入名称回车创建，时间和详细创建在右侧
    /// </summary>
    public partial class AddScheduleTextBoxView : UserControl
    {
        public AddScheduleTextBoxView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 选定优先级即收起优先级弹框
        /// </summary>
        private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            popupPriority.IsOpen = false;
        }
    }
}
