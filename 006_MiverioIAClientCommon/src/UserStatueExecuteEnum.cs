namespace Miverio.IA.Client.Common
{
    /// <summary>
    /// What changed in the user's or the application's state; raised through SystemContext.AppDataChanged.
    /// </summary>
    public enum UserStatueExecuteEnum
    {
        Start,
        Login,
        LoginOut,
        ReLogin,
        UnLogin,
        Expired,
        Refresh,
        RefreshData,
        RefreshUserStatue,
        UserStatusChanged,
        UserLoginView,
        UserLoginViewFail,
        PortableDiskVertify2Fail,
        NumberChanged,
        PhotoeChanged,
        WorkspaceChanged,
        DataSync,
        LocalSyncData,
        SyncComplete,
        SyncTargetAlignData,
        ClearLocalData,
        LoginOutData,
        ChartsOperateState,
        // One sign-in and one sign-out under the names their senders and receivers use.
        LoginIn = Login, UserLoginViewOk = Login, LogOut = LoginOut
    }
}
