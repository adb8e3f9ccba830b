/*
 * Code-behind for the account details view; it only loads its markup.
 */
using System.Windows.Controls;

namespace RelationshipDepict.View.UserInfo
{
    /// <summary>
    /// 修改账户资料
    /// </summary>
    public partial class UserInfoView : UserControl
    {
        public UserInfoView()
        {
            InitializeComponent();
        }
    }
}
