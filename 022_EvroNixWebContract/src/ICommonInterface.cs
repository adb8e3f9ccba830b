using System;

namespace EvroNix.Web.Contract
{
    /// <summary>
    /// 基业务类
    /// </summary>
    public interface ISyncModelBase
    {
        /// <summary>
        /// 主键id (GUID)
        /// </summary>
        string SyncId { get; set; }
        /// <summary>
        /// 最后修改时间
        /// </summary>
        DateTime? ModifyTime { get; set; }

        /// <summary>
        /// 传输业务数据
        /// </summary>
        /// <param name="dtoBase"></param>
        /// <returns></returns>
        void SyncData(ISyncDtoBase dtoBase);
    }

    /// <summary>
    /// 基业务传输对象
    /// </summary>
    public interface ISyncDtoBase
    {
        /// <summary>
        /// 获取主键
        /// </summary>
        /// <returns></returns>
        string GetId();

        /// <summary>
        /// 获取更新时间
        /// </summary>
        /// <returns></returns>
        DateTime? GetModifyTime();
    }

    /// <summary>
    /// 协作模型
    /// </summary>
    public interface ISyncSnergy : ISyncModelBase
    {
        /// <summary>
        /// 设置未读计数
        /// </summary>
        /// <param name="UnReadCount"></param>
        void SetUnReadState(int UnReadCount);
    }

    /// <summary>
    /// 人模型
    /// </summary>
    public interface ISyncUser : ISyncModelBase
    {
        /// <summary>
        /// 设置文件特征值
        /// </summary>
        void SetPicValue(ISyncDtoBase dtoBase);

        /// <summary>
        /// 设置在线状态
        /// </summary>
        /// <param name="IsOnline"></param>
        bool SetOnlineState(bool? IsOnline);

        /// <summary>
        /// 判断是否要同步信息
        /// </summary>
        /// <param name="modifyTime"></param>
        /// <returns></returns>
        bool IsNeedUpdateInfo(DateTime? modifyTime);

        /// <summary>
        /// 判断头像是否有改动
        /// </summary>
        /// <param name="eTag"></param>
        /// <returns></returns>
        bool IsNeedUpdatePic(string eTag);
    }
}
