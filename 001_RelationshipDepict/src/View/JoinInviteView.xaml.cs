/*
 * Code-behind for the invite-code dialog view; it only loads its markup.
 */
using System.Windows.Controls;

namespace RelationshipDepict.View
{
    /// <summary>
    /// 输入邀请码加入协同
    /// </summary>
    public partial class JoinInviteView : UserControl
    {
        public JoinInviteView()
        {
            InitializeComponent();
        }
    }
}
