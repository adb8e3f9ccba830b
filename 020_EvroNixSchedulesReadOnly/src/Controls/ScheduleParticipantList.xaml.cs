using System.Windows.Controls;

namespace EvroNix.Schedules.ReadOnly.Controls
{
    /// <summary>
    /// 参与人列表：新建与详情视图共用；删除、添加走事项的 ScheduleDelUserCommand、ScheduleAppointOkCommand
    /// </summary>
    public partial class ScheduleParticipantList : UserControl
    {
        public ScheduleParticipantList()
        {
            // Only loads the XAML; deleting and adding go through the schedule's commands.
            InitializeComponent();
        }
    }
}
