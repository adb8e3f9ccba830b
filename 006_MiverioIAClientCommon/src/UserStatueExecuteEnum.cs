namespace Miverio.IA.Client.Common
{
    /// <summary>
    /// What changed in the user's or the application's state; raised through SystemContext.AppDataChanged.
    /// </summary>
    public enum UserStatueExecuteEnum
    {
        Start,
        Login,
        LoginIn,
        LoginOut,
        LogOut,
        ReLogin,
        UnLogin,
        Expired,
        Refresh,
        RefreshData,
        RefreshUserStatue,
        UserStatusChanged,
        UserLoginView,
        UserLoginViewOk,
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
        ChartsOperateState
    }
}
